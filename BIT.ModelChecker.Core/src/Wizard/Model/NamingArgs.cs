namespace JALRANIX.BIT.ModelChecker.Core.Wizard
{
    /// <summary>Handed from an option to the NAME page: what is named, and whether its number is meant.</summary>
    public class NamingArgs
    {
        public bool IsNumber { get; set; }

        public WizardEnums.NamingObjectTypes ObjectType { get; set; }
    }
}
