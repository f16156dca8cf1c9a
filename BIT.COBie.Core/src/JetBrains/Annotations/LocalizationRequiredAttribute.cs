using System;
using System.Diagnostics;

namespace JetBrains.Annotations
{
    /// <summary>Indicates that the given content should be localized exception: Debug.WriteLine, GetLogger().LogDebug</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Assembly)]
    sealed class LocalizationRequiredAttribute : Attribute
    {
        public bool Required { get; private set; }

        /// <summary>
        /// Defaults to true, so the bare attribute means localization is required. Pass false to
        /// state the opposite.
        /// </summary>
        [DebuggerStepThrough]
        public LocalizationRequiredAttribute(bool required = true)
        {
            Required = required;
        }
    }
}
