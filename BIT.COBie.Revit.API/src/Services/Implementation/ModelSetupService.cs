using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

using JALRANIX.BIT.COBie.API.DataModel;
using static JALRANIX.BIT.COBie.API.Enums;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

using ExternalDefinition = Autodesk.Revit.DB.ExternalDefinition;
using COBieResources =  JALRANIX.BIT.COBie.API.Localization.CobieResources;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    /// <inheritdoc cref="IModelSetupService" />
	public class ModelSetupService : IModelSetupService
	{
        /// <inheritdoc />
		public event ProgressChangedDelegate ProgressChanged;

        /// <inheritdoc />
		public void SetupModel(Document doc, out List<string> warnings)
		{
			warnings = new List<string>();
			var repository =  doc.GetDocumentRepository();
            
            AddExtensionParameters(doc, repository.ParameterMap);

			// Runs after the parameters are added, so bindings that already existed get any
			// categories the map lists but they lack. A failure here becomes a warning, not an
			// exception.
			if (!CheckCategoryBindings(doc, out var failedBindings, repository.ParameterMap))
			{
                warnings.Add(string.Format(COBieResources.Warning_Setup_BindFails, string.Join(Environment.NewLine, failedBindings)) + Environment.NewLine + Environment.NewLine + COBieResources.Warning_ParameterFailureExpandedDescription);
			}

            // Progress values run 33 and then 66 across the two later steps.
            ProgressChanged?.Invoke(33, COBieResources.ProgressSteps_SettingUnitParameters);
            SetUnitParameters(doc, repository.ParameterMap, repository.Settings);
            
            ProgressChanged?.Invoke(66, COBieResources.ProgressSteps_ImportSchedules);
            // Existing schedule names are read before the transaction, so the import can skip
            // schedules the model already has.
            var scheduleNames = new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Select(x => x.Name).ToList();
            using (var trans = new Transaction(doc, COBieResources.ProgressSteps_CreateSchedules))
            {
                trans.Start();
                try
                {
                    ImportSchedules(doc, scheduleNames, repository.Settings, repository.ParameterMap);
                }
                catch (Exception e)
                {
                    // The exception escapes before Commit, so disposing the transaction rolls back
                    // any schedules that were partly copied.
                    throw new Exception(COBieResources.Warning_CopyScheduleFailed + ":" + Environment.NewLine + e);
                }
                trans.Commit();
            }
        }

		/// <summary>
		/// Imports the given schedule names if they are not already present
		/// </summary>
		/// <param name="doc">The Revit document to import into</param>
		/// <param name="scheduleNames">The names of the schedules to import</param>
        /// <param name="settings">The current handover settings from which to detect needed schedules</param>
        /// <param name="map">The current parameter map with potential unsupported schedule parameters</param>
		private void ImportSchedules(Document doc, List<string> scheduleNames, SettingManager settings, ParameterMap map)
		{
			if (doc == null) { throw new ArgumentNullException(nameof(doc)); }
			if (scheduleNames == null) { throw new ArgumentNullException(nameof(scheduleNames)); }
			if (settings == null) { throw new ArgumentNullException(nameof(settings)); }
            if (map == null) { throw new ArgumentNullException(nameof(map)); }
			
            //go through settings and detect needed schedules
			var neededSchedules = new List<string>();
            // Every ScheduleTypes value is checked. A value with no case below hits the default
            // branch and throws.
            foreach (ScheduleTypes typ in Enum.GetValues(typeof(ScheduleTypes)))
            {
                if (ShouldScheduleImport(typ, settings, out var scheduleName, map))
                {
                    neededSchedules.Add(scheduleName);
                }
            }
            // Dropping names already in the model means only missing schedules are copied, and a
            // schedule that already exists is never duplicated.
            neededSchedules = neededSchedules.Except(scheduleNames).ToList();

            if (neededSchedules.Count > 0)
			{
				//open the schedule rte
				var executionLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? throw new InvalidOperationException("Failed to get executing directory");
				var resourceDir = Path.Combine(executionLocation, "Resources");

				// The four '?' wildcards match exactly four characters in the file name. If
				// several resource models match, only the first one returned is used.
				var scheduleTemplateFile = Directory.GetFiles(resourceDir, "*COBie Extension Resource Model ????.rvt", SearchOption.TopDirectoryOnly)
                    .FirstOrDefault();
				if (scheduleTemplateFile == null || !File.Exists(scheduleTemplateFile)) { throw new Exception(COBieResources.Warning_ResourceModelMissing); }

				// The resource model is opened as a separate document. It is the source of the
				// copy and is closed without saving once the copy is done.
				var resourceDoc = doc.Application.OpenDocumentFile(scheduleTemplateFile);

				var resourceCollector = new FilteredElementCollector(resourceDoc);
				var schedIds = new List<ElementId>();
				// Only view-independent schedules whose names are still missing are collected.
				// Names in neededSchedules with no match in the resource model are left out
				// without any warning.
				foreach (var view in resourceCollector.OfClass(typeof(ViewSchedule)).WhereElementIsViewIndependent().Cast<ViewSchedule>().Where(x => neededSchedules.Contains(x.Name)))
				{ 
					schedIds.Add(view.Id); 
				}

				if (schedIds.Count > 0)
				{
					var options = new CopyPasteOptions();
					// CopyOptions decides what happens when copied schedules bring type names that
					// already exist in the target model.
					options.SetDuplicateTypeNamesHandler(new CopyOptions());
					// The identity transform fits here because schedules are view-independent and
					// have no placement to shift.
					ElementTransformUtils.CopyElements(resourceDoc, schedIds, doc, Transform.Identity, options); //target act doc
				}

				//after we're done, close extension rte
				resourceDoc.Close(false);
			}
		}

		/// <summary>
		/// Adds the ported parameters if they are not already present
		/// </summary>
		/// <param name="doc">The Revit document to import into</param>
		/// <param name="map">The parameter map defining the parameters to be added</param>
		private void AddExtensionParameters(Document doc, ParameterMap map)
		{
			if (doc == null) { throw new ArgumentNullException(nameof(doc)); }
			if (map == null) { throw new ArgumentNullException(nameof(map)); }

            //get only the default (worksheet) mappings, not any custom mappings
            var mappings = map.Mappings.Where(x => !x.HasCustomMapping).ToList();
            // With no default mappings there is nothing to bind, and the shared parameter file
            // setting is never touched.
            if (mappings.Count == 0) { return; }

            // Keep the user's shared parameter file path so it can be restored after the bindings
            // are inserted.
            var oldSffn = doc.Application.SharedParametersFilename;
			var extensionResourceDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? throw new InvalidOperationException("Failed to get executing directory"), "Resources");
			var resSffn = Path.Combine(extensionResourceDir, "COBie Extension Shared Parameters.txt");

			try
			{
				// Revit reads shared parameters from one application-wide file, so the bundled
				// file is swapped in here to find the definitions. The user's file is restored
				// further down.
				doc.Application.SharedParametersFilename = resSffn;
			}
			catch (Exception e)
			{
                throw new Exception(string.Format(COBieResources.Warning_SharedParameterFileFailed, e.Message), e);
			}

			var errors = new List<string>();
			try
			{
				var spFile = doc.Application.OpenSharedParameterFile();
				using (var trans = new Transaction(doc, COBieResources.TransactionName_InsertParameters))
				{
					trans.Start();
                    foreach (var pMap in mappings)
                    {
                        //ensure we found our shared parameter
                        var definition = spFile.Groups.SelectMany(x => x.Definitions).Where(x => x.Name == pMap.RootParameterName).Cast<ExternalDefinition>().FirstOrDefault();
                        if (definition == null)
                        {
                            errors.Add(string.Format(COBieResources.Warning_ParameterBindFailed, pMap.RootParameterName));
                            continue;
                        }

                        //map the bic list to revit categories
                        var categorySet = new CategorySet();
                        foreach (var bic in pMap.BICategories.Select(x => (BuiltInCategory)x))
                        {
                            //skip part categories as valid categories; they are not default bound
                            if (bic == BuiltInCategory.OST_Parts || bic == BuiltInCategory.OST_PartsTags)
                                continue;

                            try
                            {
                                var cat = doc.Settings.Categories.get_Item(bic);
                                // Categories that do not allow bound parameters are left out, because
                                // a binding that contains them would be refused.
                                if (cat != null && cat.AllowsBoundParameters)
                                {
                                    categorySet.Insert(cat);
                                }
                            }
                            catch (Exception e)
                            {
                                errors.Add(string.Format(COBieResources.Warning_CategoryInsertFailed, bic, e));
                            }
                        }
                    
						//build bindings
						Binding binding;
						if (pMap.IsInstance)
						{
							binding = doc.Application.Create.NewInstanceBinding(categorySet);
						}
						else
						{
							binding = doc.Application.Create.NewTypeBinding(categorySet);
						}

                        //perform insert
                        try
                        {
                            // INVALID places the parameter in no specific parameter group.
                            doc.ParameterBindings.Insert(definition, binding, BuiltInParameterGroup.INVALID);
                        }
                        catch (Exception e)
                        {
                            errors.Add(string.Format(COBieResources.Warning_BindFailed, e));
                        }
                    }
                    trans.Commit();
				}
			}
			finally
			{
				//reset sffn
				try
				{
					doc.Application.SharedParametersFilename = oldSffn;
					doc.Application.OpenSharedParameterFile();
                }
                catch (Exception e)
                {
                    throw new Exception(string.Format(COBieResources.Warning_SharedParameterResetFailed, e.Message), e);
				}
			}

			// The transaction is already committed, so bindings that succeeded stay in the model
			// even when this throws.
			if (errors.Any())
            {
				throw new Exception(string.Format(COBieResources.Error_ParameterBindingFailed, string.Join(Environment.NewLine, errors)));
            }
		}

		/// <summary>
		/// Sets all of our unit parameters based on user preferences at the time of invoking model setup
		/// </summary>
		/// <param name="doc">The document used to set up</param>
		/// <param name="map">The current parameter map</param>
		/// <param name="settings">The current cobie handover settings</param>
		private void SetUnitParameters(Document doc, ParameterMap map, SettingManager settings)
		{
			if (doc == null) { throw new ArgumentNullException(nameof(doc)); }
            if (map == null) { throw new ArgumentNullException(nameof(map)); }
            if (settings == null) { throw new ArgumentNullException(nameof(settings)); }

			//transaction
			using (var trans = new Transaction(doc, COBieResources.TransactionName_SetUnitParameters))
			{
				trans.Start();
				//project information
				var pi = doc.ProjectInformation;

				try
				{
                    //common units on common params
                    SetLinearUnits(pi.LookupParameter(map.GetSingleParamName("COBie.Facility.LinearUnits")), doc, settings);
					SetAreaUnits(pi.LookupParameter(map.GetSingleParamName("COBie.Facility.AreaUnits")), doc, settings);
					SetVolumeUnits(pi.LookupParameter(map.GetSingleParamName("COBie.Facility.VolumeUnits")), doc, settings);

					//set units that aren't dependent on common units
					//get Parameter objects we want
					SetCurrencyUnits(pi.LookupParameter(map.GetSingleParamName("COBie.Facility.CurrencyUnit")), settings);

					// An override standard writes the user's free-text value. Any other standard
					// writes that enum's display value.
					pi.LookupParameter(map.GetSingleParamName("COBie.Facility.AreaMeasurement"))
					  .Set(settings.MeasurementStandard == MeasurementStandards.OverrideStandard ? settings.MeasurementOverride : settings.MeasurementStandard.GetDisplayValue());
				}
				catch //not going to bother telling user which unit failed if one fails
				{
                    throw new Exception(COBieResources.Warning_UnitParameterSetFailed);
				}
				trans.Commit();
			}
		}

		/// <summary>
		/// Sets the linear units from the current user preferences
		/// </summary>
        /// <param name="p">The parameter to which the unit label shall be applied</param>
		/// <param name="doc">The document to detect default preferences from</param>
		/// <param name="settings">The current cobie handover settings</param>
		private void SetLinearUnits(Parameter p, Document doc, SettingManager settings)
		{
			if (p == null) { throw new ArgumentNullException(nameof(p)); }
			if (doc == null) { throw new ArgumentNullException(nameof(doc)); }
			if (settings == null) { throw new ArgumentNullException(nameof(settings)); }

			// An empty ForgeTypeId stays in place when the setting matches no case, and it leads
			// to an empty label below.
			var unit = new ForgeTypeId();

			switch (settings.Linear)
            {
				case LinearUnit.ModelUnits: unit = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId(); break;
				case LinearUnit.Foot: unit = UnitTypeId.Feet; break;
				case LinearUnit.Inch: unit = UnitTypeId.Inches; break;
				case LinearUnit.Meter: unit = UnitTypeId.Meters; break;
				case LinearUnit.Millimeter: unit = UnitTypeId.Millimeters; break;
			}

			// The human-readable unit label is stored as text, not a unit id. For example,
			// Millimeter is written as the label for millimeters.
			p.Set(unit.Empty() ? string.Empty : LabelUtils.GetLabelForUnit(unit));
		}

		/// <summary>
		/// Sets the area units from the current user preferences
		/// </summary>
        /// <param name="p">The parameter to which the unit label shall be applied</param>
		/// <param name="doc">The document to detect default preferences from</param>
		/// <param name="settings">The current cobie handover settings</param>
        private void SetAreaUnits(Parameter p, Document doc, SettingManager settings)
		{
			if (p == null) { throw new ArgumentNullException(nameof(p)); }
			if (doc == null) { throw new ArgumentNullException(nameof(doc)); }
			if (settings == null) { throw new ArgumentNullException(nameof(settings)); }

			var unit = new ForgeTypeId();

			switch (settings.Area)
			{
				// ModelUnits follows the document's current area display unit, so the label
				// matches what the model shows.
				case AreaUnit.ModelUnits:
					unit = doc.GetUnits().GetFormatOptions(SpecTypeId.Area).GetUnitTypeId();
					break;
				case AreaUnit.SquareFoot:
					unit = UnitTypeId.SquareFeet;
					break;
				// Square kilometre and square mile have no UnitTypeId used here, so a localized
				// label is written directly and the method returns early.
				case AreaUnit.SquareKilometer:
					p.Set(COBieResources.Label_Unit_Area_SqKm);
					return;
				case AreaUnit.SquareMeter:
					unit = UnitTypeId.SquareMeters;
					break;
				case AreaUnit.SquareMile:
					p.Set(COBieResources.Label_Unit_Area_SqMile);
					return;
			}

			p.Set(unit.Empty() ? string.Empty : LabelUtils.GetLabelForUnit(unit));
		}

		/// <summary>
		/// Sets the volume units from the current user preferences
		/// </summary>
		/// <param name="p">The parameter to which the unit label shall be applied</param>
		/// <param name="doc">The document to detect default preferences from</param>
		/// <param name="settings">The current cobie handover settings</param>
		private void SetVolumeUnits(Parameter p, Document doc, SettingManager settings)
		{
			if (p == null) { throw new ArgumentNullException(nameof(p)); }
			if (doc == null) { throw new ArgumentNullException(nameof(doc)); }
			if (settings == null) { throw new ArgumentNullException(nameof(settings)); }

			var unit = new ForgeTypeId();

			switch (settings.Volume)
			{
				case VolumeUnit.CubicFoot:
					unit = UnitTypeId.CubicFeet;
					break;
				case VolumeUnit.CubicMeter:
					unit = UnitTypeId.CubicMeters;
					break;
				// ModelUnits follows the document's current volume display unit.
				case VolumeUnit.ModelUnits:
					unit = doc.GetUnits().GetFormatOptions(SpecTypeId.Volume).GetUnitTypeId();
					break;
			}

			p.Set(unit.Empty() ? string.Empty : LabelUtils.GetLabelForUnit(unit));
		}

		/// <summary>
		/// Sets the currency units from the current user preferences
		/// </summary>
		/// <param name="p">The parameter to which the unit label shall be applied</param>
		/// <param name="settings">The current cobie handover settings</param>
		private void SetCurrencyUnits(Parameter p, SettingManager settings)
		{
			if (p == null) { throw new ArgumentNullException(nameof(p)); }
			if (settings == null) { throw new ArgumentNullException(nameof(settings)); }

			//not a real unit, just a string
			p.Set(settings.Currency);
		}

		/// <summary>
		/// Ensures that all parameter bindings have categories in the existing bindings
		/// </summary>
		/// <param name="doc">The document to check and update parameters for</param>
		/// <param name="failedBindings">The out list of failed parameter bindings</param>
		/// <param name="map">The current parameter map</param>
		/// <returns>True if all bindings could be updated, false if even one fails</returns>
		private bool CheckCategoryBindings(Document doc, out List<string> failedBindings, ParameterMap map)
		{
			if (doc == null) { throw new ArgumentNullException(nameof(doc)); }
            if (map == null) { throw new ArgumentNullException(nameof(map)); }

			failedBindings = new List<string>();

			var existingBindings = new Dictionary<Definition, ElementBinding>();
			foreach (var m in map.Mappings)
			{
				//we need all parts and part type categories to allow the possibility of either being loaded
				var mfilter = new ElementMulticategoryFilter(m.BICategories.Select(x => (BuiltInCategory)x).ToList());

				FilteredElementCollector collector;
				// Instance mappings look at placed elements and type mappings look at element
				// types, matching where the parameter is bound.
				if (m.IsInstance)
				{
					collector = new FilteredElementCollector(doc).WherePasses(mfilter).WhereElementIsNotElementType();
				}
				else
				{
					collector = new FilteredElementCollector(doc).WherePasses(mfilter).WhereElementIsElementType();
				}

					ElementBinding binding = null;
				foreach(var fld in m.Fields.Where(x => x.IsParameter))
                {
					// The parameter's definition is taken from the first collected element that
					// carries a parameter with this field's name.
					var sparam = collector.Where(x => x.LookupParameter(fld.Text) != null).Select(x => x.LookupParameter(fld.Text)).FirstOrDefault();
					if(sparam != null)
                    {
						binding = doc.ParameterBindings[sparam.Definition] as ElementBinding;
                    }

					// Categories are added to the binding object in memory only. The change
					// reaches the model through ReInsert below.
					if(binding != null)
                    {
						bool toReinsert = false;
						foreach(var bic in m.BICategories.Select(x => (BuiltInCategory)x))
                        {
							var cat = doc.Settings.Categories.get_Item(bic);
							if(cat != null && cat.AllowsBoundParameters && !binding.Categories.Contains(cat))
                            {
								binding.Categories.Insert(cat);
								toReinsert = true;
                            }
                        }

						if(toReinsert && sparam != null)
                        {
							existingBindings.Add(sparam.Definition, binding);
						}
                    }
                }
            }

			//handle reinsertion from above
			if (existingBindings.Count <= 0)
				return true;

			var trans = new Transaction(doc, COBieResources.TransactionName_UpdateParameterBindings);
			trans.Start();

			foreach (var binding in existingBindings)
			{
				Binding newBind;
				// A fresh binding of the same kind is built from the widened category set, and the
				// existing definition is re-inserted with it.
				if (binding.Value is InstanceBinding)
				{
					newBind = doc.Application.Create.NewInstanceBinding(binding.Value.Categories);
				}
				else
				{
					newBind = doc.Application.Create.NewTypeBinding(binding.Value.Categories);
				}

				// ReInsert reports failure through its return value, so the parameter name is
				// collected and no exception is thrown.
				if (!doc.ParameterBindings.ReInsert(binding.Key, newBind))
					failedBindings.Add(binding.Key.Name);
			}

			trans.Commit();

			return failedBindings.Count == 0;
		}

		/// <summary>
		/// A method leveraged by repeated settings checks to see if a given schedule should be imported
		/// </summary>
        /// <param name="typ">The schedule type</param>
        /// <param name="stgs">The settings which may enable or disable the schedule</param>
        /// <param name="scheduleName">The out string naming the expected schedule</param>
        /// <param name="map">The current parameter map</param>
        /// <returns>True if it meets settings requirements and a valid default/custom parameter list, false otherwise</returns>
		[Localizable(false)]
		private bool ShouldScheduleImport(ScheduleTypes typ, SettingManager stgs, out string scheduleName, ParameterMap map)
		{
			if (stgs == null) { throw new ArgumentNullException(nameof(stgs)); }
			if (map == null) { throw new ArgumentNullException(nameof(map)); }

			// An empty name is returned when the type is not imported; callers only use the name
			// when the method returns true.
			scheduleName = string.Empty;
            bool settingState;
			List<string> neededParameters;
            switch (typ)
			{
				case ScheduleTypes.Cables:
					settingState = stgs.ElectricalCircuits;
					// All electrical circuit systems share this one schedule.
					scheduleName = "COBie.System (Electrical Circuits)";  //the one page for all systems
					neededParameters = new List<string>
					{
						"COBie",
						"COBie.System.Name",
						"COBie.CreatedBy",
						"COBie.CreatedOn",
						"COBie.System.Description",
						"COBie.System.Category",
					};
					break;
				case ScheduleTypes.Components:
					settingState = stgs.Families;
					scheduleName = "COBie.Component";
					neededParameters = new List<string>
					{
						"COBie",
						"COBie.Component.Name",
						"COBie.CreatedBy",
						"COBie.CreatedOn",
						"COBie.Type.Name",
						"COBie.Space.Name",
						"COBie.Component.Description",
						"COBie.Component.SerialNumber",
						"COBie.Component.InstallationDate",
						"COBie.Component.WarrantyStartDate",
						"COBie.Component.TagNumber",
						"COBie.Component.BarCode",
						"COBie.Component.AssetIdentifier",
					};
                    break;
				case ScheduleTypes.Doors:
					settingState = stgs.Doors;
					scheduleName = "COBie.Component (Doors)";
					neededParameters = new List<string>
					{
						"COBie",
						"COBie.Component.Name",
						"COBie.CreatedBy",
						"COBie.CreatedOn",
						"COBie.Space.Name",
						"COBie.Component.Description",
						"COBie.Component.SerialNumber",
						"COBie.Component.InstallationDate",
						"COBie.Component.WarrantyStartDate",
						"COBie.Component.TagNumber",
						"COBie.Component.BarCode",
						"COBie.Component.AssetIdentifier",
					};
                    break;
				case ScheduleTypes.DuctSystems:
					settingState = stgs.DuctSystems;
					scheduleName = "COBie.System (Duct Systems)";  //the one page for all systems
					neededParameters = new List<string>
					{
						"COBie",
						"COBie.System.Name",
						"COBie.CreatedBy",
						"COBie.CreatedOn",
						"COBie.System.Description",
						"COBie.System.Category",
					};
					break;
				case ScheduleTypes.Levels:
					settingState = stgs.Levels;
					// All levels are listed on this one floor schedule.
					scheduleName = "COBie.Floor";  //the one page for all Levels
					neededParameters = new List<string>
					{
						"COBie",
						"COBie.Floor.Name",
						"COBie.CreatedBy",
						"COBie.CreatedOn",
						"COBie.Floor.Category",
						"COBie.Floor.Description",
						"COBie.Floor.Elevation",
						"COBie.Floor.Height",
					};
                    break;
				case ScheduleTypes.Pipes:
					settingState = stgs.PipeSystems;
					scheduleName = "COBie.System (Piping Systems)";  //the one page for all systems
					neededParameters = new List<string>
					{
						"COBie",
						"COBie.System.Name",
						"COBie.CreatedBy",
						"COBie.CreatedOn",
						"COBie.System.Description",
						"COBie.System.Category",
					};
					break;
				case ScheduleTypes.Rooms:
					settingState = stgs.Rooms;
					scheduleName = "COBie.Space (Rooms)";
					neededParameters = new List<string>
					{
						"COBie",
						"COBie.Space.Name",
						"COBie.Space.Category",
						"COBie.CreatedBy",
						"COBie.CreatedOn",
						"COBie.Space.Description",
						"COBie.Space.RoomTag",
						"COBie.Space.UsableHeight",
						"COBie.Space.GrossArea",
						"COBie.Space.NetArea",
					};
                    break;
				case ScheduleTypes.Spaces:
					settingState = stgs.Spaces;
					scheduleName = "COBie.Space (Spaces)";
					neededParameters = new List<string>
					{
						"COBie",
						"COBie.Space.Name",
						"COBie.Space.Category",
						"COBie.CreatedBy",
						"COBie.CreatedOn",
						"COBie.Space.Description",
						"COBie.Space.RoomTag",
						"COBie.Space.UsableHeight",
						"COBie.Space.GrossArea",
						"COBie.Space.NetArea",
					};
                    break;
				case ScheduleTypes.Switches:
					settingState = stgs.SwitchSystems;
					scheduleName = "COBie.System (Switch Systems)";  //the one page for all systems
					neededParameters = new List<string>
					{
						"COBie",
						"COBie.System.Name",
						"COBie.CreatedBy",
						"COBie.CreatedOn",
						"COBie.System.Description",
						"COBie.System.Category",
					};
					break;
				// The Type schedule checks Type-specific creation fields instead of the shared
				// COBie.CreatedBy and CreatedOn.
				case ScheduleTypes.Types:
					settingState = stgs.Types;
					scheduleName = "COBie.Type";
					neededParameters = new List<string>
					{
						"COBie.Type",
						"COBie.Type.Name",
						"COBie.Type.CreatedBy",
						"COBie.Type.CreatedOn",
						"COBie.Type.Category",
						"COBie.Type.Description",
						"COBie.Type.AssetType",
						"COBie.Type.Manufacturer",
						"COBie.Type.ModelNumber",
						"COBie.Type.WarrantyGuarantorParts",
						"COBie.Type.WarrantyDurationParts",
						"COBie.Type.WarrantyGuarantorLabor",
						"COBie.Type.WarrantyDurationLabor",
						"COBie.Type.WarrantyDurationUnit",
						"COBie.Type.ReplacementCost",
						"COBie.Type.ExpectedLife",
						"COBie.Type.DurationUnit",
						"COBie.Type.WarrantyDescription",
						"COBie.Type.NominalLength",
						"COBie.Type.NominalWidth",
						"COBie.Type.NominalHeight",
						"COBie.Type.ModelReference",
						"COBie.Type.Shape",
						"COBie.Type.Size",
						"COBie.Type.Color",
						"COBie.Type.Finish",
						"COBie.Type.Grade",
						"COBie.Type.Material",
						"COBie.Type.Constituents",
						"COBie.Type.Features",
						"COBie.Type.AccessibilityPerformance",
						"COBie.Type.CodePerformance",
						"COBie.Type.SustainabilityPerformance",
					};
                    break;
				case ScheduleTypes.Windows:
					settingState = stgs.Windows;
					scheduleName = "COBie.Component (Windows)";
					neededParameters = new List<string>
					{
						"COBie",
						"COBie.Component.Name",
						"COBie.CreatedBy",
						"COBie.CreatedOn",
						"COBie.Space.Name",
						"COBie.Component.Description",
						"COBie.Component.SerialNumber",
						"COBie.Component.InstallationDate",
						"COBie.Component.WarrantyStartDate",
						"COBie.Component.TagNumber",
						"COBie.Component.BarCode",
						"COBie.Component.AssetIdentifier",
					};
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(typ), typ, null);
			}

            // Import only if the setting is on and, outside the COBie system, none of the
            // schedule's columns has a custom mapping. FirstOrDefault returns null only when no
            // listed parameter is custom-mapped.
            return settingState && (map.System == ParameterSystems.COBie || neededParameters.FirstOrDefault(map.ParameterHasCustomMapping) == null);
        }
    }
}
