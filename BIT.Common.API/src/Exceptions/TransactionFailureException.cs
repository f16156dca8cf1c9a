using System;

namespace JALRANIX.BIT.Common.API.Exceptions
{
    /// <summary>
    /// Thrown when a Revit transaction can't be started or committed.
    /// </summary>
    public class TransactionFailureException : Exception
    {
        public TransactionFailureException(string message) : base(message)
        {
        }

        public TransactionFailureException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
