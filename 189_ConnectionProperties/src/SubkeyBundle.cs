/*
 * Holds one subkey of a certificate: the subkey packet, its binding signature KeyPacket and
 * further KeyPackets, with a state field recording verification. The key stays null until
 * SetSignature or CopyFrom runs, or until this bundle is the target of CopyTo, so the fingerprint,
 * key id, creation-time and expiry calls need one of those first. VerifySubkeys checks the packets
 * against the primary key. CopyTo and Clone duplicate every packet into fresh objects.
 */
using System;

namespace ConnectionProperties
{

	internal sealed class SubkeyBundle : CertificateItemBase, System.ICloneable
	{
		private PublicKeyPacket key;

		private int state;

		private KeyPacket keyPacket;

		private NodeList subkeyPackets;

		private TextBuilder fingerprintText;

		private TextBuilder keyIdText;

		public SubkeyBundle()
		{
			state = 1;
			keyPacket = new KeyPacket();
			subkeyPackets = new NodeList();
			fingerprintText = new TextBuilder();
			keyIdText = new TextBuilder();
			keyPacket.X();
			key = null;
		}

		public void SetSignature(PublicKeyPacket source)
		{
			// The tag from the source's G() picks the subkey class, so the stored copy keeps the
			// source's kind.
			if (((OpenPgpPacket)source).G() == 7)
			{
				key = new SecretSubkeyPacket();
			}
			else
			{
				key = new PublicSubkeyPacket();
			}
			key.CopyFieldsFrom(source);
		}

		public PublicKeyPacket GetSignature()
		{
			PublicKeyPacket result = key;
			return result;
		}

		public void SetKeyPacket(KeyPacket packet)
		{
			keyPacket.r(((OpenPgpPacket)packet).l(), ((OpenPgpPacket)packet).e());
		}

		public bool IsKeyComplete()
		{
			bool result = keyPacket.Qm();
			return result;
		}

		public int GetKeyBits()
		{
			int result = keyPacket.QQ();
			return result;
		}

		public void AddSubkey(KeyPacket packet)
		{
			subkeyPackets.Add(packet);
		}

		public void CollectPackets(NodeList list)
		{
			// The binding packet is added only when SignatureUtil.e returns false for it. The
			// extra packets always follow it, in order.
			if (!SignatureUtil.e(keyPacket))
			{
				list.Add(keyPacket);
			}
			int index = 0;
			while (index < subkeyPackets.Count)
			{
				OpenPgpPacket value = (OpenPgpPacket)subkeyPackets[index];
				list.Add(value);
				index++;
			}
		}

		public string ComputeFingerprint()
		{
			fingerprintText.a();
			TextBuilder builder = new TextBuilder();
			key.WriteKeyId(builder);
			CryptoUtil.S(builder.m(), builder.H(), fingerprintText);
			string result = fingerprintText.w();
			return result;
		}

		public void WriteSignatureTo(string path, TextBuilder output)
		{
			key.SaveKeyFile(path, output);
		}

		public string ComputeKeyId()
		{
			keyIdText.a();
			TextBuilder builder = new TextBuilder();
			key.ComputeFingerprint(builder);
			CryptoUtil.S(builder.m(), builder.H(), keyIdText);
			string result = keyIdText.w();
			return result;
		}

		public int GetSignatureVersion()
		{
			int result = key.GetAlgorithm();
			return result;
		}

		public long GetCreationTime()
		{
			long result = key.GetCreationTime();
			return result;
		}

		public uint GetValidityPeriod()
		{
			uint result = keyPacket.z();
			return result;
		}

