/*
 * Adds the constructors and wrappers that set a ListViewItem's Focused flag and return a regex
 * Capture's Value. Parameters other than b (and c for focus) go unused.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;

#pragma warning disable 1591
namespace Codec
{
	sealed partial class CodecHelpers : SizedEncoder
	{
		public CodecHelpers()
		{
		}

        static CodecHelpers()
        {
            PacketCodec.RegisterResourceResolver();
        }

		internal static void SetFocus<T0>(T0 b, bool c, int e, short h) where T0 : ListViewItem
		{
			b.Focused = c;
		}

		internal static string GetCaptureValue<T0>(T0 b, int c, short e) where T0 : Capture
		{
			string result = b.Value;
			return result;
		}
	}
}
