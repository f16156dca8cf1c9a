using System.Collections.Generic;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// What an export writes: the chosen file and options, and the rows of each sheet.
    /// </summary>
    public class ExportModel
    {
        public ExportModel(ExportSettings configuration, List<SheetModel> sheets)
        {
            this.Configuration = configuration;
            this.Sheets = sheets;
        }

        public ExportSettings Configuration { get; }
        public List<SheetModel> Sheets { get; }
    }
}
