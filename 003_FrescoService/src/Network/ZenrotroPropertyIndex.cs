/*
 * A settable 16-bit index, plus a None property that always returns 0.
 */
namespace FrescoService.Network
{
  public class ZenrotroPropertyIndex
  {
    public ushort Index {
      get;
      set;
    }

    public ushort None {
      get {
        return 0;
      }
    }
  }
}
