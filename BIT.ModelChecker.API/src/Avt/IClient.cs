namespace JALRANIX.BIT.ModelChecker.API.Avt
{
	#pragma warning disable 108

	public interface IClient
	{
		string BaseUrl { get; set; }

		bool ReadResponseAsString { get; set; }

		System.Threading.Tasks.Task<System.Net.Http.HttpRequestMessage> CreateHttpRequestMessageAsync(System.Threading.CancellationToken cancellationToken);
	}

	public interface IClientFactory
	{
		T GetClient<T>() where T : class, IClient;
	}

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public interface ICheckSetClient : IClient
	{
		System.Threading.Tasks.Task<CheckSet> CreateCheckSetFromFileAsync(string author = null, string description = null, string imageUrl = null, System.Collections.Generic.IEnumerable<FileParameter> formFiles = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<CheckSet> CreateCheckSetFromUrlAsync(CreateCheckSetRequest body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CheckSet>> ListCheckSetsAsync(bool? showPublic = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task DeleteCheckSetAsync(string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<CheckSet> GetCheckSetAsync(string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<CheckSet> UpdateCheckSetAsync(string id, EditCheckSetRequest body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
	}

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public interface ICustomerClient : IClient
	{
		System.Threading.Tasks.Task<Customer> CreateCustomerAsync(CreateCustomerRequest body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Customer>> ListCustomersAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task DeleteCustomerAsync(string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<Customer> GetCustomerAsync(string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task UpdateCustomerAsync(string id, EditCustomerRequest body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
	}

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public interface IFileClient : IClient
	{
		System.Threading.Tasks.Task<Directory360> GetDirectoryAsync(string projectId, string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<File360> GetFileAsync(string projectId, string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<File360>> GetFilesAsync(string projectId, System.Collections.Generic.IEnumerable<string> body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<FileAndDirectoryDto> ListFilesAsync(string projectId, string directoryId, bool? recursive = null, System.Collections.Generic.IEnumerable<string> fileExtensions = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<JobFile>> ListRecentFilesAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Directory360>> ListTopLevelDirectoriesAsync(string hubId, string projectId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
	}

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public interface IJobClient : IClient
	{
		System.Threading.Tasks.Task JobCallbackAsync(string accessKey = null, string id = null, object body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<Job> CreateJobAsync(CreateJobRequest body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Job>> GetJobsAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task DeleteJobAsync(string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<Job> EditJobAsync(string id, EditJobRequest body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<Job> GetJobAsync(string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<JobRun> GetJobRunAsync(string jobRunId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<JobRun> StartJobAsync(string jobId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
	}

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public interface IReportClient : IClient
	{
		System.Threading.Tasks.Task DeleteReportAsync(string reportId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<ExportResultDto> ExportReportAsync(ExportReportRequest body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<ReportDto> GetEmptyReportDtoAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<ExportResultDto> GetExportDownloadStatusAsync(string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<ReportDownloadDto> GetFullReportAsync(string reportId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<ItemReportSummaryDto>> ListItemReportHistoryAsync(string model = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<ReportSummaryDto>> ListReportHistoryAsync(string model = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
	}

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public interface IUsageClient : IClient
	{
		System.Threading.Tasks.Task<UsageSummary> GetUsageSummaryAsync(System.Collections.Generic.IEnumerable<string> customerIds = null, System.Collections.Generic.IEnumerable<string> userIds = null, System.Collections.Generic.IEnumerable<string> jobIds = null, System.DateTime? startTime = null, System.DateTime? endTime = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<StartCsvDownloadResult> StartCsvDownloadAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<UsageDownloadDto> GetCsvDownloadAsync(string id = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<DetailedUsage> GetDetailedUsageAsync(System.Collections.Generic.IEnumerable<string> filter_CustomerIds = null, System.Collections.Generic.IEnumerable<string> filter_UserIds = null, System.Collections.Generic.IEnumerable<string> filter_JobIds = null, System.DateTime? filter_StartTime = null, System.DateTime? filter_EndTime = null, UsageSortType? sort_SortType = null, bool? sort_Ascending = null, int? limit = null, string paginationToken = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
	}

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public interface IWebhookClient : IClient
	{
		System.Threading.Tasks.Task<Webhook> CreateWebhookAsync(CreateWebhookRequest body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Webhook>> ListWebhooksAsync(WebhookEvent? eventType = null, string folderId = null, string region = null, string system = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task DeleteUserWebhooksAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task DeleteUserWebhooksAdminAsync(string userId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task DeleteWebhookAsync(string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<Webhook> GetWebhookAsync(string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task DeleteWebhookAdminAsync(string userId, string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Webhook>> ListWebhooksAdminAsync(string userId, WebhookEvent? eventType = null, string folderId = null, string region = null, string system = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

		System.Threading.Tasks.Task WebhookCallbackAsync(WebhookBody body = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
	}
}

#pragma warning restore  108
