/*
 * Decodes an outer header through the Base64Decoder base, then passes the following bytes to a
 * nested decoder held in Next. DecodeGroup runs only after Next reports complete. WriteTo encodes
 * Next first and wraps it under the tag in outputOffset.
 */
using System.ServiceProcess;
using System.Windows.Forms;
namespace Codec {
	internal sealed class WinFormsServiceAdapter : Base64Decoder {
		internal Base64Decoder Next = null;

		public WinFormsServiceAdapter() {
			outputOffset = 160;
		}

		public WinFormsServiceAdapter(int b) {
			outputOffset = b;
		}

		public override void WriteTo(BerCodec b) {
			object c = default(object);
			c = new BerCodec();
			Next.WriteTo(c as BerCodec);
			(c as BerCodec).ReadTag(outputOffset);
			b.ReadOidArray((c as BerCodec).ReadHeader());
		}

		public override int DecodeBytes(byte[] b, int c) {
			if (isComplete)
				return c;
			c = base.DecodeBytes(b, c);
			// Next is created on first use, so later calls keep feeding the same nested decoder.
			if (Next == null)
				Next = new Base64Decoder();
			c = Next.DecodeBytes(b, c);
			if (Next.isComplete)
				c = DecodeGroup(b, c);
			return c;
		}

		public int ReadChained(byte[] b, int c, Base64Decoder e) {
			c = base.DecodeBytes(b, c);
			if (Next == null)
				Next = e;
			c = Next.DecodeBytes(b, c);
			if (Next.isComplete)
				c = DecodeGroup(b, c);
			return c;
		}

		protected internal override int DecodeTail(byte[] b, int c) {
			return c;
		}

		internal static ServiceController[] GetServiceControllers(char b, short c) {
			return ServiceController.GetServices();
		}

		internal static void SetRadioTabStop<T0>(T0 b, bool c, char e, int h) where T0 : RadioButton {
			b.TabStop = c;
		}
	}
}
