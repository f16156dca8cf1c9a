using System;

namespace JALRANIX.BIT.COBie.API.Exceptions
{
    /// <summary>
    /// Thrown when an existing export file can't be replaced by a new copy of the template.
    /// </summary>
    public class OverwriteFailedException : Exception
    {
        public OverwriteFailedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
