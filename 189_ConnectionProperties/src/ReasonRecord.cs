namespace ConnectionProperties
{
	/*
	* The implementation of the end response records.
	*/
	internal sealed class ReasonRecord
	{

		/// <summary>
		/// The reason code.
		/// </summary>
		private int reasonCode = 0;

		/// <summary>
		/// The reason text.
		/// </summary>
		private string reasonText = "";

		/// <summary>
		/// Creates a new end packet.
		/// </summary>
		public ReasonRecord()
		{
			Reset();
		}

		/// <summary>
		/// Resets the values of the end record packet to the
		/// default values.
		/// </summary>
		public void Reset()
		{
			reasonCode = 0;
			this.reasonText = "";
		}

		/*
		* Sets the reason code.
		*/
		public void SetReasonCode(int b)
		{
			reasonCode = b;
		}

		/*
		* Sets the reason text.
		*/
		public void SetReasonText(string b)
		{
			this.reasonText = b;
		}

		/*
		* Copies the contents of this record into a packet.
		*/
		public void WriteToBuffer(PacketBuffer b, int c)
		{
			var d = reasonCode == 0 ? "00" : OftpHelpers.k(reasonCode);
			if (c == 0)
			{
				b.WriteString("F");
				b.WriteString(d);
			}
			else if (c != 3)
			{
				b.WriteString("F");
				b.WriteString(d);
				b.WriteAll(EmptyBytes.x);
			}
			else
			{
				var f = reasonCode == 0 ? "" : OftpHelpers.o(reasonCode, reasonText);
				var g = StringUtil.kR(f);
				b.WriteString("F");
				b.WriteString(d);
				b.WriteFixedNumber(g.Length, 3, "ESID reson");
				b.WriteAll(g);
				b.WriteAll(EmptyBytes.x);
			}
		}
	}
}
