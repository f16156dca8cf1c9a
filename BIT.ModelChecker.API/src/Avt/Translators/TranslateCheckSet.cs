/*
 * Converts a check set received from the API into the program's own CheckSet model. It copies
 * fields one to one, with Name becoming Title and Url becoming FilePath. A null input throws
 * ArgumentNullException.
 */
using System;
using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Avt;

namespace JALRANIX.BIT.ModelChecker.API.Avt.Translators
{
    internal static class TranslateCheckSet
    {
        [NotNull]
        public static CheckSet GetCheckSetFromApi([NotNull] CheckSetDto apiCheckSet)
        {
            if (apiCheckSet == null) throw new ArgumentNullException("apiCheckSet");

            var returnValue = new CheckSet()
            {
                Title = apiCheckSet.Name,
                Author = apiCheckSet.Author,
                Description = apiCheckSet.Description,
                FilePath = apiCheckSet.Url,
                ImagePath = apiCheckSet.ImagePath,
                LastUpdate = apiCheckSet.LastUpdate
            };

            return returnValue;
        }

    }
}
