// Stand-in for Revit's spec and unit identifiers and unit conversion (RevitAPI.dll). Internal units
// are Revit's: feet, square feet, cubic feet and radians.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string typeId)
        {
            TypeId = typeId ?? string.Empty;
        }

        public string TypeId { get; }

        public bool Empty() => TypeId.Length == 0;
        public bool Equals(ForgeTypeId other) => other is object && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static partial class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("autodesk.spec.aec:area-2.0.0");
        public static ForgeTypeId Volume { get; } = new ForgeTypeId("autodesk.spec.aec:volume-2.0.0");
        public static ForgeTypeId Angle { get; } = new ForgeTypeId("autodesk.spec.aec:angle-2.0.0");
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number-2.0.0");
        public static ForgeTypeId Force { get; } = new ForgeTypeId("autodesk.spec.aec.structural:force-2.0.0");
        public static ForgeTypeId LinearForce { get; } = new ForgeTypeId("autodesk.spec.aec.structural:linearForce-2.0.0");
        public static ForgeTypeId AreaForce { get; } = new ForgeTypeId("autodesk.spec.aec.structural:areaForce-2.0.0");
        public static ForgeTypeId Moment { get; } = new ForgeTypeId("autodesk.spec.aec.structural:moment-2.0.0");
        public static ForgeTypeId Custom { get; } = new ForgeTypeId("autodesk.spec:custom-1.0.0");

        public static partial class String
        {
            public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:spec.string-2.0.0");
            public static ForgeTypeId MultilineText { get; } = new ForgeTypeId("autodesk.spec.string:multilineText-2.0.0");
            public static ForgeTypeId Url { get; } = new ForgeTypeId("autodesk.spec.string:url-2.0.0");
        }

        public static partial class Int
        {
            public static ForgeTypeId Integer { get; } = new ForgeTypeId("autodesk.spec:spec.int64-2.0.0");
            public static ForgeTypeId NumberOfPoles { get; } = new ForgeTypeId("autodesk.spec.aec.electrical:numberOfPoles-2.0.0");
        }

        public static partial class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("autodesk.spec:spec.bool-1.0.0");
        }

        public static partial class Reference
        {
            public static ForgeTypeId Material { get; } = new ForgeTypeId("autodesk.spec.reference:material-2.0.0");
            public static ForgeTypeId LoadClassification { get; } = new ForgeTypeId("autodesk.spec.reference:loadClassification-2.0.0");
            public static ForgeTypeId Image { get; } = new ForgeTypeId("autodesk.spec.reference:image-2.0.0");
        }

        /// <summary>
        /// The type names that shared parameter files have long used for these specs.
        /// </summary>
        private static readonly Dictionary<string, ForgeTypeId> FileNames = new Dictionary<string, ForgeTypeId>
        {
            { "TEXT", String.Text }, { "MULTILINETEXT", String.MultilineText }, { "URL", String.Url },
            { "INTEGER", Int.Integer }, { "NUMBER", Number }, { "LENGTH", Length }, { "AREA", Area },
            { "VOLUME", Volume }, { "ANGLE", Angle }, { "YESNO", Boolean.YesNo }, { "MATERIAL", Reference.Material },
            { "IMAGE", Reference.Image }, { "CURRENCY", Currency }
        };

        internal static ForgeTypeId FromFileName(string name) =>
            FileNames.TryGetValue(name ?? string.Empty, out var id) ? id : new ForgeTypeId(name);

        internal static string ToFileName(ForgeTypeId id) =>
            FileNames.FirstOrDefault(x => x.Value == id).Key ?? id.TypeId;

        internal static StorageType GetStorageType(ForgeTypeId spec)
        {
            if (spec == String.Text || spec == String.MultilineText || spec == String.Url) return StorageType.String;
            if (spec == Int.Integer || spec == Int.NumberOfPoles || spec == Boolean.YesNo) return StorageType.Integer;
            if (spec == Reference.Material || spec == Reference.LoadClassification || spec == Reference.Image) return StorageType.ElementId;
            return StorageType.Double;
        }
    }

    public static partial class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("autodesk.unit.unit:feet-1.0.1");
        public static ForgeTypeId Inches { get; } = new ForgeTypeId("autodesk.unit.unit:inches-1.0.1");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId("autodesk.unit.unit:centimeters-1.0.1");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
        public static ForgeTypeId SquareFeet { get; } = new ForgeTypeId("autodesk.unit.unit:squareFeet-1.0.1");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("autodesk.unit.unit:squareMeters-1.0.1");
        public static ForgeTypeId CubicFeet { get; } = new ForgeTypeId("autodesk.unit.unit:cubicFeet-1.0.1");
        public static ForgeTypeId CubicMeters { get; } = new ForgeTypeId("autodesk.unit.unit:cubicMeters-1.0.1");
        public static ForgeTypeId Radians { get; } = new ForgeTypeId("autodesk.unit.unit:radians-1.0.1");
        public static ForgeTypeId Degrees { get; } = new ForgeTypeId("autodesk.unit.unit:degrees-1.0.1");
        public static ForgeTypeId General { get; } = new ForgeTypeId("autodesk.unit.unit:general-1.0.1");
    }

    public static partial class UnitUtils
    {
        /// <summary>
        /// Each unit with its spec, its label and how many internal units one of it is.
        /// </summary>
        private static readonly List<(ForgeTypeId Unit, ForgeTypeId Spec, string Label, double Factor)> Units =
            new List<(ForgeTypeId, ForgeTypeId, string, double)>
            {
                (UnitTypeId.Feet, SpecTypeId.Length, "Feet", 1),
                (UnitTypeId.Inches, SpecTypeId.Length, "Inches", 1 / 12.0),
                (UnitTypeId.Meters, SpecTypeId.Length, "Meters", 1 / 0.3048),
                (UnitTypeId.Centimeters, SpecTypeId.Length, "Centimeters", 1 / 30.48),
                (UnitTypeId.Millimeters, SpecTypeId.Length, "Millimeters", 1 / 304.8),
                (UnitTypeId.SquareFeet, SpecTypeId.Area, "Square feet", 1),
                (UnitTypeId.SquareMeters, SpecTypeId.Area, "Square meters", 1 / 0.09290304),
                (UnitTypeId.CubicFeet, SpecTypeId.Volume, "Cubic feet", 1),
                (UnitTypeId.CubicMeters, SpecTypeId.Volume, "Cubic meters", 1 / 0.028316846592),
                (UnitTypeId.Radians, SpecTypeId.Angle, "Radians", 1),
                (UnitTypeId.Degrees, SpecTypeId.Angle, "Degrees", Math.PI / 180),
                (UnitTypeId.General, SpecTypeId.Number, "General", 1)
            };

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * Factor(unitTypeId);

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value / Factor(unitTypeId);

        /// <summary>
        /// Only length, area, volume, angle and number have units here, so specs such as Force give
        /// an empty list in this stub, whereas Revit lists the units of each measurable spec.
        /// </summary>
        public static IList<ForgeTypeId> GetValidUnits(ForgeTypeId specTypeId) =>
            Units.Where(x => x.Spec == specTypeId).Select(x => x.Unit).ToList();

        internal static string GetLabel(ForgeTypeId unitTypeId) => Find(unitTypeId).Label;

        private static double Factor(ForgeTypeId unitTypeId) => Find(unitTypeId).Factor;

        /// <summary>
        /// Only the twelve units in the table are known, so converting any other unit throws in
        /// this stub, whereas Revit converts all of its units.
        /// </summary>
        private static (ForgeTypeId Unit, ForgeTypeId Spec, string Label, double Factor) Find(ForgeTypeId unitTypeId)
        {
            var found = Units.FirstOrDefault(x => x.Unit == unitTypeId);
            if (found.Unit is null)
            {
                throw new Exceptions.ArgumentException($"{unitTypeId?.TypeId} is not a unit.");
            }

            return found;
        }
    }

    public static partial class LabelUtils
    {
        /// <summary>
        /// The label is the fixed English text from the table, whereas Revit returns the label in
        /// the language of the running session.
        /// </summary>
        public static string GetLabelForUnit(ForgeTypeId unitTypeId) => UnitUtils.GetLabel(unitTypeId);

        /// <summary>
        /// The group's name in words, e.g. "Identity Data" for PG_IDENTITY_DATA.
        /// </summary>
        public static string GetLabelFor(BuiltInParameterGroup group)
        {
            // The label is built from the enum's name, such as "PG_GEOMETRY" giving "Geometry",
            // whereas Revit takes the label from its own localized strings, which need not match
            // the enum's name.
            var words = group.ToString().Replace("PG_", string.Empty).Split('_')
                .Select(x => x.Length == 0 ? x : x.Substring(0, 1) + x.Substring(1).ToLowerInvariant());
            return string.Join(" ", words);
        }
    }
}
