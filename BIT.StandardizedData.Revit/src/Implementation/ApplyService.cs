using System;
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using BIT.Common.RevitAPI;

namespace JALRANIX.BIT.StandardizedData.Revit.API.Services.Implementation
{
	public class ApplyService : IApplyService
	{
		private readonly ICobieDataService _cobieDataService;


		public ApplyService(ICobieDataService cobieDataService)
		{
			_cobieDataService = cobieDataService ?? throw new ArgumentNullException(nameof(cobieDataService));
		}


		/// <summary>
		/// Fills the number and description of one classification entry into project elements;
		/// failures are collected in setErrors, not thrown, except for a family document.
		/// </summary>
		public void SetProjectEntry(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, List<ElementId> selectionIds, out List<Exception> setErrors, out List<string> noInstanceTypes)
		{
			if (doc.IsFamilyDocument) throw new InvalidOperationException(CMResources.Error_InvalidDocumentType);

			setErrors = new List<Exception>();
			noInstanceTypes = new List<string>();

			var entityList = new List<Element>();
			switch (system.Function)
			{
			case SystemFunctions.ContactFunction:
			{
				setErrors.Add(new Exception(CMResources.Warning_InvalidAccess_Contacts));
				return;
			}
			case SystemFunctions.InternalFunction:
			{
				setErrors.Add(new Exception(CMResources.Warning_InternalError));
				return;
			}
			case SystemFunctions.ProjectFunction:
				entityList.Add(doc.ProjectInformation);
				break;
			case SystemFunctions.RoomAreaFunction:

				// Null ids pass here only if the type test fails, so missing elements are dropped
				// by the type test itself.
				entityList = selectionIds.Select(doc.GetElement).Where(x => x is SpatialElement || x is Zone).ToList();
				break;
			default:
				// The null check matters here because the negated type tests would let a missing
				// element through.
				entityList = selectionIds.Select(doc.GetElement).Where(x => x != null && !(x is SpatialElement) && !(x is Zone)).ToList();
				break;
			}

			foreach (var e in entityList)
			{
				// Renaming the type changes every instance sharing it, not only the selected
				// element.
				if (!(e is Zone) && !(e is SpatialElement) && system.NumberIsTypeName)
				{
					var eType = e as ElementType ?? doc.GetElement(e.GetTypeId());
					if (eType == null)
					{
						setErrors.Add(new Exception(CMResources.Warning_ElementTypeMissing));
					}
					else
					{
						try { eType.Name = entry.Key; }
						catch (Exception ex) { setErrors.Add(ex); }
					}
				}
				else
				{
					string instanceType = null;
					try
					{
						SetElementParameter(doc, e, system.ParameterNameNumber, entry.Key, blankOnly, out instanceType);
					}
					catch (Exception ex)
					{
						setErrors.Add(ex);
					}

					// Each type without instances is reported once, even when both number and
					// description miss it.
					if (!string.IsNullOrEmpty(instanceType) && !noInstanceTypes.Contains(instanceType))
						noInstanceTypes.Add(instanceType);
				}

				if (!(e is Zone) && !(e is SpatialElement) && system.DescriptionIsTypeName)
				{
					var eType = e as ElementType ?? doc.GetElement(e.GetTypeId());
					if (eType == null)
					{
						setErrors.Add(new Exception(CMResources.Warning_ElementTypeMissing));
						// Skips only the description; the number above was already written or
						// renamed.
						continue;
					}

					try { eType.Name = entry.Description; }
					catch (Exception ex) { setErrors.Add(ex); }
				}
				else
				{
					string instanceType = null;
					try
					{
						SetElementParameter(doc, e, system.ParameterNameDescription, entry.Description, blankOnly, out instanceType);
					}
					catch (Exception ex)
					{
						setErrors.Add(ex);
					}

					if (!string.IsNullOrEmpty(instanceType) && !noInstanceTypes.Contains(instanceType))
						noInstanceTypes.Add(instanceType);
				}
			}
		}

		/// <summary>
		/// Family counterpart of SetProjectEntry; only the family system function is accepted,
		/// other functions return one warning.
		/// </summary>
		public void SetFamilyEntry(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, out List<Exception> setErrors)
		{
			if (!doc.IsFamilyDocument) throw new InvalidOperationException(CMResources.Error_InvalidDocumentType);

			setErrors = new List<Exception>();
			// Values were not added because they are not applicable to datasource type.

			if (system.Function != SystemFunctions.FamilyFunction)
			{
				setErrors.Add(new Exception(string.Format(CMResources.Warning_IncorrectSystemTypeFamily, system.Function.GetDisplayFunction())));
				return;
			}

			if (system.NumberIsTypeName)
			{
				// If both number and description are type names, the description rename runs last
				// and wins.
				doc.FamilyManager.RenameCurrentType(entry.Key);
			}
			else
			{
				try
				{
					SetFamilyData(doc, system.ParameterNameNumber, entry.Key, blankOnly);
				}
				catch (Exception ex)
				{
					setErrors.Add(ex);
				}
			}

			if (system.DescriptionIsTypeName)
			{
				doc.FamilyManager.RenameCurrentType(entry.Description);
			}
			else
			{
				try
				{
					SetFamilyData(doc, system.ParameterNameDescription, entry.Description, blankOnly);
				}
				catch (Exception ex)
				{
					setErrors.Add(ex);
				}
			}
		}

