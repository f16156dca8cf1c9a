using System.Diagnostics.CodeAnalysis;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.Common.API.Localization;


namespace JALRANIX.BIT.ClassificationManager.Core.DataModel {
	/// <summary>
	/// Model for options tab in UI.
	/// </summary>
	public class GenericTabOptions : GenericTab {
		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		[SuppressMessage( "ReSharper", "ConstantConditionalAccessQualifier" )]
		public GenericTabOptions() : base( GenericTabs.Options ) {
		}

		#endregion
	}
}
