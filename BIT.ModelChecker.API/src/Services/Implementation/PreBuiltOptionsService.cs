using JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks;
using static JALRANIX.BIT.ModelChecker.API.Enums;

namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
    /// <summary>
    /// Gives each prebuilt check type that has options a new options object, as the Configurator
    /// does; the other types have none.
    /// </summary>
    public class PreBuiltOptionsService : IPreBuiltOptionsService
    {
        public IPrebuiltOptions GetPrebuiltOptions(CheckTypes checkType)
        {
            switch (checkType)
            {
                case CheckTypes.DesignOptions:
                    return new OptionsDesignOptions();
                case CheckTypes.Warnings:
                    return new OptionsWarnings();
                case CheckTypes.FileName:
                    return new OptionsFileName();
                case CheckTypes.Worksets:
                    return new OptionsWorksets();
                default:
                    return null;
            }
        }
    }
}
