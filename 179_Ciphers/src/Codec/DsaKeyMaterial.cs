/*
 * Copies the non-empty components of a DSAParameters value (P, Q, G, Y, X) into BitReader blocks
 * of a ResourceSection, then calls Initialize with the string argument. Any failure while building
 * the readers becomes a DecodeException with code 280.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Codec
{
	internal sealed class DsaKeyMaterial : ResourceSection
	{
		/// <summary>
		/// Registers the PacketCodec resource resolver once, before any instance or static member
		/// of this type is used.
		/// </summary>
		static DsaKeyMaterial()
		{
			PacketCodec.RegisterResourceResolver();
		}

		public DsaKeyMaterial(DSAParameters b, string c)
		{
			try
			{
				// Null or empty components are skipped; a public-only key, for example, has no X
				// and so never sets HeaderBlock.
				if (b.P != null && b.P.Length > 0)
				{
					base.DataBlock = new BitReader(1, b.P);
				}
				if (b.Q != null && b.Q.Length > 0)
				{
					this.IndexBlock = new BitReader(1, b.Q);
				}
				if (b.G != null && b.G.Length > 0)
				{
					base.KeyBlock = new BitReader(1, b.G);
				}
				if (b.Y != null && b.Y.Length > 0)
				{
					base.TrailerBlock = new BitReader(1, b.Y);
				}
				if (b.X != null && b.X.Length > 0)
				{
					this.HeaderBlock = new BitReader(1, b.X);
				}
			}
			catch (Exception)
			{
				throw new DecodeException(280, CollectionVisitor.DecodeString(1539194022, 15, 5, 'ñ'));
			}
			// Initialize sits outside the try, so its exceptions propagate unchanged rather than
			// as code 280.
			this.Initialize(c);
		}

		internal static int GetKeySize<T0>(T0 algorithm, char check, int seed) where T0 : SymmetricAlgorithm
		{
			return algorithm.KeySize;
		}

		internal static bool HasFileExtension<T0>(T0 path, char check, char seed) where T0 : class
		{
			return Path.HasExtension((string)((object)path));
		}

		internal static bool IsControlEnabled<T0>(T0 control, char check, int seed) where T0 : Control
		{
			return control.Enabled;
		}
	}
}
