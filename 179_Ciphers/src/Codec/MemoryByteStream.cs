/*
 * Wraps a whole byte array, or a slice of it, in a MemoryStream under CoreStream, and adds two UI
 * helpers that act only for one XOR value of their last two arguments.
 */
using System.Windows.Forms;

namespace Codec {

	internal sealed class MemoryByteStream : MelmeTro.core.j2cs.CoreStream {

		internal MemoryByteStream(byte[] b) :base(new System.IO.MemoryStream(b)) {
		}
		
		internal MemoryByteStream(byte[] b, int c, int e) :base(new System.IO.MemoryStream(b, c, e)) {
		}

		static MemoryByteStream() {
			PacketCodec.RegisterResourceResolver();
		}

		/// <summary>
		/// Focuses the control only when e XOR c is 52 (for example c 0, e 52); any other pair
		/// returns true without focusing.
		/// </summary>
		internal static bool TryFocusControl<T0>(T0 control, short c, int e) where T0 : Control {
			if ((e ^ c) - 52 != 0) {
				return true;
			}
			return control.Focus();
		}

		internal static void SetControlText<T0, T1>(T1 item, T0 text, int e, char h) where T0 : class where T1 : ToolStripItem {
			if ((h ^ e) - 106 == 0) {
				item.Text = text as string;
			}
		}

	}
}
