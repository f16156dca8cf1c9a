/*
 * Lets the user edit the COBie settings and parameter mapping of the active project, and then
 * prepares the model through a setup service while a progress dialog is shown. Execute checks the
 * document, loads its settings repository, and opens a settings window on a cloned copy of the
 * settings that shares the repository's parameter map. While that window is open, two event
 * handlers do the work: Mp_BrowseParams offers parameter names to fill a mapping field, and
 * Vm_SaveSettings writes changes back and saves the repository. If the window closes with OK,
 * SetupActiveModel runs the setup, shows each warning it returns, and restores the view that was
 * active before.
 */
namespace JALRANIX.BIT.COBie.Revit.Shell
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Windows.Interop;
	using JALRANIX.BIT.COBie.API;
	using JALRANIX.BIT.COBie.API.DataModel;
	using static JALRANIX.BIT.COBie.API.Enums;
	using JALRANIX.BIT.COBie.API.Localization;
	using JALRANIX.BIT.COBie.API.Services;
	using JALRANIX.BIT.COBie.Core.Settings;
	using JALRANIX.BIT.COBie.Revit.API;
	using JALRANIX.BIT.COBie.Revit.API.Services;
	using JALRANIX.BIT.COBie.Revit.API.Services.Implementation;
	using JALRANIX.BIT.Common.API.Localization;
	using JALRANIX.BIT.Common.Core;
	using global::BIT.Common.RevitAPI;

	using Autodesk.Revit.Attributes;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.UI;

	/// <summary>
	/// Manual mode means the command opens its own transactions, as SetupActiveModel does for the
	/// view reset.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class CmdSetup : IExternalCommand
	{
		/// <summary>
		/// The event handlers read these fields, so Execute must set them before the settings
		/// window opens.
		/// </summary>
		private Document _revDoc;
		private ICategoryParameterDataService _cpdService;
		private ISettingsService _currentSettings;

		public Result Execute([SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "Required by API")] ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			this._revDoc = commandData.Application.ActiveUIDocument.Document;

			// Returns Failed without writing anything to message.
			if (!SharedRevit.ValidateDocument(this._revDoc))
			{
				return Result.Failed;
			}

			this._cpdService = new CategoryParameterDataService(this._revDoc, new BuiltInCategoryService());

			this._currentSettings = UtilityRevit.GetDocumentRepository(this._revDoc);

			// The window edits a clone, so the stored settings change only when Vm_SaveSettings
			// copies the clone back.
			SettingManager model = this._currentSettings.Settings.Clone();

			this._currentSettings.ParameterMap.System = ParameterSystems.RevitParametersOnly;
			// Clean comes after the System change, just as Vm_SaveSettings calls Clean after
			// storing, so the dirty checks there start from this state.
			this._currentSettings.ParameterMap.Clean();
			this._currentSettings.ParameterMap.BrowseParams += this.Mp_BrowseParams;

			// The model shares the repository's ParameterMap object itself, so edits to the map in
			// the window reach _currentSettings.ParameterMap directly.
			model.Map = this._currentSettings.ParameterMap;
			model.Clean();
			model.SaveSettings += this.Vm_SaveSettings;

			Wnd_Settings wnd_Settings = new Wnd_Settings(model);
			WindowInteropHelper helper = new WindowInteropHelper(wnd_Settings);
			// Setting the owner to Revit's main window keeps the modal window in front of Revit.
			helper.Owner = commandData.Application.MainWindowHandle;
			var show = wnd_Settings.ShowDialog();

			// ShowDialog returns a nullable bool, so both false and null count as cancelled.
			if (show != true) return Result.Cancelled;

			var ss = new ModelSetupService();
			Result r = SetupActiveModel(commandData.Application, ref message, ss);

			if (r != Result.Succeeded) return r;

			// SetupActiveModel writes message only on the path that returns Failed, so a non-empty
			// message here is the caller's value, and it turns success into Failed.
			if (string.IsNullOrEmpty(message))
			{
				return Result.Succeeded;
			}
			else
			{
				return Result.Failed;
			}
		}




		private void Mp_BrowseParams(ParameterMap sender, ParameterMappingField fld)
		{
			// First throws if no mapping contains fld.
			ParameterMapping mp = sender.Mappings.First(x => x.Fields.Contains(fld));
			List<CategoryParameterData> paraData = _cpdService.GetParameterData(sender.Mappings);

			List<BuiltInParameter> ignorableParameters = new List<BuiltInParameter>
			{
				(BuiltInParameter)(-1002051),
				(BuiltInParameter)(-1002052),
				(BuiltInParameter)(-1002050),
				(BuiltInParameter)(-1002000),
				(BuiltInParameter)(-1150329),
				(BuiltInParameter)(-1150333),
				(BuiltInParameter)(-1150351),
				(BuiltInParameter)(-1150327),
				(BuiltInParameter)(-1017021),
				(BuiltInParameter)(-1017021),
				(BuiltInParameter)(-1140766),
				(BuiltInParameter)(-1140736),
				(BuiltInParameter)(-1140746),
				(BuiltInParameter)(-1140726),
			};
			// These names are dropped only for built-in parameters; a parameter with BipId -1 and
			// the same name is kept.
			List<string> ignorableNames = new List<string>
			{
				CommonResources.Label_Family,
				CobieResources.Label_FamilyAndType,
				CobieResources.Label_TypeId,
				CobieResources.SheetName_Type
			};

			// Keeps parameters from the mapping's categories, only Yes/No types when
			// ForceYesNoMapping is set, and type parameters only unless the mapping is an instance
			// mapping; grouping by name lists, for example, a name found in three categories just
			// once.
			List<ParamCheck> items = (from x in paraData
									  where mp.BICategories.Contains(x.BicId)
									  from y in x.ParamLists
									  from z in y.Params
									  where !mp.ForceYesNoMapping || RevitUtilities.IsParameterYesNo(z.ParameterTypeId)
									  where !ignorableParameters.Contains((BuiltInParameter)z.BipId)
									  where !ignorableNames.Contains(z.ParamName) || z.BipId == -1
									  where mp.IsInstance || !z.IsInstance
									  orderby z.ParamName
									  group z by z.ParamName into g
									  select new ParamCheck { Name = g.Key }).ToList();

			Dlg_ParamSelection pp = new Dlg_ParamSelection { DataContext = items };
			var show = pp.ShowDialog();

			if (show == true)
			{
				// Only the first selected item is used; with none selected, fld keeps its text.
				ParamCheck sel = items.FirstOrDefault(x => x.IsSelected);

				if (sel != null)
				{
					fld.Text = sel.Name;
				}
			}
		}

		private void Vm_SaveSettings(SettingManager sender)
		{
			// Nothing is saved and no message box is shown when neither the settings nor the map
			// changed.
			if (!sender.IsDirty && !sender.Map.IsDirty) return;

			try
			{
				// A clone is stored, so later edits in the window do not change the stored object.
				this._currentSettings.Settings = sender.Clone();
				sender.Clean();

				if (sender.Map.IsDirty)
				{
					this._currentSettings.ParameterMap = sender.Map;
					sender.Map.Clean();
				}

				this._currentSettings.Save();
			}
			catch (Exception e)
			{
				AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short,
										CommonResources.Warning_FailedTitle,
										CobieResources.Warning_SaveSettingsFailed + ":" + Environment.NewLine + Environment.NewLine + e.Message +
										Environment.NewLine + Environment.NewLine + e.Message,
										AutodeskMessagebox.AutodeskMessageboxImages.Question, null,
										AutodeskMessagebox.AutodeskMessageboxResults.No, AutodeskMessagebox.AutodeskMessageboxResults.No);
				return;
			}

			AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short,
										CobieResources.Label_SuccessTitle,
										CobieResources.Info_SavedSuccessfully,
										AutodeskMessagebox.AutodeskMessageboxImages.Information, null,
										AutodeskMessagebox.AutodeskMessageboxResults.No, AutodeskMessagebox.AutodeskMessageboxResults.No);
		}

		/// <summary>
		/// The caller supplies the setup service, and Execute passes a new ModelSetupService.
		/// </summary>
		public static Result SetupActiveModel(UIApplication app, ref string message, IModelSetupService setupService)
		{
			Dlg_Progress prog = new Dlg_Progress(string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CE_Short));
			WindowInteropHelper helper = new WindowInteropHelper(prog);
			helper.Owner = app.MainWindowHandle;
			prog.Show();
			prog.UpdateProgress(0, CobieResources.ProgressSteps_Binding);

			setupService.ProgressChanged += (percent, description) => prog.UpdateProgress(percent, description);

			// The active view is kept so it can be set back after the setup.
			View initialView = app.ActiveUIDocument.ActiveView;
			try
			{
				List<string> messages;

				setupService.SetupModel(app.ActiveUIDocument.Document, out messages);

				foreach (string com in messages)
				{
					AutodeskMessagebox.Show(CommonResources.Application_Title_CE_Short,
												CobieResources.Warning_ParameterFailureMainText,
												com,
												AutodeskMessagebox.AutodeskMessageboxImages.Warning, null,
												AutodeskMessagebox.AutodeskMessageboxResults.No,
												AutodeskMessagebox.AutodeskMessageboxResults.No);
				}
			}
			catch (Exception e)
			{
				message = e.Message;
				// The progress dialog is closed on this path too, and the exception text is
				// returned through message.
				prog.Close();
				return Result.Failed;
			}

			// If the regenerate or the view reset fails, the transaction is rolled back and the
			// error is swallowed, so the method still returns Succeeded.
			using (Transaction trans = new Transaction(app.ActiveUIDocument.Document, CobieResources.TransactionName_ResetActiveView))
			{
				try
				{
					trans.Start();
					app.ActiveUIDocument.Document.Regenerate();
					app.ActiveUIDocument.ActiveView = initialView;
					trans.Commit();
				}
				catch
				{
					if (trans.HasStarted())
					{
						trans.RollBack();
					}
				}
			}

			prog.UpdateProgress(100, CobieResources.ProgressSteps_Finalizing);
			prog.Close();
			return Result.Succeeded;
		}
	}
}
