/*
 * Fills the key blocks of a ResourceSection from two length-prefixed streams: four fields from the
 * first become the data, index, key and trailer blocks, and one field from the second becomes the
 * header block. The read order is fixed, so the stream layout must match it. Any read failure
 * becomes DecodeException 280 before Initialize runs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;

namespace Codec
{
	internal sealed class KeyMaterial : ResourceSection
	{
		static KeyMaterial()
		{
			PacketCodec.RegisterResourceResolver();
		}

		public KeyMaterial(DataStream b, DataStream c, string e)
		{
			try
			{
				base.DataBlock = new BitReader(1, b.ReadPrefixedBytes());
				base.IndexBlock = new BitReader(1, b.ReadPrefixedBytes());
				this.KeyBlock = new BitReader(1, b.ReadPrefixedBytes());
				this.TrailerBlock = new BitReader(1, b.ReadPrefixedBytes());
				this.HeaderBlock = new BitReader(1, c.ReadPrefixedBytes());
			}
			catch (Exception)
			{
				throw new DecodeException(280, CollectionVisitor.DecodeString(1539194020, 11, 7, '^'));
			}
			this.Initialize(e);
		}

		internal static int ReadChunk<T0>(T0 stream, byte[] buffer, int offset, int count, int check, char seed) where T0 : Stream
		{
			return stream.Read(buffer, offset, count);
		}

		internal static bool IsChecked<T0>(T0 checkBox, short check, char seed) where T0 : CheckBox
		{
			return checkBox.Checked;
		}

		/// <summary>
		/// Yields null whenever CertLib.GetExtensionOid returns something that is not a string.
		/// </summary>
		internal static string ExtensionOid(nint handle, short check, int seed)
		{
			object result = CertLib.GetExtensionOid(handle);
			return result as string;
		}
	}
}
