/*
 * Top-level response: a status integer and an optional [0]-tagged ResponseBytes, with the whole
 * encoding kept in RawBytes.
 */
namespace QueryRewriting
{
	internal sealed class OcspResponse
	{
		/// <summary>
		/// Starts at -1, so an undecoded instance reports the unknown-status message.
		/// </summary>
		public int Status = -1;
		public ResponseBytes ResponseBytes = null;
		public byte[] RawBytes = CryptoSettings.a;

		public void Decode(Asn1Parser d)
		{
			d.BeginRawData();
			d.BeginSequence();
			Status = d.ReadInteger();
			if (d.HasMoreChildren())
			{
				int e = d.ReadTag();
				// 160 is 0xA0, the context-specific constructed [0] tag; ResponseBytes stays null
				// when it is absent.
				if (e == 160)
				{
					d.ExpectTag(e);
					ResponseBytes = new ResponseBytes();
					ResponseBytes.Decode(d);
					d.EndElement();
				}
			}
			d.EndSequence();
			RawBytes = d.EndRawData();
		}

		/// <summary>
		/// Maps status values to text. The value 4 has no case and, like any unlisted value, falls
		/// through to the default message.
		/// </summary>
		public string GetStatusMessage()
		{
			string d;
			switch (Status)
			{
				case 0:
					d = "OK";
					break;
				case 1:
					d = "Illegal confirmation request";
					break;
				case 2:
					d = "Internal error in issuer";
					break;
				case 3:
					d = "Try again later";
					break;
				case 5:
					d = "Must sign the request";
					break;
				case 6:
					d = "Request unauthorized";
					break;
				default:
					d = "Unknown response status: " + Status;
					break;
			}
			return d;
		}
	}
}
