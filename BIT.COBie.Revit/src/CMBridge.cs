using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Localization;
using JALRANIX.BIT.COBie.Revit.API;
using JALRANIX.BIT.Common.API.Logger;
using JetBrains.Annotations;

namespace JALRANIX.BIT.COBie.Revit {
	
	/// <summary>
	/// Static utility class to allow access to optional functionality exposed by the BIM Interoperability Tools Classification Manager.
	/// </summary>
	public static class CMBridge {
		
		private static Boolean _cmChecked;
		private static Assembly _classificationManager;
		private static Type _bridge;
		private static MethodInfo _getContacts;

		/// <summary>
		/// Gets a value indicating whether our Classification Manager connection succeeded.
		/// </summary>
		/// <value><c>true</c> if connection method found and all parameters available; otherwise, <c>false</c>.</value>
		public static Boolean HasClassificationManagerConnection {
			get {
				if (!_cmChecked) {
					CheckCMConnection();
				}
				// All three pieces must resolve for the connection to count.
				return _classificationManager != null &&
				       _bridge != null &&
				       _getContacts != null;
			}
		}

		/// <summary>
		/// Gets or sets the Classification Manager connection result message, if appropriate.
		/// </summary>
		/// <value>The connection message.</value>
		public static String ConnectionFeedback { get; set; }

		/// <summary>
		/// Get sthe contact classification for the current document
		/// </summary>
		/// <param name="app">The app.</param>
		/// <returns>System.String.</returns>
		public static String GetContactClassification(UIApplication app) {
			// Check whether we should be trying this at all.
			if (!_cmChecked) {
				CheckCMConnection();
			}
			if (!HasClassificationManagerConnection) {
				return String.Empty;
			}
			try {
				// Static method, so the target is null.
				return (String)_getContacts.Invoke(null, new Object[] { app });
			} catch (Exception exception) {
				SharedData.Log.AddLine("Exception getting contact classification:\r\n" + exception, "CMB", true);
				return String.Empty;
			}
		}

		/// <summary>
		/// Gets the document-specific parameter name that coresponds to the given basic parameter name
		/// </summary>
		/// <param name="baseParameterName"></param>
		/// <param name="doc"></param>
		/// <param name="message">The CM-specific database action needed for correct output</param>
		/// <returns></returns>
		[PublicAPI]
		public static String GetParameterName(String baseParameterName, Document doc, out String message) {
			message = String.Empty;
			// Only the first mapping with this root name is used.
			var mapping = UtilityRevit.GetDocumentRepository(doc).ParameterMap.Mappings.FirstOrDefault(x => x.RootParameterName == baseParameterName);
			if (null == mapping) {
				message = String.Format(CobieResources.Warning_ClassificationManager_MappingNotFound, baseParameterName);
				return String.Empty;
			}
			// Zero fields or several fields give no single name, so both return empty with a
			// message naming the count.
			if (mapping.Fields.Count != 1) {
				message = String.Format(CobieResources.Warning_ClassificationManager_MultiMapping, baseParameterName, mapping.Fields.Count);
				return String.Empty;
			}
			return mapping.Fields[0].Text;
		}

		/// <summary>
		/// Check the connection to the Classification Manager
		/// </summary>
		private static void CheckCMConnection() {
			// Runs once per session; every outcome below sets the flag, so later calls reuse the
			// cached fields and feedback.
			if (_cmChecked) {
				return;
			}
			// Only assemblies already loaded are searched, so the companion add-in must load
			// before this runs; otherwise the result stays "not installed" for the session, since
			// the check is never repeated.
			foreach (var libLoaded in AppDomain.CurrentDomain.GetAssemblies()) {
				try {
					// Matched by file name only, so a file with this name in any folder counts as
					// the companion add-in.
					if (Path.GetFileName(libLoaded.Location) == "BIT.ClassificationManager.App.dll") {
						_classificationManager = libLoaded;
						break;
					}
				} catch { // Some dynamic assemblies lack location
					continue;
				}
			}
			if (_classificationManager == null) {
				ConnectionFeedback = CobieResources.Warning_ClassificationManagerNotInstalled;
				_cmChecked = true;
				return;
			}
			_bridge = _classificationManager.GetType("JALRANIX.BIT.ClassificationManager.Revit.COBieBridge");
			if (_bridge == null) {
				// A major version below 2 means the bridge type is absent by design, so report an
				// unsupported version rather than a failed connection.
				ConnectionFeedback = (_classificationManager.GetName().Version.Major < 2)
					? CobieResources.Warning_ClassificationManager_VersionUnsupported
					: CobieResources.Warning_ClassificationManager_ConnectionFailed;
				_cmChecked = true;
				return;
			}
			// Looked up by name alone; the call site passes one UIApplication argument and casts
			// the result to String.
			_getContacts = _bridge.GetMethod("GetContactClassification");
			if (_getContacts == null) {
				ConnectionFeedback = (_classificationManager.GetName().Version.Major < 2)
					? CobieResources.Warning_ClassificationManager_VersionUnsupported
					: CobieResources.Warning_ClassificationManager_ConnectionMethodFailed;
			} else {
				ConnectionFeedback = CobieResources.Warning_ClassificationManager_OpenCM;
			}
			_cmChecked = true;
		}
	}
}
