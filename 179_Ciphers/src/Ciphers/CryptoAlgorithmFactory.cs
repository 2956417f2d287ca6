/*
 * Builds cryptographic algorithm objects from names and reports which names it accepts. The static
 * constructor resolves four algorithm types once. Each instance fills its name lists in the
 * constructor, and the Get methods return those lists. Each Create method normalizes the requested
 * name, matches it against fixed names, and returns either a new provider or an instance of a
 * resolved type. Any name it does not match raises a CryptographicException that contains the
 * caller's original name.
 */
using System;
using System.Collections;
using System.Security;
using System.Security.Cryptography;
namespace Ciphers
{
	internal sealed class CryptoAlgorithmFactory : AlgorithmRegistry
	{
		private static readonly Type symmetricType;
		private static readonly Type primaryHashType;
		private static readonly Type secondaryHashType;
		private static readonly Type tertiaryHashType;
		/// <summary>
		/// Holds two lists: Entries, returned by GetHashNames, and Labels, returned by
		/// GetKeyedHashNames and also copied into Identifiers.
		/// </summary>
		private SymmetricCipher3.KeyRegistry registry;
		/// <summary>
		/// Always ends with two fixed names. It gets one more name in front of them only when the
		/// symmetricType check in the constructor passes.
		/// </summary>
		private ArrayList aliasList;

		[SecuritySafeCritical]
		static CryptoAlgorithmFactory()
		{
			// This runs first, before the four type lookups below, and runs only once per process,
			// like the rest of the static constructor.
			ResourceProvider.RegisterResourceResolver();
			symmetricType = ListWriter.ResolveType<string>(EncodedRecord.DecodeString(null, 2130587850, 0, 9), 1001, 961);
			primaryHashType = ListWriter.ResolveType<string>(CertificateSlot.ResolveString(6L, 4, 417226618), 138, 162);
			secondaryHashType = ListWriter.ResolveType<string>(EncodedRecord.DecodeString(null, 2130587716, 6, 3), 373, 349);
			// Unlike the three lookups above, this one goes straight through Type.GetType, which
			// returns null rather than throwing when the type cannot be found.
			tertiaryHashType = Type.GetType(CertificateSlot.ResolveString(8L, 1, 417226690));
		}

		/// <summary>
		/// All lists are created before any append, because the appends below write into them
		/// directly.
		/// </summary>
		public CryptoAlgorithmFactory()
		{
			registry = new SymmetricCipher3.KeyRegistry();
			registry.Entries = new ArrayList();
			registry.Labels = new ArrayList();

			Identifiers = new ArrayList();
			ObjectIdentifiers = new ArrayList();
			Mappings = new ArrayList();
			aliasList = new ArrayList();

			Compressor.AppendToList<ArrayList, object>(registry.Entries, CertificateSlot.ResolveString(1L, 1, 417225826), '\u00AD', 218);
			Compressor.AppendToList<ArrayList, object>(registry.Entries, StringResolver.DecodeString(null, 8, null, 985240032), 't', 3);
			Compressor.AppendToList<ArrayList, object>(registry.Labels, SecureBlobLoader.DecodeString(6, 1889561019, 'À'), 'ȭ', 602);
			Compressor.AppendToList<ArrayList, object>(registry.Labels, SecureBlobLoader.DecodeString(2, 1889560900, '\u008E'), 'ƪ', 477);
			Compressor.AppendToList<ArrayList, object>(registry.Labels, SecureBlobLoader.DecodeString(1, 1889560908, '\u0083'), 'Ğ', 361);
			Compressor.AppendToList<ArrayList, object>(registry.Labels, SecureBlobLoader.DecodeString(8, 1889560923, ';'), '͗', 800);
			Compressor.AppendToList<ArrayList, object>(registry.Labels, SecureBlobLoader.DecodeString(1, 1889560923, '?'), 'ʑ', 742);
			Compressor.AppendToList<ArrayList, object>(registry.Labels, SecureBlobLoader.DecodeString(7, 1889560935, '\u0086'), 'î', 153);
			Compressor.AppendToList<ArrayList, object>(registry.Labels, SecureBlobLoader.DecodeString(0, 1889560951, 'Z'), '̅', 882);
			Compressor.AppendToList<ArrayList, object>(ObjectIdentifiers, ConfigWriter.DecodeString(1221377521, 9L, 6), 'Ț', 621);
			Compressor.AppendToList<ArrayList, object>(registry.Labels, CertificateSlot.ResolveString(13L, 7, 417225834), 'ȟ', 616);
			Compressor.AppendToList<ArrayList, object>(Mappings, CertificateSlot.ResolveString(13L, 0, 417225792), 'ά', 987);
			// This is the same symmetricType-against-null check that guards the first branch of
			// CreateSymmetric, so the extra alias appears only when that branch can run.
			if (SerializedEntry.IsDifferentType<Type, Type>(symmetricType, null, 'g', 94))
			{
				Compressor.AppendToList<ArrayList, object>(aliasList, CertificateSlot.ResolveString(12L, 0, 417225812), 'Ƥ', 467);
			}
			aliasList.Add(CertificateSlot.ResolveString(8L, 7, 417225762));
			aliasList.Add(CertificateSlot.ResolveString(14L, 4, 417225770));
			Identifiers.AddRange(registry.Labels);
			Identifiers.Add(SecureBlobLoader.DecodeString(7, 1889560857, 'g'));
			Identifiers.Add(SecureBlobLoader.DecodeString(0, 1889560856, 'R'));
		}

