/*
 * Serves as the broadest provider. The constructor records the supported names for each family in
 * lists, and each Create method lower-cases the requested name with the invariant culture and
 * walks an if-else chain to build the matching algorithm object. When nothing matches, it throws
 * CryptographicException quoting the caller's name. The lists and the factories are kept
 * separately, and the factories accept spellings the lists lack, such as sha-1, ecdh, ecies or
 * twofish. Extended hashes reuse both the hash list and the hash factory.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class DefaultCryptoProvider : CryptoProvider
	{
		public DefaultCryptoProvider()
		{
			// These lists are what the Get methods return and what SupportsAsymmetric searches, so
			// adding a name here changes lookups but not what the factories can build.
			this.asymmetricAlgorithms.Add("rsa");
			this.asymmetricAlgorithms.Add("dsa");
			this.asymmetricAlgorithms.Add("elgamal");
			this.asymmetricAlgorithms.Add("ecdsa");
			this.asymmetricAlgorithms.Add("eddsa");
			// Both the plain and hyphenated SHA-2 spellings are listed because CreateHash accepts
			// either form. md5sha1 is a single entry, built as one Md5Sha1 object.
			this.hashAlgorithms.Add("sha1");
			this.hashAlgorithms.Add("sha256");
			this.hashAlgorithms.Add("sha-256");
			this.hashAlgorithms.Add("sha384");
			this.hashAlgorithms.Add("sha-384");
			this.hashAlgorithms.Add("sha512");
			this.hashAlgorithms.Add("sha-512");
			this.hashAlgorithms.Add("sha224");
			this.hashAlgorithms.Add("sha-224");
			this.hashAlgorithms.Add("md2");
			this.hashAlgorithms.Add("md4");
			this.hashAlgorithms.Add("md5");
			this.hashAlgorithms.Add("md5sha1");
			// Stored without hyphens because CreateKeyedHash strips hyphens before matching. For
			// example, hmac-sha256 reaches the same branch as hmacsha256.
			this.keyedHashAlgorithms.Add("hmacsha1");
			this.keyedHashAlgorithms.Add("hmacsha256");
			this.keyedHashAlgorithms.Add("hmacmd5");
			this.keyedHashAlgorithms.Add("hmacsha224");
			this.keyedHashAlgorithms.Add("hmacsha384");
			this.keyedHashAlgorithms.Add("hmacsha512");
			this.keyedHashAlgorithms.Add("hmacripemd160");
			this.keyedHashAlgorithms.Add("umac");
			// "rng" maps to the framework's RNGCryptoServiceProvider, while "rc4" here names a
			// generator and not the rc4 stream cipher that CreateSymmetric builds.
			this.randomGenerators.Add("rng");
			this.randomGenerators.Add("rc4");
			this.randomGenerators.Add("hash_drbg");
			// The pairs 3des/tripledes and cast5/cast128 are both listed because CreateSymmetric
			// maps each pair to a single cipher class.
			this.symmetricAlgorithms.Add("aes");
			this.symmetricAlgorithms.Add("aesgcm");
			this.symmetricAlgorithms.Add("3des");
			this.symmetricAlgorithms.Add("tripledes");
			this.symmetricAlgorithms.Add("des");
			this.symmetricAlgorithms.Add("cast5");
			this.symmetricAlgorithms.Add("cast128");
			this.symmetricAlgorithms.Add("blowfish");
			this.symmetricAlgorithms.Add("arcfour");
			this.symmetricAlgorithms.Add("chacha20-poly1305");
			this.symmetricAlgorithms.Add("aes-ccm");
			this.symmetricAlgorithms.Add("rc2");
		}

		public override string GetName()
		{
			return "/n software Default Crypto Provider";
		}

		public override IList GetAsymmetricAlgorithms()
		{
			return this.asymmetricAlgorithms;
		}

		public override IList GetHashAlgorithms()
		{
			return this.hashAlgorithms;
		}

		/// <summary>
		/// Returns the very same list object as GetHashAlgorithms, so a change made through either
		/// getter shows through the other.
		/// </summary>
		public override IList GetExtendedHashAlgorithms()
		{
			return this.GetHashAlgorithms();
		}

		public override IList GetKeyedHashAlgorithms()
		{
			return this.keyedHashAlgorithms;
		}

		public override IList GetRandomGenerators()
		{
			return this.randomGenerators;
		}

		public override IList GetSymmetricAlgorithms()
		{
			return this.symmetricAlgorithms;
		}

		public override AsymmetricAlgorithm CreateAsymmetric(string name)
		{
			// The invariant culture keeps matching independent of the thread's culture. Under a
			// Turkish culture, "ECIES" would otherwise lower-case to a dotless-i form and miss
			// "ecies".
			string text = name.ToLower(CultureInfo.InvariantCulture);
			bool flag = text.Equals("rsa");
			AsymmetricAlgorithm result;
			if (flag)
			{
				result = new RsaEngine();
			}
			else
			{
				bool flag2 = text.Equals("dsa");
				if (flag2)
				{
					result = new DsaEngine();
				}
				else
				{
					bool flag3 = text.Equals("elgamal");
					if (flag3)
					{
						result = new ElGamalAlgorithm();
					}
					else
					{
						// All five spellings, including ecdh and ecies, which the list lacks,
						// produce the same EdwardsEcdsaAlgorithm class.
						bool flag4 = text.Equals("ecc") || text.Equals("ecdsa") || text.Equals("ecdh") || text.Equals("ecies") || text.Equals("eddsa");
						if (flag4)
						{
							result = new EdwardsEcdsaAlgorithm();
						}
						else
						{
							// The message quotes the name exactly as passed, before lower-casing.
							throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
						}
					}
				}
			}
			return result;
		}

		public override HashAlgorithm CreateHash(string name)
		{
			string text = name.ToLower(CultureInfo.InvariantCulture);
			// Also accepts "sha-1", although only "sha1" appears in the hash list.
			bool flag = text.Equals("sha1") || text.Equals("sha-1");
			HashAlgorithm result;
			if (flag)
			{
				result = new Sha1();
			}
			else
			{
				bool flag2 = text.Equals("md2");
				if (flag2)
				{
					result = new Md2();
				}
				else
				{
					bool flag3 = text.Equals("md4");
					if (flag3)
					{
						result = new Md4();
					}
					else
					{
						bool flag4 = text.Equals("md5");
						if (flag4)
						{
							result = new Md5();
						}
						else
						{
							bool flag5 = text.Equals("md5sha1");
							if (flag5)
							{
								result = new Md5Sha1();
							}
							else
							{
								bool flag6 = text.Equals("sha224") || text.Equals("sha-224");
								if (flag6)
								{
									result = new Sha224();
								}
								else
								{
									bool flag7 = text.Equals("sha256") || text.Equals("sha-256");
									if (flag7)
									{
										result = new Sha256();
									}
									else
									{
										bool flag8 = text.Equals("sha384") || text.Equals("sha-384");
										if (flag8)
										{
											result = new Sha384();
										}
										else
										{
											bool flag9 = text.Equals("sha512") || text.Equals("sha-512");
											if (flag9)
											{
												result = new Sha512();
											}
											else
											{
												// Each test compares the whole string, so checking
												// plain sha512 first cannot capture "sha512/224" or
												// "sha512/256"; each of those truncated variants
												// gets its own class.
												bool flag10 = text.Equals("sha512/224") || text.Equals("sha-512/224");
												if (flag10)
												{
													result = new Sha512_224();
												}
												else
												{
													bool flag11 = text.Equals("sha512/256") || text.Equals("sha-512/256");
													if (flag11)
													{
														result = new Sha512_256();
													}
													else
													{
														// Three spellings map to RipeMd160; "md160" is
														// accepted as it stands.
														bool flag12 = text.Equals("ripemd160") || text.Equals("ripemd-160") || text.Equals("md160");
														if (flag12)
														{
															result = new RipeMd160();
														}
														else
														{
															// Each SHA-3 size accepts both an underscore and a
															// hyphen form, for example "SHA3_256" and
															// "sha3-256".
															bool flag13 = text.Equals("sha3_224") || text.Equals("sha3-224");
															if (flag13)
															{
																result = new Sha3_224();
															}
															else
															{
																bool flag14 = text.Equals("sha3_256") || text.Equals("sha3-256");
																if (flag14)
																{
																	result = new Sha3_256();
																}
																else
																{
																	bool flag15 = text.Equals("sha3_384") || text.Equals("sha3-384");
																	if (flag15)
																	{
																		result = new Sha3_384();
																	}
																	else
																	{
																		bool flag16 = text.Equals("sha3_512") || text.Equals("sha3-512");
																		if (flag16)
																		{
																			result = new Sha3_512();
																		}
																		else
																		{
																			// shake256, shake128 and blake2b match only these
																			// exact lower-cased spellings, with no hyphenated
																			// alternative.
																			bool flag17 = text.Equals("shake256");
																			if (flag17)
																			{
																				result = new Shake256();
																			}
																			else
																			{
																				bool flag18 = text.Equals("shake128");
																				if (flag18)
																				{
																					result = new Shake128();
																				}
																				else
																				{
                                                                                    bool flag19 = text.Equals("blake2b");
                                                                                    if (flag19)
                                                                                    {
                                                                                        result = new Blake2b();
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
                                                                                    }
                                                                                }
																			}

																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		public override HashAlgorithm CreateExtendedHash(string name)
		{
			return this.CreateHash(name);
		}

		public override KeyedHashAlgorithm CreateKeyedHash(string name)
		{
			// Hyphens are removed before lower-casing. For example, "HMAC-SHA-256" becomes
			// "HMACSHA256", then "hmacsha256", and yields HmacSha256. Because name itself is
			// reassigned, the error message below shows the name without its hyphens.
			name = name.Replace("-", "");
			string text = name.ToLower(CultureInfo.InvariantCulture);
			bool flag = text.Equals("hmacsha1");
			KeyedHashAlgorithm result;
			if (flag)
			{
				result = new HmacSha1();
			}
			else
			{
				bool flag2 = text.Equals("hmacmd5");
				if (flag2)
				{
					result = new HmacMd5();
				}
				else
				{
					bool flag3 = text.Equals("hmacsha256");
					if (flag3)
					{
						result = new HmacSha256();
					}
					else
					{
						bool flag4 = text.Equals("hmacsha224");
						if (flag4)
						{
							result = new HmacSha224();
						}
						else
						{
							bool flag5 = text.Equals("hmacsha384");
							if (flag5)
							{
								result = new HmacSha384();
							}
							else
							{
								bool flag6 = text.Equals("hmacsha512");
								if (flag6)
								{
									result = new HmacSha512();
								}
								else
								{
									bool flag7 = text.Equals("hmacripemd160");
									if (flag7)
									{
										result = new HmacRipemd160();
									}
									else
									{
										// Reached for any other keyed hash name, including "umac".
										throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		public override RandomNumberGenerator CreateRandom(string name)
		{
			string text = name.ToLower(CultureInfo.InvariantCulture);
			// Only three exact names are accepted; "hash_drbg" builds an HmacDrbgGenerator.
			bool flag = text.Equals("rng");
			RandomNumberGenerator result;
			if (flag)
			{
				result = new RNGCryptoServiceProvider();
			}
			else
			{
				bool flag2 = text.Equals("rc4");
				if (flag2)
				{
					result = new Rc4RandomGenerator();
				}
				else
				{
					bool flag3 = text.Equals("hash_drbg");
					if (flag3)
					{
						result = new HmacDrbgGenerator();
					}
					else
					{
						throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// "aes" and "rijndael" create different objects. "aes-ccm" and "aes-ocb" must be spelled
		/// with the hyphen to match. "aes-gcm" also matches when spelled "aesgcm".
		/// </summary>
		public override SymmetricAlgorithm CreateSymmetric(string name)
		{
			// Every test compares the full lower-cased string and no name appears in two tests, so
			// the order of the chain affects only how many comparisons run.
			string text = name.ToLower(CultureInfo.InvariantCulture);
			bool flag = text.Equals("aes");
			SymmetricAlgorithm result;
			if (flag)
			{
				// global:: makes the compiler resolve AesCipher starting from the global namespace
				// rather than from DataProvider.
				result = new global::AesCipher();
			}
			else
			{
				// Both spellings of triple DES map to one class, as do cast5 and cast128 just
				// below.
				bool flag2 = text.Equals("3des") || text.Equals("tripledes");
				if (flag2)
				{
					result = new TripleDesCipher();
				}
				else
				{
					bool flag3 = text.Equals("des");
					if (flag3)
					{
						result = new DesCipher();
					}
					else
					{
						bool flag4 = text.Equals("rc2");
						if (flag4)
						{
							result = new Rc2Core();
						}
						else
						{
							bool flag5 = text.Equals("cast5") || text.Equals("cast128");
							if (flag5)
							{
								result = new Cast5Cipher();
							}
							else
							{
								bool flag6 = text.Equals("blowfish");
								if (flag6)
								{
									result = new BlowfishCipher();
								}
								else
								{
									// twofish, idea, tea, xtea, xxtea, rijndael, aes-ocb, chacha20
									// and salsa20 can be created here even though the symmetric
									// list does not name them.
									bool flag7 = text.Equals("twofish");
                                    if (flag7)
                                    {
                                        result = new TwofishCipher();
                                    }
                                    else
									{
										bool flag8 = text.Equals("idea");
										if (flag8)
										{
											result = new IdeaCipher();
										}
										else
										{
											// "rc4" and "arcfour" both yield Rc4Cipher. This is
											// separate from the "rc4" random generator that
											// CreateRandom builds.
											bool flag9 = text.Equals("rc4") || text.Equals("arcfour");
											if (flag9)
											{
												result = new Rc4Cipher();
											}
											else
											{
												bool flag10 = text.Equals("tea");
												if (flag10)
												{
													result = new TeaCipher();
												}
												else
												{
													// "blocktea" is an alias for XteaCipher, and
													// "correctedblocktea" is an alias for XxteaCipher
													// below.
													bool flag11 = text.Equals("xtea") || text.Equals("blocktea");
													if (flag11)
													{
														result = new XteaCipher();
													}
													else
													{
														bool flag12 = text.Equals("xxtea") || text.Equals("correctedblocktea");
														if (flag12)
														{
															result = new XxteaCipher();
														}
														else
														{
															bool flag13 = text.Equals("rijndael");
															if (flag13)
															{
																result = new RijndaelCipher();
															}
															else
															{
																bool flag14 = text.Equals("aes-gcm") ||
																	text.Equals("aesgcm");
																if (flag14)
																{
																	result = new global::AesGcmCipher();
																} else
                                                                {
                                                                    bool flag15 = text.Equals("aes-ccm");
                                                                    if (flag15)
                                                                    {
                                                                        result = new AesCcmCipher();
                                                                    } else
                                                                    {
                                                                        bool flag16 = text.Equals("aes-ocb");
                                                                        if (flag16)
                                                                        {
                                                                            result = new AesOcbCipher();
                                                                        }
                                                                        else
                                                                        {
                                                                            // "chacha20" and "chacha20-poly1305" are different
                                                                            // strings and build different classes; the second is
                                                                            // the one the list names.
                                                                            bool flag17 = text.Equals("chacha20");
                                                                            if (flag17)
                                                                            {
                                                                                result = new ChaCha20Cipher();
                                                                            }
                                                                            else
                                                                            {
                                                                                bool flag18 = text.Equals("chacha20-poly1305");
                                                                                if (flag18)
                                                                                {
                                                                                    result = new ChaCha20Poly1305Cipher();
                                                                                }
                                                                                else
                                                                                {
                                                                                    bool flag19 = text.Equals("salsa20");
                                                                                    if (flag19)
                                                                                    {
                                                                                        result = new Salsa20Cipher();
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// No extended hash field is kept because GetExtendedHashAlgorithms returns the hash list
		/// itself.
		/// </summary>
		private IList asymmetricAlgorithms = new ArrayList();

		private IList hashAlgorithms = new ArrayList();

		private IList keyedHashAlgorithms = new ArrayList();

		private IList randomGenerators = new ArrayList();

		private IList symmetricAlgorithms = new ArrayList();
	}
}
