/*
 * Defines the Model Checker's enums and turns their values into display text. Many members are
 * aliases that share a number with a primary name. A switch can list each number only once, so
 * each alias lands in its primary's branch; Categories.Context, Redundant and Redundancy are all 8
 * and all show as "Redundancy". Five display methods write their common values by hand and send
 * the rest through Utility.ExpandByCapitals on the value's ToString name. .NET does not define
 * which name ToString returns for a value with several names, so that fallback may start from any
 * alias.
 */
using System.Globalization;

namespace JALRANIX.BIT.ModelChecker.API
{
    /// <summary>
    /// The Model Checker's enums and their display texts. The data model, the Configurator, the
    /// wizard and the runner name some values differently; each meaning has one value, and its
    /// other names are aliases of that value, so that what one side writes the other reads.
    /// </summary>
    public static class Enums
    {
        /// <summary>What a filter tests. The runner's names come first; the others are aliases.</summary>
        public enum Categories
        {
            /// <summary>
            /// Each alias is declared as equal to its primary name, so renumbering the primary
            /// moves its aliases with it; a new member given a number already in use silently
            /// becomes another alias.
            /// </summary>
            Category = 0,
            PartsAndAssemblies = Category,
            DesignOption = 1,
            DesignOptions = DesignOption,
            Family = 2,
            FamilyExtensions = Family,
            InstanceType = 3,
            TypeOrInstance = InstanceType,
            LevelAssociation = 4,
            Level = LevelAssociation,
            NotAllowedApi = 5,
            NotAllowedProperty = 6,
            Parameter = 7,
            ParameterInformation = Parameter,
            Redundancy = 8,
            Redundant = Redundancy,
            /// <summary>
            /// Context is a third name for 8, not a separate category, so a filter set to Context
            /// cannot be told apart from one set to Redundancy.
            /// </summary>
            Context = Redundancy,
            /// <summary>
            /// Room, Space, PhaseCreated, PhaseDemolished and Workset have no case in
            /// GetCategoryDisplay and get their text from the fallback.
            /// </summary>
            Room = 9,
            Space = 10,
            PhaseCreated = 11,
            PhaseDemolished = 12,
            PhaseStatus = 13,
            PhaseInformation = PhaseStatus,
            StructuralType = 14,
            Framing = StructuralType,
            TypeOf = 15,
            APIType = TypeOf,
            RevitElementInformation = TypeOf,
            View = 16,
            ViewOutput = View,
            Workset = 17,
            Host = 18,
            IsHosted = Host,
            HostParameter = 19,
            HostParameterInformation = HostParameter
        }

        /// <summary>
        /// Prebuilt checks are numbered below 2000, built ones from 2000. The report service's
        /// names (Avt.ReportCheckType) are aliases too.
        /// </summary>
        public enum CheckTypes
        {
            /// <summary>
            /// NotSet is 0, the value of an unassigned CheckTypes field; it has no title case, so
            /// GetPrebuiltTitle builds its text through the fallback.
            /// </summary>
            NotSet = 0,
            AreaComputation = 1,
            AreaSchemes = 2,
            AreaSpaceSchemes = AreaSchemes,
            BrowserOrganization = 3,
            DesignOptions = 4,
            Prebuilt_DesignOptions = DesignOptions,
            FileName = 5,
            Prebuilt_FileName = FileName,
            FileSize = 6,
            ImportedRaster = 7,
            RasterImages = ImportedRaster,
            ImportedSketchup = 8,
            ImportedSkp = ImportedSketchup,
            Keynotes = 9,
            Legends = 10,
            LineStyles = 11,
            LinkMethod = 12,
            LinkedCAD = 13,
            LinkedCad = LinkedCAD,
            ObjectStyles = 14,
            PhaseElements = 15,
            PinnedLinks = 16,
            ProjectCoordinates = 17,
            ProjectInformation = 18,
            Purge = 19,
            UnusedElements = Purge,
            RevitVersion = 20,
            SharedParameterFile = 21,
            SharedParametersFile = SharedParameterFile,
            SketchupWarnings = 22,
            TenLargestFamilies = 23,
            TopCadLayers = 24,
            ViewsNotOnSheets = 25,
            ViewsWithHiddenElements = 26,
            VolumeComputations = 27,
            Warnings = 28,
            Prebuilt_Warnings = Warnings,
            /// <summary>
            /// Warnings has two aliases, Prebuilt_Warnings and WarningCount, so all three get the
            /// title "Warnings" and the same written description.
            /// </summary>
            WarningCount = Warnings,
            WorksetPlacement = 29,
            Worksets = 30,
            Prebuilt_Worksets = Worksets,
            /// <summary>
            /// Custom, CustomCheck and UserBuilt are all 2000 and all titled "Custom";
            /// GetPrebuiltDescription has no case for them and builds "Reports the custom of the
            /// model."
            /// </summary>
            Custom = 2000,
            CustomCheck = Custom,
            UserBuilt = Custom
        }

