/*
 * Plain holder of per-sample timing and delivery fields that serves as the base of
 * ReliableSegment; ToString prints four of them, and GetSize returns 0 here while ReliableSegment
 * overrides it with its buffer size.
 */
using System.Text;

namespace QueryRewriting
{
	internal class RateSample2
	{
		public double DeliveryRate=0;
		public double SentTime=0;
		public double Interval=0;
		public long Delivered=0;
		public double FirstSentTime=0;
		public bool IsAppLimited=false;
		public double Rtt=0;

		public RateSample2()
		{
		}

		public virtual int GetSize()
		{
			return 0;
		}

		public override string ToString()
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append("first_sent_time=").Append(this.FirstSentTime).Append(", sent_time=")
				.Append(this.SentTime).Append(", p.rtt=").Append(this.Rtt)
				.Append(", p.delivered=").Append(this.Delivered);
			return buffer.ToString();
		}
	}
}
