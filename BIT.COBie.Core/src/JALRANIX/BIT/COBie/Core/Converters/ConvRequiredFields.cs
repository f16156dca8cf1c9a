/*
 * Filters a contact's fields for a one-way binding: Convert asks FieldRequirementService about
 * each field and keeps those whose answer differs from Invert, returning a new list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Services;

namespace JALRANIX.BIT.COBie.Core.Converters
{
    /// <summary>
    /// Filters a contact's fields to the required ones, or with <see cref="Invert"/> to the optional ones.
    /// </summary>
    public class ConvRequiredFields : IValueConverter
    {
        public bool Invert { get; set; }

        public IFieldRequirementService FieldRequirementService { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value, or no service set, gives null.
            if (!(value is IEnumerable<ContactField> fields) || FieldRequirementService == null)
            {
                return null;
            }

            // With Invert false a required field passes (true != false); with Invert true only
            // optional fields pass.
            return fields.Where(x => FieldRequirementService.IsFieldRequired(x) != Invert).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
