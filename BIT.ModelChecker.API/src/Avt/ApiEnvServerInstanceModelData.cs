using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using JALRANIX.BIT.ModelChecker.API.Avt;

namespace JALRANIX.BIT.ModelChecker.API.Avt
{
	#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when an extension property is registered which exists as a base property.
		
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public class WorkItemDto
	{
		[JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public string Id { get; set; }
	
		[JsonProperty("activityId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public string ActivityId { get; set; }
	
		[JsonProperty("arguments", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public System.Collections.Generic.IDictionary<string, ArgumentDto> Arguments { get; set; }
	
		[JsonProperty("signatures", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public WorkItemSignaturesDto Signatures { get; set; }
	
		[JsonProperty("limitProcessingTimeSec", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public int? LimitProcessingTimeSec { get; set; }
	
	
		public string ToJson() 
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings());
		}
		
		public static WorkItemDto FromJson(string data)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<WorkItemDto>(data, new Newtonsoft.Json.JsonSerializerSettings());
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public class WorkItemSignaturesDto
	{
		[JsonProperty("activityId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public string ActivityId { get; set; }
	
		[JsonProperty("baseUrls", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<SignedUrlDto> BaseUrls { get; set; }
	
	
		public string ToJson() 
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings());
		}
		
		public static WorkItemSignaturesDto FromJson(string data)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<WorkItemSignaturesDto>(data, new Newtonsoft.Json.JsonSerializerSettings());
		}
	}
}

#pragma warning restore  108
