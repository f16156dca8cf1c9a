// Stand-in for Revit's family symbols and instances, MEP systems and HVAC zones (RevitAPI.dll), which
// Standardized Data tells apart when it writes a classification; an instance's type is its symbol.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        /// <summary>A family instance's symbol; InvalidElementId for an element without a type.</summary>
        public ElementId GetTypeId() => (this as FamilyInstance)?.Symbol?.Id ?? ElementId.InvalidElementId;
    }

    public partial class FamilySymbol : ElementType
    {
        public FamilySymbol(Family family)
        {
            Family = family;
            Category = family?.Category;
        }

        public Family Family { get; }
    }

    public partial class FamilyInstance : Element
    {
        public FamilyInstance(FamilySymbol symbol)
        {
            Symbol = symbol;
            Category = symbol?.Category;
        }

        public FamilySymbol Symbol { get; }
    }

    public partial class MEPSystem : Element
    {
    }

    public partial class MEPSystemType : ElementType
    {
    }

    public partial class FamilyManager
    {
        public void RenameCurrentType(string typeName)
        {
            if (_types.Any(x => x != CurrentType && x.Name == typeName))
            {
                throw new Exceptions.ArgumentException($"The family has a type named {typeName} already.");
            }

            var type = CurrentType;
            var old = type.Name;
            _document.Modify(() => type.Name = old);
            type.Name = typeName;
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Zone : Element
    {
    }
}
