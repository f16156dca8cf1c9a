using System;

namespace JetBrains.Annotations
{
	/// <summary>
	/// Indicates that the marked method builds string by format pattern and (optional) arguments.
	///  Parameter, which contains format string, should be given in constructor.
	///  The format string should be in <see cref="string.Format(string, object[])"/>-like form.</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
	sealed class StringFormatMethodAttribute : Attribute
	{
		/// <summary>
		/// Initializes new instance of StringFormatMethodAttribute
		/// </summary>
		/// <param name="formatParameterName">Specifies which parameter of an annotated method should be treated as format-string</param>
		public StringFormatMethodAttribute(string formatParameterName)
		{
			// Holds the parameter name as a plain string, so renaming that parameter without
			// updating the attribute argument silently breaks the link.
			FormatParameterName = formatParameterName;
		}

		[NotNull]
		public string FormatParameterName { get; private set; }
	}
}
