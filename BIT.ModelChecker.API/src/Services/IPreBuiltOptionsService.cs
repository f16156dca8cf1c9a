/*
 * Maps a check type to its prebuilt options, which may be null for some types.
 */
using JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    public interface IPreBuiltOptionsService
    {
        [CanBeNull]
        IPrebuiltOptions GetPrebuiltOptions(CheckTypes checkType);
    }
}
