/*
 * Treats two Revit materials as equal when their element ids have the same integer value; two
 * nulls are equal, and a null hashes to zero.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.ModelChecker.Revit.API {
    #region Using Directives

    #endregion

    internal class MatCompare : IEqualityComparer<Material> {
        public bool Equals(Material x, Material y) => x?.Id.IntegerValue == y?.Id.IntegerValue;

        public int GetHashCode(Material obj) {
            return obj?.Id.IntegerValue ?? 0;
        }
    }
}
