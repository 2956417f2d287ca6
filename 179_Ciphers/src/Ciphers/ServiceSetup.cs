/*
 * Sets the delayed-auto-start flag on a service installer and defines two plain data structs: a
 * word array with block count and position, and a set of dialog control references. The static
 * constructor registers the resource resolver first.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.ServiceProcess;
using System.Windows.Forms;

#nullable disable
namespace Ciphers
{
  internal sealed class ServiceSetup : BufferedCodec
  {
    [SecuritySafeCritical]
    static ServiceSetup()
    {
      ResourceProvider.RegisterResourceResolver();
    }

    [SecuritySafeCritical]
    internal static void ConfigureService<T>(T installer, bool delayedAutoStart, char reserved1, short reserved2) where T : ServiceInstaller
    {
      installer.DelayedAutoStart = delayedAutoStart;
    }

    /// <summary>
    /// LayoutKind.Auto lets the runtime order these fields freely, so the struct has no fixed
    /// memory layout for unmanaged code.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DigestState
    {
      internal uint[] Words;
      internal int BlockCount;
      internal int Position;
    }
    
    [StructLayout(LayoutKind.Auto)]
    internal struct DialogControls
    {
      internal Button OkButton;
      internal Button CancelButton;
      internal Label StatusLabel;
    }
  }
}
