using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Designer.Tests")]
