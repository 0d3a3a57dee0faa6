using System.Reflection;

[assembly: AssemblyVersion("4.2.7503.4")]
