using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// A Revit parameter found on a category, which can be checked for the Attribute sheet.
    /// </summary>
    public class ParamData : NotifyBase
    {
        private bool _checked;

        public string ParamName { get; set; }
        public bool IsInstance { get; set; }
        /// <summary>
        /// The built-in parameter id, or -1 for a shared or project parameter.
        /// </summary>
        public int BipId { get; set; } = -1;
        /// <summary>
        /// The Revit data type id of the parameter (a ForgeTypeId's TypeId).
        /// </summary>
        public string ParameterTypeId { get; set; }

        public bool IsChecked
        {
            get { return _checked; }
            set
            {
                if (_checked == value) { return; }
                _checked = value;
                this.OnPropertyChanged();
            }
        }

        public ParamData Clone()
        {
            return new ParamData { ParamName = this.ParamName, IsInstance = this.IsInstance, BipId = this.BipId, ParameterTypeId = this.ParameterTypeId, IsChecked = this.IsChecked };
        }
    }
}
