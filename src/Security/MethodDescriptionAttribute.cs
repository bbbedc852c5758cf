/*
 * Attaches a read-only free-text description to any kind of code element.
 */
using System;

namespace RaldaNo.Security;

[AttributeUsage(AttributeTargets.All)]
public class MethodDescriptionAttribute : Attribute
{
    public string Description { get; } = string.Empty;

    public MethodDescriptionAttribute(string description)
    {
        Description = description;
    }
}
