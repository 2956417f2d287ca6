/*
 * Performs an elliptic-curve key agreement around two EcKey objects. The curve id lives on the
 * peer key (set by SetNamedCurve, SetCurveId or SetCurveParams), and GenerateKeyPair then builds
 * the local key on that curve. SetPeerKeyBytes stores the peer's public bytes and updates KeySize,
 * and GetSharedSecret passes both keys to CryptoEngine.DeriveSharedSecret. Two static switches
 * translate curve ids to and from TLS group numbers.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Implements elliptic curve cryptography methods.
	/// </summary>
	internal sealed class EccAgreement : KeyAgreement
	{
		private EcKey localKey = null;
		private EcKey peerKey = null;
		public override byte[] GetPublicKey()
		{
			// The result of yO picks the public key form: the raw Q bytes, or the bytes returned
			// by D(false).
			bool flag = this.localKey.yO();
			byte[] result;
			if (flag)
			{
				result = this.localKey.Q;
			}
			else
			{
				result = this.localKey.D(false);
			}
			return result;
		}
		public override byte[] GetPublicKeyBytes()
		{
			byte[] result = this.GetPublicKey();
			return result;
		}
		public override void SetPublicKey(BigNumber key)
		{
		}
		public override void SetPeerKey(BigNumber key)
		{
		}
		public override void ComputeSharedSecret()
		{
		}
		public override void GenerateKeyPair(int used)
		{
			this.GetGroupId();
		}
		public override byte[] GetSharedSecret()
		{
			byte[] result = CryptoEngine.DeriveSharedSecret(this.localKey, this.peerKey);
			return result;
		}
		public override byte[] GetSharedSecretBytes()
		{
			byte[] result = this.GetSharedSecret();
			return result;
		}
		/// <summary>
		/// Replaces localKey with a key from CreateEdCurve on the peer key's curve id, so peerKey
		/// must already exist; if it is null, this throws NullReferenceException.
		/// </summary>
		public new void GetGroupId()
		{
			this.localKey = CryptoEngine.CreateEdCurve(this.peerKey.fzs);
		}
		public void SetKeyPair(EcKey GroupInfo)
		{
			this.localKey = GroupInfo;
		}
		public override void SetPeerKeyBytes(byte[] pub)
		{
			// peerKey must first be created by SetCurveId or SetCurveParams. KeySize is in bits: a
			// 32-byte pub gives 256 in this branch, while the other branch uses fzq's length after
			// I(pub), or 0 when fzq is null.
			bool flag = this.peerKey.yO();
			if (flag)
			{
				this.peerKey.Q = pub;
				this.KeySize = pub.Length * 8;
			}
			else
			{
				this.peerKey.I(pub);
				this.KeySize = ((this.peerKey.fzq == null) ? 0 : (this.peerKey.fzq.Length * 8));
			}
		}
		public void SetCurveParams(EcKey GroupInfo)
		{
			bool flag = this.peerKey == null;
			if (flag)
			{
				this.peerKey = new EcKey();
			}
			this.peerKey.D(GroupInfo, false);
			this.KeySize = this.peerKey.X();
		}
		public void SetCurveId(int curve_algorithm)
		{
			bool flag = this.peerKey == null;
			if (flag)
			{
				this.peerKey = new EcKey();
			}
			this.peerKey.fzs = curve_algorithm;
		}
		public void SetNamedCurve(int TLSGroup, bool setTLSGroup)
		{
			// The curve id is always set, but NamedGroupId changes only when setTLSGroup is true.
			// An unknown group throws before either is touched.
			int curve_algorithm = EccAgreement.FromTlsCurveId(TLSGroup);
			this.SetCurveId(curve_algorithm);
			bool flag = setTLSGroup;
			if (flag)
			{
				this.NamedGroupId = TLSGroup;
			}
		}
		/// <summary>
		/// Returns the peer key's curve id as a TLS group number, not a byte count.
		/// </summary>
		public new int GetGeneratorBytes()
		{
			int result = EccAgreement.ToTlsCurveId(this.peerKey.fzs);
			return result;
		}
		/// <summary>
		/// The mapping is many-to-one: 3 and 5 both give 29, and 4 and 6 both give 30, so ids 3 and
		/// 4 come back as 5 and 6 through FromTlsCurveId.
		/// </summary>
		public static int ToTlsCurveId(int curveAlgorithm)
		{
			int result;
			switch (curveAlgorithm)
			{
			case 0:
				result = 23;
				break;
			case 1:
				result = 24;
				break;
			case 2:
				result = 25;
				break;
			case 3:
			case 5:
				result = 29;
				break;
			case 4:
			case 6:
				result = 30;
				break;
			default:
				throw new PgpException("Unknown ECC curve algorithm.");
			}
			return result;
		}
		/// <summary>
		/// Accepts only the five numbers that ToTlsCurveId produces; any other value throws
		/// PgpException.
		/// </summary>
		public static int FromTlsCurveId(int groupId)
		{
			int result;
			switch (groupId)
			{
			case 23:
				result = 0;
				break;
			case 24:
				result = 1;
				break;
			case 25:
				result = 2;
				break;
			case 29:
				result = 5;
				break;
			case 30:
				result = 6;
				break;
			default:
				throw new PgpException("Unknown TLS ECC curve id.");
			}
			return result;
		}
	}
}
