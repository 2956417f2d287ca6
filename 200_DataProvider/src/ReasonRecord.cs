/*
 * Holds an end-of-session reason code and text and writes them as an "F" record whose layout
 * depends on the protocol level passed to WriteRecord.
 */
namespace DataProvider
{
	/// <summary>
	/// Represents the end-of-session record.
	/// </summary>
	internal sealed class ReasonRecord
	{
		private int reasonCode;
		private string reasonText;

		public ReasonRecord()
		{
			Reset();
		}

		public void Reset()
		{
			reasonCode = 0;
			reasonText = "";
		}

		public void SetReasonCode(int a)
		{
			reasonCode = a;
		}

		public void SetReasonText(string a)
		{
			reasonText = a;
		}

		public void WriteRecord(PacketBuffer2 a, int c)
		{
			// A zero code is written as "00" with empty reason text; only level 3 adds a
			// three-digit byte length and the abort message.
			string d = reasonCode == 0 ? "00" : OdetteTextFormatter.FormatMonth(reasonCode);
			string f;
			byte[] g;
			if (c == 3)
			{
				f = reasonCode == 0 ? "" : OdetteTextFormatter.GetAbortMessage(reasonCode, reasonText);
				g = StringHelper.wC(f);
				a.WriteString("F");
				a.WriteString(d);
				a.WriteNumericField(g.Length, 3, "ESID reson");
				a.WriteBytes(g);
				a.WriteBytes(ByteConstants.f);
			}
			else if (c == 0)
			{
				a.WriteString("F");
				a.WriteString(d);
			}
			else
			{
				a.WriteString("F");
				a.WriteString(d);
				a.WriteBytes(ByteConstants.f);
			}
		}
	}
}
