// Stand-in for Revit's exception types (RevitAPI.dll).
namespace Autodesk.Revit.Exceptions
{
    public partial class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message) : base(message)
        {
        }
    }

    public partial class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException(string message) : base(message)
        {
        }
    }

    public partial class ModificationOutsideTransactionException : InvalidOperationException
    {
        public ModificationOutsideTransactionException(string message) : base(message)
        {
        }
    }

    public partial class ArgumentException : ApplicationException
    {
        public ArgumentException(string message) : base(message)
        {
        }
    }

    public partial class ArgumentNullException : ArgumentException
    {
        public ArgumentNullException(string name) : base($"The argument {name} is null.")
        {
        }
    }
}
