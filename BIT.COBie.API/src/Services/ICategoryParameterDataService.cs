/*
 * Declares a service that turns parameter mappings into a list of category parameter data.
 */
using System.Collections.Generic;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.API.Services
{
    public interface ICategoryParameterDataService
    {
        List<CategoryParameterData> GetParameterData(IEnumerable<ParameterMapping> mappings);
    }
}
