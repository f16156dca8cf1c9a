using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Marks a string parameter that must name one of the calling method's parameters, as with
    /// ArgumentNullException. Like every attribute in these files it is internal to this assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
    sealed class InvokerParameterNameAttribute : Attribute { }

    /// <summary>Indicates that a method does not make any observable state changes. The same as <c>System.Diagnostics.Contracts.PureAttribute</c></summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Delegate, Inherited = true)]
    sealed class PureAttribute : Attribute { }

    /// <summary>Indicates that the value of the marked type (or its derivatives) cannot be compared using '==' or '!=' operators and <c>Equals()</c> should be used instead. However, using '==' or '!=' for comparison with <c>null</c> is always permitted.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = true)]
    sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

    /// <summary>Indicates that the method doesn't return normally (i.e. it throws an exception). The same as <c>System.Diagnostics.Contracts.ContractAnnotationAttribute(@"=> halt")</c></summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    sealed class TerminatesProgramAttribute : Attribute { }

    /// <summary>Indicates that the method acquires an Unmanaged Resource that must be Disposed, within further usage - the method itself will not do that</summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class AcquiresUnmanagedResourceAttribute : Attribute { }
    
    /// <summary>Indicates that the value of the marked type (or its derivatives) should never be added to a collection (thus removing it)</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = true)]
    sealed class DontConsiderAddedValueNotUsedAttribute : Attribute { }

    /// <summary>Indicates that the value of the marked type (or its derivatives) should never be removed from a collection (thus adding it)</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = true)]
    sealed class DontConsiderRemovedValueNotUsedAttribute : Attribute { }

    /// <summary>
    /// Marks a symbol as used through reflection or data binding, so it is not reported as unused.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct | AttributeTargets.Enum |
        AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Delegate, AllowMultiple = true)]
    sealed class UsedImplicitelyAttribute : Attribute
    {
        /// <summary>
        /// Any flag left out takes its Default value, so the parameterless form is Default/Default.
        /// </summary>
        public UsedImplicitelyAttribute() : this(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.Default) { }
        public UsedImplicitelyAttribute(ImplicitUseKindFlags useKindFlags) : this(useKindFlags, ImplicitUseTargetFlags.Default) { }
        public UsedImplicitelyAttribute(ImplicitUseTargetFlags targetFlags) : this(ImplicitUseKindFlags.Default, targetFlags) { }
        public UsedImplicitelyAttribute(ImplicitUseKindFlags useKindFlags, ImplicitUseTargetFlags targetFlags)
        {
            UseKindFlags = useKindFlags;
            TargetFlags = targetFlags;
        }

        public ImplicitUseKindFlags UseKindFlags { get; private set; }
        public ImplicitUseTargetFlags TargetFlags { get; private set; }
    }

    [Flags]
    enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is 7 (1 | 2 | 4). InstantiatedNoFixedConstructorSignature (8) must be requested
        /// explicitly.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>Only entity marked with attribute considered used</summary>
        Access = 1,
        /// <summary>Indicates implicit assignment to a member</summary>
        Assign = 2,
        /// <summary>Indicates implicit instantiation of a type with fixed constructor signature. That means any unused constructor parameters won't be reported as such.</summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>Indicates implicit instantiation of a type</summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    [Flags]
    enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default equals Itself (1), and WithMembers is 3, which is Itself | Members.
        /// </summary>
        Default = Itself,
        Itself = 1,
        /// <summary>Members of entity marked with attribute are considered used</summary>
        Members = 2,
        /// <summary>Entity marked with attribute and all its members considered used</summary>
        WithMembers = 3,
    }
}
