/*
 * Holds the results of running one configuration against one Revit file. The live constructor
 * clones each heading from the set's filtered view and stamps the current time. The two
 * stored-data constructors keep a serialized date string and a display path instead, and the
 * path-only one leaves the set null until SetCachedCheckSet supplies its metadata. All counts,
 * PassPercent and OverallResult are summed from the heading tree on each read, and the display
 * properties prefer the stored overrides when they are non-empty.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.ModelChecker.API.Converters;
using JetBrains.Annotations;

#endregion

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>How an individual Revit file's data is handled and stored.</summary>
    [DebuggerDisplay("{RevitFile} : {OverallResult}")]
    public class FileReport : NotifyBase
    {
        /// <summary>
        /// Empty means CheckSetFile should be worked out from the live set's path.
        /// </summary>
        private readonly string _checkSetPathOverride = string.Empty;

        /// <summary>
        /// Empty means DateDisplay formats ReportDate instead.
        /// </summary>
        private readonly string _dateOverride = "";

        private CheckSet _checkSet;

        private string _revitFile;

        /// <summary>The path to the Revit file.</summary>
        public string RevitFile
        {
            get
            {
                // The setter stores the raw value, while a null or empty path reads back as the
                // localized unsaved-file text.
                return string.IsNullOrEmpty(_revitFile) ? CommonResources.DefaultText_UnsavedFile : _revitFile;
            }
            set
            {
                _revitFile = value;
                OnPropertyChanged(nameof(RevitFile));
            }
        }

        /// <summary>
        /// The configuration used on this Revit file.  Can be null if the configuration was not found since the run.
        /// To check if the file exists, use <see cref="CheckSetFile" /> instead to use the cached version if necessary.
        /// </summary>
        [CanBeNull]
        public CheckSet CheckSet => _checkSet;

        /// <summary>The timestamp of the start of the check run.</summary>
        public DateTime ReportDate { get; }

        public string DateDisplay
        {
            get
            {
                // Stored-data reports never set ReportDate, so the stored string is returned
                // first; an empty string with a MinValue date shows the unknown-date label.
                if (!string.IsNullOrEmpty(_dateOverride))
                {
                    return _dateOverride;
                }

                return ReportDate == DateTime.MinValue
                           ? MCResources.Label_UnknownLastUpdateDate
                           : $"{ReportDate.ToLongDateString()} - {ReportDate.ToLongTimeString()}";
            }
        }

        /// <summary>Gets the actual <see cref="CheckSet" /> file path or cached version.</summary>
        [CanBeNull]
        public string CheckSetFile
        {
            get
            {
                if (!string.IsNullOrEmpty(_checkSetPathOverride))
                {
                    return _checkSetPathOverride;
                }

                // Runs the set's path through the display converter with the current culture; a
                // null converter result gives null.
                return new ConvChecksetPathDisplayWithTemplateCheck().Convert(_checkSet.FilePath, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)?.ToString();
            }
        }

        [NotNull]
        [ItemNotNull]
        public List<Heading> Headings { get; } = new List<Heading>();

        /// <summary>
        /// Only pass and fail results count. For example, 3 passes and 1 fail give 75, and no
        /// passes or fails give 100.
        /// </summary>
        public double PassPercent
        {
            get
            {
                var passCount = Headings.Sum(x => x.PassChecks);
                var failCount = Headings.Sum(x => x.FailChecks);

                return ((passCount == 0) && (failCount == 0) ? 1d : (double)passCount / (passCount + failCount)) * 100;
            }
        }

        public bool HasPassFail => (PassCount > 0) || (FailCount > 0);

        public int ErrorCount => Headings.Sum(x => x.ErrorChecks);

        public int NotRunCount => Headings.Sum(x => x.SkippedChecks);

        public int PassCount => Headings.Sum(x => x.PassChecks);

        public int ReportCount => Headings.Sum(x => x.CountChecks);

        public int FailCount => Headings.Sum(x => x.FailChecks);

        /// <summary>How many checks exist with no regard to result.</summary>
        public int TotalCount => Headings.Sum(x => x.TotalChecks);

        /// <summary>Collective result of all the check results. Can be Error, Fail, or Pass.</summary>
        public Enums.CheckResults OverallResult
        {
            // Priority order: NotRun when every check was skipped, which includes a report with no
            // checks at all (0 equals 0); then Error, Fail, Pass and Report in that order; Error
            // if none of these apply.
            get
            {
                if (NotRunCount == TotalCount)
                {
                    return Enums.CheckResults.NotRun;
                }
                if (ErrorCount > 0)
                {
                    return Enums.CheckResults.Error;
                }
                if (FailCount > 0)
                {
                    return Enums.CheckResults.Fail;
                }
                if (PassCount > 0)
                {
                    return Enums.CheckResults.Pass;
                }
                if (ReportCount > 0)
                {
                    return Enums.CheckResults.Report;
                }

                return Enums.CheckResults.Error;
            }
        }

        public FileReport([NotNull] CheckSet checkSet, string revitFile)
        {
            // A null set throws before any heading is cloned.
            _checkSet = checkSet ?? throw new ArgumentNullException(nameof(checkSet));

            // Iterates HeadingsView rather than Headings, so the hidden Unused heading is not part
            // of the report.
            foreach (Heading heading in _checkSet.HeadingsView)
            {
                Headings.Add(heading.Clone(_checkSet));
            }

            ReportDate = DateTime.Now;
            _revitFile = revitFile;
        }

        /// <summary>Data-stored/deserialization version of <see cref="FileReport" />.</summary>
        /// <param name="revFile">The path to the Revit file.</param>
        /// <param name="rptDate">The serialized DateTime of the run.</param>
        /// <param name="checkSet">A stored version of the configuration.</param>
        public FileReport(string revFile, string rptDate, [NotNull] CheckSet checkSet)
        {
            _revitFile = revFile;
            _dateOverride = rptDate;
            _checkSet = checkSet;

            if (!System.IO.File.Exists(checkSet.FilePath))
            {
                _checkSetPathOverride = Utility.IsPathInTemplateFolder(checkSet.FilePath) ? MCResources.DefaultText_UnsavedConfig : checkSet.FilePath;
            }
        }

        /// <summary>Data-stored/deserialization version of <see cref="FileReport" />.</summary>
        /// <param name="revFile">The path to the Revit file.</param>
        /// <param name="rptDate">The serialized DateTime of the run.</param>
        /// <param name="checkSetPathOverride">The path or display value for the configuration.</param>
        public FileReport(string revFile, string rptDate, [NotNull] string checkSetPathOverride)
        {
            _revitFile = revFile;
            _dateOverride = rptDate;
            _checkSetPathOverride = Utility.IsPathInTemplateFolder(checkSetPathOverride) ? MCResources.DefaultText_UnsavedConfig : checkSetPathOverride;
        }

        public void SetGlobalExpansion(bool expand)
        {
            foreach (var heading in Headings)
            {
                heading.SetBranchExpandState(expand);
            }
        }

        [NotNull]
        [ItemNotNull]
        public List<Check> GetAllChecks()
        {
            // Collects checks section by section in heading order, with each section's own checks
            // before those of its nested subsections.
            var retList = new List<Check>();

            foreach (var section in Headings.SelectMany(x => x.Sections))
            {
                var checks = GetChecksFromSection(section);

                if (checks.Any())
                {
                    retList.AddRange(checks);
                }
            }

            return retList;
        }

        /// <summary>
        /// Throws unless the set is still null, as it is after the path-only constructor. The
        /// cached set's FilePath stays empty.
        /// </summary>
        public void SetCachedCheckSet(string title, DateTime date, string author, string description, string imagePath)
        {
            if (_checkSet != null)
            {
                throw new InvalidOperationException("The config was not null.  Current config must be null to set cached value.");
            }

            _checkSet = new CheckSet
            {
                Title = title,
                Author = author,
                Description = description,
                LastUpdate = date,
                ImagePath = imagePath
            };
        }

        [NotNull]
        [ItemNotNull]
        private List<Check> GetChecksFromSection([NotNull] Section section)
        {
            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }

            // Copies the section's checks, then appends those of each subsection recursively,
            // depth first.
            var retList = section.Checks.ToList();

            if (section.SubSections.Any())
            {
                foreach (var sub in section.SubSections)
                {
                    var checks = GetChecksFromSection(sub);

                    if (checks.Any())
                    {
                        retList.AddRange(checks);
                    }
                }
            }

            return retList;
        }
    }
}
