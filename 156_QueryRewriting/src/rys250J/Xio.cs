/*
 * Base for segments holding send-timing and delivery fields that ToString prints; nEp returns 0
 * here, while Xim overrides it with its buffer length.
 */
using System;
using System.Text;

namespace rys250J
{
	class Xio
	{
		public double c = 0D;
		public double r = 0D;
		public double p = 0D;
		public long S = 0L;
		public double n = 0D;
		public Boolean X = false;
		public double d = 0D;

		public Xio() {
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append("first_sent_time=").Append(n).Append(", sent_time=").Append(r).Append(", p.rtt=").Append(d).Append(", p.delivered=").Append(S);
			return sb.ToString();
		}

		public virtual int nEp() {
			return 0;
		}
	}
}
