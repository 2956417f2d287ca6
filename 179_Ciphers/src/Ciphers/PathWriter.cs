/*
 * Serializes a container whose items must all be ControlActions objects into one segment, and
 * offers a keyed helper that returns either the directory or the root of a path.
 */
using System.IO;
using System.Security;

using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class PathWriter : ChildContainer
	{
		public PathWriter()
		{
			Channel = 49;
		}

		[SecuritySafeCritical]
		static PathWriter()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public override void Serialize(BerStream output)
		{
			BerStream stream = new BerStream();

			for (int index = 0; index < base.items.Size(); ++index)
			{
				if (!(base.items.Get(index) is ControlActions))
				{
					throw new TextCodecException(222, SecureBlobLoader.DecodeString(4, 1889564785, '\u00ae'));
				}
				((ControlActions)base.items.Get(index)).Serialize(stream);
			}

			stream.SetStateLength(Channel);
			output.WriteSegment((stream as BerStream).EncodeToSegment());
		}

		protected internal override FrameReader CreateChild()
		{
			object child = null;
			child = new ControlActions();
			// Returns a new ControlActions, the item type Serialize requires.
			return (FrameReader) child;
		}

		[SecuritySafeCritical]
		internal static string GetParentPath<T0>(T0 path, int keyA, int keyB) where T0 : class
		{
			string result = null;
			// For example 64 ^ 2 = 66 gives selector 0 and the directory name, 64 ^ 3 = 67 gives 1
			// and the path root, and any other pair returns null.
			int selector = (keyA ^ keyB) - 66;

			if (selector == 0)
			{
				result = Path.GetDirectoryName((string)(object)path);
			}
			else if (selector == 1)
			{
				result = Path.GetPathRoot((string)(object)path);
			}

			return result;
		}
	}
}
