/*
 * Asks the user whether unsaved check-set edits should be saved before continuing, returning
 * whether to continue and, through an out flag, whether the caller should save first.
 */
using System;
using System.Collections.Generic;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.Common.API.Localization;
using JetBrains.Annotations;
using System.Windows.Interop;

namespace JALRANIX.BIT.ModelChecker.Configurator
{
    internal static class ConfiguratorShared
    {
        /// <summary>
        /// Returns true when the caller may go on; needsSave is true only when the user chose Ok,
        /// leaving the saving itself to the caller.
        /// </summary>
        public static bool CheckConfigDirty([NotNull] CheckSet checkSet, out bool needsSave)
        {
            if (checkSet == null) throw new ArgumentNullException(nameof(checkSet));
            needsSave = false;
            // With no dirty checks there is nothing to lose, so the caller proceeds without any
            // prompt.
            if (!checkSet.AreAnyDirty())
                return true;

            AutodeskMessagebox.AutodeskMessageboxResults res = AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
                CommonResources.Label_SaveChangesTitle,
                MCResources.Warning_UnsavedChangesText,
                AutodeskMessagebox.AutodeskMessageboxImages.Question,
                new List<AutodeskMessagebox.AutodeskMessageboxResults>
                {
                    AutodeskMessagebox.AutodeskMessageboxResults.Ok,
                    AutodeskMessagebox.AutodeskMessageboxResults.No,
                    AutodeskMessagebox.AutodeskMessageboxResults.Cancel,
                },
                AutodeskMessagebox.AutodeskMessageboxResults.Close,
                AutodeskMessagebox.AutodeskMessageboxResults.Close);

            switch (res)
            {
                case AutodeskMessagebox.AutodeskMessageboxResults.Ok:
                    // Ok means save and continue, while No continues and discards the changes.
                    needsSave = true; return true;
                case AutodeskMessagebox.AutodeskMessageboxResults.No:
                    return true;
                case AutodeskMessagebox.AutodeskMessageboxResults.Cancel:
                    return false;
            }

            // Any other result, such as Close, stops the caller just as Cancel does.
            return false;
        }
    }
}
