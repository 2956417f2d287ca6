using System.Reflection;

[assembly: AssemblyVersion("15.0.0.40")]
