namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>
    /// A prebuilt check type as the Configurator offers it.
    /// </summary>
    public class PrebuiltCheck
    {
        public PrebuiltCheck(Enums.CheckTypes checkType)
        {
            CheckType = checkType;
        }

        public Enums.CheckTypes CheckType { get; }

        public string CheckTitle => CheckType.GetPrebuiltTitle();
    }
}
