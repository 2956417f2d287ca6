/*
 * Encrypts or decrypts length-prefixed packets one whole packet at a time, with a tag after each
 * payload. TransformPacket is given the bytes gathered so far. Once four bytes are present it
 * fixes the full packet size in packetLength and returns 0 until that many bytes are available. It
 * then copies the packet and lets ProcessPacket run the cipher with the caller's nonce. In the
 * chacha mode a separate ChaChaEngine with its own key processes the four header bytes through
 * ReadPacketLength.
 */
using System;
using System.Net.Security;
using evdefen.jutilities.cs;
using AmazonS3Metadata;

namespace AmazonS3Metadata
{
	internal sealed class PacketCipherTransform : System.Security.Cryptography.ICryptoTransform, System.IDisposable
	{
		/// <summary>
		/// The chacha flag picks the cipher and decides whether lengthCipher exists. A null
		/// lengthCipher is how the later methods recognise the AES-GCM mode.
		/// </summary>
		public PacketCipherTransform(byte[] key, byte[] iv, int tagSize, bool encrypt, bool chacha) 
		{
			try
			{
				if (chacha == true)
				{
					if (FipsSettings.ans == true)
					{
						throw new CodedException("Chacha is not supported in FIPS compliance mode.");
					}
	
					this.cipher = (SymmetricCipher)CipherFactory.e(SymmetricCipher.O);
					((CipherSettings)this.cipher).R(true);
					// lengthKey must be taken before the next line overwrites key.
					lengthKey = ArrayUtil.B(key, 32, 32);
	
					key = ArrayUtil.B(key, 0, 32);
					lengthCipher = new ChaChaEngine();
				} 
				else
				{
					this.cipher = (SymmetricCipher)CipherFactory.e("aes-gcm");
				}
	
				this.cipher.Q(key);
				this.cipher.C(iv);
				this.cipher.H(tagSize);
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
			}
		
			this.encrypting = encrypt;
		}
  
		/// <summary>
		/// Restarts lengthCipher with lengthKey, the packet nonce and 0 for each header. With
		/// output set, the processed four bytes are written there and 0 is returned; with output
		/// null, they are read as the length.
		/// </summary>
		public int ReadPacketLength(byte[] input, int offset, byte[] nonce, byte[] output, int outputOffset)
		{
			lengthCipher.g();
			lengthCipher.K(lengthKey, nonce, 0L);
			byte[] header = ArrayUtil.B(input, offset, 4);
			lengthCipher.g(header);
			if (output != null)
			{
				BufferCopy.a(header, 0, output, outputOffset, 4);
				return 0;
			}
	
			return ArrayUtil.q(header, 0, 4);
		}
  
		public int TransformPacket(byte[] nonce, byte[] input, int offset, int count, byte[] output, int outputOffset) 
		{
			// A packetLength of 0 means no header has been read yet. The value stays set across
			// calls until the whole packet arrives.
			if (this.packetLength == 0) 
			{
				if (count < 4) 
				{
					return 0;
				}
				
				int payloadLength;
				// Only a chacha decryptor has to undo the header cipher; an encryptor reads the
				// plain length straight from input.
				if (lengthCipher != null && !encrypting)
				{
					payloadLength = ReadPacketLength(input, offset, nonce, null, 0);
				} 
				else
				{
					payloadLength = ArrayUtil.q(input, offset, 4);
				}
				
				// Computed as a long so a large payload cannot overflow. For example, payload 32
				// with cipher.V() of 128 gives 4 + 32 + 16 = 52.
				long total = 4L + payloadLength + cipher.V() / 8;
				if (payloadLength < 0 || total > int.MaxValue)
				{
					throw new CodedException(1014, "Invalid packet.");
				}
				this.packetLength = (int)total;
			}
  
			if (count >= this.packetLength) 
			{
				this.packet = new byte[this.packetLength];
				try 
				{
					// In AES-GCM mode the payload must be a multiple of 16; a payload of 40 leaves
					// 8 and throws. The catch below rethrows that error as 1015.
					if (lengthCipher == null && (BufferedLength() - 4 - cipher.V() / 8) % 16 != 0)
					{
						throw new CodedException(1014, "Invalid packet.");
					}
  
					if (lengthCipher != null && encrypting)
					{
						// The chacha encryptor rewrites the header inside the caller's input
						// before the copy, so the packet carries the processed header.
						ReadPacketLength(input, offset, nonce, input, offset);
					}
  
					BufferCopy.a(input, offset, this.packet, 0, this.packet.Length);
					ProcessPacket(nonce, this.packet, output, outputOffset);
				} 
				catch (System.Exception ex) 
				{
					string message = "Packet " + (encrypting ? "encryption" : "decryption") + " failed: " + CodedException.j(ex);
					throw new CodedException(1015, message);
				}
  
				// Clearing packetLength makes the next call read a new header.
				int length = this.packet.Length;
				this.packet = null;
				this.packetLength = 0;
				return length;
			}
			
			return 0;
		}
  
