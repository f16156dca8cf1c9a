// Stand-in for Revit's RevitAPIUI.dll host side: the interfaces add-ins implement, the command
// data Revit hands them, and external events, which run their handler when raised.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted,
        Pending,
        Denied,
        TimedOut
    }

    public partial class ExternalEvent : IDisposable
    {
        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        /// <summary>
        /// Revit runs the handler when it is next idle; here it runs at once, with the application
        /// made last.
        /// </summary>
        public ExternalEventRequest Raise()
        {
            _handler.Execute(UIApplication.Current);
            return ExternalEventRequest.Accepted;
        }

        public void Dispose()
        {
        }
    }

    public partial class UIApplication
    {
        internal static UIApplication Current { get; private set; }

        public UIApplication(ApplicationServices.Application application, Document activeDocument = null)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            ActiveUIDocument = activeDocument == null ? null : new UIDocument(activeDocument);
            // An application made only for its main window keeps the one in use, with its document.
            if (activeDocument != null || Current?.Application != application) Current = this;
        }

        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; }

        /// <summary>There is no main window here; dialogs get no owner.</summary>
        public IntPtr MainWindowHandle => IntPtr.Zero;
    }

    public partial class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public partial class ExternalCommandData
    {
        public UIApplication Application { get; set; }
        public IDictionary<string, string> JournalData { get; set; } = new Dictionary<string, string>();
    }

    public enum TaskDialogResult
    {
        None,
        Ok,
        Cancel,
        Yes,
        No,
        Close,
        CommandLink1 = 1001,
        CommandLink2,
        CommandLink3,
        CommandLink4
    }

    /// <summary>
    /// Revit's message dialog; the stand-in writes the message to the console.
    /// </summary>
    public partial class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine($"[{title}] {mainInstruction}");
            return TaskDialogResult.Close;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public partial class Selection
    {
        private ICollection<ElementId> _ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => new List<ElementId>(_ids);
        public void SetElementIds(ICollection<ElementId> ids) => _ids = new List<ElementId>(ids);
    }
}

namespace Autodesk.Revit.UI.Events
{
    public partial class IdlingEventArgs : EventArgs
    {
    }
}
