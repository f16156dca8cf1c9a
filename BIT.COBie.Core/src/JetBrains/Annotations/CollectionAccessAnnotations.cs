using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Indicates how method, constructor invocation, or property access 
    /// over collection type affects the contents of the collection.
    /// Use <see cref="CollectionAccessType"/> to specify the access type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    sealed class CollectionAccessAttribute : Attribute
    {
        public CollectionAccessAttribute(CollectionAccessType collectionAccessType)
        {
            CollectionAccessType = collectionAccessType;
        }

        public CollectionAccessType CollectionAccessType { get; private set; }
    }

    [Flags]
    enum CollectionAccessType
    {
        /// <summary>
        /// None is 0, so it cannot be tested with a flag check. Compare for equality instead.
        /// </summary>
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// UpdatedContent is 6 (2 | 4), so it always includes ModifyExistingContent. Bit 4 has no
        /// name of its own.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4,
    }

    /// <summary>Indicates that the marked method is assertion method - i.e. it halts the control flow if one of the conditions is satisfied.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class AssertionMethodAttribute : Attribute { }

    enum AssertionConditionType
    {
        /// <summary>
        /// IS_TRUE is 0, so an unset condition type reads as IS_TRUE.
        /// </summary>
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3,
    }
}