		public override string GetName()
		{
			return SecureBlobLoader.DecodeString(2, 1889561082, 'ç');
		}

		/// <summary>
		/// These getters return the factory's own ArrayList instances without copying them, so a
		/// caller that changes a returned list changes what later calls return.
		/// </summary>
		public override IList GetHashNames()
		{
			return registry.Entries;
		}

		public override IList GetKeyedHashNames()
		{
			return registry.Labels as IList;
		}

		public override IList GetRandomNumberGeneratorNames()
		{
			return Identifiers as IList;
		}

		public override IList GetSymmetricNames()
		{
			return ObjectIdentifiers as IList;
		}

		public override IList GetExtensions()
		{
			return Mappings as IList;
		}

		public override IList GetAliases()
		{
			return aliasList;
		}

		/// <summary>
		/// Only two normalized names are accepted. Each call creates a new provider, so the caller
		/// owns it and is responsible for disposing it.
		/// </summary>
		public override AsymmetricAlgorithm CreateAsymmetric(string name)
		{
			string normalized = CipherHelpers.NormalizeName<string>(name, 384, 431);
			AsymmetricAlgorithm result;
			if (PrimeSieve.StringEquals<string, string>(normalized, CertificateSlot.ResolveString(10L, 4, 417225831), 707, 'ˉ'))
			{
				result = new RSACryptoServiceProvider();
			}
			else if (PrimeSieve.StringEquals<string, string>(normalized, StringResolver.DecodeString(null, 3, null, 985240043), 479, 'Ǖ'))
			{
				result = new DSACryptoServiceProvider();
			}
			else
			{
				// The message uses the raw name, not the normalized one, so the caller sees
				// exactly what they passed in.
				throw new CryptographicException(ConfigWriter.DecodeString(1221377436, 9L, 3) + name + StringDecoder.DecodeString(657492036, typeof(NodeCursor), 2));
			}
			return result;
		}