		/// <summary>
		/// Writes "Key : Description" into the COBie parameter that matches each element's kind.
		/// </summary>
		public void SetProjectCobie(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, List<ElementId> selectionIds, out List<Exception> setErrors)
		{
			setErrors = new List<Exception>();
			if (doc.IsFamilyDocument) throw new InvalidOperationException(CMResources.Error_InvalidDocumentType);

			var entityList = new List<Element>();
			switch (system.Function)
			{
			case SystemFunctions.ContactFunction:
			{
				setErrors.Add(new Exception(CMResources.Warning_InvalidAccess_Contacts));
				return;
			}
			case SystemFunctions.InternalFunction:
			{
				setErrors.Add(new Exception(CMResources.Warning_InternalError));
				return;
			}
			case SystemFunctions.ProjectFunction:
				entityList.Add(doc.ProjectInformation);
				break;
			case SystemFunctions.RoomAreaFunction:
				entityList = selectionIds.Select(doc.GetElement).Where(x => x is SpatialElement).ToList();
				break;
			default:
				entityList = selectionIds.Select(doc.GetElement).Where(x => x != null && !(x is SpatialElement)).ToList();
				break;
			}

			// get cobie parameter names
			var componentName = default(string);
			var spaceName = default(string);
			var systemName = default(string);
			var facilityName = default(string);

			// Each lookup is tried on its own so one missing name does not block the other kinds;
			// identical errors are recorded once.
			try { componentName = _cobieDataService.GetCobieParameterName(CobieParameterType.Component, doc); }
			catch (Exception ex) {if (setErrors.FirstOrDefault(x => x.ToString() == ex.ToString()) == null) setErrors.Add(ex); }

			try { systemName = _cobieDataService.GetCobieParameterName(CobieParameterType.System, doc); }
			catch (Exception ex) { if (setErrors.FirstOrDefault(x => x.ToString() == ex.ToString()) == null) setErrors.Add(ex);}

			try { facilityName = _cobieDataService.GetCobieParameterName(CobieParameterType.FacilityCategory, doc); }
			catch (Exception ex) { if (setErrors.FirstOrDefault(x => x.ToString() == ex.ToString()) == null) setErrors.Add(ex);}

			try { spaceName = _cobieDataService.GetCobieParameterName(CobieParameterType.Space, doc); }
			catch (Exception ex) { if (setErrors.FirstOrDefault(x => x.ToString() == ex.ToString()) == null) setErrors.Add(ex); }


			// Get value to use for key and description
			foreach (var e in entityList)
			{
				// Element kinds whose parameter name lookup failed or came back empty are skipped
				// silently.
				string pName;
				switch (e)
				{
				case MEPSystem _:
				case MEPSystemType _:
					pName = systemName;
					break;
				case SpatialElement _:
					pName = spaceName;
					break;
				case ProjectInfo _:
					pName = facilityName;
					break;
				default:
					pName = componentName;
					break;
				}

				if (string.IsNullOrEmpty(pName)) continue;

				try
				{
					// Example: key "23-13" and description "Door" give "23-13 : Door".
					SetElementParameter(doc, e, pName, entry.Key + " : " + entry.Description, blankOnly, out var _);
				}
				catch (Exception ex)
				{
					setErrors.Add(ex);
				}
			}
		}

		public void SetFamilyCobie(Document doc, ClassificationSystem system, ValueEntry entry, bool blankOnly, out List<Exception> setErrors)
		{
			setErrors = new List<Exception>();
			if (!doc.IsFamilyDocument) throw new InvalidOperationException(CMResources.Error_InvalidDocumentType);

			if (system.Function != SystemFunctions.FamilyFunction)
			{
				setErrors.Add(new Exception(string.Format(CMResources.Warning_IncorrectSystemTypeFamily, system.Function.GetDisplayFunction())));
				return;
			}

			try
			{
				var typeName = _cobieDataService.GetCobieParameterName(CobieParameterType.Component, doc);
				// An empty parameter name means nothing is written and no error is reported.
				if (string.IsNullOrEmpty(typeName)) return;

				SetFamilyData(doc, typeName, entry.Key + " : " + entry.Description, blankOnly);
			}
			catch (Exception ex)
			{
				if (setErrors.FirstOrDefault(x => x.ToString() == ex.ToString()) == null) setErrors.Add(ex);
			}
		}

