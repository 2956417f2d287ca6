using System.Reflection;

[assembly: AssemblyVersion("24.0.0.40")]
