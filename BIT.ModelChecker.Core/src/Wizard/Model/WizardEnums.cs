namespace JALRANIX.BIT.ModelChecker.Core.Wizard
{
    /// <summary>The answers the wizard's pages offer, carried in Option.AnswerArgs.</summary>
    public static class WizardEnums
    {
        /// <summary>What the check looks at (page S100).</summary>
        public enum S100PageOptions { ElementCheck, Annotative, Datum, Views }

        /// <summary>The discipline whose categories the ELEMENT page lists (page E001).</summary>
        public enum CategoryOptions { All, Architectural, MEP, Structural }

        /// <summary>The coordination checks (page M240).</summary>
        public enum CoordinationOptions { Duplicate, GenericModel, ModelGroup, InPlace, Mass }

        /// <summary>The set of categories the ELEMENT page lists.</summary>
        public enum CategoryFilters { All, Architectural, MEP, Structural, Annotative, Datum, View }

        /// <summary>What a NAME page compares the name of.</summary>
        public enum NamingObjectTypes { Family, Level, Option, PhaseCreated, PhaseDemolished, Room, Space, View, Workset }

        public enum RoomSpaceOptions { Room, Space }

        /// <summary>Named as Revit's phase statuses, which the runner compares with.</summary>
        public enum PhaseStatusOptions { Existing, New, Temporary, Demolished, Future }
    }
}
