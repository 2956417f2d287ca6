/*
 * Bundles a Credential, a Bounds value, a positive BitReader and a positive int, each checked in
 * the constructor, and exposes the first three through getters. Static helpers read a Size width
 * and format the last system error.
 */
using System;
using System.Drawing;

namespace Codec
{
	internal sealed class SessionContext
	{
		private Credential credential;
		private BufferedDecoder.DecodeState state;

		public SessionContext(Credential curve, Bounds generator, BitReader order, int cofactor)
		{
			state = new BufferedDecoder.DecodeState();
			credential = null;
			bool valid;
			state.Source = null as Bounds;
			state.Target = null as BitReader;
			state.Position = 0;
			valid = !(curve == null);
			if (!valid)
			{
				throw new NullReferenceException(AssemblyLoader.DecodeString(127051428, 4, null));
			}
			valid = !(generator == null);
			if (!valid)
			{
				throw new NullReferenceException(ErrorFormatter.Decode(4, 1143080895, null, 7));
			}
			valid = !(order == null);
			if (!valid)
			{
				throw new NullReferenceException(StringResolver.Decode(8, typeof(IFullArchive), 2007794698, null));
			}
			// Signum must equal 1, so zero is rejected along with negatives; the int below
			// likewise must be at least 1.
			valid = order.Signum() == 1;
			if (!valid)
			{
				throw new ArgumentException(StringResolver.Decode(1, typeof(DsaKeyMaterial), 2007794719, null));
			}
			valid = cofactor > 0;
			if (!valid)
			{
				throw new ArgumentException(CollectionVisitor.DecodeString(1539194143, 11, 2, 'f'));
			}
			credential = curve;
			state.Source = generator;
			state.Target = order;
			state.Position = cofactor;
		}

		public Credential GetCredential()
		{
			return credential;
		}

		public Bounds GetStorage()
		{
			return state.Source as Bounds;
		}

		public BitReader GetScope()
		{
			return state.Target as BitReader;
		}

		static SessionContext()
		{
			PacketCodec.Initialize();
		}

		/// <summary>
		/// The Size is passed by ref, so the struct is read in place rather than copied.
		/// </summary>
		internal static int ReadWidth(ref Size size, int key1, int key2)
		{
			return size.Width;
		}

		internal static string DescribeLastError(short key1, char key2)
		{
			IComparable message = nsoftware.Sys.Internal.Public.RtlLib.FormatLastError();
			// The as cast yields null when the formatted message is not a string.
			return (object)message as string;
		}
	}
}
