/*
 * Flattens matching certificate-store entries into OID/value records, turns those records into a
 * vector of SignedPayload objects, and reads a whole file into memory. BuildVector takes the list
 * that BuildRecords makes: each NodeWriter holds the OID in Primary and the value's encoded bytes
 * in Nested.
 */
using System;
using System.Collections;
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed partial class AsymmetricKeyExporter
	{
		public static ListWriter BuildRecords(CertificateStoreWriter b)
		{
			ListWriter records = new ListWriter();
			for (int e = 0; e < b.GetChildCount(); e++)
			{
				StreamProcessor entry = (StreamProcessor)b.GetChild(e);
				if (!PrimeSieve.StringEquals<string, string>(entry.Reader.Text as string, Program.DecryptString(620698319, typeof(SequenceReader), 5, null), 983, 'ϝ'))
				{
					continue;
				}
				FrameReader first = entry.Source.GetChild(0) as FrameReader;
				BerStream values = new BerStream(first.Payload);
				// No count is read, so the loop ends when GetSubReader throws past the last
				// element, and an empty payload adds nothing.
				for (int x = 0; ; x++)
				{
					BerStream item;
					try
					{
						item = values.GetSubReader(x) as BerStream;
					}
					catch (Exception)
					{
						break;
					}
					string oid = item.ReadOidStringAt(0) as string;
					BerStream value = item.GetSubReader(1) as BerStream;
					NodeWriter node = new NodeWriter();
					node.Primary.Text = oid;
					node.Nested.Payload = value.Buffer;
					node.Secondary.Active = false;
					records.AddChild(node);
				}
			}
			return records;
		}

		public static JavaVector BuildVector(ListWriter b)
		{
			JavaVector result = new JavaVector();
			for (int e = 0; e < b.GetChildCount(); e++)
			{
				NodeWriter node = (NodeWriter)b.GetChild(e);
				// The flag is true only when Secondary is active and its first byte is nonzero;
				// BuildRecords marks Secondary inactive, so its records always get false.
				Compressor.AppendToList<ArrayList, object>(result, new SignedPayload(node.Primary.Text, node.Nested.Payload, node.Secondary.IsActive() && node.Secondary.Payload[0] != 0), 'ˀ', 695);
			}
			return result;
		}

		public static byte[] ReadFileBytes(string b)
		{
			JavaFile file = new JavaFile(b);
			if (!file.Exists())
			{
				// A missing file yields the shared empty buffer, not an exception.
				return SettingNode.EmptyBuffer;
			}
			ByteBuffer2 buffer = new ByteBuffer2();
			byte[] chunk = new byte[65536];
			int read;
			FileReadStream stream = null;
			try
			{
				stream = new FileReadStream(file);
				while ((read = stream.Read(chunk)) > 0)
				{
					buffer.AppendRange(chunk, 0, read);
				}
				stream.Close();
			}
			catch (Exception)
			{
				throw new TextCodecException(305, ConfigWriter.ConcatThree<string, string, string>(StringDecoder.DecodeString(657491922, typeof(DsopHandler), 2), file.GetName(), ContextHolder.DecodeString(110437433, 0, typeof(ContentLoader)), 1007, 'Δ'));
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						// Errors here are swallowed so that a second close cannot mask the result
						// or the wrapped exception.
						stream.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return buffer.ToArray();
		}
	}
}
