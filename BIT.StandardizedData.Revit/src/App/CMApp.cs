using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using BIT.Common.RevitAPI;
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.StandardizedData.Core;
using JALRANIX.BIT.StandardizedData.Core.Services;
using JALRANIX.BIT.StandardizedData.Core.Services.Implementation;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;

namespace JALRANIX.BIT.StandardizedData.Revit.App
{
    /// <summary>
    /// Keeps the modeless Standardized Data manager in step with Revit: the active document and its
    /// selection, and the assign event that the manager's Apply raises.
    /// </summary>
    public static class CMApp
    {
        private static IUIManager _uiManager;
        private static ManagerVM _manager;
        private static Document _document;
        private static List<ElementId> _selection = new List<ElementId>();

        /// <summary>
        /// Set by BitApp at start-up, where an external event can be created.
        /// </summary>
        public static ExternalEvent EventAssign { get; set; }

        /// <summary>
        /// The manager's window, made on first use.
        /// </summary>
        public static IUIManager UIManager
        {
            get => _uiManager ??= NewUIManager();
            set => _uiManager = value;
        }

        private static IUIManager NewUIManager() => new UIManager(ServiceManagerStandardizedData.ManagerService);

        /// <summary>
        /// Shows the manager on a built-in database or on the pick list, set for the active document
        /// and its selection.
        /// </summary>
        public static void ShowManager(UIApplication app, bool isPickList)
        {
            // The databases name categories by id; the document gives their names.
            foreach (var category in app.ActiveUIDocument.Document.CreateCategoryIdMap())
                Utility.CategoryIdMap[category.Key] = category.Value;

            var service = ServiceManagerStandardizedData.ManagerService;
            var manager = service.GetManager();
            if (_manager != manager)
            {
                _manager = manager;
                manager.ApplyValue += (sender, value) => EventAssign?.Raise();
            }

            service.UpdateTabSelection(manager, isPickList);
            Update(app.ActiveUIDocument, false);
            UIManager.ShowUI(app.MainWindowHandle);
        }

        /// <summary>
        /// While the manager is open, a new selection or another active document updates it.
        /// </summary>
        public static void Idling(object sender, IdlingEventArgs e)
        {
            var uiDoc = (sender as UIApplication)?.ActiveUIDocument;
            if (_manager == null || uiDoc == null || !UIManager.IsUIOpen)
                return;

            if (uiDoc.Document == _document && uiDoc.Selection.GetElementIds().SequenceEqual(_selection))
                return;

            Update(uiDoc, true);
        }

        public static void DocumentOpened(object sender, DocumentOpenedEventArgs e) => Reset();

        public static void DocumentCreated(object sender, DocumentCreatedEventArgs e) => Reset();

        public static void DocumentClosed(object sender, DocumentClosedEventArgs e) => Reset();

        /// <summary>
        /// The searches made for another document are cleared, and the next Idling takes the
        /// active document anew.
        /// </summary>
        private static void Reset()
        {
            _document = null;
            _manager?.ClearSearches();
        }

        /// <summary>
        /// Enables the tabs that the selection can take, and filters the systems by its category.
        /// </summary>
        private static void Update(UIDocument uiDoc, bool isSelectionChange)
        {
            var doc = uiDoc.Document;
            _document = doc;
            _selection = uiDoc.Selection.GetElementIds().ToList();
            var elements = _selection.Select(doc.GetElement).Where(x => x != null).ToList();
            var spaces = elements.Count(x => x is SpatialElement || x is Zone);

            _manager.IsProjectDocument = !doc.IsFamilyDocument;
            _manager.SetTabEnable(spaces > 0, elements.Count > spaces, false, doc.IsFamilyDocument, false, isSelectionChange);
            _manager.SetCategoryFilters(elements.Where(x => x.Category != null).Select(x => x.Category.Name).Distinct().ToList());
        }
    }
}
