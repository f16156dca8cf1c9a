/*
 * Splits classification systems into SystemGroup tabs. By annotation, neither the input sequence
 * nor its items may be null, and neither the returned list nor any group in it is null.
 */
using System.Collections.Generic;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using SystemGroup = JALRANIX.BIT.StandardizedData.Core.DataModel.SystemGroup;
using JALRANIX.BIT.StandardizedData.Core.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.StandardizedData.Core.Services;

public interface ISystemGrouper
{    
    [NotNull]
    [ItemNotNull]
    List<SystemGroup> GroupSystems([NotNull][ItemNotNull] IEnumerable<ClassificationSystem> systems);
}
