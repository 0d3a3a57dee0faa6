using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Manufacture.Tests")]
