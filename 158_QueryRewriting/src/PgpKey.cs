/*
 * Represents one key packet together with its primary binding signature and a list of further
 * signatures. The key packet is a SecretSubkeyPacket or a PublicSubkeyPacket, chosen by whether
 * the source's G() is 7. VerifySubkeyBindings checks the signatures against a primary key,
 * matching them by 8-byte key ID or by fingerprint depending on the primary signature's W(), and
 * caches the outcome in state. Revocation and expiry are read from the signature list and the
 * key's creation time, and CopyTo and InitFrom duplicate the whole structure.
 */
using System;

namespace QueryRewriting
{
	internal sealed class PgpKey : AsnCodecBase, ICloneable
	{
		private int state;
		private PacketData primarySignature = new PacketData();
		private AssertionList signatures = new AssertionList();
		/// <summary>
		/// Null until CreateSecretKey, SetKeyPacket, InitFrom or CopyTo assigns it, so members that
		/// dereference it fail before then.
		/// </summary>
		private PublicKeyPacket keyPacket;
		private TextBuffer keyIdBuffer = new TextBuffer();
		private TextBuffer fingerprintBuffer = new TextBuffer();

		public PgpKey()
		{
			state = 1;
			primarySignature.x();
			keyPacket = null;
		}

		/// <summary>
		/// Takes version, S2K usage, the GetRsaExponentLength value as the AEAD setting, and the
		/// symmetric algorithm from the template. With S2K usage 253, the template's Argon2
		/// iterations, parallelism and memory exponent are copied and ResetSalt is called. Curve,
		/// parameters and expiry come next, and Decrypt runs last, once every field is set.
		/// </summary>
		public void CreateSecretKey(int curve, object keyParameters, byte algorithm, uint expireDays, string passphrase, SecretKeyPacket template)
		{
			keyPacket = new SecretSubkeyPacket();
			SecretSubkeyPacket secretKey = (SecretSubkeyPacket)keyPacket;
			int version = ((PublicKeyPacket)template).GetVersion();
			secretKey.SetVersion(version);
			int s2kUsage = template.GetS2kUsage();
			secretKey.SetS2kUsage(s2kUsage);
			secretKey.SetAeadAlgorithm(template.GetRsaExponentLength());
			bool isAeadProtected = s2kUsage == 253;
			if (isAeadProtected)
			{
				Argon2Parameters argon2 = template.GetVersion().GetArgon2Parameters();
				StringToKeySpecifier s2k = secretKey.GetVersion();
				s2k.SetArgon2Parameters(argon2.Iterations, argon2.Parallelism, argon2.MemoryExponent);
				s2k.ResetSalt();
			}
			secretKey.SetCurveId(curve);
			secretKey.SetKeyParameters(algorithm, keyParameters);
			secretKey.SetSymmetricAlgorithm(template.GetAlgorithm());
			secretKey.SetExpireDays((int)expireDays);
			secretKey.Decrypt(passphrase);
		}

		/// <summary>
		/// G() of 7 gives a SecretSubkeyPacket and any other value a PublicSubkeyPacket;
		/// CopyFromValidated then fills it from the source.
		/// </summary>
		public void SetKeyPacket(PublicKeyPacket packet)
		{
			bool isSecret = ((Failure)packet).G() == 7;
			if (isSecret)
			{
				keyPacket = new SecretSubkeyPacket();
			}
			else
			{
				keyPacket = new PublicSubkeyPacket();
			}
			keyPacket.CopyFromValidated(packet);
		}

		public PublicKeyPacket GetKeyPacket()
		{
			PublicKeyPacket result = keyPacket;
			return result;
		}

		public void SetPrimary(PacketData signature)
		{
			primarySignature.B(((Failure)signature).r(), signature.u());
		}

		public bool IsPrimaryValid()
		{
			bool result = primarySignature.mk();
			return result;
		}

		public int GetPrimaryBits()
		{
			int result = primarySignature.mj();
			return result;
		}

		public bool IsSecretKey()
		{
			bool result = ((Failure)keyPacket).G() == 7;
			return result;
		}

		/// <summary>
		/// Stores the caller's object itself, unlike CopyTo and InitFrom, which store new
		/// PacketData filled from r and u.
		/// </summary>
		public void AddSubkey(PacketData signature)
		{
			signatures.Add(signature);
		}

		public void CollectAll(AssertionList packets)
		{
			bool isEmpty = PacketUtil.k(primarySignature);
			if (!isEmpty)
			{
				packets.Add(primarySignature);
			}
			for (int i = 0; i < signatures.Count; i++)
			{
				Failure packet = (Failure)signatures[i];
				packets.Add(packet);
			}
		}

