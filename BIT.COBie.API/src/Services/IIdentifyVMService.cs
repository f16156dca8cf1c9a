/*
 * Declares how an IdentifyVM is built from a parameter map and a list of parameter names.
 */
using System.Collections.Generic;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.API.Services
{
    public interface IIdentifyVMService
    {
        IdentifyVM GetIdentifyVM(ParameterMap map, List<string> parameterNames);
    }
}
