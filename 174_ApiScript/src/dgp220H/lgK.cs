/*
 * Builds and reads a token whose payload is either the data followed by its checksum, or the
 * encrypted form that the mechanism's lgZ produces with a fresh 16-byte confounder. The sending
 * constructor fills m and the header through the lgP base, and G writes header and payload. For a
 * received token, w recovers the plain data from the payload parsed by the base.
 */
using System;

namespace dgp220H
{
	/// <summary>Context Token</summary>
	internal class lgK : lgP
	{
		/// <summary>Confounder bytes.</summary>
		private byte[] confounder = null;

		/// <summary>Initializes this class.</summary>
		public lgK(int tokenId, byte[] data, int offset, int length, lgs mechanism, GssMessageProperties encryption) : base(tokenId, mechanism, encryption)
		{
			confounder = re.a(16);
			// If the mechanism does not require encryption, the shared properties object is
			// switched off before K reads it, so K and the branch below agree.
			if (!mechanism.m())
			{
				encryption.w(false);
			}
			K(data, offset, length, encryption);
			if (!encryption.Y())
			{
				// Plain layout: the data bytes, then the checksum U computed by K.
				this.m = new byte[length + U.Length];
				aPy.V(data, offset, this.m, 0, length);
				aPy.V(U, 0, this.m, length, U.Length);
				return;
			}
			this.m = this.O.G(this.confounder, this.dmm.N, data, offset, length, this.Q);
		}

		/// <summary>Initializes this class from a received token.</summary>
		public lgK(byte[] token, lgs mechanism, GssMessageProperties encryption) : base(token, mechanism, encryption)
		{
		}

		public byte[] w()
		{
			// dmo is only set when a token is parsed, so w works on received tokens.
			byte[] array = new byte[dmo];
			int length = Unwrap(array, 0);
			byte[] result = new byte[length];
			aPy.V(array, 0, result, 0, length);
			return result;
		}

		/// <summary>Serializes this GSS-API packet in MIC format.</summary>
		/// <returns>The serialized wire format of this initial token.</returns>
		public byte[] L()
		{
			lyc encoder = new lyc();
			G(encoder);
			byte[] result = encoder.cJ();
			return result;
		}

		/// <summary>
		/// Unwrap an encrypted response token.
		/// </summary>
		/// <param name="output">buffer receiving the unwrapped data.</param>
		/// <param name="outputOffset">offset within the buffer.</param>
		private int Unwrap(byte[] output, int outputOffset)
		{
			int length;
			if (V.Y())
			{
				O.G(this, this.m, 0, this.m.Length, output, outputOffset, Q);
				// The plain length is the payload length minus 16, minus another 16, minus the
				// checksum size for etype L().
				length = dmo - 16 - 16 - lgZ.G(s.L());
			}
			else
			{
				// The checksum is the tail of the payload, so only the bytes before it are copied
				// and checked with X.
				int dataLength = dmo - lgZ.G(s.L());
				aPy.V(m, 0, output, outputOffset, dataLength);

				if (!X(output, outputOffset, dataLength))
				{
					throw new ArgumentException("Corrupt checksum in Wrap token");
				}
				length = dataLength;
			}
			return length;
		}


		/// <summary>
		/// Writes the token header and the payload to the encoder.
		/// </summary>
		/// <param name="encoder">the encoder to write to.</param>
		public void G(lyc encoder)
		{
			dmm.a(encoder);
			encoder.yt(this.m);
		}
	}

}