		/// <summary>
		/// Sets the expiry on the primary signature, then calls k with this key's packet as the
		/// last argument, so keyPacket must already be set.
		/// </summary>
		public void ProtectKey(SecretKeyPacket key, string passphrase, uint expiry)
		{
			primarySignature.B(expiry);
			primarySignature.k(key, passphrase, (Failure)this.GetKeyPacket());
		}

		/// <summary>
		/// Writes the key packet's key ID into a fresh buffer and passes all its bytes to
		/// CryptoUtil.iS into the reused keyIdBuffer. GetPublicFingerprint does the same with the
		/// fingerprint.
		/// </summary>
		public string GetFingerprint()
		{
			keyIdBuffer.v();
			TextBuffer keyId = new TextBuffer();
			keyPacket.WriteKeyId(keyId);
			CryptoUtil.iS(keyId.M(), keyId.q(), keyIdBuffer);
			string text = keyIdBuffer.L();
			return text;
		}

		public void ExportKeyPacket(TextBuffer output)
		{
			keyPacket.WriteFingerprint(output);
		}

		public void SetUserData(string path, TextBuffer output)
		{
			keyPacket.SaveToFile(path, output);
		}

		/// <summary>
		/// A key packet whose G() is not 7 throws As4Exception 128 with the text from
		/// CryptoUtil.iK(128).
		/// </summary>
		public void SetProtection(string passphrase, int mode)
		{
			bool notSecret = ((Failure)keyPacket).G() != 7;
			if (notSecret)
			{
				throw new As4Exception(128, CryptoUtil.iK(128));
			}
			SecretSubkeyPacket secretKey = (SecretSubkeyPacket)keyPacket;
			secretKey.SerializeSecret(passphrase, mode);
		}

		public void ExportSecret(TextBuffer output)
		{
			keyPacket.WriteKeyParameters(output);
		}

		public string GetPublicFingerprint()
		{
			fingerprintBuffer.v();
			TextBuffer fingerprint = new TextBuffer();
			keyPacket.WriteFingerprint(fingerprint);
			CryptoUtil.iS(fingerprint.M(), fingerprint.q(), fingerprintBuffer);
			string text = fingerprintBuffer.L();
			return text;
		}

		public string GetKeyId()
		{
			string result = CryptoUtil.NY(keyPacket.GetCurveId());
			return result;
		}

		public int GetKeyLength()
		{
			int result = keyPacket.GetAlgorithm();
			return result;
		}

		public int GetKeyVersion()
		{
			int result = keyPacket.GetKeyBits();
			return result;
		}

		public long GetCreationTime()
		{
			long result = keyPacket.GetCreationTime();
			return result;
		}

		public uint GetKeyValidity()
		{
			uint result = primarySignature.mt();
			return result;
		}

		/// <summary>
		/// States 2 and 4 return immediately, and if PacketUtil.k holds for the primary signature
		/// the state becomes 4 without checks. When W() is not 6, signatures are matched on the
		/// first 8 bytes of mG against the primary key's ID; when it is 6, they are matched on the
		/// fingerprint against mA. Every matching signature must pass SV or As4Exception 119 is
		/// thrown, and success leaves state 2.
		/// </summary>
		public void VerifySubkeyBindings(PublicKeyPacket primaryKey)
		{
			bool check = state == 2 || state == 4;
			if (!check)
			{
				check = !PacketUtil.k(primarySignature);
				if (!check)
				{
					state = 4;
				}
				else
				{
					check = primarySignature.W() != 6;
					if (check)
					{
						TextBuffer keyId = new TextBuffer();
						primaryKey.WriteKeyId(keyId);
						check = keyId.E(primarySignature.mG(), 8);
						// Records whether the primary signature matched by key ID, so the fallback
						// check below runs only if neither it nor any listed signature matched.
						bool matched = check;
						if (check)
						{
							check = primarySignature.SV(primaryKey, keyPacket);
							if (!check)
							{
								throw new As4Exception(119, "Subkey signature is not valid.");
							}
						}
						for (int i = 0; i < signatures.Count; i++)
						{
							PacketData signature = (PacketData)signatures[i];
							check = keyId.E(signature.mG(), 8);
							if (check)
							{
								matched = true;
								check = signature.SV(primaryKey, keyPacket);
								if (!check)
								{
									throw new As4Exception(119, "Subkey signature is not valid.");
								}
							}
						}
						// With no matching key ID the primary signature itself must verify.
						if (!matched && !primarySignature.SV(primaryKey, keyPacket))
						{
							throw new As4Exception(119, "Subkey signature is not valid.");
						}
					}
					else
					{
						// On the fingerprint path at least one matching signature must exist,
						// otherwise the subkey counts as unbound.
						bool found = false;
						TextBuffer fingerprint = new TextBuffer();
						primaryKey.WriteFingerprint(fingerprint);
						check = fingerprint.IN(primarySignature.mA());
						if (check)
						{
							found = true;
							check = primarySignature.SV(primaryKey, keyPacket);
							if (!check)
							{
								throw new As4Exception(119, "Subkey signature is not valid.");
							}
						}
						for (int i = 0; i < signatures.Count; i++)
						{
							PacketData signature = (PacketData)signatures[i];
							check = fingerprint.IN(signature.mA());
							if (check)
							{
								found = true;
								check = signature.SV(primaryKey, keyPacket);
								if (!check)
								{
									throw new As4Exception(119, "Subkey signature is not valid.");
								}
							}
						}
						check = !found;
						if (check)
						{
							throw new As4Exception(119, "Subkey signature is not found.");
						}
					}
					state = 2;
				}
			}
		}

