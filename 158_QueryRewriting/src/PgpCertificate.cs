/*
 * Holds a primary key, a primary signature packet and three lists for appended entries: the
 * packets, their one-byte flags and text ids. Incoming packets go through AddOrReplacePacket,
 * which either overwrites the primary signature or appends an entry, depending on PacketUtil.k and
 * a comparison of mP values. Accessors for the primary fall back to fixed defaults when
 * PacketUtil.k holds for it. Verification caches its outcome in the state field, and Clone
 * rebuilds a copy through the same setters.
 */
using System;

namespace QueryRewriting
{
	internal sealed class PgpCertificate : AsnCodecBase, ICloneable
	{
		/// <summary>
		/// Set to 1 by the constructor and by SetPrimaryKey. Verification moves it to 2 or 4, and
		/// AddOrReplacePacket stores whatever flag it is given.
		/// </summary>
		private int state;
		private UserIdPacket primaryKey = new UserIdPacket();
		private PacketData primarySignature = new PacketData();
		/// <summary>
		/// AppendSubkey adds to subkeys, subkeyFlags and userIds together, so index i names the
		/// same entry in each list.
		/// </summary>
		private AssertionList subkeys = new AssertionList();
		private TextBuffer subkeyFlags = new TextBuffer();
		private StringList userIds = new StringList();
		/// <summary>
		/// Scratch buffer that GetSubkeyFingerprint clears at the start of each call.
		/// </summary>
		private TextBuffer fingerprintBuffer = new TextBuffer();

		public PgpCertificate()
		{
			state = 1;
			primarySignature.x();
		}

		public void SetPrimaryKey(UserIdPacket key)
		{
			primaryKey.B(key.r(), key.u());
			state = 1;
		}

		public UserIdPacket GetPrimaryKey()
		{
			UserIdPacket key = primaryKey;
			return key;
		}

		public string GetPrimaryKeyId()
		{
			string id = primaryKey.GetUserId();
			return id;
		}

		public uint GetKeyValidity()
		{
			uint validity = PacketUtil.k(primarySignature) ? 0 : primarySignature.mt();
			return validity;
		}

		/// <summary>
		/// When PacketUtil.k holds for the primary, the four Export methods write CryptoUtil
		/// defaults instead (Y, G, j, or 4 bytes of ProtocolConstants.w for flags).
		/// </summary>
		public void ExportPrimaryData(TextBuffer output)
		{
			bool isEmpty = PacketUtil.k(primarySignature);
			if (!isEmpty)
			{
				primarySignature.iS(output);
			}
			else
			{
				output.A(CryptoUtil.Y());
			}
		}

		public void ExportPrimarySignature(TextBuffer output)
		{
			bool isEmpty = PacketUtil.k(primarySignature);
			if (!isEmpty)
			{
				primarySignature.ij(output);
			}
			else
			{
				output.A(CryptoUtil.G());
			}
		}

		public void ExportPrimaryFlags(TextBuffer output)
		{
			bool isEmpty = PacketUtil.k(primarySignature);
			if (!isEmpty)
			{
				primarySignature.iQ(output);
			}
			else
			{
				output.F(ProtocolConstants.w, 4);
			}
		}

		public void ExportPrimaryTail(TextBuffer output)
		{
			bool isEmpty = PacketUtil.k(primarySignature);
			if (!isEmpty)
			{
				primarySignature.iw(output);
			}
			else
			{
				output.A(CryptoUtil.j());
			}
		}

		public int GetPrimaryVersion()
		{
			int version = PacketUtil.k(primarySignature) ? 0 : primarySignature.mj();
			return version;
		}

		public int GetPrimaryAlgorithm()
		{
			int algorithm = PacketUtil.k(primarySignature) ? 0 : primarySignature.mY();
			return algorithm;
		}

		public bool HasValidPrimary()
		{
			bool valid = !PacketUtil.k(primarySignature) && primarySignature.mk();
			return valid;
		}

		/// <summary>
		/// The packet replaces the primary, and flag becomes the state, when PacketUtil.k holds for
		/// the primary or when IsPacketNewer is false. Otherwise the packet is appended as an extra
		/// entry. Example: primary mP 200 and packet mP 100 appends; packet mP 200 replaces.
		/// </summary>
		public void AddOrReplacePacket(PacketData packet, int flag)
		{
			bool replace = PacketUtil.k(primarySignature);
			if (!replace)
			{
				replace = !IsPacketNewer(packet);
				if (!replace)
				{
					this.AppendSubkey(packet, flag);
					return;
				}
			}
			state = flag;
			primarySignature.B(((Failure)packet).r(), packet.u());
		}

