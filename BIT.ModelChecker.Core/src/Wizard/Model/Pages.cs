using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using static JALRANIX.BIT.ModelChecker.API.Enums;

namespace JALRANIX.BIT.ModelChecker.Core.Wizard
{
    /// <summary>A question answered by choosing one of its options.</summary>
    public class PageQuestions : OptionPageVM
    {
        public ObservableCollection<Option> Options { get; } = new ObservableCollection<Option>();

        public Option SelectedOption { get; set; }

        public override bool CanContinue => SelectedOption != null;

        public ICommand ChooseCommand => new RelayCommand(o => Choose((Option)o));

        public void Choose(Option option)
        {
            SelectedOption = option;
            if (CanContinue) CompletePage();
        }

        /// <summary>The chosen option leads on and hands its answer to the next page.</summary>
        public override void CompletePage()
        {
            RaiseContinue(SelectedOption.NextPageId, SelectedOption.AnswerArgs);
        }
    }

    /// <summary>A question with a text beside its options (the phase of a phase status).</summary>
    public class PageTextAndOptions : PageQuestions
    {
        public string Text { get; set; }

        public override bool CanContinue => base.CanContinue && !string.IsNullOrWhiteSpace(Text);
    }

    /// <summary>A parameter, a condition from Items and the value it is compared with.</summary>
    public class PageParameter : OptionPageVM
    {
        private UnitClasses _unitClass;

        public ObservableCollection<ListItemVM> Items { get; } = new ObservableCollection<ListItemVM>();

        public ListItemVM SelectedItem { get; set; }

        public string ParameterName { get; set; }

        public string ParameterValue { get; set; }

        public Units Unit { get; set; }

        public UnitClasses UnitClass
        {
            get => _unitClass;
            set
            {
                _unitClass = value;
                OnPropertyChanged();
            }
        }

        public bool EnableUnits { get; set; }

        public bool UserDefined { get; set; }

        public override bool CanContinue => !string.IsNullOrWhiteSpace(ParameterName) && SelectedItem != null;

        public override void CompletePage() => CompleteOrDefine(UserDefined);
    }

    /// <summary>A level's elevation and how it compares.</summary>
    public class PageLevel : OptionPageVM
    {
        public PageLevel()
        {
            foreach (var c in new[] { Conditions.Equals, Conditions.GreaterThan, Conditions.LessThan, Conditions.GreaterOrEqual, Conditions.LessOrEqual })
                Comparers.Add(new ListItemVM { Id = c, Value = c.GetConditionDisplayLong(true) });
            Comparers[0].IsChecked = true;
        }

        public ObservableCollection<ListItemVM> Comparers { get; } = new ObservableCollection<ListItemVM>();

        public double LevelHeight { get; set; }

        public bool UserDefined { get; set; }

        public override bool CanContinue => Comparers.Any(x => x.IsChecked);

        public override void CompletePage() => CompleteOrDefine(UserDefined);
    }

    /// <summary>A name (or a room's number) and how it compares.</summary>
    public class PageName : OptionPageVM
    {
        public PageName()
        {
            foreach (var c in new[] { Conditions.Equals, Conditions.NotEquals, Conditions.Contains, Conditions.DoesNotContain, Conditions.Begins, Conditions.Matches })
                Comparers.Add(new ListItemVM { Id = c, Value = c.GetConditionDisplayLong(true) });
            Comparers[0].IsChecked = true;
        }

        public string Text { get; set; }

        public bool IsNumber { get; set; }

        public WizardEnums.NamingObjectTypes ObjectType { get; set; }

        public ObservableCollection<ListItemVM> Comparers { get; } = new ObservableCollection<ListItemVM>();

        public bool UserDefined { get; set; }

        public override bool CanContinue => Comparers.Any(x => x.IsChecked);

        public override void CompletePage() => CompleteOrDefine(UserDefined);
    }

    /// <summary>The check's name, description and failure text.</summary>
    public class PageDone : OptionPageVM
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string FailText { get; set; }

        public bool ShowFailureText { get; set; }

