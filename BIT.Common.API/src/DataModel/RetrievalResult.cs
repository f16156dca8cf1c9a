/*
 * Carries the outcome of a retrieval: a list of configurations, or an error flag with a message.
 */
using System.Collections.Generic;

namespace JALRANIX.BIT.Common.API.DataModel
{
    public class RetrievalResult
    {
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }
        public List<Configuration> ResultContent { get; set; }
    }
}
