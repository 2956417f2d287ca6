using System;

namespace Archiving
{
	/// <summary>
	/// Streams a signed-data encoding: header, then the content as length-prefixed blocks, then a
	/// trailer re-signed with the final digest.
	/// </summary>
	internal sealed class SigningStream : NativeStream
	{
		//
		//  Private class members.
		//
		private bool signerOption;
		private bool includeCapabilities;
		private bool attributeOption;
		private bool capabilityOption;
		private ContentBuffer source = null;
		private int hashAlgorithm = 0;
		private int signerMode = 0;
		private string contentType = "1.2.840.113549.1.7.1";
		private bool extraOption = false;
		private int length = 0;
		private byte[] buffer = null;
		private byte[] header = null;
		private byte[] trailer = null;
		private int position = 0;
		private int state = 0;
		
		private ObjectList signers = null;
		private IConfigurable logger = null;

		//
		//  Constructor.
		//
		internal SigningStream(ContentBuffer content, bool signerOption, bool includeCapabilities, bool capabilityOption, int hashAlgorithm, ObjectList signers, bool attributeOption, bool extraOption, int signerMode, string contentType, IConfigurable logger)
		{
			//
			//  Store the content source.
			source = content;

			//
			//  Store the arguments.
			this.signerOption = signerOption;
			this.includeCapabilities = includeCapabilities;
			this.capabilityOption = capabilityOption;
			this.hashAlgorithm = hashAlgorithm;
			this.signers = signers;
			this.attributeOption = attributeOption;
			this.extraOption = extraOption;
			this.signerMode = signerMode;
			this.contentType = contentType;
			this.logger = logger;

			//
			//  A placeholder digest of the right size.
			byte[] detachedContent = null;

			// Sizes a zero digest to match the hash so the first encoding, whose header is
			// streamed, has the same layout as the final one. Any other value leaves the digest
			// null.
			switch(hashAlgorithm)
			{
				case 1: //SHA1
				{
					detachedContent = new byte[20];
					break;
				}
				case 2: //MD5
				{
					detachedContent = new byte[16];
					break;
				}
				case 4: //SHA256
				{
					detachedContent = new byte[32];
					break;
				}
				case 5: // SHA384
				{
					detachedContent = new byte[48];
					break;
				}
				case 6: // SHA512
				{
					detachedContent = new byte[64];
					break;
				}
				case 3:
				{
					detachedContent = new byte[28];
					break;
				}
			}

			// This first pass exists only to produce the header; its trailer is replaced once the
			// real digest is known.
			signMsg(detachedContent);
		}

		//
		//  Summary:
		//      Reads a single byte from the signed data stream.
		//
		//  Returns:
		//
		//      The next byte of data, or -1 if the end of the
		//      stream is reached.
		public override int ReadByte()
		{
			if (position >= this.length)
			{
				//
				//  Refill the buffer.
				FillBuffer();

				//
				//  Check to see if there is any data in the stream to be read.
				if (this.length == 0)
				{
					//
					//  End of stream.
					return -1;
				}
			}
			
			return this.buffer[position++];
		}

		//
		//  Summary:
		//      Reads bytes from the signed data stream.
		//
		//  Parameters:
		//
		//    buf:
		//      A byte array.
		//
		//  Returns:
		//
		//      The number of bytes read.
		public override int Read(byte[] buf)
		{
			//
			//  Read from the stream.
			int count = Read(buf, 0, buf.Length);

			return count;
		}

		//
		//  Summary:
		//      Reads bytes from the signed data stream.
		//
		//  Parameters:
		//
		//    buf:
		//      A byte array.
		//
		//    offset:
		//      The offset in the buffer where the read operation is to begin.
		//
		//    count:
		//      The maximum number of bytes to be read.
		//
		//  Returns:
		//
		//      The number of bytes read from the stream, between
		//      zero (0) and the number of bytes you requested.
		//      Zero (0) bytes will be returned only when
		//      there is no more data.
		public override int Read(byte[] buf, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				if (position >= this.length)
				{
					//
					//  Refill the buffer.
					FillBuffer();
				}

				//
				//  Check to see if there is any data in the stream to be read.
				if (this.length > 0)
				{
					// Copies no more than was asked for and no more than is left in the current
					// block.
					int chunk = System.Math.Min(count - total, this.length - position);
					Tab.H(this.buffer, position, buf, offset + total, chunk);
					total += chunk;
					position += chunk;
				}
				else
				{
					break;
				}
			}

