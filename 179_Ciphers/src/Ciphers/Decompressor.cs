/*
 * Reads two BranchNode frames in a fixed order, Forward then Backward, and then skips the bytes
 * that remain. If either frame is incomplete, it returns the position reached. Serialize writes
 * both nodes in that same order into one segment tagged with Channel.
 */
namespace Ciphers {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	
	//PACKAGE_PRIVATE
	sealed class Decompressor : FrameReader {
		
		//FILE_PRIVATE
		internal BranchNode Forward=new BranchNode();
		
		//FILE_PRIVATE
		internal BranchNode Backward=new BranchNode();
		
		
		//PUBLIC
		public  Decompressor() {
			Channel=48;
		}
		
		//PUBLIC
		public override void Serialize(BerStream output) {
			BerStream content = new BerStream();
			Forward.Serialize(content);
			Backward.Serialize(content);
			content.SetStateLength(Channel);
			output.WriteSegment(content.EncodeToSegment());
		}
		
		//NON_PUBLIC
		protected internal override int ReadChunk(byte[] data, int position) {
			position = Forward.ReadFrame(data, position);
			if (!Forward.Completed) {
				return position;
			}
			// Backward is read only after Forward completes, which matches the order in Serialize.
			position = Backward.ReadFrame(data, position);
			if (!Backward.Completed) {
				return position;
			}
			return this.SkipBytes(data, position);
		}
		
		
		[System.Security.SecuritySafeCritical]
		static Decompressor() {
			ResourceProvider.RegisterResourceResolver();
		}
		
		[System.Security.SecuritySafeCritical]
		internal static int ReadInt(byte[] data, int offset, char check, int key) {
			// When the check fails, the offset itself comes back rather than an integer read from
			// data.
			if ((check ^ key) != 38) {
				return offset;
			}
			return BitConverter.ToInt32(data, offset);
		}
		
		[System.Security.SecuritySafeCritical]
		internal static nint OpenCertStore<T0>(int provider, int encodingType, nint cryptProvider, int flags, T0 parameter, short check, int key) where T0 : class {
			// A failed check yields a zero handle; a parameter that is not a string makes the cast
			// throw.
			if ((key ^ check) != 60) {
				return default;
			}
			return nsoftware.Sys.Internal.Public.WinSSL.CertOpenStore(provider, encodingType, cryptProvider, flags, (string)(object)parameter);
		}
		
		[System.Security.SecuritySafeCritical]
		internal static void SetLocation<T0>(T0 page, Point location, int check, char key) where T0 : TabPage {
			if ((check ^ key) == 32) {
				page.Location = location;
			}
		}
	}
}
