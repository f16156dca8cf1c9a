using System;

namespace JALRANIX.BIT.Common.API.DataModel
{
    /// <summary>
    /// The metadata of one configuration file: what the start pages list and the recent list keeps.
    /// </summary>
    public class Configuration
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public string FilePath { get; set; }
        public string ImagePath { get; set; }
        public string ApplicationCode { get; set; }
    }
}
