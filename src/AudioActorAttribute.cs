/*
 * Marker attribute with no members, allowed only on properties, such as InitializationTemplate on
 * AudioActorComponent.
 */
using System;

namespace Ixtarex.VSS
{
    [AttributeUsage(AttributeTargets.Property)]
    public class AudioActorAttribute : Attribute
    {
    }
}
