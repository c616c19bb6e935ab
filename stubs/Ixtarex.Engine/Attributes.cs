// Stand-in of the Ixtarex engine: the attributes and names its editor reads.
using System;

namespace Ixtarex.Engine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentAttribute : Attribute
    {
        public ComponentAttribute(string path, bool visible = true)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class KeepInHeadlessModeAttribute : Attribute
    {
        public bool Keep { get; }

        public KeepInHeadlessModeAttribute(bool keep)
        {
            Keep = keep;
        }
    }
}

namespace Ixtarex.Engine.UI.Diagnostics
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DebugAttribute : Attribute
    {
        public DebugAttribute(string category)
        {
        }
    }
}

namespace Ixtarex.Templates
{
    [AttributeUsage(AttributeTargets.All)]
    public class TemplateIgnoreAttribute : Attribute
    {
        public TemplateIgnoreAttribute(bool ignore)
        {
        }
    }

    /// <summary>
    /// Name of a template member.
    /// </summary>
    public struct TName
    {
        public string Name { get; private set; }

        public static TName PropertyName(string name)
        {
            return new TName { Name = name };
        }
    }
}

namespace Ixtarex.Util
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ChoiceAttribute : Attribute
    {
        public ChoiceAttribute(string choicesProperty)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(string minProperty, string maxProperty)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class FileNameAttribute : Attribute
    {
        public FileNameAttribute(string description, string pattern)
        {
        }
    }
}

namespace Ixtarex.Sequences
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method)]
    public class ScriptableAttribute : Attribute
    {
    }
}

namespace MonoTouch
{
    /// <summary>
    /// Mono's marker for a method that native code calls back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type delegateType)
        {
        }
    }
}
