using System.Collections.Generic;
using System.Linq;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// The parameters found on one Revit category, a type list and an instance list.
    /// </summary>
    public class CategoryParameterData
    {
        public CategoryParameterData(int bicId, string bicValue)
        {
            this.BicId = bicId;
            this.BicValue = bicValue;
            this.ParamLists = new List<ParamList> { new ParamList(Enums.ParameterTypes.Type), new ParamList(Enums.ParameterTypes.Instance) };
        }

        public int BicId { get; }
        /// <summary>
        /// The OST_ name of the category.
        /// </summary>
        public string BicValue { get; }
        /// <summary>
        /// The display name of the category.
        /// </summary>
        public string CatName { get; set; }
        public List<ParamList> ParamLists { get; private set; }

        public CategoryParameterData Clone()
        {
            return new CategoryParameterData(this.BicId, this.BicValue) { CatName = this.CatName, ParamLists = this.ParamLists.Select(x => x.Clone()).ToList() };
        }
    }
}
