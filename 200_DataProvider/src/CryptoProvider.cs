/*
 * Defines what every provider must supply (a name list per algorithm family plus a factory per
 * family) and keeps one process-wide default provider in a static field. Create maps an integer
 * kind to a concrete provider, SetFipsMode and SetDefault replace the default, and GetDefault and
 * IsFipsMode read it. SupportsAsymmetric consults the instance's list rather than its factory.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace DataProvider
{
	internal abstract class CryptoProvider
	{
		
		public static object CreateInstance(Type type)
		{
			return Activator.CreateInstance(type);
		}

		public static void SetFipsMode(bool fips)
		{
			// true selects kind 2, the FIPS provider; false selects kind 1, which Create handles
			// as the default provider. If Create throws, the current default is left as it was.
			CryptoProvider.SetDefault((fips ? CryptoProvider.Create(2) : CryptoProvider.Create(1)));
		}

		public static bool IsFipsMode()
		{
			// Checks only the runtime type of the current default, so a FipsCryptoProvider
			// installed through SetDefault also counts.
			return CryptoProvider.defaultProvider is FipsCryptoProvider;
		}

		public static void SetDefault(object provider)
		{
			// A null argument, or any type other than CryptoProvider or string, matches no branch
			// and leaves the default unchanged.
			if (provider is CryptoProvider)
			{
				CryptoProvider.defaultProvider = (CryptoProvider)provider;
			}
			else if (provider is string)
			{
				string text = (string)provider;
				// An empty string or the default provider's own name gives a new
				// DefaultCryptoProvider, the FIPS provider's name gives a FipsCryptoProvider, and
				// any other string is passed to ExternalCryptoProvider.
				if (text == null || text.Length == 0 || StringHelper.sj(text, "/n software Default Crypto Provider"))
				{
					CryptoProvider.defaultProvider = new DefaultCryptoProvider();
				}
				else if (StringHelper.sj(text, "/n software Default FIPS-Compliant Crypto Provider"))
				{
					CryptoProvider.defaultProvider = new FipsCryptoProvider();
				}
				else
				{
					try
					{
						CryptoProvider.defaultProvider = new ExternalCryptoProvider(text);
					}
					catch (Exception ex)
					{
						// Any failure while building the external provider is rewrapped as
						// CryptoException code 202, and the previous default is kept.
						throw new CryptoException(ex, 202, "Could not set default crypto provider: " + CryptoException.A(ex));
					}
				}
			}
		}

		public static CryptoProvider GetDefault()
		{
			return CryptoProvider.defaultProvider;
		}

		public static CryptoProvider Create(int kind)
		{
			// When ByteConstants.W() is false, kinds 2 and 4 are refused up front, but kind 3
			// still proceeds. For example, Create(3) builds a PlatformCryptoProvider, while
			// Create(1) or Create(9) falls to DefaultCryptoProvider.
			bool flag = !ByteConstants.W();
			CryptoProvider result;
			if (flag)
			{
				bool flag2 = 2 == kind;
				if (flag2)
				{
					throw new CryptographicException("FIPS mode is supported for Windows only.");
				}
				bool flag3 = 4 == kind;
				if (flag3)
				{
					throw new CryptographicException("CNG is supported for Windows only.");
				}
			}
			bool flag4 = 2 == kind;
			if (flag4)
			{
				result = new FipsCryptoProvider();
			}
			else
			{
				bool flag5 = 3 == kind;
				if (flag5)
				{
					result = new PlatformCryptoProvider();
				}
				else
				{
					bool flag6 = 4 == kind;
					if (flag6)
					{
						result = new CngCryptoProvider();
					}
					else
					{
						result = new DefaultCryptoProvider();
					}
				}
			}
			return result;
		}

		private bool ContainsName(IList names, string name)
		{
			for (int i = 0; i < names.Count; i++)
			{
				// The cast throws on a non-string entry, and SupportsAsymmetric turns that into
				// false. The loop returns true at the first entry that ArrayUtil.n accepts.
				bool flag = ArrayUtil.n(name, (string)names[i]);
				if (flag)
				{
					return true;
				}
			}
			return false;
		}

		public bool SupportsAsymmetric(string name)
		{
			bool result;
			try
			{
				// Any exception from the list getter or the search is swallowed and reported as
				// false.
				result = this.ContainsName(this.GetAsymmetricAlgorithms(), name);
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		public abstract string GetName();

		public abstract IList GetAsymmetricAlgorithms();

		public abstract IList GetHashAlgorithms();

		public abstract IList GetExtendedHashAlgorithms();

		public abstract IList GetKeyedHashAlgorithms();

		public abstract IList GetRandomGenerators();

		public abstract IList GetSymmetricAlgorithms();

		public abstract AsymmetricAlgorithm CreateAsymmetric(string name);

		public abstract HashAlgorithm CreateHash(string name);

		public abstract HashAlgorithm CreateExtendedHash(string name);

		public abstract KeyedHashAlgorithm CreateKeyedHash(string name);

		public abstract RandomNumberGenerator CreateRandom(string name);

		public abstract SymmetricAlgorithm CreateSymmetric(string name);

		/// <summary>
		/// Starts as a DefaultCryptoProvider. SetDefault only ever assigns a newly built or
		/// caller-supplied non-null instance, so GetDefault never returns null.
		/// </summary>
		private static CryptoProvider defaultProvider = new DefaultCryptoProvider();
	}
}