			int result = total;
			return result;
		}

		//
		//  Summary:
		//      Gets the number of bytes available in the stream.
		//
		//  Returns:
		//      The number of bytes available, if any
		public override int Available()
		{
			// Counts what is left in the current block plus what the source reports; never
			// negative.
			int count = this.length - position + source.dmv();
			int result = (count > 0) ? count : 0;
			return result;
		}

		//
		//  Summary:
		//      Releases all resources used by the object.
		public override void Close()
		{
			source.ddm();
		}

		//
		//  Private methods.
		//
		private void FillBuffer()
		{
			// Resetting both fields means a state that produces nothing makes readers see end of
			// stream.
			this.length = position = 0;
			switch(state)
			{
				case 0:
				{
					//
					//  Start with the part before the content.
					this.buffer = ByteConverter.L(header);
					this.length = this.buffer.Length;

					//
					//  Move on to the next state.
					state = 1;
					return;
				}
				case 1:
				{
					//
					//  Read the next block of content.
					this.buffer = new byte[65536];
					// Each block is at most 64 KiB, so its length header needs at most 4 bytes.
					this.length = source.dgC(this.buffer);

					//
					//  Check to see if any data was read.
					if (this.length > 0)
					{
						//
						//  Make room for the length header.
						byte[] b = new byte[this.length + 6];
			
						//
						//  Write the length header of the block.
						int headerLength = WriteLengthHeader(b, this.length);
	
						//
						//  Copy the data behind the header.
						Tab.H(this.buffer, 0, b, headerLength, this.length);
	
						this.buffer = b;

						//
						//  Store the length of the data...
						this.length += headerLength;
						return;
					}

					//
					//  Move on to the next state.
					state = 3;
					// No more content: fall through to build the final signature and emit the
					// trailer.
					break;
				}
				case 3:
					break;
				default:
					return;
			}

			//
			//  Done...  Create the signature with the final digest.
			byte[] c = null;
			// With hash algorithm 0 the final signature is built with a null digest.
			if (hashAlgorithm != 0)
			{
				c = source.V();
			}
			
			// Only the trailer from this second pass is emitted; the header was already sent in
			// state 0.
			signMsg(c);

			//
			//  Return the part after the content.
			this.buffer = ByteConverter.L(trailer);
			this.length = this.buffer.Length;
			// State 4 reaches the default case, so every later refill yields nothing.
			state = 4;

			Log(logger, 1, "Signing complete", "INFO");
		}

		//
		//  Create a new signature for the given digest.
		//
		//  Parameters:
		//    digest - The digest of the content.
		private void signMsg(byte[] digest)
		{
			// header is null only on the constructor's call, so isFinal is false there and true
			// for the final pass.
			SignedDataResult result = BuildSignedData(null, digest, signerOption, includeCapabilities, capabilityOption, hashAlgorithm, signers, attributeOption, this.extraOption, this.signerMode, this.contentType, (header != null), logger);

			//
			//  Split the encoding into the parts before and after the content.
			this.header = ByteConverter.BQ(result.C, 0, result.k);
			// k is the split point: everything before it is streamed ahead of the content, the
			// rest after it.
			trailer = ByteConverter.BQ(result.C, (result.k), result.C.Length - result.k);
		}

