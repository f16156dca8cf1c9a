using System.Collections.Generic;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// One row of a sheet: the value of each column.
    /// </summary>
    public class ExportObjectModel
    {
        public ExportObjectModel(Dictionary<Enums.ColumnTypes, string> columns)
        {
            this.Columns = columns;
        }

        public Dictionary<Enums.ColumnTypes, string> Columns { get; }
    }
}
