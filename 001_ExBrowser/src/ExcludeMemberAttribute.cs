/*
 * Marker attribute with no members, allowed once on a property or field.
 */
using System;
using JetBrains.Annotations;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
sealed class ExcludeMemberAttribute : Attribute
{
}
