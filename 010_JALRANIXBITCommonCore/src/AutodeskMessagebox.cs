namespace JALRANIX.BIT.Common.Core
{
    /// <summary>
    /// The message box of the suite.
    /// </summary>
    public partial class AutodeskMessagebox
    {
        public enum AutodeskMessageboxImages
        {
            None,
            Information,
            Info = Information,
            Question,
            Warning,
            Warn = Warning,
            Exclamation,
            Alert = Exclamation,
            Error,
            Critical = Error
        }

        public enum AutodeskMessageboxResults
        {
            None,
            OK,
            Ok = OK,
            Cancel,
            Close,
            Continue,
            Yes,
            No,
            Button1,
            Button2
        }
    }
}
