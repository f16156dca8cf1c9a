/*
 * Declares a service that populates family types for one family or many, reporting progress
 * through an event.
 */
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.Services;
using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.EquipmentData.API.Services
{
    public interface IFamilyTypesService
    {
        event ProgressChangedDelegate ProgressChanged;

        void PopulateTypes(FamilyData family);
        /// <summary>
        /// Batch errors come back as a plain list, not keyed by family.
        /// </summary>
        void PopulateTypes(IEnumerable<FamilyData> families, out List<Exception> errors);
    }
}