		/// <summary>
		/// Stores a new PacketData filled via B from the packet's r and u, not the caller's object.
		/// Only the flag's low 8 bits are kept (0x1FF stores 0xFF), and the matching user id starts
		/// as an empty string.
		/// </summary>
		public void AppendSubkey(PacketData packet, int flag)
		{
			PacketData copy = new PacketData();
			copy.B(((Failure)packet).r(), packet.u());
			subkeys.Add(copy);
			subkeyFlags.M((byte)(flag & 255));
			userIds.j("");
		}

		public bool IsNewerThan(PgpCertificate other)
		{
			bool newer = this.IsPacketNewer(other.primarySignature);
			return newer;
		}

		/// <summary>
		/// Returns false when PacketUtil.k holds for this primary and true when it holds for the
		/// other packet. Otherwise it compares mP strictly, so equal values give false.
		/// </summary>
		public bool IsPacketNewer(PacketData packet)
		{
			bool newer;
			bool check = !PacketUtil.k(primarySignature);
			if (!check)
			{
				newer = false;
			}
			else
			{
				check = !PacketUtil.k(packet);
				if (!check)
				{
					newer = true;
				}
				else
				{
					newer = primarySignature.mP() > packet.mP();
				}
			}
			return newer;
		}

		/// <summary>
		/// Adds the primary first, when PacketUtil.k is false for it, then the extra entries in
		/// insertion order. Existing list contents are kept.
		/// </summary>
		public void GetAllPackets(AssertionList packets)
		{
			bool isEmpty = PacketUtil.k(primarySignature);
			if (!isEmpty)
			{
				packets.Add(primarySignature);
			}
			for (int i = 0; i < subkeys.Count; i++)
			{
				Failure packet = (Failure)subkeys[i];
				packets.Add(packet);
			}
		}

		public void UpdateAllPackets(AssertionList packets)
		{
			bool isEmpty = PacketUtil.k(primarySignature);
			if (!isEmpty)
			{
				primarySignature.x(packets);
			}
			for (int i = 0; i < subkeys.Count; i++)
			{
				PacketData subkey = (PacketData)subkeys[i];
				subkey.x(packets);
			}
		}

		/// <summary>
		/// When PacketUtil.k holds for the primary, it is first set up with 19, 19, 15 and the
		/// first byte of CryptoUtil.G(), and state becomes 2. Then expiry and packets are applied,
		/// and k runs with primaryKey as its last argument.
		/// </summary>
		public void Protect(SecretKeyPacket key, string passphrase, uint expiry, AssertionList packets)
		{
			bool hasPrimary = !PacketUtil.k(primarySignature);
			if (!hasPrimary)
			{
				primarySignature.N(19);
				primarySignature.j(19);
				primarySignature.ii(15);
				primarySignature.D(CryptoUtil.G()[0]);
				state = 2;
			}
			primarySignature.B(expiry);
			primarySignature.G(packets);
			primarySignature.k(key, passphrase, (Failure)primaryKey);
		}

		public bool HasNoPrimary()
		{
			bool hasPrimary = !PacketUtil.k(primarySignature);
			return hasPrimary;
		}

		public long GetExpiryTime()
		{
			// Defaults when PacketUtil.k holds: CryptoUtil.iD() here, 1 for usage and 2 for
			// capabilities.
			long time = PacketUtil.k(primarySignature) ? CryptoUtil.iD() : primarySignature.mP();
			return time;
		}

		public int GetPrimaryUsage()
		{
			int usage = PacketUtil.k(primarySignature) ? 1 : primarySignature.G();
			return usage;
		}

		public int GetPrimaryCapabilities()
		{
			int capabilities = PacketUtil.k(primarySignature) ? 2 : primarySignature.P();
			return capabilities;
		}

		public int SubkeyCount()
		{
			int count = subkeys.Count;
			return count;
		}

		/// <summary>
		/// Throws As4Exception 508 for an index outside 0..Count-1. The per-subkey getters below
		/// rely on this check.
		/// </summary>
		public PacketData GetSubkey(int index)
		{
			bool inRange = index >= 0 && index < subkeys.Count;
			if (!inRange)
			{
				throw new As4Exception(508, "Invalid index.");
			}
			PacketData subkey = (PacketData)subkeys[index];
			return subkey;
		}