        public override bool CanContinue => !string.IsNullOrWhiteSpace(Name);
    }

    /// <summary>The field that the check's user fills in for the value of the page before (SourcePage).</summary>
    public class PageUserDefined : OptionPageVM
    {
        public PageUserDefined()
        {
            foreach (ValidationTypes t in Enum.GetValues(typeof(ValidationTypes)))
                ParameterTypes.Add(new ListItemVM { Id = t, Value = t.ToString() });
            ParameterTypes[0].IsChecked = true;
        }

        public string FieldName { get; set; }

        public string DefaultValue { get; set; }

        public ObservableCollection<ListItemVM> ParameterTypes { get; } = new ObservableCollection<ListItemVM>();

        public OptionPageVM SourcePage { get; private set; }

        public override bool CanContinue => !string.IsNullOrWhiteSpace(FieldName) && ParameterTypes.Any(x => x.IsChecked);

        public void SetSourcePage(OptionPageVM source)
        {
            SourcePage = source;
        }
    }

    /// <summary>The categories the check looks at, listed after the discipline or kind chosen.</summary>
    public class PageListSelect : OptionPageVM
    {
        private static readonly string[] Architectural = { "OST_Walls", "OST_Doors", "OST_Windows", "OST_Floors", "OST_Roofs", "OST_Ceilings", "OST_Stairs", "OST_Furniture", "OST_Rooms" };
        private static readonly string[] Mep = { "OST_DuctCurves", "OST_PipeCurves", "OST_CableTray", "OST_MechanicalEquipment", "OST_ElectricalEquipment", "OST_LightingFixtures", "OST_PlumbingFixtures", "OST_MEPSpaces" };
        private static readonly string[] Structural = { "OST_StructuralColumns", "OST_StructuralFraming", "OST_StructuralFoundation", "OST_Rebar" };
        private static readonly string[] Annotative = { "OST_TextNotes", "OST_Dimensions", "OST_GenericAnnotation", "OST_DetailComponents" };
        private static readonly string[] Datum = { "OST_Levels", "OST_Grids", "OST_CLines" };
        private static readonly string[] View = { "OST_Views", "OST_Sheets" };

        private WizardEnums.CategoryFilters _selectedFilter;

        public PageListSelect()
        {
            SelectedFilter = WizardEnums.CategoryFilters.All;
        }

        /// <summary>Items' ids are the names of Revit's built-in categories.</summary>
        public ObservableCollection<ListItemVM> ListItems { get; } = new ObservableCollection<ListItemVM>();

        public WizardEnums.CategoryFilters SelectedFilter
        {
            get => _selectedFilter;
            set
            {
                _selectedFilter = value;
                ListItems.Clear();
                var names = value switch
                {
                    WizardEnums.CategoryFilters.Architectural => Architectural,
                    WizardEnums.CategoryFilters.MEP => Mep,
                    WizardEnums.CategoryFilters.Structural => Structural,
                    WizardEnums.CategoryFilters.Annotative => Annotative,
                    WizardEnums.CategoryFilters.Datum => Datum,
                    WizardEnums.CategoryFilters.View => View,
                    _ => Architectural.Concat(Mep).Concat(Structural).ToArray()
                };
                foreach (var name in names)
                    ListItems.Add(new ListItemVM { Id = name, Value = API.Utility.ExpandByCapitals(name.Substring(4)) });
                OnPropertyChanged();
            }
        }

        public override bool CanContinue => ListItems.Any(x => x.IsChecked);
    }

    /// <summary>A text, such as an API class name.</summary>
    public class PageTextEntry : OptionPageVM
    {
        public string Text { get; set; }

        public override bool CanContinue => !string.IsNullOrWhiteSpace(Text);
    }

    /// <summary>Whether an element is, or is not, of the type chosen from Options.</summary>
    public class PageYesNoFilter : OptionPageVM
    {
        public bool IsYes { get; set; } = true;

        public ObservableCollection<ListItemVM> Options { get; } = new ObservableCollection<ListItemVM>();

        public ListItemVM SelectedItem { get; set; }

        public override bool CanContinue => SelectedItem != null;
    }
}
