/*
 * Shows the raw "IDList" text held in the COBie extensible storage of the active document. The
 * command opens an XSManager on the project's storage schema and reads that field. Where the text
 * parses as XML it is reformatted with indentation. The result is shown under a raw-data label in
 * a feedback dialog.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using static JALRANIX.BIT.COBie.API.SharedData;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.Core.QC;
using JALRANIX.BIT.Common.API.Localization;
using BIT.Common.RevitAPI;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
#endregion

namespace JALRANIX.BIT.COBie.Revit.QC
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class CmdShowReferences : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Dlg_Feedback dlg = new Dlg_Feedback(GetRawReferences(commandData.Application.ActiveUIDocument.Document));
            dlg.ShowDialog();
            return Result.Succeeded;
        }

        string GetRawReferences(Document myDoc)
        {
            // Without project information there is nothing to read, so a warning string is shown
            // in place of data.
            if (myDoc.ProjectInformation == null)
            {
                return CobieResources.Warning_ProjectInfoNull;
            }

            List<string> results = new List<string>();

            // Field names mapped to descriptions, given to XSManager as the fields of the storage
            // it opens.
            Dictionary<string, string> inD = new Dictionary<string, string>()
		    {
			    { "COBieDataStore", "The stored COBie settings data." },
			    { "IDList", "List of all Revit ID's and their related contacts." }
            };

            // The schema GUID and name must match the ones the COBie extension writes with, or the
            // field read below finds none of its data.
            XSManager refs = new XSManager(myDoc, "6f6a9a2a-414a-4973-9307-96b37b79878d",
                string.Empty, "COBie_XS", "Extensible storage data related to COBie extension.", inD,
                string.Format(CommonResources.TransactionName_AddExtensible, CobieResources.Label_COBie));

            try
            {
                string s = refs.GetFieldData("IDList", true, CommonResources.TransactionName_SetExtensible);
                if (!string.IsNullOrEmpty(s))
                {
                    try
                    {
                        // XDocument.ToString re-emits the parsed XML indented; if parsing fails
                        // the exception is logged and s keeps the unformatted text, so the user
                        // still sees the data.
                        s = XDocument.Parse(s).ToString();
                    }
                    catch (System.Exception ex)
                    {
                        Log.AddLine(string.Format("Exception parsing xml document from data {0}: {1}", s, ex), true, "GetRawReferences");
                    }
                }
                // An empty or null field still returns here with the label, so the dialog shows a
                // label with nothing after it.
                return CobieResources.Label_RawData + Environment.NewLine + Environment.NewLine + s;
            }
            catch (Exception e)
            {
                results.Add(string.Format(CobieResources.Warning_ReadContactIdsFailed, e));
            }

            // Reached only when the read threw, so the list holds exactly one warning.
            return string.Join(Environment.NewLine, results);
        }

    }
}