		//
		//  Build the signed data content info.
		//
		private static SignedDataResult BuildSignedData(byte[] content, byte[] digest, bool signerOption, bool includeCapabilities, bool capabilityOption, int hashAlgorithm, ObjectList signers, bool attributeOption, bool extraOption, int signerMode, string contentType, bool isFinal, IConfigurable logger)
		{
			//
			//  Store the digest algorithm.
			DigestInfo sigAssoc = SignedDataStream.r(hashAlgorithm);

			//
			//  Store the SignedData message.
			SignedDataContent sigData = new SignedDataContent();

			//
			//  Store the version.
			sigData.f.f = 1;

			//
			//  Store the digest algorithm used.
			sigData.A.dgQ(sigAssoc);

			//
			//  Store the content type.
			sigData.k.X.e = contentType;

			// A null content is what keeps the content outside this encoding, so the streamed
			// blocks can be inserted between header and trailer.
			if (content == null)
			{
				sigData.k.m.m = new NullDataSource();
			}
			else
			{
				sigData.k.m.m = new MemoryDataSource(content);
			}

			sigData.k.m.b(true);

			sigData.p.b(includeCapabilities);

			//
			//  Log the hash algorithm.
			if (!isFinal)
			{
				string[] nwe = new string[5];

				nwe[0] = "Using signature hash algorithm: ";
				nwe[1] = sigAssoc.g.e;
				nwe[2] = " (";
				nwe[3] = AlgorithmNames2.b(sigAssoc.g.e);
				nwe[4] = ")";

				Log(logger, 1, string.Concat(nwe), "SIGN");
			}

			//
			//  Collect the S/MIME capabilities.
			CertificateSet smimeCapabilities = new CertificateSet();

			int i;
			for (i = 0; (i < signers.Count); i++)
			{
				//
				//  Store the certificate.
				KeyMaterial signingCert = (KeyMaterial) signers[i];

				//
				//  Write a message.
				if (isFinal)
				{
					Log(logger, 1, "Signing with certificate \"" + KeyDecoder.Yt(signingCert.dWR()) + "\"", "SIGN");
				}

				//
				//  Generate the signing certificate identifier.
				CertificateInfo2 signCertId = SignedDataStream.w(signingCert);

				if (includeCapabilities)
				{
					SignedDataStream.Rm(smimeCapabilities, signingCert, signCertId, capabilityOption);
				}
				
				//
				//  Add the signer information.
				sigData.H.dgQ(SignedDataStream.e(digest, sigAssoc, signerOption, signCertId, signingCert, attributeOption, extraOption, signerMode, ""));
			}

			//
			//  Add in the S/MIME capabilities.
			if (includeCapabilities)
			{
				sigData.p = smimeCapabilities;
			}

			SigningEvents.SN(logger, "SIGN", sigData);

			SigningEvents.SE(logger, "SIGN", sigData);

			//
			//  Create the content information.
			ContentInfoWrapper contentInfo = new ContentInfoWrapper();

			//
			//  This is "signed data" content.
			contentInfo.X.e = "1.2.840.113549.1.7.2";

			//
			//  Store the signed data in the content.
			contentInfo.m.m = sigData;

			//
			//  Encode and return.
			SignedDataResult returner = contentInfo.e();
			return returner;
		}

		/// <summary>
		/// Writes tag 4 and a DER length. Example: 300 gives 04 82 01 2C and returns 4; 100 gives
		/// 04 64 and returns 2.
		/// </summary>
		private static int WriteLengthHeader(byte[] buf, int length)
		{
			int pos = 0;

			buf[pos++] = (byte)4;

			//
			//  Check the length.
			if (length < 128)
			{
				//
				//  Write out the single byte if you can.
				buf[pos++] = (byte)(length);
			}
			else
			{
				int byteCount = 0;
				
				//
				//  Find the number of bytes needed.
				for(int j=0;j<4;j++)
				{
					// Keeps the highest non-zero byte index, so byteCount is the minimal number of
					// length bytes.
					if (length >> (8 * j) != 0)
					{
						byteCount = j + 1;
					}
				}

				buf[pos++] = (byte)(byteCount | 128);
				
				//
				//  Write single byte values.
				for(int m = byteCount ; (m > 0) ; m--)
				{
					buf[pos++] = (byte)((length >> (8 * m - 8)) & 255);
				}
			}

			//
			//  Return the header length.
			int result = pos;
			return result;
		}

		private static void Log(IConfigurable logger, int level, string message, string category)
		{
			if (logger != null && logger.dha() >= level && logger.dhY())
			{
				logger.TF(level, message, category);
			}
		}
	}
}
