/*
 * These are internal enums for JetBrains annotation attributes. In ImplicitUseKindFlags, Default
 * is 7, which combines Access, Assign and InstantiatedWithFixedConstructorSignature; in
 * ImplicitUseTargetFlags, WithMembers combines Itself and Members.
 */
using System;

namespace JetBrains.Annotations;

internal enum AssertionConditionType
{
    IS_TRUE = 0,
    IS_FALSE = 1,
    IS_NULL = 2,
    IS_NOT_NULL = 3,
}

[Flags]
internal enum CollectionAccessType
{
    None = 0,
    Read = 1,
    ModifyExistingContent = 2,
    UpdatedContent = 6,
}

[Flags]
internal enum ImplicitUseKindFlags
{
    Default = 7,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8,
}

[Flags]
internal enum ImplicitUseTargetFlags
{
    Default = 1,
    Itself = 1,
    Members = 2,
    WithMembers = 3,
}
