using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;
using Microsoft.Win32;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
	[System.Diagnostics.DebuggerDisplay("{CurrentFilePath}")]
	public class BatchVM : DialogCloser
	{
		/// <summary>Gets the selected files to check.</summary>
		public ObservableCollection<FileCheckSetting> FileList { get; }

		public CheckSet CheckSet { get; set; }

		/// <summary>Gets or sets the path of the current project file.</summary>
		public string CurrentFilePath { get; set; }

		public string DialogTitle => string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_MC_Short);

		/// <summary>Gets a command to add the current file to the file list.</summary>
		[NotNull]
		public ICommand CmdAddCurrent { get; }

		/// <summary>Gets a command to add files to the file list.</summary>
		[NotNull]
		public ICommand CmdAdd { get; }

		/// <summary>Gets a command to clear the file list.</summary>
		[NotNull]
		public ICommand CmdClear { get; }

		/// <summary>Gets a command to check links of all models.</summary>
		[NotNull]
		public ICommand CmdAllLinks { get; }

		/// <summary>Gets a command to not check links of models.</summary>
		[NotNull]
		public ICommand CmdNoLinks { get; }

		/// <summary>Gets a command to run the check.</summary>
		[NotNull]
		public ICommand CmdRun { get; }

		/// <summary>Gets a command to cancel the check and close the dialog.</summary>
		[NotNull]
		public ICommand CmdCancel { get; }

		/// <summary>Gets a command to start Help for batch VM.</summary>
		[NotNull]
		public ICommand CmdHelp { get; }

		/// <summary>Initializes a new instance of the <see cref="BatchVM" /> class.</summary>
		public BatchVM(string currentFile = null, List<string> preSelectFiles = null)
		{
			// CanExecute stays false while the current path is already listed. String == is
			// ordinal and case-sensitive, so paths that differ only in case count as different
			// files.
			CmdAddCurrent = new RelayCommand(AddCurrent, args => FileList.FirstOrDefault(x => x.FilePath == CurrentFilePath) == null);
			CmdAdd = new RelayCommand(Add);
			CmdClear = new RelayCommand(Clear, x => FileList.Count > 0);
			CmdAllLinks = new RelayCommand(AllLinks, x => FileList.Count > 0);
			CmdNoLinks = new RelayCommand(NoLinks, x => FileList.Count > 0);
			CmdRun = new RelayCommand(Run, x => FileList.Count > 0);
			CmdCancel = new RelayCommand(Cancel);
			CmdHelp = new RelayCommand(Help);

			// Created after the commands, whose predicates read FileList only when queried. It
			// must exist before the adds below.
			FileList = new ObservableCollection<FileCheckSetting>();

			// Add the currently open document, typically an rvt project, if available
			// The current model is the one "Add Current" adds back.
			CurrentFilePath = currentFile;
			if (!string.IsNullOrEmpty(currentFile))
			{
				// Constructor entries skip the duplicate check used by AddCurrent and Add, so a
				// preselected path equal to currentFile is listed twice.
				FileList.Add(new FileCheckSetting(currentFile));
			}

			// Add any files chosen from the UI before the launch of batch checking
			if (preSelectFiles == null)
			{
				return;
			}

			foreach (var file in preSelectFiles)
			{
				FileList.Add(new FileCheckSetting(file));
			}
		}

		private void AddCurrent(object args)
		{
			// Repeats the CanExecute test because Execute can be called without it.
			if (FileList.FirstOrDefault(x => x.FilePath == CurrentFilePath) == null)
			{
				FileList.Add(new FileCheckSetting(CurrentFilePath));
			}
		}

		private void Add(object args)
		{
			var dlg = new OpenFileDialog()
			          {
				          AddExtension = true,
				          CheckFileExists = true,
				          CheckPathExists = true,
				          DefaultExt = ".rvt",
				          DereferenceLinks = true,
				          Filter = string.Format(MCResources.DefaultText_RevitProjectsFilter, @"(*.rvt)|*.rvt"),
				          Multiselect = true,
				          Title = MCResources.Label_AddModelsTitle
			          };

			// ShowDialog returns bool?, and both false and null mean the user did not confirm.
			if (dlg.ShowDialog() != true)
			{
				return;
			}

			foreach (string s in dlg.FileNames)
			{
				// Paths already listed are skipped, so picking a file again keeps one entry and
				// its CheckLinks setting.
				if (FileList.FirstOrDefault(x => x.FilePath == s) == null)
				{
					FileList.Add(new FileCheckSetting(s));
				}
			}
		}

		private void Clear(object args)
		{
			// Only an explicit Yes clears the list. Any other result keeps it.
			if (AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
			                            MCResources.Warning_RemoveAllFilesTitle,
			                            MCResources.Warning_RemoveAllFiles,
			                            AutodeskMessagebox.AutodeskMessageboxImages.Question,
			                            new List<AutodeskMessagebox.AutodeskMessageboxResults>
			                            {
				                            AutodeskMessagebox.AutodeskMessageboxResults.Yes,
				                            AutodeskMessagebox.AutodeskMessageboxResults.No
			                            },
			                            AutodeskMessagebox.AutodeskMessageboxResults.None,
			                            AutodeskMessagebox.AutodeskMessageboxResults.None)
			    == AutodeskMessagebox.AutodeskMessageboxResults.Yes)
			{
				FileList.Clear();
			}
		}

		/// <summary>
		/// Applies only to files listed now. Files added later keep their own setting.
		/// </summary>
		private void AllLinks(object args)
		{
			foreach (FileCheckSetting item in FileList)
			{
				item.CheckLinks = true;
			}
		}

		private void NoLinks(object args)
		{
			foreach (FileCheckSetting item in FileList)
			{
				item.CheckLinks = false;
			}
		}

		private void Run(object args)
		{
			// CanExecute already blocks an empty list, but a direct Execute call still lands here
			// and shows a warning instead of closing.
			if (FileList.Count < 1)
			{
				AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short,
				                        MCResources.Warning_NoFilesSelectedTitle,
				                        MCResources.Warning_NoFilesSelected);

				return;
			}

			// Closes with true. Cancel closes with false.
			SendDialogClose(true);
		}

		private void Cancel(object args) { SendDialogClose(false); }

		private static void Help(object args) => Common.Core.UIUtility.ShowHelp();
	}
}
