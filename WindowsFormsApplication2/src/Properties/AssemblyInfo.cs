using System.Reflection;

// The About box (help) shows this version.
[assembly: AssemblyVersion("1.0.0.0")]
