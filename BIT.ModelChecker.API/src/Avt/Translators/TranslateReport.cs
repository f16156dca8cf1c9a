/*
 * Rebuilds a report fetched from the API as the program's ReportRun tree, going down through run,
 * file, heading, section and check in nested calls. Each level builds its own object first and
 * passes it, or the check set, to the level below, so children can refer back to it. Enum fields
 * are mapped by name, and results are copied onto each Check's existing CheckResult.
 */
using System;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API.Avt;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Avt.Translators
{
    internal static class TranslateReport
    {
        [NotNull]
        public static ReportRun GetReportFromApi([NotNull] ReportDto apiReport)
        {
            if (apiReport == null) throw new ArgumentNullException("apiReport");

            // The check set is translated once here and then handed down, through the run's
            // CheckSet property, to every file, heading and check.
            var checkSet = TranslateCheckSet.GetCheckSetFromApi(apiReport.CheckSet);
            var returnValue = new ReportRun(checkSet, apiReport.RunDate);

            // FileResults is enumerated without a null guard, so the report must carry a
            // collection, even if empty; the same holds for Headings and Sections below.
            foreach (var fileResult in apiReport.FileResults)
            {
                // Every file report gets the report's DateDisplay string as its date, not RunDate.
                returnValue.FileResults.Add(GetFileReportFromApi(fileResult, apiReport.DateDisplay, returnValue.CheckSet));
            }

            return returnValue;
        }

        [NotNull]
        private static FileReport GetFileReportFromApi([NotNull] ReportFileDto apiFile, [NotNull] string reportDate, [NotNull] CheckSet checkSet)
        {
            if (apiFile == null) throw new ArgumentNullException("apiFile");
            if (reportDate == null) throw new ArgumentNullException("reportDate");
            if (checkSet == null) throw new ArgumentNullException("checkSet");

            var returnValue = new FileReport(apiFile.RevitFile, reportDate, checkSet);

            foreach (var heading in apiFile.Headings)
            {
                returnValue.Headings.Add(GetHeadingFromApi(heading, checkSet));
            }
            
            return returnValue;
        }

        [NotNull]
        private static Heading GetHeadingFromApi([NotNull] ReportHeadingDto apiHeading, [NotNull] CheckSet checkSet)
        {
            if (apiHeading == null) throw new ArgumentNullException("apiHeading");
            if (checkSet == null) throw new ArgumentNullException("checkSet");

            var returnValue = new Heading(apiHeading.HeaderValue, checkSet, apiHeading.Description, apiHeading.Id.ToString());

            foreach (var apiSection in apiHeading.Sections)
            {
                // Top-level sections take the new heading as their parent, so the heading is built
                // before its sections.
                returnValue.AddSection(GetSectionFromApi(apiSection, returnValue));
            }

            return returnValue;
        }

        [NotNull]
        private static Section GetSectionFromApi([NotNull] ReportSectionDto apiSection, [NotNull] Heading heading)
        {
            if (apiSection == null) throw new ArgumentNullException("apiSection");
            if (heading == null) throw new ArgumentNullException("heading");

            var returnValue = new Section(heading, apiSection.Id.ToString())
            {
                Description = apiSection.Description,
                Name = apiSection.Name,
                Title = apiSection.Title
            };

            // SubSections and Checks may be null; a null or empty list just leaves the section
            // without those children.
            if (apiSection.SubSections != null)
            {
                foreach (var subSection in apiSection.SubSections)
                {
                    // Sub-sections are built recursively and receive the same heading, not this
                    // section, so sections at every depth point at one Heading. The recursion ends
                    // at sections with no sub-sections.
                    returnValue.AddSection(GetSectionFromApi(subSection, heading));
                }
            }

            if (apiSection.Checks != null)
            {
                foreach (var check in apiSection.Checks)
                {
                    // Checks, unlike sub-sections, get this section as their parent, and also take
                    // the CheckSet from it.
                    returnValue.AddCheck(GetCheckFromApi(check, returnValue));
                }
            }

            return returnValue;
        }

        [NotNull]
        private static Check GetCheckFromApi([NotNull] ReportCheckDto apiCheck, [NotNull] Section parent)
        {
            if (apiCheck == null) throw new ArgumentNullException("apiCheck");
            if (parent == null) throw new ArgumentNullException("parent");

            // Enum.Parse maps by member name, not by number. An API value named X becomes
            // CheckTypes.X whatever its numeric value, and a name CheckTypes lacks makes
            // Enum.Parse throw ArgumentException. ResultCondition is mapped the same way.
            var returnValue = new Check(parent.CheckSet, apiCheck.Id.ToString())
            {
                CheckType = (CheckTypes)Enum.Parse(typeof(CheckTypes), apiCheck.CheckType.ToString()),
                Description = apiCheck.Description,
                FailureMessage = apiCheck.FailureMessage,
                Name = apiCheck.Name,
                ResultCondition = (ResultConditions)Enum.Parse(typeof(ResultConditions), apiCheck.ResultCondition.ToString()),
                ParentSection = parent,
                HeaderValue = apiCheck.HeaderValue
            };

            // The result is written onto the CheckResult object the Check already holds, after
            // construction.
            SetCheckResultFromApi(returnValue, apiCheck.CheckResult);

            return returnValue;
        }

        private static void SetCheckResultFromApi(Check check, ReportCheckResultDto apiResult)
        {
            check.CheckResult.CheckWasRun = apiResult.CheckWasRun;
            check.CheckResult.ErrorMessage = apiResult.ErrorMessage;
            check.CheckResult.ResultCustomValue = apiResult.ResultCustomValue;
            check.CheckResult.ShowCountColumn = apiResult.ShowCountColumn;
            check.CheckResult.ShowValues = apiResult.ShowValues;

            // Element rows are converted and appended in the API's order, after any items the list
            // already holds.
            foreach (var item in apiResult.ListItems.Select(GetElementDataFromApi))
            {
                check.CheckResult.ListItems.Add(item);
            }
        }

        private static ElementData GetElementDataFromApi(ReportElementDataDto apiElement)
        {
            // Every element becomes an ElementDataRevit, returned as its ElementData base type.
            return new ElementDataRevit
            {
                AllowShow = apiElement.AllowShow,
                Name = apiElement.Name,
                FamilyName = apiElement.FamilyName,
                TypeName = apiElement.TypeName,
                CategoryName = apiElement.CategoryName,
                Value = apiElement.Value,
                ItemsCount = apiElement.ItemsCount,
                ID = apiElement.Id
            };
        }
    }
}
