// Stand-in for Revit's RevitAPIUI.dll ribbon: the application at start-up records the tabs, panels
// and buttons that add-ins create.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public partial class UIControlledApplication
    {
        private readonly List<string> _tabs = new List<string>();
        private readonly List<RibbonPanel> _panels = new List<RibbonPanel>();

        public UIControlledApplication(ApplicationServices.ControlledApplication controlledApplication = null)
        {
            ControlledApplication = controlledApplication ?? new ApplicationServices.ControlledApplication();
        }

        public ApplicationServices.ControlledApplication ControlledApplication { get; }

        public event EventHandler<Events.IdlingEventArgs> Idling;

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.Contains(tabName))
            {
                throw new Exceptions.ArgumentException($"A tab named {tabName} exists already.");
            }

            _tabs.Add(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!_tabs.Contains(tabName))
            {
                throw new Exceptions.ArgumentException($"There is no tab named {tabName}.");
            }

            var panel = new RibbonPanel(tabName, panelName);
            _panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => _panels.Where(x => x.TabName == tabName).ToList();

        /// <summary>
        /// Revit raises Idling when it has nothing to do; its sender is the UIApplication.
        /// </summary>
        public void RaiseIdling() => Idling?.Invoke(UIApplication.Current, new Events.IdlingEventArgs());
    }

    public partial class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string tabName, string name)
        {
            TabName = tabName;
            Name = name;
        }

        public string Name { get; }
        internal string TabName { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var item = new PushButton((PushButtonData)itemData);
            _items.Add(item);
            return item;
        }

        public void AddSeparator()
        {
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2) => new List<RibbonItem> { AddItem(item1), AddItem(item2) };

        public IList<RibbonItem> GetItems() => _items.ToList();
    }

    public abstract partial class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string ToolTip { get; set; }
        internal ContextualHelp ContextualHelp { get; private set; }

        public void SetContextualHelp(ContextualHelp contextualHelp) => ContextualHelp = contextualHelp;
    }

    public partial class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Text { get; set; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public abstract partial class RibbonItem
    {
        public string Name { get; protected set; }
    }

    public partial class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
        }

        public string ItemText { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public string AvailabilityClassName { get; }
    }

    public enum ContextualHelpType
    {
        Url,
        ChmFile,
        ContextId
    }

    public partial class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }
    }
}
