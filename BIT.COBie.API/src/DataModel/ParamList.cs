/*
 * Holds the checkable parameters of one category, all of the type kind or all of the instance
 * kind, in a replaceable observable list that Clone copies deeply.
 */
using System.Collections.ObjectModel;
using System.Linq;
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// The type or the instance parameters of one category.
    /// </summary>
    public class ParamList : NotifyBase
    {
        /// <summary>
        /// Starts as an empty list, so Params is not null unless it is set to null.
        /// </summary>
        private ObservableCollection<ParamData> _params = new ObservableCollection<ParamData>();

        public ParamList(Enums.ParameterTypes paramType)
        {
            this.ParamType = paramType;
        }

        public Enums.ParameterTypes ParamType { get; }

        public ObservableCollection<ParamData> Params
        {
            get { return _params; }
            set
            {
                if (_params == value) { return; }
                _params = value;
                this.OnPropertyChanged();
            }
        }

        public ParamList Clone()
        {
            // Each ParamData is cloned, so checking a parameter in the copy leaves this list
            // unchanged.
            return new ParamList(this.ParamType) { Params = new ObservableCollection<ParamData>(this.Params.Select(x => x.Clone())) };
        }
    }
}