        public enum Conditions
        {
            Equals = 0,
            Equal = Equals,
            NotEquals = 1,
            DoesNotEqual = NotEquals,
            GreaterThan = 2,
            LessThan = 3,
            GreaterThanOrEqualTo = 4,
            GreaterOrEqual = GreaterThanOrEqualTo,
            LessThanOrEqualTo = 5,
            LessOrEqual = LessThanOrEqualTo,
            Between = 6,
            NotBetween = 7,
            Contains = 8,
            DoesNotContain = 9,
            Begins = 10,
            IsEmpty = 11,
            HasNoValue = IsEmpty,
            Unset = IsEmpty,
            IsNotEmpty = 12,
            HasValue = IsNotEmpty,
            Set = IsNotEmpty,
            IsEmptyOrWhitespace = 13,
            /// <summary>
            /// IsEmptyOrWhitespace, IsNull and NotNull, together with IsEmpty and IsNotEmpty and
            /// their aliases, are the conditions Filter.FieldIsCheckbox shows as a checkbox.
            /// </summary>
            IsNull = 14,
            NotNull = 15,
            RegExMatch = 16,
            Matches = RegExMatch,
            RegExDoesNotMatch = 17,
            DoesNotMatch = RegExDoesNotMatch,
            /// <summary>
            /// No member is numbered 19, so the values jump from DuplicateValues at 18 to IsType at
            /// 20; a cast of 19 to Conditions gives an unnamed value that each switch here sends to
            /// its default.
            /// </summary>
            DuplicateValues = 18,
            IsType = 20,
            IsNotType = 21,
            IsTheSameAs = 22,
            IsNotTheSameAs = 23,
            /// <summary>A category filter names its category (the runner's inclusion filter); the wizard calls it FamilyAndTypeName.</summary>
            SetEquals = 24,
            FamilyAndTypeName = SetEquals
        }

        /// <summary>How a check's found items give its result.</summary>
        public enum ResultConditions
        {
            /// <summary>Fails on each matching element.</summary>
            FailMatchingElements = 0,
            /// <summary>
            /// Empty shares 0 with FailMatchingElements, so it behaves and displays as "Fail on
            /// matching elements"; None, by contrast, shares 1 with FailNoElements.
            /// </summary>
            Individual = FailMatchingElements,
            Exists = FailMatchingElements,
            Empty = FailMatchingElements,
            /// <summary>Fails when nothing matches.</summary>
            FailNoElements = 1,
            NoneFound = FailNoElements,
            None = FailNoElements,
            /// <summary>Reports the count of matches.</summary>
            CountOnly = 2,
            ReportCount = CountOnly,
            Combined = CountOnly,
            Count = CountOnly,
            /// <summary>Reports the count and lists the matches.</summary>
            CountAndList = 3,
            Any = CountAndList,
            List = CountAndList,
            /// <summary>
            /// From TotalCostInUSD on, the values have no aliases; of these only TotalCostInUSD and
            /// OK have written text, and Auto, FailThreshold, FailSingleModel, Pass and NoResults
            /// go through the fallback.
            /// </summary>
            TotalCostInUSD = 4,
            Auto = 5,
            FailThreshold = 6,
            FailSingleModel = 7,
            OK = 8,
            Pass = 9,
            NoResults = 10
        }

        public enum Units
        {
            /// <summary>
            /// Default is 0 and None is 1, and each later unit takes the next number in declaration
            /// order, so Feet is 2 and Grads is 25; inserting a member renumbers all that follow.
            /// Filter.DisplayText adds a unit tag only for units other than Default and None.
            /// </summary>
            Default = 0,
            None,
            Feet,
            Inches,
            Meters,
            Decimenters,
            Centimeters,
            Millimeters,
            SquareFeet,
            SquareInches,
            SquareMeters,
            SquareCentimeters,
            SquareMillimeters,
            Acres,
            Hectacres,
            CubicYards,
            CubicFeet,
            CubicInches,
            CubicMeters,
            CubicCentimeters,
            CubicMillimeters,
            Liters,
            USGallons,
            Degrees,
            Radians,
            Grads
        }

