/*
 * Opens a resource embedded in the executing assembly by prefixing its name with the resources
 * namespace; a name with no match gives null, which the cast passes through.
 */
using System.IO;
using System.Reflection;
using System.Resources;
using Core;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Utility
{
    /// <summary>
    /// Reads resources embedded in the executing assembly.
    /// </summary>
    public static class ResourceIO
    {
        public static UnmanagedMemoryStream GetResourceStream(string resName)
        {
            var assem = Assembly.GetExecutingAssembly();
            var s = assem.GetManifestResourceStream("PC_Config_Software.Resources." + resName);
            return (UnmanagedMemoryStream) s;
        }
    }
}