		public void VerifySubkeys(PublicKeyPacket primaryKey)
		{
			if (state != 2 && state != 4)
			{
				if (!SignatureUtil.e(keyPacket))
				{
					state = 4;
					return;
				}
				TextBuilder builder = new TextBuilder();
				primaryKey.WriteKeyId(builder);
				bool matched = builder.e(keyPacket.S(), 8);
				if (matched && !keyPacket.k(primaryKey, key))
				{
					// Throwing leaves state as it was, so a later call runs every check again.
					throw new EdiException(119, "Subkey signature is not valid.");
				}
				// Each extra packet whose issuer check matches the primary key must pass k.
				// Example: the binding does not match, but one extra packet matches and passes.
				// Then matched is true, the binding itself is never passed to k, and state still
				// becomes 2.
				for (int i = 0; i < subkeyPackets.Count; i++)
				{
					KeyPacket packet = (KeyPacket)subkeyPackets[i];
					bool own = builder.e(packet.S(), 8);
					matched |= own;
					if (own && !packet.k(primaryKey, key))
					{
						throw new EdiException(119, "Subkey signature is not valid.");
					}
				}
				// With no matching issuer id the binding signature itself must verify.
				if (!matched && !keyPacket.k(primaryKey, key))
				{
					throw new EdiException(119, "Subkey signature is not valid.");
				}
				state = 2;
			}
		}

		public bool HasEncryptionSubkey()
		{
			for (int i = 0; i < subkeyPackets.Count; i++)
			{
				if (((KeyPacket)subkeyPackets[i]).Q() == 40)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsExpired()
		{
			long creationTime = GetCreationTime();
			long validity = GetValidityPeriod();
			// Validity is scaled by 1000 to match creation time and CryptoUtil.z(), and zero means
			// the subkey never counts as expired. Example: creation 5000 and validity 60 give
			// expired once z() exceeds 65000. The long product cannot overflow for any uint
			// validity.
			bool result = validity > 0 && CryptoUtil.z() > creationTime + validity * 1000;
			return result;
		}

		public void CopyFrom(SubkeyBundle source, string passphrase)
		{
			state = source.state;
			if (source.key != null)
			{
				// A SecretSubkeyPacket is built whatever the source's kind, and StartKeyParsing
				// then runs with the given passphrase.
				key = new SecretSubkeyPacket();
				SecretSubkeyPacket secretKey = (SecretSubkeyPacket)key;
				secretKey.CopyFrom(source.key);
				secretKey.StartKeyParsing(passphrase);
			}
			SetKeyPacket(source.keyPacket);
			// Copies are appended, so calling this on a bundle that already holds packets keeps
			// the old ones as well.
			for (int i = 0; i < source.subkeyPackets.Count; i++)
			{
				KeyPacket copy = new KeyPacket();
				KeyPacket original = (KeyPacket)source.subkeyPackets[i];
				copy.r(((OpenPgpPacket)original).l(), ((OpenPgpPacket)original).e());
				subkeyPackets.Add(copy);
			}
		}

		public override object Clone()
		{
			SubkeyBundle copy = new SubkeyBundle();
			CopyTo(copy, false);
			object result = copy;
			return result;
		}

		public void CopyTo(SubkeyBundle target, bool publicOnly)
		{
			target.state = state;
			if (key != null)
			{
				int tag = ((OpenPgpPacket)key).G();
				// A tag-7 key becomes a PublicSubkeyPacket through CopyFrom when publicOnly is
				// set, and a SecretSubkeyPacket otherwise. Any other tag yields a
				// PublicSubkeyPacket. Clone passes false, so a clone keeps the kind held here.
				if (tag == 7)
				{
					if (publicOnly)
					{
						target.key = new PublicSubkeyPacket();
						target.key.CopyFrom(key);
					}
					else
					{
						target.key = new SecretSubkeyPacket();
						target.key.CopyFieldsFrom((SecretSubkeyPacket)key);
					}
				}
				else
				{
					target.key = new PublicSubkeyPacket();
					target.key.CopyFieldsFrom(key);
				}
			}
			target.SetKeyPacket(keyPacket);
			for (int i = 0; i < subkeyPackets.Count; i++)
			{
				KeyPacket copy = new KeyPacket();
				KeyPacket original = (KeyPacket)subkeyPackets[i];
				copy.r(((OpenPgpPacket)original).l(), ((OpenPgpPacket)original).e());
				target.subkeyPackets.Add(copy);
			}
		}
	}
}
