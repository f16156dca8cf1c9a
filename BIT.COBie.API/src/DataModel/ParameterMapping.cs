using System.Collections.Generic;
using System.Collections.ObjectModel;
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// A COBie root parameter (for example COBie.Type.Name), the sheet column it fills, and the
    /// fields whose values make it up, on the categories it applies to.
    /// </summary>
    public class ParameterMapping : NotifyBase
    {
        public ParameterMapping(string rootParameterName, bool isInstance, Enums.CobieSheets sheetType, Enums.ColumnTypes columnType, Enums.DataTypes dataType)
        {
            this.RootParameterName = rootParameterName;
            this.IsInstance = isInstance;
            this.SheetType = sheetType;
            this.ColumnType = columnType;
            this.DataType = dataType;
            this.Fields = new ObservableCollection<ParameterMappingField>();
            this.BICategories = new List<int>();
        }

        public string RootParameterName { get; }
        public bool IsInstance { get; }
        public Enums.CobieSheets SheetType { get; }
        public Enums.ColumnTypes ColumnType { get; }
        public Enums.DataTypes DataType { get; }
        public ObservableCollection<ParameterMappingField> Fields { get; }
        /// <summary>
        /// The ids of the built-in categories the mapping applies to.
        /// </summary>
        public List<int> BICategories { get; }

        /// <summary>
        /// A yes/no root may only be mapped to yes/no parameters.
        /// </summary>
        public bool ForceYesNoMapping { get { return this.DataType == Enums.DataTypes.YesNo; } }

        /// <summary>
        /// False while the mapping is the default one: its own shared parameter, named as the root.
        /// </summary>
        public bool HasCustomMapping
        {
            get { return !(this.Fields.Count == 1 && this.Fields[0].IsParameter && this.Fields[0].Text == this.RootParameterName); }
        }
    }
}
