using System;
using System.Diagnostics.CodeAnalysis;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JetBrains.Annotations;


namespace JALRANIX.BIT.ClassificationManager.Core.DataModel {
	/// <summary>
	/// Base DataModel for generic tabs.
	/// </summary>
	public abstract class GenericTab : NotifyBase {
		#region Public Properties

		/// <summary>
		/// Tab name
		/// </summary>
		[NotNull]
		public string TabName { get; }

		/// <summary>
		/// Tab index
		/// </summary>
		public GenericTabs Tab { get; }

		/// <summary>
		/// Sub Text, different for each tab.
		/// </summary>
		public string PageSubtext {
			get {
				// Only Options has a description; any other tab falls back to the generic error
				// text.
				switch ( Tab ) {
					case GenericTabs.Options:
						return CMResources.PageDescription_Options;
					default:
						return CommonResources.DefaultText_Error;
				}
			}
		}

		/// <summary>
		/// Active Icon of this tab.
		/// </summary>
		public Uri ActiveIcon {
			// The icon paths are worked out again on every get from the icon type and Tab; nothing
			// is cached.
			get { return API.Utility.GetImagePath( IconTypes.Active, Tab ); }
		}

		/// <summary>
		/// Inactive icon of this tab.
		/// </summary>
		public Uri InactiveIcon {
			get { return API.Utility.GetImagePath( IconTypes.Inactive, Tab ); }
		}

		/// <summary>
		/// Disabled icon of this tab.
		/// </summary>
		public Uri DisabledIcon {
			get { return API.Utility.GetImagePath( IconTypes.Disabled, Tab ); }
		}

		private bool _enabled = true;

		/// <summary>
		/// Whether tab is enabled.
		/// </summary>
		public bool IsEnabled {
			get { return _enabled; }

			set {
				// PropertyChanged is raised only on a real change, so setting the same value does
				// not refresh bindings.
				if ( _enabled == value ) {
					return;
				}

				_enabled = value;
				OnPropertyChanged( nameof( IsEnabled ) );
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="tab">Tab programmatical name.</param>
		[SuppressMessage( "ReSharper", "ConstantConditionalAccessQualifier" )]
		protected GenericTab( GenericTabs tab ) {
			Tab = tab;
			// Options is the only tab accepted; any other value throws. Tab cannot change after
			// construction, so the default branch in PageSubtext is never reached by a built
			// instance.
			if ( tab == GenericTabs.Options ) {
				TabName = CommonResources.Label_Options;
			}
			else {
				throw new ArgumentOutOfRangeException( nameof( tab ), tab, null );
			}
		}

		#endregion
	}
}
