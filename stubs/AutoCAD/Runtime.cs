// Stand-in for AutoCAD's managed runtime API (Autodesk.AutoCAD.Runtime) as the plug-in calls it.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>The class the host creates on load: Initialize after loading, Terminate on exit.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>Marks a method as a typed command of the host.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }
}
