using System;
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.Common.Core
{
    /// <summary>
    /// A view model whose window closes when it asks to; the window sets its DialogResult from the
    /// value given.
    /// </summary>
    public class DialogCloser : NotifyBase
    {
        public event Action<bool?> CloseDialog;

        /// <summary>
        /// Asks the window to close with the given result.
        /// </summary>
        protected void SendDialogClose(bool? result)
        {
            CloseDialog?.Invoke(result);
        }

        /// <summary>
        /// Asks the window to close without a result.
        /// </summary>
        protected void OnDialogClose()
        {
            SendDialogClose(null);
        }
    }
}