		/// <summary>
		/// Checks the names in order: the first match creates the algorithm. Paired names map to
		/// the same resolved type. An instance is created from that type on every call, so no
		/// algorithm object is shared between callers.
		/// </summary>
		public override HashAlgorithm CreateHash(string name)
		{
			string normalized = CipherHelpers.NormalizeName<string>(name, 888, 855);
			HashAlgorithm result;
			if (PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(2, 1889561023, 'ò'), 571, 'ȱ'))
			{
				result = new SHA1CryptoServiceProvider();
			}
			else if (PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(4, 1889560898, '\u0087'), 676, 'ʮ')
				|| PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(1, 1889560908, '+'), 310, 'ļ'))
			{
				result = (HashAlgorithm)ChainedTransform.CreateInstanceOf<Type>(primaryHashType, 476, 'Ƒ');
			}
			else if (PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(5, 1889560918, '©'), 998, 'Ϭ')
				|| PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(6, 1889560924, '^'), 52, '>'))
			{
				result = (HashAlgorithm)ChainedTransform.CreateInstanceOf<Type>(secondaryHashType, 1020, 'α');
			}
			else if (PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(2, 1889560930, 'H'), 992, 'Ϫ')
				|| PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(0, 1889560951, '\u001A'), 52, '>'))
			{
				result = (HashAlgorithm)ChainedTransform.CreateInstanceOf<Type>(tertiaryHashType, 950, 'ϻ');
			}
			else if (PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(2, 1889560860, 'Ñ'), 483, 'ǩ')
				|| PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(8, 1889560743, 'ß'), 66, 'H'))
			{
				// These two names are recognized but rejected, with a message different from the
				// one used for an unknown name in the final else.
				throw new CryptographicException(string.Concat(CertificateSlot.ResolveString(1L, 6, 417226599), name, ContextHolder.DecodeString(110439968, 2, typeof(KeyPair))));
			}
			else
			{
				throw new CryptographicException(string.Concat(StringTable2.DecodeString(1617503708, typeof(MessageSourceD), 4), name, StringDecoder.DecodeString(657492033, typeof(TextHelpers.LayoutBlock10), 7)));
			}
			return result;
		}

		/// <summary>
		/// Two extra names map to this assembly's own hash classes. Any other name goes to
		/// CreateHash, which is passed the original name and normalizes it again. For example, a
		/// name that matches neither branch here ends up at CreateHash's checks and may throw from
		/// there.
		/// </summary>
		public override HashAlgorithm CreateHash2(string name)
		{
			string normalized = CipherHelpers.NormalizeName<string>(name, 708, 747);
			HashAlgorithm result;
			if (PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(8, 1889560854, '\u0012'), 636, 'ɶ'))
			{
				result = new BlockHashAlgorithm();
			}
			else if (PrimeSieve.StringEquals<string, string>(normalized, SecureBlobLoader.DecodeString(3, 1889560859, '\0'), 66, 'H'))
			{
				result = new CompositeHashAlgorithm();
			}
			else
			{
				result = CreateHash(name);
			}
			return result;
		}

		/// <summary>
		/// Returns a new HMACSHA1 or HMACSHA256 for the two accepted names. The instance is created
		/// without a key supplied here.
		/// </summary>
		public override KeyedHashAlgorithm CreateKeyedHash(string name)
		{
			string normalized = CipherHelpers.NormalizeName<string>(name, 994, 973);
			KeyedHashAlgorithm result;
			if (PrimeSieve.StringEquals<string, string>(normalized, ConfigWriter.DecodeString(1221377524, 15L, 3), 179, '¹'))
			{
				result = new HMACSHA1();
			}
			else if (PrimeSieve.StringEquals<string, string>(normalized, CertificateSlot.ResolveString(8L, 5, 417225832), 249, 'ó'))
			{
				result = new HMACSHA256();
			}
			else
			{
				throw new CryptographicException(ConfigWriter.DecodeString(1221377441, 14L, 6) + name + StringDecoder.DecodeString(657492034, typeof(XteaCryptoTransform), 4));
			}
			return result;
		}

		/// <summary>
		/// Accepts exactly one normalized name. Any other name throws before a generator is
		/// created.
		/// </summary>
		public override RandomNumberGenerator CreateRandomNumberGenerator(string name)
		{
			string normalized = CipherHelpers.NormalizeName<string>(name, 92, 115);
			if (!PrimeSieve.StringEquals<string, string>(normalized, CertificateSlot.ResolveString(5L, 6, 417225798), 163, '©'))
			{
				throw new CryptographicException(CertificateSlot.ResolveString(3L, 7, 417225979) + name + StringDecoder.DecodeString(657492039, typeof(BlowfishAlgorithm), 1));
			}
			return new RNGCryptoServiceProvider();
		}

		/// <summary>
		/// The first branch needs both a name match and a passing symmetricType check. If the name
		/// matches but the check fails, control falls through to the Triple DES comparisons. A name
		/// that matches none of them then reaches the throw at the end.
		/// </summary>
		public override SymmetricAlgorithm CreateSymmetric(string name)
		{
			string normalized = CipherHelpers.NormalizeName<string>(name, 913, 958);
			SymmetricAlgorithm result;
			if (PrimeSieve.StringEquals<string, string>(normalized, CertificateSlot.ResolveString(0L, 7, 417225811), 175, '¥')
				&& SerializedEntry.IsDifferentType<Type, Type>(symmetricType, null, 'Ø', 225))
			{
				result = (SymmetricAlgorithm)ChainedTransform.CreateInstanceOf<Type>(symmetricType, 661, '˘');
			}
			else if (PrimeSieve.StringEquals<string, string>(normalized, CertificateSlot.ResolveString(12L, 2, 417225767), 231, 'í')
				|| PrimeSieve.StringEquals<string, string>(normalized, CertificateSlot.ResolveString(13L, 1, 417225775), 937, 'Σ'))
			{
				result = new TripleDESCryptoServiceProvider();
			}
			else
			{
				throw new CryptographicException(SecureBlobLoader.DecodeString(3, 1889560790, 'w') + name + StringDecoder.DecodeString(657492033, typeof(Digest160Algorithm), 7));
			}
			return result;
		}
	}
}
