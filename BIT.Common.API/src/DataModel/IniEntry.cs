using System;
using System.Diagnostics;

namespace JALRANIX.BIT.Common.API.DataModel
{
    /// <summary>
    /// An immutable data-carrier representing a single ini file entry.
    /// </summary>
    [DebuggerDisplay("[{Section}]{Parameter} = {Value}")]
    public class IniEntry
    {
        /// <summary>
        /// Gets the iniSection the parameter is a part of.
        /// </summary>
        public string Section { get; }

        /// <summary>
        /// Gets the parameter name.
        /// </summary>
        public string Parameter { get; }

        /// <summary>
        /// Gets the parameter value.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Initializes a new instance of the IniEntry class with the specified iniSection, parameter name and value.    
        /// </summary>
        /// <param name="section">The iniSection the parameter belongs in.</param>
        /// <param name="parameter">The name of the parameter.</param>
        /// <param name="value">The parameter value.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="section"/> or <paramref name="parameter"/> is <see langword="null"/>.</exception>
        public IniEntry(string section, string parameter, string value)
        {
            // Parameter is checked before section, so when both are null the exception names the
            // parameter.
            Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
            Section = section ?? throw new ArgumentNullException(nameof(section));
            // A null value is stored as an empty string, so Value is never null; only section and
            // parameter are required.
            Value = value ?? string.Empty;
        }
    }
}
