/*
 * Supplies the SHA-256 hash and HMAC-SHA-256 hooks to the SCRAM exchange in JbR. Its mechanism
 * name is the one that JbR.u accepts.
 */
namespace frp200W
{
	internal sealed class JbM : JbR
	{
		protected internal JbM(string encoding) : base(encoding)
		{
		}

		protected internal override byte[] Uk(byte[] data)
		{
			byte[] result = Sx.Tb("SHA256", data);
			return result;
		}

		protected internal override byte[] Oh(byte[] key, byte[] data)
		{
			byte[] result = Sx.e("HMACSHA256", key, data);
			return result;
		}

		public override string RW()
		{
			string result = "SCRAM-SHA-256";
			return result;
		}
	}
}
