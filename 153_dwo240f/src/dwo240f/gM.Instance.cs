/*
 * Exposes one shared gM instance, gy, created by the parameterless constructor.
 */
using MelmeTro;

namespace dwo240f
{
  internal sealed partial class gM : gJ
  {
    public gM()
      : base()
    {
    }

    public static gM gy = new gM();
  }

}