		/// <summary>
		/// Scans the list in order and returns at the first signature whose A() is 40. The primary
		/// signature is not consulted.
		/// </summary>
		public bool IsRevoked()
		{
			int i = 0;
			bool result;
			while (true)
			{
				bool done = i >= signatures.Count;
				if (done)
				{
					break;
				}
				PacketData signature = (PacketData)signatures[i];
				bool isRevocation = signature.A() == 40;
				if (isRevocation)
				{
					result = true;
					return result;
				}
				i++;
			}
			result = false;
			return result;
		}

		public bool IsExpired()
		{
			long creation = GetCreationTime();
			long validity = GetKeyValidity();
			// Validity is multiplied by 1000 before it is added to the creation time: creation
			// 1,000,000 with validity 60 counts as expired once CryptoUtil.iD() exceeds 1,060,000.
			// A validity of 0 never expires.
			bool result = validity > 0L && CryptoUtil.iD() > creation + validity * 1000L;
			return result;
		}

		/// <summary>
		/// Clears the target list and adds the same signature objects, so both keys then hold
		/// shared references. The primary and the key packet are untouched.
		/// </summary>
		public void CopySubkeysTo(PgpKey target)
		{
			AssertionList targetSignatures = target.signatures;
			AssertionList sourceSignatures = signatures;
			targetSignatures.Clear();
			for (int i = 0; i < sourceSignatures.Count; i++)
			{
				targetSignatures.Add((Failure)sourceSignatures[i]);
			}
		}

		/// <summary>
		/// When the source has a key packet, a SecretSubkeyPacket is built from it whatever its G()
		/// value, and StartEncryption runs with the passphrase. Copied signatures are appended to
		/// this key's existing list.
		/// </summary>
		public void InitFrom(PgpKey source, string passphrase)
		{
			state = source.state;
			bool hasKey = source.keyPacket != null;
			if (hasKey)
			{
				keyPacket = new SecretSubkeyPacket();
				SecretSubkeyPacket secretKey = (SecretSubkeyPacket)keyPacket;
				secretKey.CopyFrom(source.keyPacket);
				secretKey.StartEncryption(passphrase);
			}
			this.SetPrimary(source.primarySignature);
			for (int i = 0; i < source.signatures.Count; i++)
			{
				PacketData copy = new PacketData();
				PacketData signature = (PacketData)source.signatures[i];
				copy.B(((Failure)signature).r(), signature.u());
				signatures.Add(copy);
			}
		}

		public override object Clone()
		{
			PgpKey copy = new PgpKey();
			this.CopyTo(copy, false);
			object result = copy;
			return result;
		}

		/// <summary>
		/// publicOnly matters only for a secret key (G() 7): true copies it into a
		/// PublicSubkeyPacket via CopyFrom, false into a SecretSubkeyPacket via CopyFromValidated.
		/// A null key packet leaves the target's unchanged, and signatures are appended as new
		/// PacketData.
		/// </summary>
		public void CopyTo(PgpKey target, bool publicOnly)
		{
			target.state = state;
			bool hasKey = keyPacket != null;
			if (hasKey)
			{
				int type = ((Failure)keyPacket).G();
				bool isSecret = type == 7;
				if (isSecret)
				{
					bool exportPublic = publicOnly;
					if (exportPublic)
					{
						target.keyPacket = new PublicSubkeyPacket();
						target.keyPacket.CopyFrom(keyPacket);
					}
					else
					{
						target.keyPacket = new SecretSubkeyPacket();
						target.keyPacket.CopyFromValidated((SecretSubkeyPacket)keyPacket);
					}
				}
				else
				{
					target.keyPacket = new PublicSubkeyPacket();
					target.keyPacket.CopyFromValidated(keyPacket);
				}
			}
			target.SetPrimary(primarySignature);
			for (int i = 0; i < signatures.Count; i++)
			{
				PacketData copy = new PacketData();
				PacketData signature = (PacketData)signatures[i];
				copy.B(((Failure)signature).r(), signature.u());
				target.signatures.Add(copy);
			}
		}
	}
}
