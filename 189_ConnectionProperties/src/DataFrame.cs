/*
 * Carries HTTP/3 DATA frames, type 0, whose payload is the raw body bytes. It overrides neither
 * payload hook, so WriteTo sends exactly what SetData stored.
 */
using System.Text;

namespace ConnectionProperties
{
	internal sealed class DataFrame : Http3Frame
	{
		public DataFrame()
		{
			base.frameType = 0L;
		}

		public byte[] GetPayload()
		{
			byte[] result = payload;
			return result;
		}

		public void SetData(byte[] a)
		{
			SetPayload(a);
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[Http3.Data] Length(" + payload.Length + "), Payload(" + StringUtil.kQ(payload) + ")");
			return stringBuilder.ToString();
		}
	}
}
