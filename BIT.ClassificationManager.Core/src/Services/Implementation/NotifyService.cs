using System.Collections.Generic;
using JALRANIX.BIT.Common.Core;
using static JALRANIX.BIT.Common.Core.AutodeskMessagebox;


namespace JALRANIX.BIT.ClassificationManager.Core.Services.Implementation {
	/// <summary>
	/// Service to notify user.
	/// </summary>
	public class NotifyService : API.Services.INotifyService {
		#region Public methods

		/// <summary>
		/// Show info message.
		/// </summary>
		/// <param name="title">Window title.</param>
		/// <param name="primaryMessage">Top text.</param>
		/// <param name="secondaryMessage">Bottom text.</param>
		public void ShowMessageWithDescription( string title, string primaryMessage, string secondaryMessage ) {
			// This overload passes no image, so AutodeskMessagebox chooses its own.
			AutodeskMessagebox.Show( title, primaryMessage, secondaryMessage );
		}

		/// <summary>
		/// Show info message.
		/// </summary>
		/// <param name="title">Window title.</param>
		/// <param name="primaryMessage">Top text.</param>
		/// <param name="secondaryMessage">Bottom text.</param>
		/// <param name="image">Message type.</param>
		public void ShowMessageWithDescription( string title, string primaryMessage, string secondaryMessage, AutodeskMessageboxImages image ) {
			AutodeskMessagebox.Show( title, primaryMessage, secondaryMessage, image );
		}

		/// <summary>
		/// Show multiple exceptions in a list.
		/// </summary>
		/// <param name="message">Message to user.</param>
		/// <param name="errors">Exceptions to show.</param>
		public void ShowErrors( string message, List<System.Exception> errors ) {
			// The error list is handed to ErrorVM as given, in the caller's order.
			Wnd_Errors wnd = new Wnd_Errors( new ErrorVM( message, errors ) );
			// ShowDialog blocks until the error window is closed, so ShowErrors returns only after
			// the user dismisses it.
			wnd.ShowDialog();
		}

		#endregion
	}
}
