namespace JALRANIX.BIT.COBie.Core.Settings
{
    /// <summary>
    /// A parameter offered in the parameter selection, and whether it was picked.
    /// </summary>
    public class ParamCheck
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
    }
}
