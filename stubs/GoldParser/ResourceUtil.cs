// Stands in for the Calitha GOLD parser engine API (com.calitha.commons.ResourceUtil); the engine stand-in
// builds its own parse tables from a plain-text grammar (see CGTReader.cs).
using System.IO;
using System.Reflection;
using System.Resources;

namespace com.calitha.commons
{
  public static class ResourceUtil
  {
    /// <summary>Bytes of the manifest resource "baseName.resourceName" of the assembly.</summary>
    public static byte[] GetByteArrayResource(Assembly assembly, string baseName, string resourceName)
    {
      var name = baseName + "." + resourceName;
      using (var stream = assembly.GetManifestResourceStream(name) ?? throw new MissingManifestResourceException(name))
      using (var memory = new MemoryStream())
      {
        stream.CopyTo(memory);
        return memory.ToArray();
      }
    }
  }
}
