using System;

namespace Ciphers
{
	internal abstract class AlgorithmRegistry
	{
		/// <summary>
		/// Holds the registry that GetInstance returns: the static constructor sets an
		/// AlgorithmProvider, and Reset or Apply replace it.
		/// </summary>
		private static AlgorithmRegistry current;

		internal System.Collections.ArrayList Identifiers;

		internal System.Collections.ArrayList ObjectIdentifiers;

		internal System.Collections.ArrayList Mappings;

		[System.Security.SecuritySafeCritical]
		static AlgorithmRegistry()
		{
			// The resource resolver is registered before the default provider is built, so the
			// resolver is in place during that construction.
			ResourceProvider.RegisterResourceResolver();
			current = new AlgorithmProvider();
		}

		public abstract string GetName();

		public abstract System.Collections.IList GetHashNames();

		public abstract System.Collections.IList GetKeyedHashNames();

		public abstract System.Collections.IList GetRandomNumberGeneratorNames();

		public abstract System.Collections.IList GetSymmetricNames();

		public abstract System.Collections.IList GetExtensions();

		public abstract System.Collections.IList GetAliases();

		public abstract System.Security.Cryptography.AsymmetricAlgorithm CreateAsymmetric(string p0);

		public abstract System.Security.Cryptography.HashAlgorithm CreateHash(string p0);

		public abstract System.Security.Cryptography.HashAlgorithm CreateHash2(string p0);

		public abstract System.Security.Cryptography.KeyedHashAlgorithm CreateKeyedHash(string p0);

		public abstract System.Security.Cryptography.RandomNumberGenerator CreateRandomNumberGenerator(string p0);

		public abstract System.Security.Cryptography.SymmetricAlgorithm CreateSymmetric(string p0);

		public static object ResolveTypeObject(Type b)
		{
			return ChainedTransform.CreateInstanceOf<Type>(b, 432, 'ǽ');
		}

		/// <summary>
		/// Passing true installs a new CryptoAlgorithmFactory and false a new AlgorithmProvider.
		/// </summary>
		public static void Reset(bool b)
		{
			Apply(CreateSetFor(b));
		}

		/// <summary>
		/// Takes either a registry object, installed as is, or a string that selects one; null or
		/// any other type returns with the current registry unchanged.
		/// </summary>
		public static void Apply(object b)
		{
			if (b is AlgorithmRegistry)
			{
				current = (AlgorithmRegistry)b;
				return;
			}
			if (!(b is string))
			{
				return;
			}
			string a = (string)b;
			// An empty string or one fixed name selects the default AlgorithmProvider, a second
			// fixed name selects CryptoAlgorithmFactory, and any other string goes to
			// ReflectiveCryptoProvider.
			if (LengthHelper.GetLength<string>(a, 263, 302) == 0
				|| ByteConverter.EqualsOrdinal(a, StringTable2.DecodeString(1617503672, typeof(BlockProcessor), 1)))
			{
				current = new AlgorithmProvider();
			}
			else if (ByteConverter.EqualsOrdinal(a, SecureBlobLoader.DecodeString(7, 1889561087, '\u0082')))
			{
				current = new CryptoAlgorithmFactory();
			}
			else
			{
				try
				{
					current = new ReflectiveCryptoProvider(a);
				}
				catch (System.Exception e)
				{
					// If construction throws, current keeps its previous value, and the error is
					// rethrown with the inner exception's message appended.
					throw new TextCodecException(e, 202, DirectoryScanner.ConcatPaths<string, string>(StringDecoder.DecodeString(657492116, typeof(TripleDesTransform), 8), TextCodecException.FormatMessage(e), 'Ų', 295));
				}
			}
		}

		public static AlgorithmRegistry GetInstance()
		{
			return current as AlgorithmRegistry;
		}

		/// <summary>
		/// Builds a fresh registry without installing it; Reset pairs it with Apply to make it
		/// current.
		/// </summary>
		public static AlgorithmRegistry CreateSetFor(bool b)
		{
			object body;
			if (b)
			{
				body = new CryptoAlgorithmFactory();
			}
			else
			{
				body = new AlgorithmProvider();
			}
			return (AlgorithmRegistry)body;
		}

		protected AlgorithmRegistry ()
		{} 
	}	
}