		#region Private Methods
		
		/// <summary>
		/// Sets parameter value for the instsance on <see cref="Element"/> or <see cref="ElementType"/>.
		/// If <see cref="instance"/> is <see cref="ElementType"/>, sets parameter value for instances of it.
		/// </summary>
		/// <param name="revDoc">Current Revit document.</param>
		/// <param name="instance"><see cref="Element"/> or <see cref="ElementType"/> parameter value will be set for. </param>
		/// <param name="paramName">Parameter name to set.</param>
		/// <param name="paramValue">Parameter value to to set.</param>
		/// <param name="blankOnly">True value means that only parameter with blank values will be filled with new data. False - all will be overwritten.</param>
		/// <param name="noInstancesType">If <see cref="instance"/> is <see cref="ElementType"/>, and it has no instances, not null if says which type this is.</param>
		private void SetElementParameter(Document revDoc, Element instance, string paramName, string paramValue, bool blankOnly, out string noInstancesType )
		{
			if (revDoc == null) throw new ArgumentNullException(nameof(revDoc));
			if (instance == null) throw new ArgumentNullException(nameof(instance));

			// Empty means the type had instances or the element was not a type; only the
			// empty-instances branch sets a name.
			noInstancesType = string.Empty;

			if (string.IsNullOrEmpty(paramName))
				return;

			// instance could be element itself or element type, if actual element parameter value must to be set
			var setToInstance = instance;

			// A parameter on the element itself always takes precedence over the type or instance
			// fallbacks.
			var p = setToInstance.LookupParameter(paramName);
			if (p != null)
			{
				SetParameter(p, paramValue, blankOnly);
				return;
			}

			// Parameter value should to be set to type value
			if (setToInstance is ElementType)
			{
				// find if type has instances
				var instancesOfTypeFound = new FilteredElementCollector(revDoc)
					.WhereElementIsNotElementType()
					.OfCategoryId(setToInstance.Category.Id)
					.Where(x => x.GetTypeId().IntegerValue == setToInstance.Id.IntegerValue)
					.ToList();

				// If type has no instances, there is no parameters to copy data to. Type properties will be updated in every case. 
				if (instancesOfTypeFound.Count == 0)
				{
					// The return skips the not-found error, so a type without instances is
					// reported separately from a failure.
					noInstancesType = SharedRevit.GetElementDisplayName(instance);
					return;
				}

				// Instances of the type found, trying to set parameter value for each of them. 
				// Operation attempt is considered as successful if parameter is found for at least one of instances.
				var paramFound = false;
				// Every instance that has the parameter is written; the first SetParameter
				// exception stops the rest.
				instancesOfTypeFound.ForEach(x =>
				{
					p = x.LookupParameter(paramName);
					if (p == null)
						return;

					paramFound = true;
					SetParameter(p, paramValue, blankOnly);
				});

				if (paramFound) return;
			} 
			else  // Element is type instance, trying to get and set to it's type
			{
				var instanceType = revDoc.GetElement(setToInstance.GetTypeId());

				// For an instance lacking the parameter, the value goes to its type and so to all
				// its sibling instances.
				if (instanceType?.LookupParameter(paramName) != null)
				{
					p = instanceType.LookupParameter(paramName);
					SetParameter(p, paramValue, blankOnly);
					return;
				}
			}

			// Reached when neither the element, its instances nor its type carry the parameter.
			throw new Exception(string.Format(CMResources.Warning_ParameterNotFound,
				paramName, SharedRevit.GetElementDisplayName(instance), instance.Id.IntegerValue));
		}

		
		/// <summary>
		/// Sets parameter for family in family document.
		/// </summary>
		/// <param name="doc">Current family document.</param>
		/// <param name="paramName">Parameter to set.</param>
		/// <param name="val">Parameter value to set.</param>
		/// <param name="blankOnly">True value means that only parameter with blank values will be filled with new data. False - all will be overwritten.</param>
		private void SetFamilyData(Document doc, string paramName, string val, bool blankOnly)
		{
			if (string.IsNullOrEmpty(paramName))
				return;

			var parameter = doc.FamilyManager.get_Parameter(paramName);

			if (parameter == null)
				throw new Exception(string.Format(CMResources.Warning_ParameterNotInFamily, paramName));

			SetFamilyParameter(doc.FamilyManager, parameter, val, blankOnly);
		}

		
		/// <summary>
		/// Sets parameter to given string value.
		/// </summary>
		/// <param name="p"><see cref="Parameter"/> to set.</param>
		/// <param name="value">Given string value for parameter. String is converted when stored to Revit according to <see cref="Parameter.StorageType"/></param>
		/// <param name="blankOnly">True value means that only parameter with blank values will be overwritten with new data. False - all will be overwritten.</param>
		private void SetParameter(Parameter p, string value, bool blankOnly)
		{
			// blankOnly only protects text values; integer, yes/no and double values are always
			// overwritten.
			if (blankOnly && p.StorageType == StorageType.String && !string.IsNullOrWhiteSpace(p.AsString()))
				return;

			switch (p.StorageType)
			{
			case StorageType.Integer:

				if (p.IsParameterYesNo())
				{
					// A null value fails here, while a text parameter would accept null through
					// the String branch.
					p.Set(GetYesNoParameterValue(value ?? throw new ArgumentNullException(nameof(value))));
				}
				else
				{
					// Parses with the current culture; "12.5" or an empty string throws instead of
					// writing.
					if (string.IsNullOrWhiteSpace(value) || !int.TryParse(value, out int intVal))
						throw new InvalidCastException(CMResources.Error_Conversion_Integer);

					p.Set(intVal);
				}

				break;
			case StorageType.Double:

				// Culture-dependent: "1,5" and "1.5" parse differently by locale. The number is
				// stored as given, with no unit conversion.
				if (string.IsNullOrWhiteSpace(value) || !double.TryParse(value, out double doubleVal))
					throw new InvalidCastException(CMResources.Error_Conversion_Double);

				p.Set(doubleVal);
				break;
			case StorageType.String:
				p.Set(value);
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		
		/// <summary>
		/// Sets parameter value for every family parameter type. Types without given parameter are ignored.
		/// </summary>
		/// <param name="familyManager"><see cref="FamilyManager"/> object, <see cref="Document.FamilyManager"/> cold be used.</param>
		/// <param name="p"><see cref="FamilyParameter"/> to set. </param>
		/// <param name="value">Value for parameter ot be set</param>
		/// <param name="blankOnly">True value means that only parameter with blank values will be overwritten with new data. False - all will be overwritten.</param>
		private void SetFamilyParameter(FamilyManager familyManager, FamilyParameter p, string value, bool blankOnly)
		{
			// Save cur type ot reset it to the same value after setting
			var curType = familyManager.CurrentType;

			// Each family type is made current in turn because FamilyManager.Set writes only to
			// the current type.
			foreach (FamilyType type in familyManager.Types)
			{
				// Same blank-only rule as SetParameter, checked per family type: a type with text
				// is skipped, others are written.
				if(!(blankOnly && p.StorageType == StorageType.String && !string.IsNullOrWhiteSpace(type.AsString(p))))
				{

					familyManager.CurrentType = type;

					switch (p.StorageType)
					{
					case StorageType.Integer:
						if (p.IsParameterYesNo())
						{
							familyManager.Set(p, GetYesNoParameterValue(value ?? throw new ArgumentNullException(nameof(value))));
						}
						else
						{
							// A parse failure throws out of the loop, so the current type is not
							// restored to curType.
							if (string.IsNullOrWhiteSpace(value) ||
								!int.TryParse(value, out int intVal))
								throw new InvalidCastException(CMResources.Error_Conversion_Integer);

							familyManager.Set(p, intVal);
						}
						break;
					case StorageType.Double:

						if (string.IsNullOrWhiteSpace(value) || !double.TryParse(value, out double doubleVal))
							throw new InvalidCastException(CMResources.Error_Conversion_Double);

						familyManager.Set(p, doubleVal);

						break;
					case StorageType.String:
						familyManager.Set(p, value);
						break;
					default:
						throw new ArgumentOutOfRangeException();
					}
				}
			}

			// Reset type
			familyManager.CurrentType = curType;
		}
		
		/// <summary>
		/// Converts string value for the Yes/No parameter to the desired numeric value
		/// </summary>
		/// <param name="value">"yes"/"Yes"/"No"/"no"/"True"/"False"</param>
		/// <returns>1 - if value is "yes"/"Yes"/"True"; 0 - if value is "No"/"no"/"false"</returns>
		private int GetYesNoParameterValue(string value)
		{
			// Case and surrounding spaces are ignored: " YES " gives 1, "False" gives 0, anything
			// else throws.
			switch (value?.ToLower().Trim())
			{
			case "yes":
			case "true":
			case "1":
				return 1;
			case "no":
			case "false":
			case "0":
				return 0;
			default:
				throw new InvalidCastException(CMResources.Error_Conversion_YesNo);
			}
		}
		#endregion
	}
}