		/// <summary>
		/// Output holds the first four packet bytes as copied, then the transformed payload, then
		/// on encryption the tag from transform.F(). On decryption the last tagLength bytes go to
		/// cipher.E and are left out of the transformed range.
		/// </summary>
		private void ProcessPacket(byte[] nonce, byte[] packet, byte[] output, int outputOffset)
		{
			int length = packet.Length;
			byte[] header = new byte[4];
			BufferCopy.a(packet, 0, header, 0, header.Length);
			BufferCopy.a(packet, 0, output, outputOffset, 4);
			outputOffset += 4;

			int tagLength = cipher.V() / 8;
			CipherTransform transform = null;
  
			if (encrypting == true)
			{
				cipher.j(header);
				cipher.C(nonce);
				transform = (CipherTransform)cipher.CreateEncryptor();
			}
			else
			{
				cipher.j(header);
				cipher.C(nonce);
				byte[] tag = new byte[tagLength];
				BufferCopy.a(packet, length - tagLength, tag, 0, tagLength);
				cipher.E(tag);
				transform = (CipherTransform)cipher.CreateDecryptor();
			}
  
			byte[] result = transform.TransformFinalBlock(packet, 4, length - 4 - tagLength);
			BufferCopy.a(result, 0, output, outputOffset, result.Length);
  
			if (encrypting == true)
			{
				byte[] computedTag = transform.F();
				BufferCopy.a(computedTag, 0, output, outputOffset + result.Length, computedTag.Length);
			}
  
			SecureMemory.pM(nonce);
		}
  
		/// <summary>
		/// Size of the pending packet, or 0 before a header has been read.
		/// </summary>
		public int BufferedLength()
		{
			int length = this.packetLength;
			return length;
		}
  
		public bool ReuseAllowed()
		{
			bool reuse = true;
			return reuse;
		}
  
		public bool MultiBlockAllowed()
		{
			bool multiBlock = true;
			return multiBlock;
		}
  
		public int GetInputBlockSize()
		{
			int size = 16;
			return size;
		}
  
		public int GetOutputBlockSize()
		{
			int size = 16;
			return size;
		}
  
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			return 0;
		}
  
		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] result = null;
			return result;
		}
  
		public bool CanReuseTransform
		{
			get
			{
				return ReuseAllowed();
			}
		}
		
		public bool CanTransformMultipleBlocks
		{
			get
			{
				return MultiBlockAllowed();
			}
		}
  
		public int InputBlockSize
		{
			get
			{
				return GetInputBlockSize();
			}
		}
  		
		public int OutputBlockSize
		{
			get
			{
				return GetOutputBlockSize();
			}
		}
		
		protected void ReleaseResources(bool disposing)
		{
 			if (disposed)
 			{
  				return;
			}
			disposed = true;
		}
  
		~PacketCipherTransform()
		{
			ReleaseResources(false);
		}
 
		public void Dispose()
		{
			ReleaseResources(true);
		}

  		private SymmetricCipher cipher = null;
  		private bool encrypting = false;
		private byte[] packet = null;
		private int packetLength = 0;
		/// <summary>
		/// Non-null only in chacha mode.
		/// </summary>
		private ChaChaEngine lengthCipher = null;
		private byte[] lengthKey = null;
		private bool disposed = false;
	}
}