        public enum UnitClasses
        {
            /// <summary>
            /// None (0) is also the value of an unset UnitClasses field, and Filter.DisplayText
            /// shows no unit tag for it, whatever the unit.
            /// </summary>
            None = 0,
            Length,
            Area,
            Volume,
            Angle
        }

        public enum UnitTypes
        {
            /// <summary>
            /// Feet and Meter are aliases of Imperial and Metric, so the four names stand for only
            /// two values.
            /// </summary>
            Imperial = 0,
            Feet = Imperial,
            Metric = 1,
            Meter = Metric
        }

        public enum ValidationTypes
        {
            None = 0,
            Numeric,
            Integer,
            Length
        }

        public enum CheckResults
        {
            /// <summary>
            /// NotRun is 0, so a new CheckResults field starts as not run; the rest count up from
            /// Pass at 1 to Error at 4.
            /// </summary>
            NotRun = 0,
            Pass,
            Fail,
            Report,
            Error
        }

        public enum ListMode
        {
            Name = 0,
            Alphabetical = Name,
            Value = 1,
            ShowOriginalParameterValuesInExpander = Value
        }

        public enum Operators
        {
            And = 0,
            Or,
            Exclude,
            Not = Exclude
        }

        /// <summary>What is done with a run file once its run is complete.</summary>
        public enum AutomatedRunCleanupOptions
        {
            None = 0,
            DeleteRunFile = 1
        }

        /// <summary>
        /// Ten conditions get a symbol or phrase; Between, Contains, Begins and the rest get
        /// lowercased fallback text. Aliases share their primary's branch, so Unset and HasNoValue
        /// both give "has no value".
        /// </summary>
        public static string GetConditionDisplay(Conditions condition)
        {
            switch (condition)
            {
                case Conditions.Equals: return "=";
                case Conditions.NotEquals: return "<>";
                case Conditions.GreaterThan: return ">";
                case Conditions.LessThan: return "<";
                case Conditions.GreaterThanOrEqualTo: return ">=";
                case Conditions.LessThanOrEqualTo: return "<=";
                case Conditions.IsEmpty: return "has no value";
                case Conditions.IsNotEmpty: return "has a value";
                case Conditions.RegExMatch: return "matches";
                case Conditions.RegExDoesNotMatch: return "does not match";
                default: return Utility.ExpandByCapitals(condition.ToString()).ToLower();
            }
        }

        /// <summary>The condition as words, e.g. "is greater than"; capitalized starts with a capital.</summary>
        public static string GetConditionDisplayLong(this Conditions condition, bool capitalized)
        {
            // Fifteen conditions have set phrases, and the rest fall back as in
            // GetConditionDisplay; Contains, for example, has no phrase here.
            string text;
            switch (condition)
            {
                case Conditions.Equals: text = "is equal to"; break;
                case Conditions.NotEquals: text = "is not equal to"; break;
                case Conditions.GreaterThan: text = "is greater than"; break;
                case Conditions.LessThan: text = "is less than"; break;
                case Conditions.GreaterThanOrEqualTo: text = "is greater than or equal to"; break;
                case Conditions.LessThanOrEqualTo: text = "is less than or equal to"; break;
                case Conditions.Between: text = "is between"; break;
                case Conditions.NotBetween: text = "is not between"; break;
                case Conditions.Begins: text = "begins with"; break;
                case Conditions.IsEmpty: text = "has no value"; break;
                case Conditions.IsNotEmpty: text = "has a value"; break;
                case Conditions.IsNull: text = "does not exist"; break;
                case Conditions.NotNull: text = "exists"; break;
                case Conditions.RegExMatch: text = "matches the pattern"; break;
                case Conditions.RegExDoesNotMatch: text = "does not match the pattern"; break;
                default: text = Utility.ExpandByCapitals(condition.ToString()).ToLower(); break;
            }

            // Only the first character is uppercased, using the current culture, and the rest is
            // kept: "is greater than" becomes "Is greater than". text[0] needs at least one
            // character, which each written phrase has.
            return capitalized ? CultureInfo.CurrentCulture.TextInfo.ToUpper(text[0]) + text.Substring(1) : text;
        }

