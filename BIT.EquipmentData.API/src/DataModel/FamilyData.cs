/*
 * Holds a family file's path and name, both required and rejected with ArgumentNullException when
 * null, plus the family's types.
 */
using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.EquipmentData.API.DataModel
{
    public class FamilyData
    {
        public string FilePath { get; }
        public string Name { get; }
        /// <summary>
        /// Starts empty; the property cannot be reassigned, so callers add types to this same list.
        /// </summary>
        public List<TypeData> Types { get; }

        public FamilyData(string filePath, string name)
        {
            FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Types = new List<TypeData>();
        }
    }
}
