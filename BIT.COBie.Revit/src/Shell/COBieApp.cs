/*
 * Copies the Classification Manager connection result and its feedback message into SharedData.
 */
using JALRANIX.BIT.COBie.API;

namespace JALRANIX.BIT.COBie.Revit.Shell {

	/// <summary>
	/// Main application class
	/// </summary>
	public class COBieApp {
		
		public static void GetClassificationManagerProperties() {
			SharedData.IsCmEnabled = CMBridge.HasClassificationManagerConnection;
			// Must follow the line above, whose property read runs the one-time check that sets
			// ConnectionFeedback.
			SharedData.CmFeedback = CMBridge.ConnectionFeedback;
		}
	}
}