        /// <summary>
        /// True only for the four ordered comparisons and the two range conditions; Equals,
        /// NotEquals, the text tests and the empty checks return false.
        /// </summary>
        public static bool ConditionRequiresNumeric(Conditions condition)
        {
            switch (condition)
            {
                case Conditions.GreaterThan:
                case Conditions.LessThan:
                case Conditions.GreaterThanOrEqualTo:
                case Conditions.LessThanOrEqualTo:
                case Conditions.Between:
                case Conditions.NotBetween:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Written names cover fifteen values, including the two NotAllowed ones, which show as
        /// "API Property" and "Type". Unlike the condition texts, the fallback here is not
        /// lowercased.
        /// </summary>
        public static string GetCategoryDisplay(Categories category)
        {
            switch (category)
            {
                case Categories.NotAllowedApi: return "API Property";
                case Categories.NotAllowedProperty: return "Type";
                case Categories.TypeOf: return "API Type";
                case Categories.Category: return "Category";
                case Categories.DesignOption: return "Design Option";
                case Categories.Family: return "Family";
                case Categories.InstanceType: return "Type or Instance";
                case Categories.LevelAssociation: return "Level";
                case Categories.Parameter: return "Parameter";
                case Categories.Redundancy: return "Redundancy";
                case Categories.PhaseStatus: return "Phase Status";
                case Categories.StructuralType: return "Structural Type";
                case Categories.View: return "View";
                case Categories.Host: return "Host";
                case Categories.HostParameter: return "Host Parameter";
                default: return Utility.ExpandByCapitals(category.ToString());
            }
        }

        /// <summary>
        /// Returns ToString directly, so Exclude and Not, both 2, give whichever of the two names
        /// .NET picks.
        /// </summary>
        public static string GetOperatorDisplay(Operators op) => op.ToString();

        /// <summary>
        /// Four result conditions get sentence-style texts, TotalCostInUSD and OK get their own
        /// labels, and the fallback keeps the name's capitals.
        /// </summary>
        public static string GetResultConditionDisplay(ResultConditions condition)
        {
            switch (condition)
            {
                case ResultConditions.FailMatchingElements: return "Fail on matching elements";
                case ResultConditions.FailNoElements: return "Fail if no elements found";
                case ResultConditions.CountOnly: return "Report count";
                case ResultConditions.CountAndList: return "Report count and list";
                case ResultConditions.TotalCostInUSD: return "Total cost in USD";
                case ResultConditions.OK: return "OK";
                default: return Utility.ExpandByCapitals(condition.ToString());
            }
        }

        /// <summary>
        /// UnitClasses has no aliases, so each value shows as its own name, for example "Length".
        /// </summary>
        public static string GetUnitClassDisplay(UnitClasses unitClass) => unitClass.ToString();

        /// <summary>
        /// PrebuiltCheck.CheckTitle calls this extension. The written titles set the spacing and
        /// casing of names such as "Top CAD Layers" and "Imported SketchUp".
        /// </summary>
        public static string GetPrebuiltTitle(this CheckTypes checkType)
        {
            switch (checkType)
            {
                case CheckTypes.LinkedCAD: return "Linked CAD";
                case CheckTypes.Purge: return "Purge";
                case CheckTypes.AreaSchemes: return "Area Schemes";
                case CheckTypes.ImportedRaster: return "Imported Raster";
                case CheckTypes.SharedParameterFile: return "Shared Parameter File";
                case CheckTypes.TopCadLayers: return "Top CAD Layers";
                case CheckTypes.ImportedSketchup: return "Imported SketchUp";
                case CheckTypes.SketchupWarnings: return "SketchUp Warnings";
                case CheckTypes.DesignOptions: return "Design Options";
                case CheckTypes.FileName: return "File Name";
                case CheckTypes.Warnings: return "Warnings";
                case CheckTypes.Worksets: return "Worksets";
                case CheckTypes.Custom: return "Custom";
                default: return Utility.ExpandByCapitals(checkType.ToString());
            }
        }

        /// <summary>
        /// Six types have a fixed sentence; any other builds one from its title. LinkedCAD gives
        /// "Linked CAD", which the current culture lowercases to "linked cad", so the result is
        /// "Reports the linked cad of the model."
        /// </summary>
        public static string GetPrebuiltDescription(CheckTypes checkType)
        {
            switch (checkType)
            {
                case CheckTypes.FileName: return "Checks the model's file name against the allowed values.";
                case CheckTypes.FileSize: return "Reports the size of the model file.";
                case CheckTypes.Warnings: return "Reports the warnings of the model.";
                case CheckTypes.Worksets: return "Reports the worksets of the model.";
                case CheckTypes.DesignOptions: return "Reports the design options of the model.";
                case CheckTypes.Purge: return "Reports the elements that can be purged.";
                default: return "Reports the " + GetPrebuiltTitle(checkType).ToLower() + " of the model.";
            }
        }
    }
}
