using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.Services.Implementation;
using JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation;

namespace JALRANIX.BIT.ModelChecker.Revit
{
    /// <summary>
    /// The Model Checker's part of the application's start-up. BitApp subscribes Idling before it
    /// calls OnStartup; the automated runs waiting in the automation folder run on the first idle
    /// after start-up, once Revit can open models.
    /// </summary>
    public static class MCApp
    {
        private static bool _automationPending;

        public static void OnStartup(UIControlledApplication application)
        {
            _automationPending = true;
        }

        public static void Idling(object sender, IdlingEventArgs e)
        {
            if (!_automationPending || !(sender is UIApplication uiApp))
            {
                return;
            }

            _automationPending = false;
            try
            {
                var log = new AutomatedRunLogger();
                new AutomationHandler(uiApp.Application, new AutomatedRunRepository(log), new ResultExporterExcel(),
                    new ResultExporterHtml(), log, new CheckSetService(new PreBuiltOptionsService())).RunAutomation();
            }
            catch (Exception ex)
            {
                SharedData.Log.AddLine($"Automated runs failed: {ex}", true);
            }
        }

        /// <summary>Lengths show in the units of the model that a command works on.</summary>
        internal static void SetUnits(Document doc)
        {
            SharedData.UseMetric = doc.DisplayUnitSystem == DisplayUnit.METRIC;
        }
    }
}
