/*
 * Pulls an enveloped-data structure out of a byte stream and hands every recipient to an
 * IRecipientSink. DecryptEnvelope reads 4096-byte blocks and lets PemBlockReader pick out the
 * slice between its markers. It decodes marked or text input through a single Base64Decoder and
 * feeds the bytes to CmsStreamParser through ParseBuffered. Once the parsed content is an
 * EnvelopedDataContent with L.fuq set, ReadRecipientInfos reports each recipient and reading
 * stops.
 */
using System;
using System.Collections;

namespace Compression
{
	internal sealed class EnvelopedDataDecryptor
	{
		private PemBlockReader pemReader;

		/// <summary>
		/// Maps attribute type identifiers to short labels for issuer strings; identifiers not in
		/// the table are written as they are.
		/// </summary>
		protected internal Hashtable attributeNames;

		private IRecipientSink recipientSink;

		/// <summary>
		/// When true, the algorithm identifier goes to the sink unchanged instead of through
		/// ChunkSink.w.
		/// </summary>
		private bool rawAlgorithmId;

		private CmsStreamParser parser;

		/// <summary>
		/// Holds bytes the parser has not consumed yet; they are placed in front of the next block.
		/// </summary>
		private byte[] leftover;

		internal EnvelopedDataDecryptor(IRecipientSink a)
		{
			this.pemReader = new PemBlockReader();
			this.rawAlgorithmId = false;
			this.leftover = new byte[0];
			this.attributeNames = new Hashtable();
			this.recipientSink = a;
			this.parser = new CmsStreamParser();
			EdiHashLookup.P(this.attributeNames, "1.2.840.113549.1.9.1", "E");
			EdiHashLookup.P(this.attributeNames, "2.5.4.3", "CN");
			EdiHashLookup.P(this.attributeNames, "2.5.4.6", "C");
			EdiHashLookup.P(this.attributeNames, "2.5.4.7", "L");
			EdiHashLookup.P(this.attributeNames, "2.5.4.8", "S");
			EdiHashLookup.P(this.attributeNames, "2.5.4.9", "STREET");
			EdiHashLookup.P(this.attributeNames, "2.5.4.10", "O");
			EdiHashLookup.P(this.attributeNames, "2.5.4.11", "OU");
			EdiHashLookup.P(this.attributeNames, "2.5.4.12", "T");
			EdiHashLookup.P(this.attributeNames, "2.5.4.17", "PostalCode");
		}

		public void SetPreferIssuerName(bool a)
		{
			this.rawAlgorithmId = a;
		}

		public void DecryptEnvelope(string name, ByteStream d)
		{
			Base64Decoder base64Decoder = null;
			// Marks the first block, which still needs the ChunkSink.k check; it is cleared after
			// that block either way.
			bool flag = true;
			int num = 0;
			int num1 = 0;
			byte[] readBuffer = new byte[4096];
			byte[] numArray = readBuffer;
			try
			{
				while ((num = d.Read(readBuffer)) > 0)
				{
					numArray = readBuffer;
					num1 = 0;
					// A true result swaps the block for the reader's pending slice, which is empty
					// while a marker is still being collected. A false result leaves the block as
					// read.
					bool flag1 = this.pemReader.Feed(numArray, 0, num);
					if (flag1)
					{
						numArray = this.pemReader.GetPendingBytes();
						num1 = this.pemReader.GetPendingOffset();
						num = this.pemReader.GetPendingLength();
						// Once the begin marker has fully matched, a decoder is created and the
						// first-block check is skipped.
						bool flag2 = base64Decoder != null || !this.pemReader.IsComplete();
						if (!flag2)
						{
							flag = false;
							base64Decoder = new Base64Decoder();
						}
					}
					bool flag3 = !flag;
					if (!flag3)
					{
						bool flag4 = !ChunkSink.k(numArray, num1, num);
						if (!flag4)
						{
							base64Decoder = new Base64Decoder();
						}
						flag = false;
					}
					bool flag5 = base64Decoder != null;
					if (flag5)
					{
						// The same decoder is reused for every block, so a group split across
						// blocks is completed on the next block.
						numArray = base64Decoder.Decode(numArray, num1, num);
						num = (int)numArray.Length;
					}
					this.ParseBuffered(numArray, 0, num);
					bool flag6 = this.parser.hns.F as EnvelopedDataContent == null || !((EnvelopedDataContent)this.parser.hns.F).L.fuq;
					if (!flag6)
					{
						this.ReadRecipientInfos();
						break;
					}
				}
			}
			catch (System.IO.IOException oException)
			{
				throw new PgpException(oException);
			}
		}

