using System.Reflection;

#region Assembly Attributes

[assembly: AssemblyVersion("4.0.1.0")]

#endregion
