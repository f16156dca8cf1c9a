/*
 * Contract for showing the user a titled message with primary and secondary text, optionally with
 * a chosen message box image, or a message with a list of errors.
 */
using System;
using System.Collections.Generic;
using JALRANIX.BIT.Common.Core;

namespace JALRANIX.BIT.ClassificationManager.API.Services
{
	public interface INotifyService
	{
		void ShowMessageWithDescription(string title, string primaryMessage, string secondaryMessage);
		void ShowMessageWithDescription(string title, string primaryMessage, string secondaryMessage, AutodeskMessagebox.AutodeskMessageboxImages image);
		void ShowErrors(string message, List<Exception> errors);
	}
}
