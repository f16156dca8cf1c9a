/*
 * Builds the "COBie QC Tools" ribbon panel on the Add-Ins tab at Revit startup. It adds four push
 * buttons that launch the quality-check commands: clear data, show settings, show references and
 * show zones. Each button points to a command class in this same assembly by its full type name,
 * so Revit loads the class only when the button is clicked. Shutdown has nothing to release.
 */
#region Namespaces
using System.ComponentModel;
using System.Reflection;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
#endregion

namespace JALRANIX.BIT.COBie.Revit.QC
{
    [Journaling(JournalingMode.NoCommandData), Localizable(false)]
    public class QCApp : IExternalApplication
    {
        #region IExternalApplication interface

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            #region Create Panel
            // The panel name must be unique on the tab, or CreateRibbonPanel throws and startup
            // fails.
            RibbonPanel panel = application.CreateRibbonPanel(Tab.AddIns, "COBie QC Tools");
            #endregion

            #region Add Clear Data
            // Revit needs the path of the assembly that holds the command classes; all four
            // buttons share it.
            string dllPath = typeof(QCApp).Assembly.Location;

            // The first argument is the button's internal name and must be unique in the panel;
            // the newline in the text splits the label over two lines.
            PushButtonData button1 = new PushButtonData("Clear Data", "Clear\nCOBie Data", dllPath, typeof(CmdClearData).FullName);
            button1.ToolTip = "Remove all COBie data from the current project."; ;
            #endregion

            #region Add Show Settings
            PushButtonData button2 = new PushButtonData("Show Settings", "Show\nSettings Data", dllPath, typeof(CmdShowSettings).FullName);
            button2.ToolTip = "Show the raw COBie settings data in the active project.";
            #endregion

            #region Add Show References
            PushButtonData button3 = new PushButtonData("Show References", "Show\nReference Data", dllPath, typeof(CmdShowReferences).FullName);
            button3.ToolTip = "Show the raw COBie references data in the active project.";
            #endregion

            #region Add Show Zones
            PushButtonData button4 = new PushButtonData("Show Zones", "Show\nZone Data", dllPath, typeof(CmdShowZones).FullName);
            button4.ToolTip = "Show the raw COBie zone data in the active project.";
            #endregion

            // Buttons appear in the order they are added.
            panel.AddItem(button1);
            panel.AddItem(button2);
            panel.AddItem(button3);
            panel.AddItem(button4);

            return Result.Succeeded;
        }

        #endregion
    }
}
