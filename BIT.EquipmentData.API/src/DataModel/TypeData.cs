/*
 * Holds a type's name, rejected when null, and the parameter settings that belong to that type.
 */
using JALRANIX.BIT.Common.API.DataModel;
using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.EquipmentData.API.DataModel
{
    public class TypeData
    {
        public string Name { get; }
        /// <summary>
        /// Starts empty and cannot be reassigned; callers fill this same list in place.
        /// </summary>
        public List<ParameterSetting> ParameterSettings { get; }

        public TypeData(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            ParameterSettings = new List<ParameterSetting>();
        }
    }
}
