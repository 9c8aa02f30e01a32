using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Fresco Studio")]
[assembly: AssemblyProduct("Fresco Studio")]
[assembly: AssemblyVersion("5.0.0.0")]
[assembly: AssemblyFileVersion("5.0.0.0")]
[assembly: ComVisible(false)]
// Names SingleGlobalInstance's mutex.
[assembly: Guid("5263522f-ebae-46e5-88ed-4fd95cc9ce35")]
