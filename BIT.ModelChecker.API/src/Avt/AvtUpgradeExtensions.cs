namespace JALRANIX.BIT.ModelChecker.API.Avt
{
	#pragma warning disable 108

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum JobRunItemStatusType
	{
		[System.Runtime.Serialization.EnumMember(Value = "Pending")]
		Pending = 0,

		[System.Runtime.Serialization.EnumMember(Value = "InProgress")]
		InProgress = 1,

		[System.Runtime.Serialization.EnumMember(Value = "Cancelled")]
		Cancelled = 2,

		[System.Runtime.Serialization.EnumMember(Value = "FailedLimitDataSize")]
		FailedLimitDataSize = 3,

		[System.Runtime.Serialization.EnumMember(Value = "FailedLimitProcessingTime")]
		FailedLimitProcessingTime = 4,

		[System.Runtime.Serialization.EnumMember(Value = "FailedDownload")]
		FailedDownload = 5,

		[System.Runtime.Serialization.EnumMember(Value = "FailedInstructions")]
		FailedInstructions = 6,

		[System.Runtime.Serialization.EnumMember(Value = "FailedUpload")]
		FailedUpload = 7,

		[System.Runtime.Serialization.EnumMember(Value = "FailedUploadOptional")]
		FailedUploadOptional = 8,

		[System.Runtime.Serialization.EnumMember(Value = "Success")]
		Success = 9,

		[System.Runtime.Serialization.EnumMember(Value = "Error")]
		Error = 10,
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum JobRunStatusType
	{
		[System.Runtime.Serialization.EnumMember(Value = "Cancelled")]
		Cancelled = 0,

		[System.Runtime.Serialization.EnumMember(Value = "Scheduled")]
		Scheduled = 1,

		[System.Runtime.Serialization.EnumMember(Value = "Queued")]
		Queued = 2,

		[System.Runtime.Serialization.EnumMember(Value = "InProgress")]
		InProgress = 3,

		[System.Runtime.Serialization.EnumMember(Value = "PostProcessing")]
		PostProcessing = 4,

		[System.Runtime.Serialization.EnumMember(Value = "Success")]
		Success = 5,

		[System.Runtime.Serialization.EnumMember(Value = "Error")]
		Error = 6,

		[System.Runtime.Serialization.EnumMember(Value = "PartiallyCompleted")]
		PartiallyCompleted = 7,
	}
}

#pragma warning restore  108
