namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// The description of a settings file: where it is, and the title, author, description, image
    /// and date stored in it.
    /// </summary>
    public class SettingsConfiguration
    {
        public string FilePath { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string Description { get; set; }
        public string ImagePath { get; set; }
        public System.DateTime Date { get; set; }
    }
}
