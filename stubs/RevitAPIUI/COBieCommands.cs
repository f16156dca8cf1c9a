// Stand-in for the Revit UI members that the COBie commands (BIT.COBie.Revit) call (RevitAPIUI.dll): the built-in
// Add-Ins tab for the COBie QC panel, the active view, task dialogs with command links (written to
// the console, closed at once as no one answers them) and the preview control of a view.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Tab
    {
        AddIns,
        Analyze
    }

    public partial class UIControlledApplication
    {
        /// <summary>A panel on one of Revit's own tabs, which always exist.</summary>
        public RibbonPanel CreateRibbonPanel(Tab tab, string panelName)
        {
            var panel = new RibbonPanel(tab == Tab.AddIns ? "Add-Ins" : tab.ToString(), panelName);
            _panels.Add(panel);
            return panel;
        }
    }

    public partial class UIDocument
    {
        public View ActiveView { get; set; }
    }

    public enum TaskDialogCommandLinkId
    {
        CommandLink1 = 1001,
        CommandLink2,
        CommandLink3,
        CommandLink4
    }

    public partial class TaskDialog
    {
        private readonly List<string> _links = new List<string>();

        public TaskDialog(string title) => Title = title;

        public string Title { get; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent) => _links.Add($"{id}: {mainContent}");

        public TaskDialogResult Show()
        {
            Console.WriteLine($"[{Title}] {MainInstruction} {MainContent} {string.Join(" | ", _links)}");
            return TaskDialogResult.Close;
        }
    }

    /// <summary>Shows a view of a document inside a window.</summary>
    public partial class PreviewControl : System.Windows.Controls.UserControl
    {
        public PreviewControl(Document document, ElementId viewId)
        {
            UIDocument = new UIDocument(document);
            ViewId = viewId;
        }

        public UIDocument UIDocument { get; }
        public ElementId ViewId { get; }
    }
}
