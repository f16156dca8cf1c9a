/*
 * Describes a spreadsheet failure for callers: an error kind, text for display, an optional caught
 * exception and extra data, such as the row number CacheHeaders could not find; the class is
 * marked serializable.
 */
using System;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;

namespace JALRANIX.BIT.ClassificationManager.API.XlConnector
{
    [Serializable]
    public class XlError
    {

        [Serializable]
        public enum ErType
        {
            Unknown = 0,
            FileOpen = 1,
            FileCreateFailed = 2,
            FileLoadFailed = 3,
            SheetDoesNotExist = 4,
            RowDoesNotExist = 5
        };

        public string UIText { get; set; }
        public Exception Ex { get; set; } = null;
        public ErType EType { get; set; } = ErType.Unknown;
        public string ErrorData { get; set; }

        public XlError(ErType ty, string uiText, Exception x = null)
        {
            EType = ty;
            UIText = uiText;
            Ex = x;
        }
    }
}