		private void ReadRecipientInfos()
		{
			try
			{
				EnvelopedDataContent content = (EnvelopedDataContent)this.parser.hns.F;
				bool flag = content.q.W.s.Equals("1.2.840.113549.1.7.1");
				if (!flag)
				{
					throw new PgpException(10193, "Unrecognized encrypted content type.");
				}
				bool flag1 = (int)content.L.X() == 0;
				if (flag1)
				{
					throw new PgpException(10192, "No RecipientInfos specified!");
				}
				for (int i = 0; i < (int)content.L.X(); i++)
				{
					byte[] d = ((RecipientInfo)content.L.a(i)).W.d;
					byte[] numArray = ((RecipientInfo)content.L.a(i)).m.o.d;
					string upper = ArrayUtilities.ib(numArray).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
					HeaderCollection p = ((RecipientInfo)content.L.a(i)).m.P.e.fur;
					string str = "";
					for (int j = 0; j < (int)p.Count; j++)
					{
						AttributeSet item = (AttributeSet)p[j];
						HeaderCollection headers = item.fur;
						for (int k = 0; k < (int)headers.Count; k++)
						{
							Attribute attribute = (Attribute)headers[k];
							string s = attribute.B.s;
							string str1 = "";
							// The tag picks the decoding: 30 is read as UTF-16BE, 12 through
							// ArrayUtilities.iH, and anything else through ArrayUtilities.iO.
							if (attribute.S.i == 30)
							{
								str1 = ArrayUtilities.Vc(attribute.S.d, "UTF-16BE");
							}
							else if (attribute.S.i != 12)
							{
								str1 = ArrayUtilities.iO(attribute.S.d);
							}
							else
							{
								str1 = ArrayUtilities.iH(attribute.S.d);
							}
							if (EdiHashLookup.a(this.attributeNames, s) != null)
							{
								s = (string)EdiHashLookup.a(this.attributeNames, s);
							}
							// Each attribute is placed in front of the earlier ones, so CN=A
							// followed by O=B yields "O=B\r\nCN=A".
							str = string.Concat(new string[] { s, "=", str1, (str.Length > 0 ? string.Concat("\r\n", str) : str) });
						}
					}
					string s1 = content.q.c.g.s;
					if (!this.rawAlgorithmId)
					{
						AlgorithmParameters parameters = content.q.c.O;
						int num = 0;
						// RC2 parameters supply the number given to ChunkSink.w; every other
						// algorithm passes 0.
						if (parameters.a() && parameters as Rc2Parameters != null)
						{
							num = ((Rc2Parameters)parameters).c();
						}
						s1 = ChunkSink.w(content.q.c.g.s, num);
					}
					this.recipientSink.Ig(str, upper, ArrayUtilities.ib(d).ToUpper(System.Globalization.CultureInfo.InvariantCulture), s1);
				}
			}
			catch (System.Exception exception)
			{
				// Every failure, including the PgpExceptions thrown above, becomes
				// CmsDecryptionException 10192, and a PgpException's code is kept in the message.
				string str2 = string.Concat("Unable to decrypt message: get recipient info - ", PgpException.o(exception));
				bool flag2 = exception as PgpException != null;
				if (flag2)
				{
					object[] objArray = new object[] { str2, " (Code ", ((PgpException)exception).y(), ")" };
					str2 = string.Concat(objArray);
				}
				throw new CmsDecryptionException(10192, str2);
			}
		}

		private int ParseBuffered(byte[] a, int d, int h)
		{
			byte[] numArray = new byte[(int)this.leftover.Length + h];
			ArrayCopier.m(this.leftover, 0, numArray, 0, (int)this.leftover.Length);
			ArrayCopier.m(a, d, numArray, (int)this.leftover.Length, h);
			// The return value is taken as the number of bytes consumed. Everything after that
			// point waits in leftover, so a structure split across blocks is parsed once all its
			// bytes have arrived.
			int num = this.parser.WC(numArray, 0);
			this.leftover = new byte[(int)numArray.Length - num];
			ArrayCopier.m(numArray, num, this.leftover, 0, (int)numArray.Length - num);
			return num;
		}
	}
}
