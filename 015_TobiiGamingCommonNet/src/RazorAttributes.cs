using System;
using JetBrains.Annotations;

namespace Tobii.Gaming.Common.Net
{
    /// <summary>
    /// Condition kinds that an assertion method checks on its argument; the numeric values are
    /// fixed and start at zero.
    /// </summary>
    internal enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3,
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class RazorWriteMethodParameterAttribute : Attribute
    {
    }

    [Flags]
    internal enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default aliases Itself, so a bare attribute marks only the entity itself as used.
        /// </summary>
        Default = Itself,
        Itself = 1,
        /// <summary>Members of entity marked with attribute are used implicitly (e.g. private method with Test attribute would preserve class it's defined in).</summary>
        Members = 2,
        /// <summary>Entity marked with attribute and all its members used implicitly.</summary>
        WithMembers = Itself | Members
    }

    [Flags]
    internal enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default combines three flags: 4 | 2 | 1 = 7.
        /// </summary>
        Default = InstantiatedWithFixedConstructorSignature | Assign | Access,
        /// <summary>Only entity marked with attribute considered used (e.g. when used in field/property initializer).
        /// Otherwise fields marked with attribute are considered assigned and properties/classes considered used.</summary>
        Access = 1,
        /// <summary>Indicates implicit assignment to a member.</summary>
        Assign = 2,
        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>Indicates implicit instantiation of a type.</summary>
        InstantiatedNoFixedConstructorSignature = 8
    }

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class NoReorder : Attribute { }

    [Flags]
    internal enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// UpdatedContent is 6, so it includes the ModifyExistingContent bit (2) plus 4.
        /// </summary>
        UpdatedContent = 6
    }
}
