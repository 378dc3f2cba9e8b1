using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("IxreNex.Tests")]
