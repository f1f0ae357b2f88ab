/*
 * Defines a marker attribute for methods that raise property changes, plus enums for assertion
 * conditions and for implicit use kinds and targets.
 */
using System;

namespace BelsaDex.Annotations
{
    /// <summary>
    /// Marks a method that raises PropertyChanged for the property whose name it is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }

    /// <summary>
    /// A plain enum, not flags, so each condition is one exclusive value from 0 to 3.
    /// </summary>
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }

    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default combines 1, 2 and 4 into 7; the not-fixed-constructor case, 8, is left out of
        /// it.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default equals Itself, which is 1; WithMembers is 3 and sets both the Itself and Members
        /// bits.
        /// </summary>
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
