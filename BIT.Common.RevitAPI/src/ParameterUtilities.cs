using System;
using System.Globalization;
using System.IO;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Enums;
using Autodesk.Revit.DB;

namespace BIT.Common.RevitAPI
{
    public static class ParameterUtilities
    {

        public static string GetParameterValue(this Parameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // The switch follows how Revit stores the value, not its display type. A yes/no
            // parameter therefore comes back as "0" or "1", and a length comes back in Revit's
            // internal units with no unit symbol.
            switch (parameter.StorageType)
            {
                case StorageType.None:
                    throw new InvalidOperationException("Parameters with no storage type are not supported");

                case StorageType.Integer:
                    return parameter.AsInteger().ToString();

                case StorageType.Double:
                    return parameter.AsDouble().ToString(CultureInfo.InvariantCulture);

                case StorageType.String:
                    return parameter.AsString();

                case StorageType.ElementId:
                    // Only the integer id is returned, so the invalid element id comes back as
                    // "-1".
                    return parameter.AsElementId().IntegerValue.ToString();

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Writes a text value into a parameter by its storage type, the reverse of
        /// GetParameterValue. Text that cannot be converted throws InvalidDataException before
        /// anything is set. Like any model change in Revit, the call needs an open transaction.
        /// </summary>
        public static void SetParameter(this Parameter parameter, string value)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            switch (parameter.StorageType)
            {
                case StorageType.None:
                    throw new InvalidOperationException("Parameters with no storage type are not supported");

                case StorageType.Integer:
                    // ToInteger also accepts the words in Constants.TrueOptions and FalseOptions,
                    // so those words can set a yes/no parameter.
                    parameter.Set(ToInteger(value));
                    break;

                case StorageType.Double:
                    parameter.Set(ToDouble(value));
                    break;

                case StorageType.String:
                    parameter.Set(value);
                    break;

                case StorageType.ElementId:
                    // The id must be a plain whole number, the form GetParameterValue produces;
                    // "-1" sets the invalid id.
                    if (!int.TryParse(value, out var elementIdValue))
                    {
                        throw new InvalidDataException(value + " could not be converted to an element id");
                    }

                    parameter.Set(new ElementId(elementIdValue));
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Uses the same conversions as SetParameter, but writes through the document's
        /// FamilyManager, which sets the value on the family's current type. Because of that, doc
        /// must be the family document that owns the parameter.
        /// </summary>
        public static void SetFamilyParameter(Document doc, FamilyParameter parameter, string value)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            switch (parameter.StorageType)
            {
                case StorageType.None:
                    throw new InvalidOperationException("Parameters with no storage type are not supported");

                case StorageType.Integer:
                    doc.FamilyManager.Set(parameter, ToInteger(value));
                    break;

                case StorageType.Double:
                    doc.FamilyManager.Set(parameter, ToDouble(value));
                    break;

                case StorageType.String:
                    doc.FamilyManager.Set(parameter, value);
                    break;

                case StorageType.ElementId:
                    if (!int.TryParse(value, out var elementIdValue))
                    {
                        throw new InvalidDataException(value + " could not be converted to an element id");
                    }

                    doc.FamilyManager.Set(parameter, new ElementId(elementIdValue));
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Sorts a definition's data type into the coarse ParameterTypes categories used by the
        /// add-in. The checks run in order and the first match wins.
        /// </summary>
        /// <summary>
        /// Yes/no parameters are stored as integers, so words listed in Constants.FalseOptions and
        /// TrueOptions are first turned into 0 and 1. The lowercase match makes the check
        /// case-insensitive. Any text other than a whole number or one of those words throws, and
        /// the message keeps the caller's original text.
        /// </summary>
        private static int ToInteger(string value)
        {
            // The caller's text stays in value for the error message, while the possibly replaced
            // text is what gets parsed.
            var correctedValueInt = value;
            if (Constants.FalseOptions.Contains(value?.ToLower()))
            {
                correctedValueInt = "0";
            }

            // This check runs after the false check, so a word found in both lists would end up as
            // 1.
            if (Constants.TrueOptions.Contains(value?.ToLower()))
            {
                correctedValueInt = "1";
            }

            // Plain numbers such as "42" or "-3" pass through unchanged; null or any other text
            // fails here and throws.
            if (!int.TryParse(correctedValueInt, out var intValue))
            {
                throw new InvalidDataException(value + " could not be converted to an integer");
            }

            return intValue;
        }

        /// <summary>
        /// The value is invariant text, as GetParameterValue writes it.
        /// </summary>
        private static double ToDouble(string value)
        {
            // Float allows a sign, a decimal point and an exponent, and AllowThousands treats
            // commas as group separators. So "1,234.5" gives 1234.5 and "1.5e3" gives 1500.
            if (!double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var doubleValue))
            {
                throw new InvalidDataException(value + " could not be converted to a double");
            }

            return doubleValue;
        }

        /// <summary>
        /// Data types are compared by their ForgeTypeId strings. Material, load classification,
        /// image and custom references all go to the Material bucket. Any id not listed, such as a
        /// currency or slope spec, falls through to ValueDouble.
        /// </summary>
        public static ParameterTypes GetParameterType(Definition d)
        {
            if (d == null)
            {
                throw new ArgumentNullException(nameof(d));
            }

            var typeId = d.GetDataType().TypeId;
            if (typeId == SpecTypeId.Reference.Material.TypeId ||
                typeId == SpecTypeId.Reference.LoadClassification.TypeId ||
                typeId == SpecTypeId.Reference.Image.TypeId ||
                typeId == SpecTypeId.Custom.TypeId)
            {
                return ParameterTypes.Material;
            }

            if (typeId == SpecTypeId.String.Text.TypeId ||
                typeId == SpecTypeId.String.MultilineText.TypeId ||
                typeId == SpecTypeId.String.Url.TypeId)
            {
                return ParameterTypes.Text;
            }

            if (typeId == SpecTypeId.Int.Integer.TypeId ||
                typeId == SpecTypeId.Int.NumberOfPoles.TypeId)
            {
                return ParameterTypes.Integer;
            }

            if (typeId == SpecTypeId.Length.TypeId ||
                typeId == SpecTypeId.Area.TypeId ||
                typeId == SpecTypeId.Volume.TypeId ||
                typeId == SpecTypeId.Angle.TypeId ||
                typeId == SpecTypeId.Number.TypeId ||
                typeId == SpecTypeId.Force.TypeId ||
                typeId == SpecTypeId.LinearForce.TypeId ||
                typeId == SpecTypeId.AreaForce.TypeId ||
                typeId == SpecTypeId.Moment.TypeId)
            {
                return ParameterTypes.ValueDouble;
            }

            // Yes/no has its own spec id, which keeps it apart from Integer even though its values
            // are stored as integers.
            if (typeId == SpecTypeId.Boolean.YesNo.TypeId)
            {
                return ParameterTypes.YesNo;
            }

            return ParameterTypes.ValueDouble;
        }
    }
}
