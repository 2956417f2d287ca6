/*
 * Encrypts 8-byte blocks: the constructor loads the key into a KeySchedule and passes IV, mode and
 * padding to the base class, and TransformCore encrypts blockBuffer with that schedule. The static
 * helpers return Stream.Read's byte count and the date's millisecond, ignoring their other
 * arguments.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Codec
{
	internal sealed class CipherEncryptor : Block120
	{
		private KeySchedule schedule = new KeySchedule();

		internal CipherEncryptor(byte[] b,byte[] c,CipherMode e,PaddingMode h)
			: base(c, 8, 8, e, h)
		{
			schedule.SetKey(b);
			encrypting = true;
			canReuseTransform = true;
			canTransformMultipleBlocks = true;
		}

		protected override void TransformCore()
		{
			NumberHelper.EncryptBlock(blockBuffer, schedule);
		}

		internal static int ReadFromStream<T0>(T0 b,byte[] c,int e,int h,int i,char p)
			where T0 : Stream
		{
			return b.Read(c, e, h);
		}

		internal static int ReadMilliseconds(ref DateTime b,short c,short e)
		{
			return b.Millisecond;
		}

		internal sealed class WordBuffer
			{
			internal ushort[] words;

			internal WordBuffer()
				{
				}
		}
	}
}
