using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// App takes the single-instance mutex name from this guid.
[assembly: Guid("4c9b7d3e-2f61-4a8e-9d15-7e0b6c2a5f48")]
[assembly: InternalsVisibleTo("Tests")]
