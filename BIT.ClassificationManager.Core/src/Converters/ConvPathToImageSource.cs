using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;


namespace JALRANIX.BIT.ClassificationManager.Core.Converters {
	/// <summary>
	/// Converts a URI to an ImageSource.
	/// </summary>
	public class ConvPathToImageSource : IValueConverter {
		#region Public Methods

		/// <summary>
		/// FromPath.
		/// </summary>
		/// <param name="value">Path to the icon to encapsulate into an ImageOutputSource.</param>
		/// <param name="targetType">Unused.</param>
		/// <param name="parameter">Unused.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>An image for the target icon, or null if <paramref name="value"/> is not of type System.uri.</returns>
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			// Null and non-Uri values return null, so the bound image shows nothing.
			if ( !( value is Uri imagePath ) ) {
				return null;
			}

			// The BitmapImage is built from the Uri on every conversion.
			return new BitmapImage( imagePath );
		}

		/// <summary>
		/// ToPath.
		/// </summary>
		/// <param name="value">Image to convert to a path.</param>
		/// <param name="targetType">Unused.</param>
		/// <param name="parameter">Unused.</param>
		/// <param name="culture">Unused.</param>
		/// <returns>The image path.</returns>
		/// <exception cref="ArgumentException">If unable to convert the back.</exception>
		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			// Only BitmapImage can be converted back; any other ImageSource or null throws.
			if ( !( value is BitmapImage nextValue ) ) {
				throw new ArgumentException( @"Value was not image source", nameof( value ) );
			}

			return nextValue.BaseUri;
		}

		#endregion
	}
}
