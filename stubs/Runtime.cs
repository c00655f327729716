// Stand-in of the host CAD program's runtime API (the host can't be had here): only what the plug-in calls.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>The host's own exception, thrown by the stand-in where the host would fail.</summary>
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    /// <summary>A runtime class, known by its name.</summary>
    public class RXClass
    {
        public RXClass(string name) { Name = name; }

        public string Name { get; private set; }
    }

    /// <summary>Base of every host object. Its runtime class name is the .NET type name unless one is given.</summary>
    public class RXObject : IDisposable
    {
        private readonly string m_ClassName;

        public RXObject() : this(null) { }

        public RXObject(string className) { m_ClassName = className; }

        public RXClass GetRXClass()
        {
            return new RXClass(m_ClassName ?? GetType().Name);
        }

        public void Dispose() { }
    }

    /// <summary>What the host calls on the extension application of an assembly it loads.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>Names the extension application class of an assembly to the host.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }

        public Type Type { get; private set; }
    }
}
