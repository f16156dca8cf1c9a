/*
 * Declares a service that applies an equipment configuration, a sub-category value and further
 * parameter settings to a set of families, reporting progress through an event.
 */
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.Services;
using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.EquipmentData.API.Services
{
    public interface IFamilySetupService
    {
        event ProgressChangedDelegate ProgressChanged;

        /// <summary>
        /// Failures come back through the out dictionary, keyed by the FamilyData each one belongs
        /// to.
        /// </summary>
        void ProcessFamilies(IEnumerable<FamilyData> families, EquipmentDataConfig config, ValueEntry subcategoryValue, IEnumerable<FamilyParameterSetting> otherParameters,
            out Dictionary<FamilyData, Exception> errors);
    }
}