		/// <summary>
		/// The bound comes from the flag buffer's own length q(), not from the subkey list.
		/// </summary>
		public int GetSubkeyFlag(int index)
		{
			bool inRange = index >= 0 && index < subkeyFlags.q();
			if (!inRange)
			{
				throw new As4Exception(508, "Invalid index.");
			}
			int flag = subkeyFlags.M()[index];
			return flag;
		}

		public void SetSubkeyFlag(int index, int flag)
		{
			bool inRange = index >= 0 && index < subkeyFlags.q();
			if (!inRange)
			{
				throw new As4Exception(508, "Invalid index.");
			}
			subkeyFlags.j(index, (byte)(flag & 255));
		}

		/// <summary>
		/// Clears the scratch buffer before GetSubkey can throw, then passes the first 8 bytes of
		/// mG to CryptoUtil.iS and returns the buffer's text.
		/// </summary>
		public string GetSubkeyFingerprint(int index)
		{
			fingerprintBuffer.v();
			PacketData subkey = this.GetSubkey(index);
			CryptoUtil.iS(subkey.mG(), 8, fingerprintBuffer);
			string text = fingerprintBuffer.L();
			return text;
		}

		public void WriteSubkeyData(int index, TextBuffer output)
		{
			PacketData subkey = this.GetSubkey(index);
			byte[] data = subkey.mA();
			CryptoUtil.iS(data, data.Length, output);
		}

		public string GetUserId(int index)
		{
			bool inRange = index >= 0 && index < userIds.k();
			if (!inRange)
			{
				throw new As4Exception(508, "Invalid index.");
			}
			string text = userIds.E(index);
			return text;
		}

		public void SetUserId(int index, string userId)
		{
			bool inRange = index >= 0 && index < userIds.k();
			if (!inRange)
			{
				throw new As4Exception(508, "Invalid index.");
			}
			userIds.s(index, userId);
		}

		public long GetSubkeyTimestamp(int index)
		{
			PacketData subkey = this.GetSubkey(index);
			long time = subkey.mP();
			return time;
		}

		public int GetSubkeyAlgorithm(int index)
		{
			PacketData subkey = this.GetSubkey(index);
			int algorithm = subkey.A();
			return algorithm;
		}

		public int GetSubkeyVersion(int index)
		{
			PacketData subkey = this.GetSubkey(index);
			int version = subkey.G();
			return version;
		}

		public int GetSubkeyLength(int index)
		{
			PacketData subkey = this.GetSubkey(index);
			int length = subkey.P();
			return length;
		}

		/// <summary>
		/// States 2 and 4 return at once. When PacketUtil.k holds for the primary, the state
		/// becomes 4 without any check; otherwise SV against primaryKey decides between state 2 and
		/// As4Exception 119.
		/// </summary>
		public void VerifyUserIdBinding(PublicKeyPacket key)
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
					check = primarySignature.SV(key, primaryKey);
					if (!check)
					{
						throw new As4Exception(119, "UserId signature is not valid.");
					}
					state = 2;
				}
			}
		}

		/// <summary>
		/// The state is passed as the flag to AddOrReplacePacket, so the copy's state matches only
		/// when that call takes the replace branch. Extra entries are rebuilt from r and u; flags,
		/// user ids and the scratch buffer contents are copied over.
		/// </summary>
		public override object Clone()
		{
			PgpCertificate copy = new PgpCertificate();
			copy.SetPrimaryKey(primaryKey);
			copy.AddOrReplacePacket(primarySignature, state);
			for (int i = 0; i < subkeys.Count; i++)
			{
				PacketData packet = new PacketData();
				PacketData source = (PacketData)subkeys[i];
				packet.B(((Failure)source).r(), source.u());
				copy.subkeys.Add(packet);
			}
			copy.subkeyFlags.k(subkeyFlags.M(), subkeyFlags.q());
			for (int i = 0; i < userIds.k(); i++)
			{
				copy.userIds.E(userIds.E(i), userIds.L(i));
			}
			copy.fingerprintBuffer.k(fingerprintBuffer.M(), fingerprintBuffer.q());
			object result = copy;
			return result;
		}
	}
}
