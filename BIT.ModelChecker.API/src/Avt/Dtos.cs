/*
 * Newtonsoft.Json data classes for the report service. ReportDto is the root of a full report: a
 * check set and one ReportFileDto per file, each with headings, which hold sections; sections nest
 * through SubSections and hold checks, and each check has one result listing element items.
 * ItemReportSummaryDto wraps the check counts and times of one stored report. Each JsonProperty
 * string is the wire name, so a property can be renamed freely but changing an attribute breaks
 * reading existing JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JALRANIX.BIT.ModelChecker.API.Avt
{
    // The cloud report service's data, as its JSON carries it (camel-case names).

    /// <summary>One stored report of a model, as the report list shows it.</summary>
    public class ItemReportSummaryDto
    {
        /// <summary>
        /// Null when the JSON has no summary object; code reading the list must allow for it.
        /// </summary>
        [JsonProperty("summary")]
        public ReportSummaryDto Summary { get; set; }
    }

    public class ReportSummaryDto
    {
        [JsonProperty("reportId")]
        public string ReportId { get; set; }

        /// <summary>
        /// Each count that the JSON omits stays 0.
        /// </summary>
        [JsonProperty("totalChecks")]
        public int TotalChecks { get; set; }

        [JsonProperty("passChecks")]
        public int PassChecks { get; set; }

        [JsonProperty("failChecks")]
        public int FailChecks { get; set; }

        [JsonProperty("countChecks")]
        public int CountChecks { get; set; }

        [JsonProperty("errorChecks")]
        public int ErrorChecks { get; set; }

        [JsonProperty("skippedChecks")]
        public int SkippedChecks { get; set; }

        /// <summary>
        /// Read by Newtonsoft's default date handling; an omitted time stays DateTime.MinValue.
        /// </summary>
        [JsonProperty("startTime")]
        public DateTime StartTime { get; set; }

        [JsonProperty("endTime")]
        public DateTime EndTime { get; set; }
    }

    public class ReportDto
    {
        [JsonProperty("checkSet")]
        public CheckSetDto CheckSet { get; set; }

        [JsonProperty("runDate")]
        public DateTime RunDate { get; set; }

        /// <summary>
        /// A text sent alongside RunDate; nothing here derives one from the other.
        /// </summary>
        [JsonProperty("dateDisplay")]
        public string DateDisplay { get; set; }

        /// <summary>
        /// Newtonsoft fills an interface-typed collection with a List; an omitted collection stays
        /// null, here and in the other collections below.
        /// </summary>
        [JsonProperty("fileResults")]
        public ICollection<ReportFileDto> FileResults { get; set; }
    }

    public class CheckSetDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("imagePath")]
        public string ImagePath { get; set; }

        [JsonProperty("lastUpdate")]
        public DateTime LastUpdate { get; set; }
    }

    public class ReportFileDto
    {
        [JsonProperty("revitFile")]
        public string RevitFile { get; set; }

        [JsonProperty("headings")]
        public ICollection<ReportHeadingDto> Headings { get; set; }
    }

    public class ReportHeadingDto
    {
        /// <summary>
        /// A text that isn't a valid Guid makes the whole deserialization fail; an omitted id stays
        /// Guid.Empty.
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("headerValue")]
        public string HeaderValue { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("sections")]
        public ICollection<ReportSectionDto> Sections { get; set; }
    }

    public class ReportSectionDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Sections form a tree of any depth, so code that walks them has to recurse and allow null
        /// children.
        /// </summary>
        [JsonProperty("subSections")]
        public ICollection<ReportSectionDto> SubSections { get; set; }

        [JsonProperty("checks")]
        public ICollection<ReportCheckDto> Checks { get; set; }
    }

    public class ReportCheckDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// The converter reads and writes the enum member name as text instead of its number; a
        /// name that ReportCheckType doesn't have makes deserialization fail.
        /// </summary>
        [JsonProperty("checkType")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ReportCheckType CheckType { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("failureMessage")]
        public string FailureMessage { get; set; }

        [JsonProperty("headerValue")]
        public string HeaderValue { get; set; }

        /// <summary>A ResultConditions name.</summary>
        [JsonProperty("resultCondition")]
        public string ResultCondition { get; set; }

        [JsonProperty("checkResult")]
        public ReportCheckResultDto CheckResult { get; set; }
    }

    public class ReportCheckResultDto
    {
        /// <summary>
        /// False when omitted, the same as a check that was not run.
        /// </summary>
        [JsonProperty("checkWasRun")]
        public bool CheckWasRun { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("resultCustomValue")]
        public string ResultCustomValue { get; set; }

        [JsonProperty("showCountColumn")]
        public bool ShowCountColumn { get; set; }

        [JsonProperty("showValues")]
        public bool ShowValues { get; set; }

        [JsonProperty("listItems")]
        public ICollection<ReportElementDataDto> ListItems { get; set; }
    }

    public class ReportElementDataDto
    {
        [JsonProperty("allowShow")]
        public bool AllowShow { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("familyName")]
        public string FamilyName { get; set; }

        [JsonProperty("typeName")]
        public string TypeName { get; set; }

        [JsonProperty("categoryName")]
        public string CategoryName { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("itemsCount")]
        public int ItemsCount { get; set; }

        /// <summary>
        /// An integer, unlike the Guid ids of headings, sections and checks.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }
    }

    /// <summary>The stored login to the report service.</summary>
    public class AvtAuthData
    {
        /// <summary>
        /// With no JsonProperty attributes, these serialize under their C# names as written.
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// An omitted expiry stays DateTime.MinValue, which is earlier than any real time.
        /// </summary>
        public DateTime RefreshTokenExpiry { get; set; }

        public string UserId { get; set; }
    }

    /// <summary>
    /// With no members, any JSON object reads into an empty instance under Newtonsoft's default
    /// handling of unknown members.
    /// </summary>
    public class ArgumentDto
    {
    }

    public class SignedUrlDto
    {
    }
}
