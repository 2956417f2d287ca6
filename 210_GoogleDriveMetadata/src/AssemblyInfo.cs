using System.Reflection;

[assembly: AssemblyVersion("21.0.0.40")]
