/*
 * Parses one framed record in up to two parts and writes it back out. Sink reads a leading value
 * first. Window then transforms the rest through one of five stages, picked by matching Sink's
 * value. Window is switched off instead when the record's length or two zero bytes show that
 * nothing follows. ReadChunk returns the position reached whenever a frame is still incomplete.
 * Serialize writes Sink, and Window only while it is active, into one nested segment.
 */
namespace Ciphers {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	
	
	//PACKAGE_PRIVATE
	sealed class Compressor : FrameReader {
		
		/// <summary>
		/// Handed to four of the five stages; it stays null when the parameterless constructor is
		/// used.
		/// </summary>
		private IBlockWriter writer;
		
		//FILE_PRIVATE
		internal UiHelper Sink=new UiHelper();
		
		//FILE_PRIVATE
		internal ChainedTransform Window=new ChainedTransform(160);
		
		
		//PUBLIC
		public  Compressor() {
			Channel=48;
		}
		
		public  Compressor(IBlockWriter blockWriter) {
			writer=blockWriter;
			Channel=48;
		}
		
		//PUBLIC
		public override void Serialize(BerStream output) {
			BerStream content = new BerStream();
			Sink.Serialize(content);
			if (Window.IsActive()) {
				Window.Serialize(content);
			}
			content.SetStateLength(Channel);
			output.WriteSegment(content.EncodeToSegment());
		}
		
		//NON_PUBLIC
		protected internal override int ReadChunk(byte[] data, int position) {
			position = Sink.ReadFrame(data, position);
			if (!Sink.Completed) {
				return position;
			}
			// End of Sink's frame: with offset 0 and length 10 in a chunk of length 10, end is 10,
			// so Window is switched off.
			int end = Sink.Offset + Sink.ChunkLength;
			if (!HasNoFlags) {
				if (end >= ChunkLength) {
					Window.SetActive(false);
				}
			} else {
				// The zero-pair test needs two bytes; with fewer, the position is returned
				// unchanged so nothing is consumed.
				if (position + 1 >= data.Length) {
					return position;
				}
				if (ReadByte(data, position) == 0 && ReadByte(data, position + 1) == 0) {
					Window.SetActive(false);
				}
			}
			if (Window.IsActive()) {
				string algorithm = ((Buffer)Sink).Value;
				// Each branch compares Sink's value with a different decoded string; only the
				// StreamCipher branch builds its stage without the writer.
				if (PrimeSieve.StringEquals<string, string>(algorithm, StringDecoder.DecodeString(657491669, typeof(TypeRefC), 2), 162, '¨')) {
					position = Window.TransformChained(data, position, new BranchStage(writer));
				} else if (PrimeSieve.StringEquals<string, string>(algorithm, ConfigWriter.DecodeString(1221375933, 7L, 3), 540, 'Ȗ')) {
					position = Window.TransformChained(data, position, new ResponseBuilder(writer));
				} else if (PrimeSieve.StringEquals<string, string>(algorithm, StringResolver.DecodeString(null, 5, null, 985242359), 454, 'ǌ')) {
					position = Window.TransformChained(data, position, new OutputFilter(writer));
				} else if (PrimeSieve.StringEquals<string, string>(algorithm, StringTable2.DecodeString(1617508171, typeof(CryptoAlgorithmFactory), 2), 398, 'Ƅ')) {
					position = Window.TransformChained(data, position, new CipherTransform(writer));
				} else if (PrimeSieve.StringEquals<string, string>(algorithm, StringResolver.DecodeString(null, 0, null, 985242347), 704, 'ˊ')) {
					position = Window.TransformChained(data, position, new StreamCipher());
				} else {
					// Any value that matches no branch throws, and the message includes that
					// value.
					throw new TextCodecException(224, DirectoryScanner.ConcatPaths<string, string>(StringDecoder.DecodeString(657496259, typeof(PayloadTransfer), 7), algorithm, 'Ⱥ', 623));
				}
			}
			// Remaining bytes are skipped only once Window is inactive or has finished.
			if (!Window.IsActive() || Window.Completed) {
				position = SkipBytes(data, position);
			}
			return position;
		}
		
		
		[System.Security.SecuritySafeCritical]
		static Compressor() {
			ResourceProvider.RegisterResourceResolver();
		}
		
		[System.Security.SecuritySafeCritical]
		internal static int AppendToList<T0, T1>(T0 list, T1 item, char check, int key) where T0 : ArrayList {
			// Adds the item only when check XOR key is 119; otherwise key is returned as it is.
			if ((check ^ key) != 119) {
				return key;
			}
			return list.Add(item);
		}
		
		[System.Security.SecuritySafeCritical]
		internal static void ApplySelection<T0>(T0 item, bool selected, short check, short key) where T0 : ListViewItem {
			if ((key ^ check) == 24) {
				item.Selected = selected;
			}
		}
	}
}
