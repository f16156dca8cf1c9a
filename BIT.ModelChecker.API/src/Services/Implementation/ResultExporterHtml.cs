/*
 * Renders a ReportRun as HTML by filling embedded template fragments whose placeholders are names
 * wrapped in double asterisks. The constructor loads six templates once. GetReportText builds one
 * page for a chosen file result: a tab per file, the check set header, a summary block for that
 * file, and a nested tree of headings, sections and checks built by GetHeading, GetSection,
 * GetCheck and BuildListView. ExportReport calls GetReportText once per file result and writes
 * each page to its own .html file, and the tab links point at those same file names. ClipboardHTML
 * wraps finished HTML in a byte-offset header for clipboard copies.
 */
using JALRANIX.BIT.ModelChecker.API.Converters;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
	/// <summary>
	/// Implementation of the <see cref="IResultExporter" /> for exporting HTML
	/// </summary>
	[Localizable(false)]
	public class ResultExporterHtml : IResultExporter
	{
		#region Consts

		/// <summary>
		/// Character sequence used to identify replacable text in templates
		/// </summary>
		[NotNull] private const string _replaceQualifier = "**";

		#endregion

		#region Fields

		/// <summary>
		/// Options used for export
		/// </summary>
		[NotNull]
		private readonly HtmlExportOptions _options;

		/// <summary>
		/// Export template for the entire export
		/// </summary>
		[NotNull]
		private readonly string _rptShell;

		/// <summary>
		/// Portion of the export used for tabs
		/// </summary>
		[NotNull]
		private readonly string _rptTab;

		/// <summary>
		/// Portion of the export used for general report information
		/// </summary>
		[NotNull]
		private readonly string _rptFileReport;

		/// <summary>
		/// Portion of the export used for headings
		/// </summary>
		[NotNull]
		private readonly string _rptHeading;

		/// <summary>
		/// Portion of the export used for sections
		/// </summary>
		[NotNull]
		private readonly string _rptSection;

		/// <summary>
		/// Portion of the export used for checks
		/// </summary>
		[NotNull]
		private readonly string _rptCheck;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public ResultExporterHtml() : this(null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ResultExporterHtml"/> class.
		/// </summary>
		/// <param name="options">The options.</param>
		/// <exception cref="System.Exception">
		/// When blank templates
		/// </exception>
		[UsedImplicitly]
		public ResultExporterHtml([CanBeNull] HtmlExportOptions options)
		{
			// A null options object falls back to defaults, and each label below falls back again
			// to a resource string or fixed text wherever its own option is null.
			_options = options ?? new HtmlExportOptions();

			// Templates are embedded resources named after this class's namespace plus
			// ReportTemplates, so moving the class or the template files changes the names looked
			// up here.
			string strTemplatesPath = typeof(ResultExporterHtml).Namespace + ".ReportTemplates";
			Assembly assemblyModelChecker = typeof(ResultExporterHtml).Assembly;

			_rptShell = CommonUtility.GetEmbeddedText(assemblyModelChecker, strTemplatesPath + ".Tmp_Rpt_Shell.html");
			_rptTab = CommonUtility.GetEmbeddedText(assemblyModelChecker, strTemplatesPath + ".Tmp_Rpt_Tab.html");
			_rptHeading = CommonUtility.GetEmbeddedText(assemblyModelChecker, strTemplatesPath + ".Tmp_Rpt_Detail_Heading.html");
			_rptSection = CommonUtility.GetEmbeddedText(assemblyModelChecker, strTemplatesPath + ".Tmp_Rpt_Detail_Section.html");
			_rptCheck = string.Empty;
			_rptCheck = CommonUtility.GetEmbeddedText(assemblyModelChecker, strTemplatesPath + ".Tmp_Rpt_Detail_Check.html");
			_rptFileReport = CommonUtility.GetEmbeddedText(assemblyModelChecker, strTemplatesPath + ".Tmp_Rpt_FileReport.html");

			// A template that comes back null, empty or whitespace fails construction, so the
			// render methods can treat every fragment as holding text.
			if (string.IsNullOrWhiteSpace(_rptSection) || string.IsNullOrWhiteSpace(_rptTab) || string.IsNullOrWhiteSpace(_rptCheck) ||
			    string.IsNullOrWhiteSpace(_rptShell) || string.IsNullOrWhiteSpace(_rptHeading) || string.IsNullOrWhiteSpace(_rptFileReport))
			{
				throw new Exception(MCResources.Warning_BlankReportTemplates);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Exports report as HTML
		/// </summary>
		/// <param name="report">The report.</param>
		/// <param name="options">The options.</param>
		public void ExportReport(ReportRun report, ExportOptions options)
		{
			if (report is null)
			{
				throw new ArgumentNullException(nameof(report));
			}

			if (options is null)
			{
				throw new ArgumentNullException(nameof(options));
			}

			// Only a null or empty location is rejected here.
			if (string.IsNullOrEmpty(options.ExportLocation))
			{
				throw new ArgumentOutOfRangeException("ExportLocation", MCResources.Warning_ExportExcel_LocationBlank);
			}

			// Each file result is rendered with itself as the active result, so every written page
			// shows its own tab as selected. An empty FileResults list writes nothing and creates
			// no folder.
			foreach (FileReport result in report.FileResults)
			{
				string html = GetReportText(report, result);

				if (!Directory.Exists(options.ExportLocation))
				{
					// The folder is created the first time it is needed, and CreateDirectory also
					// builds any missing parent folders.
					Directory.CreateDirectory(options.ExportLocation);
				}

				// The base name plus .html matches the RefLink that GenerateTab writes, so the
				// tabs link between sibling pages. Two results whose RevitFile paths share a base
				// name map to one path, and the later write replaces the earlier one.
				string filePath = Path.Combine(options.ExportLocation, Path.GetFileNameWithoutExtension(result.RevitFile) + ".html");
				SaveFile(html, filePath);
			}
		}

		/// <summary>
		/// Generates the report as text
		/// </summary>
		/// <param name="report">The report.</param>
		/// <param name="activeResultOverride">The active result override.</param>
		/// <returns>String containing the exported report</returns>
		/// <exception cref="InvalidOperationException">Either active result or override result must be set</exception>
		public string GetReportText(ReportRun report, [CanBeNull] FileReport activeResultOverride = null)
		{
			// The override wins over report.ActiveResult. ExportReport passes each file result
			// here, while a caller that omits the override depends on ActiveResult being set.
			FileReport activeFileReport = activeResultOverride ?? report.ActiveResult;

			if (activeFileReport is null)
			{
				throw new InvalidOperationException("Either active result or override result must be set");
			}

			//TABS
			string strTabs = string.Empty;

			// There is one tab per file result, in FileResults order. A tab is marked active when
			// its RevitFile string exactly equals the active one, so duplicate paths would mark
			// more than one tab.
			foreach (FileReport result in report.FileResults)
			{
				strTabs += GenerateTab(result, result.RevitFile == activeFileReport.RevitFile);
			}

			//GENERAL
			string reportText = _rptShell;

			// For each shell label, the option value takes precedence over the built-in resource
			// text or the fixed icon address.
			reportText = ReplacePlaceHolder(reportText, "AppName", _options.AppName ?? CommonResources.Application_Title_MC_Long);
			reportText = ReplacePlaceHolder(reportText, "AppImage", _options.AppImage ?? "https://assets.example/modelchecker/reports/Icon_ModelChecker_24.png");
			reportText = ReplacePlaceHolder(reportText, "LabelTitle", _options.LabelTitle ?? CommonResources.Label_Title);
			reportText = ReplacePlaceHolder(reportText, "LabelDate", _options.LabelDate ?? CommonResources.Label_Date);
			reportText = ReplacePlaceHolder(reportText, "LabelAuthor", _options.LabelAuthor ?? CommonResources.Label_Author);
			reportText = ReplacePlaceHolder(reportText, "LabelDescription", _options.LabelDescription ?? CommonResources.Label_Description);

			// report.CheckSet must be non-null here, and its values are the same on every page
			// that ExportReport writes.
			reportText = ReplacePlaceHolder(reportText, "ChecksetImage", report.CheckSet.ImagePath);
			reportText = ReplacePlaceHolder(reportText, "ConfigTitle", report.CheckSet.Title);
			var convLastUpdate = new ConvLastUpdate();
			// The converter's result may be null, and a null value passed to ReplacePlaceHolder
			// removes the placeholder instead of printing text.
			string lastUpdate = convLastUpdate.Convert(report.CheckSet.LastUpdate, typeof(DateTime), null, CultureInfo.CurrentCulture)?.ToString();
			reportText = ReplacePlaceHolder(reportText, "ConfigDate", lastUpdate);
			reportText = ReplacePlaceHolder(reportText, "ConfigAuthor", report.CheckSet.Author);
			reportText = ReplacePlaceHolder(reportText, "ConfigDescription", report.CheckSet.Description);

			reportText = ReplacePlaceHolder(reportText, "Tabs", strTabs);

			//FILE DATA
			string reportResult = _rptFileReport;

			// The file summary template is filled on its own and only then spliced into the shell
			// at FileData, so its placeholders never meet shell values.
			reportResult = ReplacePlaceHolder(reportResult, "LabelCheckSummary", _options.LabelCheckSummary ?? MCResources.Label_CheckSummaryTitle);
			reportResult = ReplacePlaceHolder(reportResult, "LabelReportDate", _options.LabelReportDate ?? MCResources.Label_ReportDate);
			reportResult = ReplacePlaceHolder(reportResult, "LabelRevitFilePath", _options.LabelRevitFilePath ?? MCResources.Label_RevitFilePath);
			reportResult = ReplacePlaceHolder(reportResult, "LabelChecksetFile", _options.LabelCheckSetFile ?? MCResources.Label_ChecksetFile);

			// The converters are called with CurrentCulture, so the pass rate and breakdown text
			// follow the current thread's culture.
			string passRate = (string)new ConvPassPercent().Convert(activeFileReport, typeof(string), null, CultureInfo.CurrentCulture);
			reportResult = ReplacePlaceHolder(reportResult, "PassRate", passRate);

			// HasPassFail chooses between the overallShown and overallHidden class names.
			reportResult = ReplacePlaceHolder(reportResult, "ResultShownClass", activeFileReport.HasPassFail ? "overallShown" : "overallHidden");
			// Pass percent maps to three classes: below 70 is resultLow, from 70 up to but not
			// including 90 is resultMedium, and 90 or more is resultHigh. For example, 85 fails
			// the first test, passes the second and gives resultMedium.
			if (activeFileReport.PassPercent < 70)
			{
				reportResult = ReplacePlaceHolder(reportResult, "ResultClass", "resultLow");
			}
			else if (activeFileReport.PassPercent < 90)
			{
				reportResult = ReplacePlaceHolder(reportResult, "ResultClass", "resultMedium");
			}
			else
			{
				reportResult = ReplacePlaceHolder(reportResult, "ResultClass", "resultHigh");
			}

			reportResult = ReplacePlaceHolder(reportResult, "ResultDate", activeFileReport.DateDisplay);
			// File paths are HTML-encoded here, while DateDisplay and the converter outputs are
			// inserted as they come.
			reportResult = ReplacePlaceHolder(reportResult, "ResultRevitFile", WebUtility.HtmlEncode(activeFileReport.RevitFile));
			reportResult = ReplacePlaceHolder(reportResult, "ResultChecksetFile", WebUtility.HtmlEncode(activeFileReport.CheckSetFile));

			string breakdownDisplay = (string)new ConvCheckBreakdown().Convert(activeFileReport, typeof(string), null, CultureInfo.CurrentCulture);
			reportResult = ReplacePlaceHolder(reportResult, "ResultBreakdown", breakdownDisplay);

			string fileName = (string)new ConvFileNameDisplay().Convert(activeFileReport.RevitFile, typeof(string), null, CultureInfo.CurrentCulture);

			// Each placeholder is wrapped in the qualifier on both sides, so **RevitFile** cannot
			// match inside **RevitFileName** or **ResultRevitFile**, and the order of these
			// replacements does not matter.
			reportResult = ReplacePlaceHolder(reportResult, "RevitFileName", WebUtility.HtmlEncode(fileName));
			reportResult = ReplacePlaceHolder(reportResult, "RevitFile", WebUtility.HtmlEncode(activeFileReport.RevitFile));
			reportResult = ReplacePlaceHolder(reportResult, "ReportDate", activeFileReport.DateDisplay);
			reportResult = ReplacePlaceHolder(reportResult, "ConfigFile", WebUtility.HtmlEncode(activeFileReport.CheckSetFile));

			reportText = ReplacePlaceHolder(reportText, "FileData", reportResult);

			//HEADINGS
			string strHeadings = string.Join("\n", activeFileReport.Headings.Select(GetHeading));

			// The heading tree goes in last, so no later replacement scans the heading, section
			// and check text it carries.
			reportText = ReplacePlaceHolder(reportText, "CheckStructure", strHeadings);

			return reportText;
		}

		/// <summary>
		/// Generates the data for the HTML clipboard content
		/// </summary>
		/// <param name="standardHTML">HTML content</param>
		/// <returns>HTML content with formatted metadata for copying to Windows clipboard</returns>
		public string ClipboardHTML(string standardHTML)
		{
			// The header lines are 12 bytes for Version, 18 for StartHTML and 16 for EndHTML once
			// its value has seven digits. Together they give the 46 used both as the StartHTML
			// value and as the offset added below.
			var HTMLBlob = "Version:0.9\n";
			HTMLBlob += "StartHTML:0000046\n";
			// The offsets count UTF-8 bytes; the three header lines take the first 46.
			var len = System.Text.Encoding.UTF8.GetByteCount(standardHTML) + 46;
			var EndHtmlVal = len.ToString();
			// Pads the value to seven digits so the EndHTML line stays at 16 bytes. For a 100-byte
			// body the value is 146, which becomes 0000146.
			while (EndHtmlVal.Length < 7)
			{
				EndHtmlVal = "0" + EndHtmlVal;
			}
			HTMLBlob += "EndHTML:" + EndHtmlVal + "\n";
			// The body is appended unchanged, so the EndHTML value equals the UTF-8 byte length of
			// the whole returned text.
			HTMLBlob += standardHTML;
			return HTMLBlob;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Generates an HTML export for a tab
		/// </summary>
		/// <param name="vm">Report</param>
		/// <param name="showActive">Whether this report should be showing active</param>
		/// <returns>System.String.</returns>
		[NotNull]
		private string GenerateTab([NotNull] FileReport vm, bool showActive)
		{
			if (vm is null)
			{
				throw new ArgumentNullException(nameof(vm));
			}

			// The tab label and the link both use the RevitFile base name, which matches the file
			// name ExportReport writes for that result.
			string strTab = ReplacePlaceHolder(_rptTab, "TabName", WebUtility.HtmlEncode(Path.GetFileNameWithoutExtension(vm.RevitFile)));
			strTab = ReplacePlaceHolder(strTab, "TabClass", showActive ? "tabItemActive" : "tabItem");
			strTab = ReplacePlaceHolder(strTab, "RefLink", WebUtility.HtmlEncode(Path.GetFileNameWithoutExtension(vm.RevitFile) + ".html"));
			return strTab;
		}

		/// <summary>
		/// Saves the file to disk
		/// </summary>
		/// <param name="html">HTML string</param>
		/// <param name="filePath">File path</param>
		private void SaveFile([NotNull] string html, [NotNull] string filePath)
		{
			if (html is null)
			{
				throw new ArgumentNullException(nameof(html));
			}

			if (filePath is null)
			{
				throw new ArgumentNullException(nameof(filePath));
			}

			// File.CreateText creates the target or overwrites an existing file, and writes UTF-8
			// text.
			StreamWriter file = File.CreateText(filePath);
			file.Write(html);
			file.Close();
		}

		/// <summary>
		/// Replaces the placeholder.
		/// </summary>
		/// <param name="fullString">The full string.</param>
		/// <param name="placeHolder">The place holder.</param>
		/// <param name="newValue">The new value.</param>
		/// <returns>System.String.</returns>
		[NotNull]
		private string ReplacePlaceHolder([NotNull] string fullString, [NotNull] string placeHolder, [CanBeNull] string newValue)
		{
			if (fullString is null)
			{
				throw new ArgumentNullException(nameof(fullString));
			}

			if (placeHolder is null)
			{
				throw new ArgumentNullException(nameof(placeHolder));
			}

			// For example, "Title" becomes "**Title**". Every occurrence is replaced, so a
			// placeholder used several times in a template gets the same value, and a null
			// newValue makes string.Replace remove the placeholder.
			string strFind = _replaceQualifier + placeHolder + _replaceQualifier;
			return fullString.Replace(strFind, newValue);
		}

		/// <summary>
		/// Gets an HTML export for a heading.
		/// </summary>
		/// <param name="heading">Heading</param>
		/// <returns>HTML string</returns>
		[NotNull]
		private string GetHeading([NotNull] Heading heading)
		{
			if (heading is null)
			{
				throw new ArgumentNullException(nameof(heading));
			}

			string strHeading = _rptHeading;

			strHeading = ReplacePlaceHolder(strHeading, "Title", heading.HeaderValue);

			var convFormDisplay = new ConvFormattedSummary();
			string breakdownDisplay = (string)convFormDisplay.Convert(heading, typeof(string), null, CultureInfo.CurrentCulture);

			// Any Foreground attribute whose colour starts with #FF becomes an inline CSS colour:
			// Foreground="#FF00AA00" turns into style="color: #00AA00". Attributes with another
			// leading pair are left as they are, and a null summary removes the placeholder.
			strHeading = ReplacePlaceHolder(strHeading, "Breakdown", breakdownDisplay?.Replace("Foreground=\"#FF", "style=\"color: #"));

			strHeading = ReplacePlaceHolder(strHeading, "Description", heading.Description);

			// Sections are concatenated with no separator, whereas GetReportText joins headings
			// with newlines.
			string strSections = string.Join(string.Empty, heading.Sections.Select(GetSection));

			strHeading = ReplacePlaceHolder(strHeading, "Content", strSections);

			return strHeading;
		}

		/// <summary>
		/// Gets an export for a section
		/// </summary>
		/// <param name="section">Section</param>
		/// <returns>HTML string</returns>
		[NotNull]
		private string GetSection([NotNull] Section section)
		{
			if (section is null)
			{
				throw new ArgumentNullException(nameof(section));
			}

			string strSection = _rptSection;
			strSection = ReplacePlaceHolder(strSection, "Title", section.HeaderValue);

			var convFormDisplay = new ConvFormattedSummary();
			string breakdownDisplay = (string)convFormDisplay.Convert(section, typeof(string), null, CultureInfo.CurrentCulture);

			// This applies the same Foreground-to-CSS colour rewrite as GetHeading.
			strSection = ReplacePlaceHolder(strSection, "Breakdown", breakdownDisplay?.Replace("Foreground=\"#FF", "style=\"color: #"));

			strSection = ReplacePlaceHolder(strSection, "Description", section.Description);

			string strSubsections = string.Empty;

			// Sub-items are rendered in their stored order. Nested Sections recurse through this
			// method, Checks go to GetCheck, and any other StructureItem kind is skipped without
			// output.
			foreach (StructureItem item in section.SubItems)
			{
				if (item is Section subSection)
				{
					strSubsections += GetSection(subSection);
				}
				else if (item is Check check)
				{
					strSubsections += GetCheck(check);
				}
			}

			strSection = ReplacePlaceHolder(strSection, "Content", strSubsections);

			return strSection;
		}

		/// <summary>
		/// Gets an HTML export for a check.
		/// </summary>
		/// <param name="check">Check</param>
		/// <returns>HTML string</returns>
		[NotNull]
		private string GetCheck([NotNull] Check check)
		{
			if (check is null)
			{
				throw new ArgumentNullException(nameof(check));
			}

			string strCheck = _rptCheck;

			// Each result value picks a fixed icon address. A value outside the five handled cases
			// throws, so a new CheckResults member needs its own case here.
			switch (check.CheckResult.Result)
			{
				case CheckResults.Pass:
					strCheck = ReplacePlaceHolder(strCheck, "ResultImage", "https://assets.example/modelchecker/reports/Icon_Report_Pass_26.png");
					break;

				case CheckResults.Fail:
					strCheck = ReplacePlaceHolder(strCheck, "ResultImage", "https://assets.example/modelchecker/reports/Icon_Report_Fail_26.png");
					break;

				case CheckResults.Error:
					strCheck = ReplacePlaceHolder(strCheck, "ResultImage", "https://assets.example/modelchecker/reports/Icon_Error_26.png");
					break;

				case CheckResults.Report:
					strCheck = ReplacePlaceHolder(strCheck, "ResultImage", "https://assets.example/modelchecker/reports/Icon_Report_Report_26.png");
					break;

				case CheckResults.NotRun:
					strCheck = ReplacePlaceHolder(strCheck, "ResultImage", "https://assets.example/modelchecker/reports/Icon_Report_NotRun_26.png");
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			strCheck = ReplacePlaceHolder(strCheck, "ResultTooltip", check.CheckResult.ReportResultTooltip);
			strCheck = ReplacePlaceHolder(strCheck, "Title", check.HeaderValue);
			strCheck = ReplacePlaceHolder(strCheck, "Description", check.Description);
			// Each optional block is either a styled div or an empty string, chosen by the
			// matching CheckResult flag, so a hidden block leaves no placeholder text behind.
			strCheck = ReplacePlaceHolder(strCheck, "FailureMessage", check.CheckResult.ShowFailureMessage ? "<div class=\"portalHeadlineText\" style=\"margin-top: 15px\">" + check.FailureMessage + "</div>" : string.Empty);
			// The count text comes from Utility.GetTotalDisplay over ListItems, and its label
			// prefers the LabelCount option, as the count column header does.
			strCheck = ReplacePlaceHolder(strCheck, "TotalCount", check.CheckResult.ShowTotalCount ? "<div class=\"portalHeadlineText\" style=\"margin-top: 15px\">" + (_options.LabelCount ?? MCResources.Label_Count) + ": " + Utility.GetTotalDisplay(check.CheckResult.ListItems) + "</div>" : string.Empty);
			strCheck = ReplacePlaceHolder(strCheck, "CustomValue", check.CheckResult.HasCustomValue ? "<div class=\"portalHeadlineText\" style=\"margin-top: 15px\">" + (_options.LabelResultTitle ?? MCResources.Label_ResultTitle) + ": " + check.CheckResult.ResultCustomValue + "</div>" : string.Empty);
			strCheck = ReplacePlaceHolder(strCheck, "Error", check.CheckResult.HasError ? "<div class=\"portalHeadlineText\" style=\"margin-top: 15px\">" + (_options.LabelError ?? CommonResources.Label_Error) + "</div><div class=\"portalStandardText\" style=\"margin-top: 15px\">" + check.CheckResult.ErrorMessage + "</div>" : string.Empty);
			// The item table is built only when ShowList is set.
			strCheck = ReplacePlaceHolder(strCheck, "ItemList", check.CheckResult.ShowList ? BuildListView(check) : string.Empty);
			return strCheck;
		}

		/// <summary>
		/// Builds the export for the elements
		/// </summary>
		/// <param name="check">Check</param>
		/// <returns>HTML string</returns>
		[NotNull]
		private string BuildListView([NotNull] Check check)
		{
			if (check is null)
			{
				throw new ArgumentNullException(nameof(check));
			}

			// Column visibility is decided once per check from ListItems. A column appears when at
			// least one item of that type has a non-empty value, and the ID column needs only one
			// ElementDataRevit item. With three such items of which only one has a FamilyName, the
			// Family column is shown and the other two rows get empty cells there.
			bool showId = check.CheckResult.ListItems.OfType<ElementDataRevit>().Any();
			bool showCategory = check.CheckResult.ListItems.OfType<ElementDataRevit>().Any(x => !string.IsNullOrEmpty(x.CategoryName));
			bool showFamily = check.CheckResult.ListItems.OfType<ElementDataRevit>().Any(x => !string.IsNullOrEmpty(x.FamilyName));
			bool showType = check.CheckResult.ListItems.OfType<ElementDataRevit>().Any(x => !string.IsNullOrEmpty(x.TypeName));
			bool showName = check.CheckResult.ListItems.OfType<ElementDataRevit>().Any(x => !string.IsNullOrEmpty(x.Name));

			bool showFileName = check.CheckResult.ListItems.OfType<ElementDataCad>().Any(x => !string.IsNullOrEmpty(x.FileName));
			bool showFilePath = check.CheckResult.ListItems.OfType<ElementDataCad>().Any(x => !string.IsNullOrEmpty(x.FilePath));
			bool showPropertySetName = check.CheckResult.ListItems.OfType<ElementDataCad>().Any(x => !string.IsNullOrEmpty(x.PropertySetName));
			bool showPropertyName = check.CheckResult.ListItems.OfType<ElementDataCad>().Any(x => !string.IsNullOrEmpty(x.PropertyName));
			bool showPropertyValue = check.CheckResult.ListItems.OfType<ElementDataCad>().Any(x => !string.IsNullOrEmpty(x.PropertyValue));
			bool showSoftwareObjectType = check.CheckResult.ListItems.OfType<ElementDataCad>().Any(x => !string.IsNullOrEmpty(x.SoftwareObjectType));
			bool showObjectType = check.CheckResult.ListItems.OfType<ElementDataCad>().Any(x => !string.IsNullOrEmpty(x.ObjectType));
			bool showObjectName = check.CheckResult.ListItems.OfType<ElementDataCad>().Any(x => !string.IsNullOrEmpty(x.ObjectName));
			bool showObjectHandle = check.CheckResult.ListItems.OfType<ElementDataCad>().Any(x => !string.IsNullOrEmpty(x.ObjectHandle));

			string strHeadings = string.Empty;

			// Header cells are appended in a fixed order: count, category, family, type, name, ID,
			// the ElementDataCad columns, then value. The row cells below follow the same order.
			if (check.CheckResult.ShowCountColumn)
			{
				strHeadings += "<th>" + (_options.LabelCount ?? MCResources.Label_Count) + "</th>";
			}

			if (showCategory)
			{
				strHeadings += "<th>" + (_options.LabelCategory ?? CommonResources.Label_Category) + "</th>";
			}

			if (showFamily)
			{
				strHeadings += "<th>" + (_options.LabelFamily ?? CommonResources.Label_Family) + "</th>";
			}

			if (showType)
			{
				strHeadings += "<th>" + (_options.LabelType ?? CommonResources.Label_Type) + "</th>";
			}

			if (showName)
			{
				strHeadings += "<th>" + (_options.LabelName ?? CommonResources.Label_Name) + "</th>";
			}

			// The ID header is left out for reporting checks. This matches the row code, which
			// emits the ID cell only when IsReporting is false.
			if (showId && !check.IsReporting)
			{
				strHeadings += "<th>" + (_options.LabelId ?? CommonResources.Label_ID) + "</th>";
			}

			if (showFileName)
			{
				strHeadings += "<th>" + (_options.LabelFileName ?? MCResources.CheckTitle_FileName) + "</th>";
			}

			if (showFilePath)
			{
				// When their option is null, these labels fall back to fixed English text rather
				// than to resource strings.
				strHeadings += "<th>" + (_options.LabelFilePath ?? "File Path") + "</th>";
			}

			if (showPropertySetName)
			{
				strHeadings += "<th>" + (_options.LabelPropertySetName ?? "Property Set Name") + "</th>";
			}

			if (showPropertyName)
			{
				strHeadings += "<th>" + (_options.LabelPropertyName ?? "Property Name") + "</th>";
			}

			if (showPropertyValue)
			{
				strHeadings += "<th>" + (_options.LabelPropertyValue ?? "Property Value") + "</th>";
			}

			if (showSoftwareObjectType)
			{
				strHeadings += "<th>" + (_options.LabelSoftwareObjectType ?? "Software Object Type") + "</th>";
			}

			if (showObjectType)
			{
				strHeadings += "<th>" + (_options.LabelObjectType ?? "Object Type") + "</th>";
			}

			if (showObjectName)
			{
				strHeadings += "<th>" + (_options.LabelObjectName ?? "Object Name") + "</th>";
			}

			if (showObjectHandle)
			{
				strHeadings += "<th>" + (_options.LabelObjectHandle ?? "Object Handle") + "</th>";
			}

			if (check.CheckResult.ShowValues)
			{
				strHeadings += "<th>" + (_options.LabelValue ?? CommonResources.Label_Value) + "</th>";
			}

			strHeadings = "<tr>" + strHeadings + "</tr>";

			List<string> lstRows = new List<string>();

			// Rows come from ListItemsView, while the column flags above were computed from
			// ListItems.
			foreach (ElementData item in check.CheckResult.ListItemsView)
			{
				string strRowContent = string.Empty;

				switch (item)
				{
					case ElementDataRevit revitItem:
						// A cell is added only for columns that the header row included, which
						// keeps each ElementDataRevit row aligned with the headings.
						if (check.CheckResult.ShowCountColumn)
						{
							strRowContent += $"<td>{item.ItemsCount}</td>";
						}

						if (showCategory)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(revitItem.CategoryName) + "</td>";
						}

						if (showFamily)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(revitItem.FamilyName) + "</td>";
						}

						if (showType)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(revitItem.TypeName) + "</td>";
						}

						if (showName)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(revitItem.Name) + "</td>";
						}

						if (!check.IsReporting)
						{
							strRowContent += $"<td>{revitItem.ID}</td>";
						}

						if (check.CheckResult.ShowValues)
						{
							// Value may be null, in which case the cell is left empty.
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(revitItem.Value?.ToString()) + "</td>";
						}

						break;

					// ElementDataCad rows fill only the ElementDataCad columns, in the same order
					// as their header cells.
					case ElementDataCad cadItem:
						if (showFileName)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(cadItem.FileName) + "</td>";
						}

						if (showFilePath)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(cadItem.FilePath) + "</td>";
						}

						if (showPropertySetName)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(cadItem.PropertySetName) + "</td>";
						}

						if (showPropertyName)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(cadItem.PropertyName) + "</td>";
						}

						if (showPropertyValue)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(cadItem.PropertyValue) + "</td>";
						}

						if (showSoftwareObjectType)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(cadItem.SoftwareObjectType) + "</td>";
						}

						if (showObjectType)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(cadItem.ObjectType) + "</td>";
						}

						if (showObjectName)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(cadItem.ObjectName) + "</td>";
						}

						if (showObjectHandle)
						{
							strRowContent = strRowContent + "<td>" + WebUtility.HtmlEncode(cadItem.ObjectHandle) + "</td>";
						}

						break;

					default:
						// Any ElementData subtype other than the two handled here throws, which
						// ends rendering of the whole page.
						throw new InvalidOperationException($"Type of element data {item.GetType().FullName} was not supported");
				}

				string strRow = "<tr>" + strRowContent + "</tr>";

				lstRows.Add(strRow);
			}

			// The headings and rows are wrapped in a tableScroll div holding an itemList table,
			// with a newline between rows. A check with no rows still gets the header row.
			string strReturn = "<div class=\"tableScroll\">\n" +
			                          "<table class=\"itemList\">\n" +
			                          strHeadings + "\n" +
			                          string.Join("\n", lstRows) + "\n" +
			                          "</table>\n" +
			                          "</div>";

			return strReturn;
		}

		#endregion
	}
}
