namespace JALRANIX.BIT.Common.Core
{
    /// <summary>
    /// The about dialog of the suite: the version of its assemblies.
    /// </summary>
    public class AboutVM
    {
        public string Version { get; } = typeof(AboutVM).Assembly.GetName().Version.ToString();
    }
}
