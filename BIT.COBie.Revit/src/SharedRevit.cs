using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.COBie.Revit
{
    /// <summary>
    /// What the COBie commands share on the Revit side: the check of the document they run on, the
    /// contact classification from the Classification Manager and showing the elements of a
    /// validation result.
    /// </summary>
    public static class SharedRevit
    {
        /// <summary>
        /// A COBie command runs on an open project that it may change: not a family, not a linked
        /// model. Otherwise the user is told and false returned.
        /// </summary>
        public static bool ValidateDocument(Document doc)
        {
            if (doc != null && doc.IsValidObject && !doc.IsFamilyDocument && !doc.IsLinked)
            {
                return true;
            }

            TaskDialog.Show(CommonResources.Application_Title_CE_Short, "COBie commands run on an open project only.");
            return false;
        }

        /// <summary>
        /// Sets the contact's category to the classification that the Classification Manager gives;
        /// without one the category stays as it is.
        /// </summary>
        public static void GetContactClassification(Contact contact, UIApplication app)
        {
            var classification = CMBridge.GetContactClassification(app);
            if (contact != null && !string.IsNullOrEmpty(classification))
            {
                contact.AllFields.First(x => x.DataType == Enums.ColumnTypes.Category).Value = classification;
            }
        }

        /// <summary>Selects the elements of a validation result in the document.</summary>
        public static void ShowElements(Document doc, List<int> elementIds)
        {
            var ids = elementIds.Select(x => new ElementId(x)).Where(x => doc.GetElement(x) != null).ToList();
            new UIDocument(doc).Selection.SetElementIds(ids);
        }
    }
}
