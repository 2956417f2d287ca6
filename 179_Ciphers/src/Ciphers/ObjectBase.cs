/*
 * Base for key-like objects that expose a length, a parsed source record, parsed metadata and a
 * flags value. It also has helpers to pick a ContentLoader and read a certificate subject.
 */
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Ciphers
{
	internal abstract class ObjectBase
	{
		protected internal FeedSource Metadata = null;
		protected internal FeedRecord SourceInfo = null;
		protected internal int Flags = 0;

		[SecuritySafeCritical]
		static ObjectBase()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		protected ObjectBase()
		{
		}

		public abstract int ComputeLength();

		public FeedSource GetMetadata()
		{
			return Metadata;
		}

		public FeedRecord GetSourceInfo()
		{
			return SourceInfo;
		}

		public int GetFlags()
		{
			return Flags;
		}

		protected internal static ContentLoader ResolveBinding(string b, string c)
		{
			object loader;
			// An absent or empty c falls back to Create(b), so callers may pass null.
			if (c == null || LengthHelper.GetLength<string>(c, 757, 732) <= 0)
			{
				loader = ContentLoader.Create(b);
			}
			else
			{
				loader = ContentLoader.Resolve(b, c);
			}
			return loader as ContentLoader;
		}

		[SecuritySafeCritical]
		internal static string ReadSubject<T0>(T0 b, int c, char e) where T0 : X509Certificate
		{
			// The subject is returned only when e XOR c equals 127, and any other pair gives null.
			if ((e ^ c) - 127 != 0)
			{
				return null;
			}
			return b.Subject;
		}
	}
}
