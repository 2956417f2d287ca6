/*
 * HMAC variant that passes one fixed hash name to HmacBase; its parameterless form starts from an
 * empty key. It also holds a gated setter for a NumericUpDown and a small holder for invoke
 * delegates.
 */
using System.ComponentModel;
using System.Security;
using System.Windows.Forms;

namespace Ciphers
{
  internal sealed class HmacProvider : HmacBase
  {
    public HmacProvider() : this((byte[])null)
    {
    }

    public HmacProvider(byte[] rgbKey) : base(StringTable2.DecodeString(1617502839, typeof(ChecksumProcessor2), 4), rgbKey)
    {
    }

    [SecuritySafeCritical]
    static HmacProvider()
    {
      // Runs once, before the first use of the type.
      ResourceProvider.RegisterResourceResolver();
    }

    [SecuritySafeCritical]
    internal static void SetNumericValue<TControl>(TControl control, decimal value, char first, char second) where TControl : NumericUpDown
    {
      // Sets Value only when second XOR first equals 88; otherwise the control is left unchanged.
      if ((second ^ first) - 88 == 0)
      {
        control.Value = value;
      }
    }

    /// <summary>
    /// Plain holder for two MethodInvoker delegates and an ISynchronizeInvoke, with no logic of its
    /// own.
    /// </summary>
    internal sealed class InvokeContext
    {
      internal MethodInvoker invoker;

      internal MethodInvoker asyncInvoker;

      internal ISynchronizeInvoke synchronizer;

      internal InvokeContext()
      {
      }
    }
  }
}
