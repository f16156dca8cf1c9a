using System;

namespace JetBrains.Annotations
{
    /// <summary>Indicates that the marked symbol is intended to be used from outside the current source code scope (for libraries)</summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    sealed class PublicAPIAttribute : Attribute { }
}
