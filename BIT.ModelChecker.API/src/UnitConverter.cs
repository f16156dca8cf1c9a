/*
 * Converts measurements between units, and parses and formats dimension text, using feet, square
 * feet, cubic feet and degrees as the base units. GetConversionFactor gives how many of a unit
 * make one base unit: ConvertToDbUnits divides by it to reach the base, and ConvertFromDbUnits
 * multiplies by it to leave the base. The parsers turn text into decimal feet; the imperial path
 * passes inch text through GetDecimalInches and ParseFraction. ValidateDim only reports whether a
 * parse succeeds. GetFormattedValue renders decimal feet either as whole millimetres or as feet
 * and inches to the nearest sixteenth. The class holds no mutable state, only a read-only regex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API
{
	public static class UnitConverter
	{
		[PublicAPI]
		public static List<Enums.Units> GetValidUnits(Enums.UnitClasses group)
		{
			// Lists the units a caller may pick for a class; Default leads each list and resolves
			// later through GetDefaultUnit.
			switch (group)
			{
				case Enums.UnitClasses.Angle:
					return new List<Enums.Units>
					{
						Enums.Units.Default,
						Enums.Units.Degrees,
						Enums.Units.Radians,
						Enums.Units.Grads
					};
				case Enums.UnitClasses.Area:
					return new List<Enums.Units>
					{
						Enums.Units.Default,
						Enums.Units.SquareFeet,
						Enums.Units.SquareInches,
						Enums.Units.SquareMeters,
						Enums.Units.SquareCentimeters,
						Enums.Units.SquareMillimeters,
						Enums.Units.Acres,
						Enums.Units.Hectacres
					};
				case Enums.UnitClasses.Length:
					return new List<Enums.Units>
					{
						Enums.Units.Default,
						Enums.Units.Inches,
						Enums.Units.Feet,
						Enums.Units.Millimeters,
						Enums.Units.Centimeters,
						Enums.Units.Meters
					};
				case Enums.UnitClasses.Volume:
					return new List<Enums.Units>
					{
						Enums.Units.Default,
						Enums.Units.CubicYards,
						Enums.Units.CubicFeet,
						Enums.Units.CubicInches,
						Enums.Units.CubicCentimeters,
						Enums.Units.CubicMillimeters,
						Enums.Units.Liters,
						Enums.Units.USGallons
					};
			}
			// Any group without a case, including None, gets a one-item list holding only None.
			return new List<Enums.Units>
				{Enums.Units.None};
		}

		[PublicAPI]
		public static Enums.UnitClasses GetUnitClass(Enums.Units unit)
		{
			var retval = Enums.UnitClasses.None;
			if ((int) unit == 0)
			{
				retval = Enums.UnitClasses.None;
			}
			else if ((int) unit < 200)
			{
				retval = Enums.UnitClasses.Length;
			}
			else if ((int) unit < 300)
			{
				retval = Enums.UnitClasses.Area;
			}
			else if ((int) unit < 400)
			{
				retval = Enums.UnitClasses.Volume;
			}
			else
			{
				retval = Enums.UnitClasses.Angle;
			}
			return retval;
		}

		[PublicAPI]
		public static Enums.Units GetDefaultUnit(Enums.UnitClasses group)
		{
			switch (group)
			{
				case Enums.UnitClasses.Angle:
					return Enums.Units.Degrees;
				case Enums.UnitClasses.Area:
					return Enums.Units.SquareFeet;
				case Enums.UnitClasses.Length:
					return Enums.Units.Feet;
				case Enums.UnitClasses.None:
					return Enums.Units.None;
				case Enums.UnitClasses.Volume:
					return Enums.Units.CubicFeet;
			}
			return Enums.Units.None;
		}

		[PublicAPI]
		public static bool ValidateDim([NotNull] string dimString, Enums.UnitTypes units)
		{
			if (dimString == null)
				throw new ArgumentNullException("dimString");

			switch (units)
			{
				case Enums.UnitTypes.Imperial:
					return GetDecimalFeetFromImperial(dimString, out _);
				case Enums.UnitTypes.Metric:
					return GetDecimalFeetFromMetric(dimString, out _);
			}
			return false;
		}

		[NotNull]
		public static string GetFormattedValue(double inputValue, Enums.UnitTypes units)
		{
			if (units == Enums.UnitTypes.Metric)
				return Millimeters(inputValue);
			
			return FeetAndInches(inputValue);
		}

		public static bool GetDecimalFeetFromMetric([NotNull] string dimString, out double decimalFeet)
		{
			if (dimString == null)
				throw new ArgumentNullException("dimString");

			if (double.TryParse(dimString, NumberStyles.Any, CultureInfo.CurrentCulture, out var result))
			{
				decimalFeet = result / 304.8;
				return true;
			}

			// A non-numeric string shorter than two characters cannot carry a unit suffix, and
			// this guard also keeps the two-character Substring below in range.
			if (dimString.Length < 2)
			{
				decimalFeet = -1;
				return false;
			}

			// "mm" and "cm" are tested before the single "m", because both also end in "m". Since
			// the branches are else-if, a string ending in "mm" whose number fails to parse never
			// reaches the metre branch.
			var unitTemp = dimString.Substring(dimString.Length - 2, 2);
			if (unitTemp.ToLower() == "mm")
			{
				if (double.TryParse(dimString.Substring(0, dimString.Length - 2), NumberStyles.Any, CultureInfo.CurrentCulture, out var strToMetric))
				{
					decimalFeet = strToMetric / 304.8;
					return true;
				}
			}
			else if (unitTemp.ToLower() == "cm")
			{
				if (double.TryParse(dimString.Substring(0, dimString.Length - 2), NumberStyles.Any, CultureInfo.CurrentCulture, out var strToMetric))
				{
					decimalFeet = strToMetric / 30.48;
					return true;
				}
			}
			else if (dimString.Substring(dimString.Length - 1, 1).ToLower() == "m")
			{
				if (double.TryParse(dimString.Substring(0, dimString.Length - 1), NumberStyles.Any, CultureInfo.CurrentCulture, out var strToMetric))
				{
					decimalFeet = strToMetric / 0.3048;
					return true;
				}
			}

			decimalFeet = -1;
			return false;
		}
		
		[Localizable(false)]
		public static bool GetDecimalFeetFromImperial([NotNull] string dimString, out double decimalFeet)
		{
			if (dimString == null)
				throw new ArgumentNullException("dimString");

			if (double.TryParse(dimString, NumberStyles.Any, CultureInfo.CurrentCulture, out decimalFeet))
				return true;

			// The regex guarantees exactly one space, so both IndexOf calls below find it and both
			// halves are digits only.
			if (_impBaseRegex.IsMatch(dimString))
			{
				if (!double.TryParse(dimString.Substring(0, dimString.IndexOf(" ", StringComparison.Ordinal)), NumberStyles.Any, CultureInfo.CurrentCulture, out var feetSegment))
					return false;

				if (!double.TryParse(dimString.Substring(dimString.IndexOf(" ", StringComparison.Ordinal) + 1, dimString.Length - dimString.IndexOf(" ", StringComparison.Ordinal) - 1), NumberStyles.Any, CultureInfo.CurrentCulture, out var inchSegment))
					return false;
				decimalFeet = feetSegment + inchSegment / 12;
				return true;
			}

			// Removes the dash after the foot mark, so the inch text starts right after the mark.
			// A space is left in place, and GetDecimalInches trims it.
			dimString = dimString.Replace("' -", "'");
			dimString = dimString.Replace("'-", "'");

			if (dimString.Contains("'"))
			{
				if (!double.TryParse(dimString.Substring(0, dimString.IndexOf("'", StringComparison.Ordinal)), NumberStyles.Any, CultureInfo.CurrentCulture, out decimalFeet))
					return false;
			
				var inchString = dimString.Substring(dimString.IndexOf("'", StringComparison.Ordinal) + 1, dimString.Length - dimString.IndexOf("'", StringComparison.Ordinal) - 1);
				// Text with nothing after the foot mark, such as "5'", means whole feet.
				if (string.IsNullOrEmpty(inchString))
					return true;

				if (!GetDecimalInches(inchString, out var inches))
					return false;
			
				decimalFeet += (inches / 12);
				return true;
			}

			// Without a foot mark, the text is taken as inches. This resets the 0 left by the
			// failed TryParse above before adding the inches.
			decimalFeet = 0.0;
			if (!GetDecimalInches(dimString, out var inch))
				return false;
			
			decimalFeet += inch / 12;
			return true;
		}

		[PublicAPI]
		public static double ConvertToDbUnits(double originalValue, Enums.Units originalUnits, Enums.UnitClasses unitClass = Enums.UnitClasses.None)
		{
			return originalValue / GetConversionFactor(originalUnits, Enums.UnitClasses.None);
		}

		[PublicAPI]
		public static double ConvertFromDbUnits(double dbValue, Enums.Units desiredUnits, Enums.UnitClasses unitClass = Enums.UnitClasses.None)
		{
			return dbValue * GetConversionFactor(desiredUnits, unitClass);
		}

		[PublicAPI]
		public static bool AreUnitsValid(string parameterType, Enums.Units unit)
		{
			switch (parameterType)
			{
				case "Length":
					if (unit == Enums.Units.Inches || unit == Enums.Units.Feet || unit == Enums.Units.Millimeters || unit == Enums.Units.Centimeters || unit == Enums.Units.Meters || unit == Enums.Units.Decimenters)
						return true;
					break;
				case "Area":
					if (unit.ToString().Contains("Square") || unit == Enums.Units.Acres || unit == Enums.Units.Hectacres)
						return true;
					break;
				case "Volume":
					if (unit.ToString().Contains("Cubic") || unit == Enums.Units.Liters || unit == Enums.Units.USGallons)
						return true;
					break;
				case "Angle":
					if (unit == Enums.Units.Degrees || unit == Enums.Units.Radians || unit == Enums.Units.Grads)
						return true;
					break;
				default:
					if (unit == Enums.Units.None)
						return true;
					break;
			}
			return false;
		}
		
		/// <summary>
		/// Matches one or more ASCII digits, one space, then more digits across the whole string.
		/// Decimals, signs and extra spaces do not match.
		/// </summary>
		private static readonly Regex _impBaseRegex = new Regex("^[0-9]+ [0-9]+$");

		[PublicAPI, Localizable(false), NotNull]
		public static string GetUnitTag(Enums.Units unit, Enums.UnitClasses unitClass = Enums.UnitClasses.None)
		{
			switch (unit)
			{
				case Enums.Units.Default:
					return GetUnitTag(GetDefaultUnit(unitClass));
				case Enums.Units.Inches:
					return "\"";
				case Enums.Units.Feet:
					return "'";
				case Enums.Units.Millimeters:
					return "mm";
				case Enums.Units.Centimeters:
					return "cm";
				case Enums.Units.Meters:
					return "m";
				case Enums.Units.Decimenters:
					return "dm";
				case Enums.Units.SquareFeet:
					return "Sq Ft";
				case Enums.Units.SquareInches:
					return "Sq In";
				case Enums.Units.SquareMeters:
					return "Sq m";
				case Enums.Units.SquareCentimeters:
					return "Sq cm";
				case Enums.Units.SquareMillimeters:
					return "Sq mm";
				case Enums.Units.Acres:
					return "Acres";
				case Enums.Units.Hectacres:
					return "Hectacres";
				case Enums.Units.CubicYards:
					return "Cu Yd";
				case Enums.Units.CubicFeet:
					return "Cu Ft";
				case Enums.Units.CubicInches:
					return "Cu In";
				case Enums.Units.CubicCentimeters:
					return "Cu cm";
				case Enums.Units.CubicMillimeters:
					return "Cu mm";
				case Enums.Units.CubicMeters:
					return "Cu m";
				case Enums.Units.Liters:
					return "L";
				case Enums.Units.USGallons:
					return "Gal";
				case Enums.Units.Degrees:
					return "Deg";
				case Enums.Units.Radians:
					return "rad";
				case Enums.Units.Grads:
					return "grad";
			}
			return string.Empty;
		}

		private static double GetConversionFactor(Enums.Units unit, Enums.UnitClasses unitClass = Enums.UnitClasses.None)
		{
			switch (unit)
			{
				case Enums.Units.Default:
					return GetConversionFactor(GetDefaultUnit(unitClass));
				case Enums.Units.Inches:
					return 12;
				case Enums.Units.Feet:
					return 1;
				case Enums.Units.Millimeters:
					return 304.8;
				case Enums.Units.Centimeters:
					return 30.48;
				case Enums.Units.Meters:
					return 0.3048;
				case Enums.Units.Decimenters:
					return 3.048;
				case Enums.Units.SquareFeet:
					return 1;
				case Enums.Units.SquareInches:
					return 144;
				case Enums.Units.SquareMeters:
					return 0.092903;
				case Enums.Units.SquareCentimeters:
					return 929.0304;
				case Enums.Units.SquareMillimeters:
					return 92903.04;
				case Enums.Units.Acres:
					return 0.0000229568;
				case Enums.Units.Hectacres:
					return 0.0000092903;
				case Enums.Units.CubicYards:
					return 0.037037037;
				case Enums.Units.CubicFeet:
					return 1;
				case Enums.Units.CubicInches:
					return 1728;
				case Enums.Units.CubicCentimeters:
					return 28316.8466;
				case Enums.Units.CubicMillimeters:
					return 28316846.6;
				case Enums.Units.CubicMeters:
					return 0.0283168;
				case Enums.Units.Liters:
					return 28.3168;
				case Enums.Units.USGallons:
					return 7.48052;
				case Enums.Units.Degrees:
					return 1;
				case Enums.Units.Radians:
					return Math.PI / 180;
				case Enums.Units.Grads:
					return 400.0 / 360;
			}
			return 1;
		}
		
		[Localizable(false), NotNull]
		private static string FeetAndInches(double decimalFeet)
		{
			int feetPortion;
			string inchPortion;
			
			var signIsNegative = decimalFeet < 0;
			// Convert.ToInt32 rounds to the nearest integer, with halves going to the even one, so
			// this can land one foot past the value. The branch below steps it back toward zero.
			// For 2.75 it gives 3, corrected to 2, leaving 9 inches.
			var truncatedFeet = Convert.ToInt32(decimalFeet);
			// Values within 0.001 ft of a whole number print as whole feet with "0" inches: 4.0005
			// gives 4'-0".
			if (Math.Abs(Math.Abs(decimalFeet) - Math.Abs(truncatedFeet)) < 0.001)
			{
				feetPortion = truncatedFeet;
				inchPortion = "0";
			}
			else
			{
				if (Math.Abs(decimalFeet) - Math.Abs(truncatedFeet) < 0)
					feetPortion = signIsNegative ? truncatedFeet + 1 : truncatedFeet - 1;
				else
					feetPortion = truncatedFeet;
				inchPortion = FractionalInches((Math.Abs(decimalFeet) - Math.Abs(feetPortion)) * 12);
			}

			// FractionalInches can round up to a full 12 inches, so that is carried into the feet,
			// away from zero.
			// For 2.998 ft: 2 ft and 11.976 in, which rounds to "12" and prints as 3'-0".
			if (inchPortion == "12")
			{
				feetPortion += signIsNegative ? -1 : 1;
				inchPortion = "0";
			}

			// When the feet round to zero, the sign has nowhere to sit, so a minus is prepended:
			// -0.5 gives "-0'-6\"".
			return (signIsNegative && feetPortion == 0 && inchPortion != "0" ? "-" : "") + feetPortion + "'-" + inchPortion + "\"";
		}

		[Localizable(false), NotNull]
		private static string FractionalInches(double decimalInches)
		{
			var fraction = "";

			var intDecInch = (int) Math.Round(decimalInches, 0);
			if (Math.Abs(decimalInches - intDecInch) < 0.001)
				return intDecInch.ToString();

			// Takes the whole inches below the value, even when Math.Round rounded up.
			var intInch = decimalInches - intDecInch < 0 ? intDecInch - 1 : intDecInch;

			// A count of 0 matches no case and leaves the fraction empty: 6.002 gives "6". A count
			// of 16 carries into the whole inches: 6.98 gives 15.68, which rounds to 16 and
			// returns "7".
			switch (Convert.ToInt32((decimalInches - intInch) * 16))
			{
				case 1:
					fraction = "1/16";
					break;
				case 2:
					fraction = "1/8";
					break;
				case 3:
					fraction = "3/16";
					break;
				case 4:
					fraction = "1/4";
					break;
				case 5:
					fraction = "5/16";
					break;
				case 6:
					fraction = "3/8";
					break;
				case 7:
					fraction = "7/16";
					break;
				case 8:
					fraction = "1/2";
					break;
				case 9:
					fraction = "9/16";
					break;
				case 10:
					fraction = "5/8";
					break;
				case 11:
					fraction = "11/16";
					break;
				case 12:
					fraction = "3/4";
					break;
				case 13:
					fraction = "13/16";
					break;
				case 14:
					fraction = "7/8";
					break;
				case 15:
					fraction = "15/16";
					break;
				case 16:
					fraction = "";
					intInch++;
					break;
			}

			return fraction != "" ? intInch + " " + fraction : intInch.ToString();
		}

		[Localizable(false), NotNull]
		private static string Millimeters(double decimalFeet)
		{
			var metric = decimalFeet * 304.8;
			var millimeters = (int) Math.Round(metric, 0);
			return millimeters + "mm";
		}

		[Localizable(false)]
		private static bool GetDecimalInches([NotNull] string dimString, out double decimalInches)
		{
			if (dimString == null)
				throw new ArgumentNullException("dimString");

			var tempDimString = dimString.Trim();

			tempDimString = tempDimString.Replace("\"", "");
			if (tempDimString.Contains(" "))
			{
				if (!double.TryParse(tempDimString.Substring(0, tempDimString.IndexOf(" ", StringComparison.Ordinal)), NumberStyles.Any, CultureInfo.CurrentCulture, out decimalInches))
					return false;

				if (!ParseFraction(tempDimString.Substring(tempDimString.IndexOf(" ", StringComparison.Ordinal) + 1, tempDimString.Length - tempDimString.IndexOf(" ", StringComparison.Ordinal) - 1), out var fraction))
					return false;
				decimalInches += fraction;
				return true;
			}

			return double.TryParse(tempDimString, NumberStyles.Any, CultureInfo.CurrentCulture, out decimalInches);
		}

		[Localizable(false)]
		private static bool ParseFraction([NotNull] string fraction, out double decimalInches)
		{
			if (fraction == null)
				throw new ArgumentNullException("fraction");

			var tempFraction = fraction.Trim();
			decimalInches = -1;

			if (tempFraction.Contains("\""))
				tempFraction = tempFraction.Replace("\"", "");

			if (!tempFraction.Contains("/"))
				return false;

			var strNumerator = tempFraction.Substring(0, tempFraction.IndexOf("/", StringComparison.Ordinal));
			var strDenominator = tempFraction.Substring(tempFraction.IndexOf("/", StringComparison.Ordinal) + 1, tempFraction.Length - tempFraction.IndexOf("/", StringComparison.Ordinal) - 1);

			if (!double.TryParse(strNumerator, NumberStyles.Any, CultureInfo.CurrentCulture, out var numerator))
				return false;
			if (!double.TryParse(strDenominator, NumberStyles.Any, CultureInfo.CurrentCulture, out var denominator))
				return false;

			decimalInches = numerator / denominator;
			return true;
		}
	}
}
