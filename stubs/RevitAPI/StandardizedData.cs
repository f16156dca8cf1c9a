// Stand-in for Revit's family symbols and instances, MEP systems and HVAC zones (RevitAPI.dll), which
// Standardized Data tells apart when it writes a classification; an instance's type is its symbol; and
// the older parameter types, which the Classification Manager (BIT.ClassificationManager.Revit.API) maps to their specs.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        /// <summary>An instance's symbol, a system's type, else the type it was given (ModelChecker.cs: ChangeTypeId).</summary>
        public ElementId GetTypeId() => (this as FamilyInstance)?.Symbol?.Id ?? (this as MEPSystem)?.SystemType?.Id ?? _typeId;
    }

    public partial class FamilySymbol : ElementType
    {
        public FamilySymbol(Family family)
        {
            Family = family;
            Category = family?.Category;
        }

        public Family Family { get; private set; }
    }

    public partial class FamilyInstance : Element
    {
        public FamilyInstance(FamilySymbol symbol)
        {
            Symbol = symbol;
            Category = symbol?.Category;
        }

        public FamilySymbol Symbol { get; private set; }
    }

    public partial class MEPSystem : Element
    {
    }

    public partial class MEPSystemType : ElementType
    {
    }

    /// <summary>
    /// Revit's older parameter types, those that have a spec here.
    /// </summary>
    public enum ParameterType
    {
        Invalid,
        Text,
        MultilineText,
        URL,
        Integer,
        Number,
        Length,
        Area,
        Volume,
        Angle,
        YesNo,
        Material
    }

    public static partial class SpecUtils
    {
        public static ForgeTypeId GetSpecTypeId(ParameterType parameterType)
        {
            switch (parameterType)
            {
                case ParameterType.Text: return SpecTypeId.String.Text;
                case ParameterType.MultilineText: return SpecTypeId.String.MultilineText;
                case ParameterType.URL: return SpecTypeId.String.Url;
                case ParameterType.Integer: return SpecTypeId.Int.Integer;
                case ParameterType.Number: return SpecTypeId.Number;
                case ParameterType.Length: return SpecTypeId.Length;
                case ParameterType.Area: return SpecTypeId.Area;
                case ParameterType.Volume: return SpecTypeId.Volume;
                case ParameterType.Angle: return SpecTypeId.Angle;
                case ParameterType.YesNo: return SpecTypeId.Boolean.YesNo;
                case ParameterType.Material: return SpecTypeId.Reference.Material;
                default: throw new Exceptions.ArgumentException($"The parameter type {parameterType} has no spec.");
            }
        }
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
