/*
 * Maps this add-in's enumerations to text in three ways. GetDisplayValue sends a boxed enum to a
 * helper for its type, and the helper returns a localized label from CobieResources or
 * CommonResources. GetSpreadsheetHeader and GetSpreadsheetTabName give the fixed names written
 * into spreadsheet files, and GetColumnType turns a header read from a file back into a
 * ColumnTypes value. Many of the nested enums give extra names to an existing number, so a switch
 * case on a base member also serves all of its alias names. Values with no case fall back to an
 * error text, a generic label or the enum's own name.
 */
using System;
using System.ComponentModel;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.COBie.API
{
	/// <summary>
	/// The class is static and not nested, as C# requires of a class that holds an extension method
	/// such as GetDisplayValue; callers reach the enums as Enums.ColumnTypes and so on.
	/// </summary>
	public static class Enums
	{
		#region Public Methods

		/// <summary>
		/// This is an extension on object, so it can be called on any value. Each case matches only
		/// its exact enum type and passes the unboxed value to the matching helper. Order does not
		/// matter because no value can be of two enum types.
		/// </summary>
		public static string GetDisplayValue(this object convEnum)
		{
			switch (convEnum)
			{
				case LinearUnit enu:
					return GetDisplayLinear(enu);
				case AreaUnit enu:
					return GetDisplayArea(enu);
				case VolumeUnit enu:
					return GetDisplayVolume(enu);
				case CurrencyUnit enu:
					return GetDisplayCurrency(enu);
				case MeasurementStandards enu:
					return GetDisplayMeasurement(enu);
				case PriorityOptions enu:
					return GetDisplayPriority(enu);
				case NameFields enu:
					return GetDisplayNameField(enu);
				case ImportMode enu:
					return GetDisplayImportMode(enu);
				case SystemCategoryOptions enu:
					return GetDisplaySystemCategory(enu);
				case CobieSheets enu:
					return GetDisplaySheet(enu);
				case ColumnTypes enu:
					return GetDisplayColumn(enu);
				case DataTypes enu:
					return GetDisplayDataType(enu);
			}
			// Reached by every other type, including the enums here that have no helper, such as
			// UnitTypes, FieldSettings or IDStyle: FieldSettings.All gives
			// SharedData.ExpandByCapitals("All"). A null argument matches no case, and this
			// ToString call then throws NullReferenceException.
			return SharedData.ExpandByCapitals(convEnum.ToString());
		}

		/// <summary>
		/// Return string that will be entered on file as a column header.
		/// </summary>
		/// <param name="column">Column to produce a header</param>
		/// <param name="isFacilitySheet">false (default): header shall contain suffix. true: header for Facility sheet required.</param>
		/// <returns>Full string for header of given column.</returns>
		[Localizable(false)]
		public static string GetSpreadsheetHeader(ColumnTypes column, bool isFacilitySheet = false)
		{
			// Most columns use their enum name as the header, and only the cases below differ.
			// Unset and None have no header and return the shared error text rather than throwing.
			// The Localizable(false) attribute marks this method's literal strings as not meant
			// for translation, because they are file format names.
			switch (column)
			{
				case ColumnTypes.Unset:
				case ColumnTypes.None:
					return CommonResources.DefaultText_Error;
				// ExternalId shares its number with ExtIdentifier and ExternalIDReference, so it
				// gets an explicit header here rather than whatever name ToString would give.
				case ColumnTypes.ExternalId:
					return "ExtIdentifier";
				case ColumnTypes.Floor:
					return "FloorName"; // must be same as Level.Name, but for this purposes we avoid needing to know exact level name used.
				// GetColumnType's switch reverses these five renamings, and none of the five
				// header names is a ColumnTypes member name. For example, FirstName is written as
				// "GivenName" and read back as FirstName.
				case ColumnTypes.FirstName:
					return "GivenName";
				case ColumnTypes.LastName:
					return "FamilyName";
				case ColumnTypes.PoBox:
					return "PostalBox";
				case ColumnTypes.State:
					return "StateRegion";
				case ColumnTypes.Zip:
					return "PostalCode";
				// The Facility sheet alone renames this column. ExtSystem with isFacilitySheet
				// true gives "ExternalSystem"; with false, the break leads to ToString and gives
				// "ExtSystem", which GetColumnType parses directly.
				case ColumnTypes.ExtSystem:
					if (isFacilitySheet)
					{
						return "ExternalSystem";
					}
					break;
			}
			// Used for every other column and for ExtSystem off the Facility sheet; for example,
			// GrossArea gives "GrossArea". Renaming a ColumnTypes member therefore changes the
			// header written to files.
			return column.ToString();
		}
		/// <summary>
		/// Return value from enum based on its .ToString presence.
		/// </summary>
		/// <param name="header">Header text obtained from data file.</param>
		public static ColumnTypes? GetColumnType(string header)
		{
			// A null or empty header yields null, not Unset, so a missing header is not mistaken
			// for a real value.
			if (string.IsNullOrEmpty(header))
			{
				return null;
			}
			// Enum.IsDefined with a string compares member names exactly and case-sensitively,
			// alias names included, and does not accept numbers. "Name" parses to Name, while
			// "name", " Name" or "12" fail here, miss the switch and end as null.
			if (Enum.IsDefined(typeof(ColumnTypes), header))
			{
				return (ColumnTypes)Enum.Parse(typeof(ColumnTypes), header);
			}
			else
			{
				// Only a header that is not a ColumnTypes name gets here. The cases map the
				// renamed headers that GetSpreadsheetHeader writes back to their columns; for
				// example, "PostalCode" becomes Zip.
				switch (header)
				{
					//handle special header cases
					case "ExtIdentifier":
						return ColumnTypes.ExternalId;
					case "ExternalSystem":
						return ColumnTypes.ExtSystem;
					case "FloorName":
						return ColumnTypes.Floor;
					case "GivenName":
						return ColumnTypes.FirstName;
					case "FamilyName":
						return ColumnTypes.LastName;
					case "PostalBox":
						return ColumnTypes.PoBox;
					case "StateRegion":
						return ColumnTypes.State;
					case "PostalCode":
						return ColumnTypes.Zip;
				}
			}
			// Any other text, including wrong case or surrounding spaces, gives null, and the
			// caller decides what an unknown header means.
			return null;
		}
		/// <summary>
		/// Return tab name to match with sheet provided by Enum.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public static string GetSpreadsheetTabName(CobieSheets sheetType)
		{
			// Only the ten real sheets have tabs. The tab text is the member name, and that name
			// is definite because no two CobieSheets members share a number; for example, Space
			// gives "Space".
			switch (sheetType)
			{
				case CobieSheets.Attribute:
				case CobieSheets.Contact:
				case CobieSheets.Coordinate:
				case CobieSheets.Facility:
				case CobieSheets.Floor:
				case CobieSheets.Type:
				case CobieSheets.Component:
				case CobieSheets.Space:
				case CobieSheets.System:
				case CobieSheets.Zone:
					return sheetType.ToString();
				// Unset, None, All and any number cast to CobieSheets outside 3–12 end here. The
				// exception's ActualValue holds the rejected value, and the null message leaves
				// the default text.
				default:
					throw new ArgumentOutOfRangeException(nameof(sheetType), sheetType, null);
			}
		}

		#endregion Public Methods

		#region Private Helper Methods
		/// <summary>
		/// Return a localized string to name linear unit per given enum.
		/// </summary>
		private static string GetDisplayLinear(LinearUnit un)
		{
			// Default also covers ModelUnits and projectUnit, and mm covers MM, Millimeter and
			// millimeter, because aliases share their target's number; LinearUnit.Millimeter
			// therefore shows the millimetre label.
			switch (un)
			{
				case LinearUnit.Default:
					return CobieResources.Label_Unit_Default;
				case LinearUnit.Foot:
					return CobieResources.Label_Unit_Linear_Foot;
				case LinearUnit.Inch:
					return CobieResources.Label_Unit_Linear_Inch;
				case LinearUnit.meter:
					return CobieResources.Label_Unit_Linear_Meter;
				case LinearUnit.mm:
					return CobieResources.Label_Unit_Linear_Millimeter;
				// Cases cover all five defined numbers 0–4, so only a cast number such as
				// (LinearUnit)9 reaches the error text.
				default:
					return CommonResources.DefaultText_Error;
			}
		}
		/// <summary>
		/// Return a localized string to name area unit per given enum.
		/// </summary>
		private static string GetDisplayArea(AreaUnit un)
		{
			// The five cases cover values 0–4. Aliases such as SquareFoot, mailes or hectares land
			// on their targets' labels, so hectares shows the SqKm label.
			switch (un)
			{
				case AreaUnit.Default:
					return CobieResources.Label_Unit_Default;
				case AreaUnit.SqFt:
					return CobieResources.Label_Unit_Area_SqFt;
				case AreaUnit.SqKm:
					return CobieResources.Label_Unit_Area_SqKm;
				case AreaUnit.SqMeter:
					return CobieResources.Label_Unit_Area_SqM;
				case AreaUnit.SqMi:
					return CobieResources.Label_Unit_Area_SqMile;
				default:
					return CommonResources.DefaultText_Error;
			}
		}
		/// <summary>
		/// Return a localized string to name volume unit per given enum.
		/// </summary>
		private static string GetDisplayVolume(VolumeUnit un)
		{
			// Values 0–2 each have a case; CubicFoot and cubicFeet show the CubicFeet label, and
			// CubicMetre and cubicMeters show the CubicMeter one.
			switch (un)
			{
				case VolumeUnit.CubicFeet:
					return CobieResources.Label_Unit_Volume_CuFt;
				case VolumeUnit.CubicMeter:
					return CobieResources.Label_Unit_Volume_CuMeter;
				case VolumeUnit.Default:
					return CobieResources.Label_Unit_Default;
				default:
					return CommonResources.DefaultText_Error;
			}
		}
		/// <summary>
		/// Return a localized string to name currency unit per given enum.
		/// </summary>
		private static string GetDisplayCurrency(CurrencyUnit un)
		{
			// Dollar, Euro and Pound take 1–3 implicitly after Default = 0, so these four cases
			// cover every defined value.
			switch (un)
			{
				case CurrencyUnit.Default:
					return CobieResources.Label_Unit_Default;
				case CurrencyUnit.Dollar:
					return CobieResources.Label_Unit_Currency_Dollar;
				case CurrencyUnit.Euro:
					return CobieResources.Label_Unit_Currency_Euro;
				case CurrencyUnit.Pound:
					return CobieResources.Label_Unit_Currency_Pound;
				default:
					return CommonResources.DefaultText_Error;
			}
		}
		/// <summary>
		/// Return a localized string to name measurement per given enum.
		/// </summary>
		private static string GetDisplayMeasurement(MeasurementStandards ms)
		{
			// Other (10), its alias OverrideStandard and any cast number outside 0–9 share the
			// Other label, so this helper never returns the error text.
			switch (ms)
			{
				case MeasurementStandards.RevitDefault:
					return CobieResources.Label_Unit_MeasurementStandard_RevitDefault;
				case MeasurementStandards.ASTM:
					return CobieResources.Label_Unit_MeasurementStandard_AstmE1836;
				case MeasurementStandards.BOMAGross:
					return CobieResources.Label_Unit_MeasurementStandard_BomaGross;
				case MeasurementStandards.BOMAIndustrial:
					return CobieResources.Label_Unit_MeasurementStandard_BomaIndistrial;
				case MeasurementStandards.BOMAMixed:
					return CobieResources.Label_Unit_MeasurementStandard_BomaMixedUse;
				case MeasurementStandards.BOMAmuResidential:
					return CobieResources.Label_Unit_MeasurementStandard_BomaMultiUnitResidential;
				case MeasurementStandards.BOMAOffice:
					return CobieResources.Label_Unit_MeasurementStandard_BomaOffice;
				case MeasurementStandards.BOMARetail:
					return CobieResources.Label_Unit_MeasurementStandard_BomaRetail;
				case MeasurementStandards.GWCAR:
					return CobieResources.Label_Unit_MeasurementStandard_Gwcar;
				case MeasurementStandards.IFMA:
					return CobieResources.Label_Unit_MeasurementStandard_IfmaE1836;
				default:
					return CobieResources.Label_Other;
			}
		}
		/// <summary>
		/// Return a localized string to name priority per given enum.
		/// </summary>
		private static string GetDisplayPriority(PriorityOptions p)
		{
			// Short export names such as EC or UCEF share numbers with the long members, so they
			// get the same labels. Unset (11) has no case and is shown as
			// SharedData.ExpandByCapitals("Unset").
			switch (p)
			{
				case PriorityOptions.AssemblyCode_Uniformat:
					return CobieResources.Label_Priority_Uniformat;
				case PriorityOptions.StandardizedDataMasterformat:
					return CobieResources.Label_Priority_CmMasterformat;
				case PriorityOptions.StandardizedDataOC21:
					return CobieResources.Label_Priority_CmOc21;
				case PriorityOptions.StandardizedDataOC22:
					return CobieResources.Label_Priority_CmOc22;
				case PriorityOptions.StandardizedDataOC23:
					return CobieResources.Label_Priority_CmOc23;
				case PriorityOptions.StandardizedDataUniformat:
					return CobieResources.Label_Priority_CmUniformat;
				case PriorityOptions.Keynote:
					return CobieResources.Label_Priority_Keynote;
				case PriorityOptions.OmniClass:
					return CobieResources.Label_Priority_RevitOc;
				case PriorityOptions.NA:
					return CobieResources.DefaultText_NA;
				case PriorityOptions.UniclassPr:
					return CobieResources.Label_Priority_CmUniclassPr;
				case PriorityOptions.UniclassEf:
					return CobieResources.Label_Priority_CmUniclassEf;
				default:
					return SharedData.ExpandByCapitals(p.ToString());
			}
		}
		/// <summary>
		/// Return a localized string to name system category per given enum.
		/// </summary>
		private static string GetDisplaySystemCategory(SystemCategoryOptions sc)
		{
			// CMOmniClass21 and CMUniFormat reuse the Priority labels, so both option lists show
			// the same text for those codes. OC21, UN, USS, N and CategoryNamesOnly reach their
			// targets' cases.
			switch (sc)
			{
				case SystemCategoryOptions.CMOmniClass21:
					return CobieResources.Label_Priority_CmOc21;
				case SystemCategoryOptions.CMUniclassSs:
					return CobieResources.Label_SystemCategory_CmUniclassSs;
				case SystemCategoryOptions.CMUniFormat:
					return CobieResources.Label_Priority_CmUniformat;
				case SystemCategoryOptions.LeaveBlank:
					return CobieResources.Label_SystemCategory_Blank;
				// Unset (4) and ByClassification (5) have no case and show the error text.
				default:
					return CommonResources.DefaultText_Error;
			}
		}
		/// <summary>
		/// Return a localized string to name name-field per given enum.
		/// </summary>
		private static string GetDisplayNameField(NameFields fld)
		{
			// NameFields numbers are explicit, so every alias, for example RoomNumber, Model or
			// Parameter, reaches its target's case here.
			switch (fld)
			{
				case NameFields.GUID:
					// GUID is shown literally, without localization (ToString could give an alias).
					return nameof(NameFields.GUID);
				case NameFields.NA:
					return CobieResources.DefaultText_NotUsed;
				case NameFields.Number:
					return CommonResources.Label_Number;
				case NameFields.Name:
					return CommonResources.Label_Name;
				case NameFields.Level:
					return CommonResources.Label_Level;
				case NameFields.Family:
					return CommonResources.Label_Family;
				// The Type field uses the Type sheet name as its label rather than a label of its
				// own.
				case NameFields.Type:
					return CobieResources.SheetName_Type;
				case NameFields.TypeMark:
					return CobieResources.Label_TypeMark;
				case NameFields.TypeDescription:
					return CobieResources.Label_TypeDescription;
				case NameFields.SystemName:
					return CobieResources.Label_SystemName;
				case NameFields.SystemClassification:
					return CobieResources.Label_SystemClassification;
				case NameFields.SystemType:
					return CobieResources.Label_SystemType;
				case NameFields.Mark:
					return CobieResources.Label_Mark;
				case NameFields.ElementId:
					return CommonResources.Label_ElementId;
				case NameFields.RevitCategory:
					return CobieResources.Label_RevitCategory;
				case NameFields.Manual:
					return CobieResources.Label_Manual;
				case NameFields.Custom:
					return CobieResources.Label_Custom;
				// Only FileName, Manufacturer and cast numbers get here. Neither named member has
				// an alias, so FileName gives SharedData.ExpandByCapitals("FileName").
				default:
					return SharedData.ExpandByCapitals(fld.ToString());
			}
		}
		/// <summary>
		/// Return a localized string to name import mode per given enum.
		/// </summary>
		private static string GetDisplayImportMode(ImportMode md)
		{
			// The three defined values all have labels. Only a cast number such as (ImportMode)7
			// reaches the default, which passes "7" to ExpandByCapitals because ToString of an
			// undefined enum value gives its digits.
			switch (md)
			{
				case ImportMode.AddIgnore:
					return CobieResources.Label_ImportModes_MergeIgnore;
				case ImportMode.AddOverwrite:
					return CobieResources.Label_ImportModes_MergeOverwrite;
				case ImportMode.Replace:
					return CobieResources.Label_ImportModes_Replace;
				default:
					return SharedData.ExpandByCapitals(md.ToString());
			}
		}
		/// <summary>
		/// Return a localized string to name COBie sheet per given enum.
		/// </summary>
		private static string GetDisplaySheet(CobieSheets sheet)
		{
			// None shows a dash, while Unset has no case and shows its name "Unset". The ten
			// sheets get localized names here, while GetSpreadsheetTabName writes the member names
			// to the file.
			switch (sheet)
			{
				case CobieSheets.None:
					return "-";
				case CobieSheets.All:
					return CobieResources.Label_All;
				case CobieSheets.Attribute:
					return CobieResources.SheetName_Attribute;
				case CobieSheets.Contact:
					return CobieResources.SheetName_Contact;
				case CobieSheets.Coordinate:
					return CobieResources.SheetName_Coordinate;
				case CobieSheets.Facility:
					return CobieResources.SheetName_Facility;
				case CobieSheets.Floor:
					return CobieResources.SheetName_Floor;
				case CobieSheets.Type:
					return CobieResources.SheetName_Type;
				case CobieSheets.Component:
					return CobieResources.SheetName_Component;
				case CobieSheets.Space:
					return CobieResources.SheetName_Space;
				case CobieSheets.System:
					return CobieResources.SheetName_System;
				case CobieSheets.Zone:
					return CobieResources.SheetName_Zone;
				default:
					return sheet.ToString();
			}
		}
		/// <summary>
		/// Return a localized string to name column per given enum.
		/// </summary>
		private static string GetDisplayColumn(ColumnTypes column)
		{
			// None shows a dash, as in GetDisplaySheet. Unset and the members from SheetName to
			// SpaceNames have no case, so ToString shows them untranslated.
			switch (column)
			{
				case ColumnTypes.None:
					return "-";
				case ColumnTypes.CreatedBy:
					return CobieResources.ColumnName_CratedBy;
				case ColumnTypes.CreatedOn:
					return CobieResources.ColumnName_CreatedOn;
				// This case also serves ExtIdentifier and ExternalIDReference, which share
				// ExternalId's number.
				case ColumnTypes.ExternalId:
					return CobieResources.ColumnName_ExternalId;
				case ColumnTypes.Name:
					return CobieResources.ColumnName_Name;
				case ColumnTypes.ProjectName:
					return CobieResources.ColumnName_ProjectName; 
				case ColumnTypes.Elevation:
					return CobieResources.ColumnName_Elevation;
				case ColumnTypes.GrossArea:
					return CobieResources.ColumnName_GrossArea;
				case ColumnTypes.NetArea:
					return CobieResources.ColumnName_NetArea;
				case ColumnTypes.Category:
					return CobieResources.ColumnName_Category;
				case ColumnTypes.Description:
					return CobieResources.ColumnName_Description;
				case ColumnTypes.Manufacturer:
					return CobieResources.ColumnName_Manufacturer;
				case ColumnTypes.ModelNumber:
					return CobieResources.ColumnName_ModelNumber;
				case ColumnTypes.ReplacementCost:
					return CobieResources.ColumnName_ReplacementCost;
				case ColumnTypes.Floor:
					return CobieResources.ColumnName_Floor;
				case ColumnTypes.FirstName:
					return CobieResources.ColumnName_FirstName;
				case ColumnTypes.LastName:
					return CobieResources.ColumnName_LastName;
				case ColumnTypes.OrganizationCode:
					return CobieResources.ColumnName_OrganizationCode;
				case ColumnTypes.PoBox:
					return CobieResources.ColumnName_PoBox;
				case ColumnTypes.State:
					return CobieResources.ColumnName_State;
				case ColumnTypes.Zip:
					return CobieResources.ColumnName_Zip;
				case ColumnTypes.Space:
					return CobieResources.ColumnName_Space;
				case ColumnTypes.Email:
					return CobieResources.ColumnName_Email;
				case ColumnTypes.Company:
					return CobieResources.ColumnName_Company;
				case ColumnTypes.Department:
					return CobieResources.ColumnName_Department;
				case ColumnTypes.Phone:
					return CobieResources.ColumnName_Phone;
				case ColumnTypes.Street:
					return CobieResources.ColumnName_Street;
				case ColumnTypes.Town:
					return CobieResources.ColumnName_Town;
				case ColumnTypes.Country:
					return CobieResources.ColumnName_Country;
				case ColumnTypes.Area:
					return CobieResources.ColumnName_Area;
				case ColumnTypes.AssetIdentifier:
					return CobieResources.ColumnName_AssetIdentifier;
				case ColumnTypes.BarCode:
					return CobieResources.ColumnName_BarCode;
				case ColumnTypes.InstallationDate:
					return CobieResources.ColumnName_InstallationDate;
				case ColumnTypes.Length:
					return CobieResources.ColumnName_Length;
				case ColumnTypes.SerialNumber:
					return CobieResources.ColumnName_SerialNumber;
				case ColumnTypes.TagNumber:
					return CobieResources.ColumnName_TagNumber;
				case ColumnTypes.WarrantyStartDate:
					return CobieResources.ColumnName_WarrantyStartDate;
				case ColumnTypes.AreaMeasurement:
					return CobieResources.ColumnName_AreaMeasurement;
				case ColumnTypes.AreaUnits:
					return CobieResources.ColumnName_AreaUnits;
				case ColumnTypes.CurrencyUnit:
					return CobieResources.ColumnName_CurrencyUnit;
				case ColumnTypes.LinearUnits:
					return CobieResources.ColumnName_LinearUnits;
				case ColumnTypes.Phase:
					return CobieResources.ColumnName_Phase;
				case ColumnTypes.ProjectDescription:
					return CobieResources.ColumnName_ProjectDescription;
				case ColumnTypes.SiteDescription:
					return CobieResources.ColumnName_SiteDescription;
				case ColumnTypes.SiteName:
					return CobieResources.ColumnName_SiteName;
				case ColumnTypes.VolumeUnits:
					return CobieResources.ColumnName_VolumeUnits;
				case ColumnTypes.Height:
					return CobieResources.ColumnName_Height;
				case ColumnTypes.RoomTag:
					return CobieResources.ColumnName_RoomTag;
				case ColumnTypes.UsableHeight:
					return CobieResources.ColumnName_UsableHeight;
				case ColumnTypes.AccessibilityPerformance:
					return CobieResources.ColumnName_AccessibilityPerformance;
				case ColumnTypes.AssetType:
					return CobieResources.ColumnName_AssetType;
				case ColumnTypes.CodePerformance:
					return CobieResources.ColumnName_CodePerformance;
				case ColumnTypes.Color:
					return CobieResources.ColumnName_Color;
				case ColumnTypes.Constituents:
					return CobieResources.ColumnName_Consituents;
				case ColumnTypes.DurationUnit:
					return CobieResources.ColumnName_DurationUnit;
				case ColumnTypes.ExpectedLife:
					return CobieResources.ColumnName_ExpectedLife;
				case ColumnTypes.Features:
					return CobieResources.ColumnName_Features;
				case ColumnTypes.Finish:
					return CobieResources.ColumnName_Finish;
				case ColumnTypes.Grade:
					return CobieResources.ColumnName_Grade;
				case ColumnTypes.Material:
					return CobieResources.ColumnName_Material;
				case ColumnTypes.ModelReference:
					return CobieResources.ColumnName_ModelReference;
				case ColumnTypes.NominalHeight:
					return CobieResources.ColumnName_NominalHeight;
				case ColumnTypes.NominalLength:
					return CobieResources.ColumnName_NominalLength;
				case ColumnTypes.NominalWidth:
					return CobieResources.ColumnName_NominalWidth;
				case ColumnTypes.Shape:
					return CobieResources.ColumnName_Shape;
				case ColumnTypes.Size:
					return CobieResources.ColumnName_Size;
				case ColumnTypes.SustainabilityPerformance:
					return CobieResources.ColumnName_SustainabilityPerformance;
				case ColumnTypes.WarrantyDescription:
					return CobieResources.ColumnName_WarrantyDescription;
				case ColumnTypes.WarrantyDurationLabor:
					return CobieResources.ColumnName_WarrantyDurationLabor;
				case ColumnTypes.WarrantyDurationParts:
					return CobieResources.ColumnName_WarrantyDurationParts;
				case ColumnTypes.WarrantyDurationUnit:
					return CobieResources.ColumnName_WarrantyDurationUnit;
				case ColumnTypes.WarrantyGuarantorLabor:
					return CobieResources.ColumnName_WarrantyGuarantorLabor;
				case ColumnTypes.WarrantyGuarantorParts:
					return CobieResources.ColumnName_WarrantyGuarantorParts;
				default:
					return column.ToString();
			}
		}
		/// <summary>
		/// Return a localized string to name data type per given enum.
		/// </summary>
		private static string GetDisplayDataType(DataTypes dt)
		{
			// Unknown, YesNo and Text are the only defined values, so the default sees only cast
			// numbers and shows them as digits.
			switch (dt)
			{
				case DataTypes.Unknown:
					return CommonResources.DefaultText_Unknown;
				case DataTypes.YesNo:
					return CobieResources.Label_DataType_YesNo;
				case DataTypes.Text:
					return CobieResources.Label_DataType_Text;
				default:
					return dt.ToString();
			}
		}
		#endregion Private Helper Methods

		#region Enumerations
		/// <summary>
		/// Unit types used for export
		/// </summary>
		public enum UnitTypes
		{
			/// <summary>
			/// Linear to Currency are 0–3. The alias names let Enum.Parse accept either spelling,
			/// so "linear" and "Linear" both give 0.
			/// </summary>
			Linear, Area, Volume, Currency,
			// Other names that callers use for the same values.
			LinearUnit = Linear,
			linear = Linear,
			area = Area,
			volume = Volume,
			currency = Currency,
		}

		/// <summary>
		/// FieldSettings has no display helper, so GetDisplayValue shows its name through
		/// ExpandByCapitals. SetIfBlank and SetIfUnSetOnly are both Blank (0).
		/// </summary>
		public enum FieldSettings
		{
			Blank, All, None,
			// Blank sets only fields that are unset, All sets every field, None leaves them.
			SetIfBlank = Blank,
			SetIfUnSetOnly = Blank,
			SetAlways = All,
			Ignore = None,
		}
		/// <summary>
		/// AsDelimitedList is 0 and AsUniqueLines is 1. SameLine and DifferentLine only give them
		/// second names.
		/// </summary>
		public enum ListOptions
		{
			AsDelimitedList, AsUniqueLines,
			SameLine = AsDelimitedList,
			DifferentLine = AsUniqueLines,
		}
		/// <summary>
		/// Numbers are explicit, so moving or adding members does not change the existing values
		/// GetDisplayLinear switches on. Default is 0, so an unset field of this type reads as
		/// Default.
		/// </summary>
		public enum LinearUnit
		{
			Default = 0, Inch = 1, Foot = 2, mm = 3, meter = 4,
			ModelUnits = Default,
			projectUnit = Default,
			inches = Inch,
			feet = Foot,
			MM = mm,
			Millimeter = mm,
			millimeter = mm,
			Meter = meter,
		}
		/// <summary>
		/// Explicit values 0–4. Note that SqMi is 2 and SqMeter 3, so numeric order does not follow
		/// the unit system.
		/// </summary>
		public enum AreaUnit
		{
			Default = 0, SqFt = 1, SqMi = 2, SqMeter = 3, SqKm = 4,
			ModelUnits = Default,
			projectUnit = Default,
			SquareFoot = SqFt,
			squareFeet = SqFt,
			SquareMile = SqMi,
			mailes = SqMi,
			SquareMeter = SqMeter,
			squareMeters = SqMeter,
			SquareKilometer = SqKm,
			// The export's "hectares" converts to square kilometres (square metres / 1,000,000).
			hectares = SqKm,
		}
		/// <summary>
		/// Explicit values 0–2, with four spellings that point to CubicFeet and CubicMeter.
		/// </summary>
		public enum VolumeUnit
		{
			Default = 0, CubicFeet = 1, CubicMeter = 2,
			ModelUnits = Default,
			projectUnit = Default,
			CubicFoot = CubicFeet,
			cubicFeet = CubicFeet,
			CubicMetre = CubicMeter,
			cubicMeters = CubicMeter,
		}
		/// <summary>
		/// Default is 0; Dollar, Euro and Pound follow as 1, 2 and 3.
		/// </summary>
		public enum CurrencyUnit { Default = 0, Dollar, Euro, Pound, }
		/// <summary>
		/// Values run implicitly from RevitDefault = 0 to Other = 10, so inserting a member before
		/// the end shifts every later number. OverrideStandard equals Other.
		/// </summary>
		public enum MeasurementStandards
		{
			RevitDefault, ASTM, BOMAGross, BOMAIndustrial, BOMAMixed, BOMAmuResidential, BOMAOffice, BOMARetail, GWCAR, IFMA, Other,
			OverrideStandard = Other,
		}
		/// <summary>
		/// The base members run 0–11, ending with Unset, which has no alias. Each short code names
		/// the same number as the long member it follows.
		/// </summary>
		public enum PriorityOptions
		{
			AssemblyCode_Uniformat, StandardizedDataUniformat, StandardizedDataOC21, StandardizedDataMasterformat, StandardizedDataOC22, OmniClass, StandardizedDataOC23, UniclassPr, UniclassEf, Keynote, NA, Unset,
			// The short names of the export code.
			EC = AssemblyCode_Uniformat,
			UN = StandardizedDataUniformat,
			OC21 = StandardizedDataOC21,
			MF = StandardizedDataMasterformat,
			OC22 = StandardizedDataOC22,
			SC = OmniClass,
			OC23 = StandardizedDataOC23,
			UC = UniclassPr,
			UCEF = UniclassEf,
			CA = Keynote,
			DisabledString = NA,
		}
		/// <summary>
		/// Instance is 0, Type 1 and Both 2.
		/// </summary>
		public enum Hierarchy { Instance, Type, Both, }
		public enum RoomOption { All, Rooms, Spaces, }
		/// <summary>
		/// Three base values 0–2. All five aliases reuse them, three of them Mapped.
		/// </summary>
		public enum IDStyle
		{
			RevitId, GlobalId, Mapped,
			// Mapped ids are numbered by the user (the external identifier parameter, an IFC GUID).
			ElementId = RevitId,
			UniqueId = GlobalId,
			Parameter = Mapped,
			Numbered = Mapped,
			IFCGloballyUniqueID = Mapped,
		}
		/// <summary>
		/// Numbers are explicit and grouped: 101–103, 201–204, 301–303, 401 and 501–502, with 0–5
		/// for the rest. Each number belongs to one base member, so casting a stored number back
		/// always gives one definite case in GetDisplayNameField.
		/// </summary>
		public enum NameFields
		{
			NA = 0,
			Number = 101,
			Name = 102,
			Level = 103,
			Family = 201,
			Type = 202,
			TypeMark = 203,
			TypeDescription = 204,
			SystemName = 301,
			SystemClassification = 302,
			SystemType = 303,
			Mark = 401,
			ElementId = 1,
			GUID = 2,
			RevitCategory = 3,
			Manual = 4,
			Custom = 5,
			// The family file name and the manufacturer, which family setup names types by.
			FileName = 501,
			Manufacturer = 502,
			// Other names that callers use for the same values.
			FamilyAndType = Family,
			FamilyName = Type,
			GlobalId = GUID,
			Levels = Level,
			manual_input = Manual,
			PartNumber = Mark,
			RoomAndSpace = Name,
			RoomNumber = Number,
			SpaceAndName = RevitCategory,
			Category = RevitCategory,
			SystemAbbriviation = SystemClassification,
			WorksheetParameter = Custom,
			Parameter = Custom,
			Description = TypeDescription,
			Model = TypeMark,
		}
		/// <summary>
		/// Base values run 0–5. N and CategoryNamesOnly are both LeaveBlank (3), and Unset and
		/// ByClassification have no alias.
		/// </summary>
		public enum SystemCategoryOptions
		{
			CMOmniClass21, CMUniFormat, CMUniclassSs, LeaveBlank, Unset, ByClassification,
			OC21 = CMOmniClass21,
			UN = CMUniFormat,
			USS = CMUniclassSs,
			N = LeaveBlank,
			CategoryNamesOnly = LeaveBlank,
		}
		/// <summary>
		/// Values are implicit, starting at Unset = 0, so inserting a member before the end shifts
		/// every later number; the aliases at the bottom take their targets' numbers. Member names
		/// double as file headers through GetSpreadsheetHeader and GetColumnType, so renaming one
		/// changes what is written and what is recognised when read.
		/// </summary>
		public enum ColumnTypes
		{
			Unset,
			None,
			CreatedBy,
			CreatedOn,
			Email,
			Company,
			Department,
			Phone,
			Street,
			Town,
			Country,
			ExternalId,
			Name,
			ProjectName,
			Elevation,
			GrossArea,
			NetArea,
			Category,
			Description,
			Manufacturer,
			ModelNumber,
			ReplacementCost,
			Floor,
			Space,
			FirstName,
			LastName,
			OrganizationCode,
			PoBox,
			State,
			Zip,
			Area,
			AssetIdentifier,
			BarCode,
			InstallationDate,
			Length,
			SerialNumber,
			TagNumber,
			WarrantyStartDate,
			AreaMeasurement,
			AreaUnits,
			CurrencyUnit,
			LinearUnits,
			Phase,
			ProjectDescription,
			SiteDescription,
			SiteName,
			VolumeUnits,
			Height,
			RoomTag,
			UsableHeight,
			AccessibilityPerformance,
			AssetType,
			CodePerformance,
			Color,
			Constituents,
			DurationUnit,
			ExpectedLife,
			Features,
			Finish,
			Grade,
			Material,
			ModelReference,
			NominalHeight,
			NominalLength,
			NominalWidth,
			Shape,
			Size,
			SustainabilityPerformance,
			WarrantyDescription,
			WarrantyDurationLabor,
			WarrantyDurationParts,
			WarrantyDurationUnit,
			WarrantyGuarantorLabor,
			WarrantyGuarantorParts,
			SheetName,
			RowName,
			ExtSystem,
			ExtObject,
			ElevationalRotation,
			YawRotation,
			CoordinateXAxis,
			CoordinateYAxis,
			CoordinateZAxis,
			ClockwiseRotation,
			Value,
			Unit,
			AllowedValues,
			ExternalProjectObject,
			ExternalProjectIdentifier,
			ExternalSiteObject,
			ExternalSiteIdentifier,
			ExternalFacilityObject,
			ExternalFacilityIdentifier,
			FloorName,
			ComponentNames,
			TypeName,
			SpaceNames,
			// Other names that callers use for the same values. A header is read by its value, but
			// ToString of these values may give either name.
			ExtIdentifier = ExternalId,
			ExternalIDReference = ExternalId,
			CoordinateX = CoordinateXAxis,
			CoordinateY = CoordinateYAxis,
			CoordinateZ = CoordinateZAxis,

		}

		public enum DataTypes { Unknown, YesNo, Text, }

		/// <summary>
		/// Extension is 0, Toolkit 1 and Custom 2. COBie and COBieParam both name Extension, and
		/// RevitParametersOnly names Custom.
		/// </summary>
		public enum ParameterSystems
		{
			Extension, Toolkit, Custom,
			COBie = Extension,
			COBieParam = Extension,
			ToolkitParam = Toolkit,
			RevitParametersOnly = Custom,
		}
		/// <summary>
		/// Replace is 0, so a default-initialised ImportMode field is Replace until set.
		/// </summary>
		public enum ImportMode { Replace, AddIgnore, AddOverwrite, }
		/// <summary>
		/// Type 0, Instance 1, Both 2, None 3, Other 4, all implicit.
		/// </summary>
		public enum UnitAppliedTo { Type, Instance, Both, None, Other, }
		public enum ParameterTypes { Type, Instance, }
		/// <summary>
		/// Floor 0 through Types 10, implicit. The plural and alternative names reuse Floor,
		/// Component, Ducts, Circuits and SwitchSystems.
		/// </summary>
		public enum ScheduleTypes
		{
			Floor, Component, Doors, Windows, Rooms, Spaces, Ducts, Pipes, Circuits, SwitchSystems, Types,
			Levels = Floor,
			Components = Component,
			DuctSystems = Ducts,
			Cables = Circuits,
			Switches = SwitchSystems,
		}
		public enum NamingTypes { Spaces, Types, Systems, Components, }
		/// <summary>
		/// NO is the same value as Room (0) and ALL the same as Space (1).
		/// </summary>
		public enum RoomOptionTypes
		{
			Room, Space,
			NO = Room,
			ALL = Space,
		}
		/// <summary>
		/// Known sheets in COBie standard that require to be managed.
		/// </summary>
		public enum CobieSheets
		{
			//not applicable
			Unset = 0,
			/// <summary>
			/// Unset, None and All are selectors, not tabs. GetSpreadsheetTabName throws for them,
			/// and GetDisplaySheet shows None as a dash and All with the All label.
			/// </summary>
			None = 1,
			All = 2,

			//COBie sheets
			Attribute = 3,
			Contact = 4,
			Coordinate = 5,
			Facility = 6,
			Floor = 7,
			Type = 8,
			Component = 9,
			Space = 10,
			System = 11,
			Zone = 12,
		}
		#endregion

	}

}
