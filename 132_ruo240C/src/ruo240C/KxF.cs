/*
 * Builds a request in a buffer: the constructor writes the header items and then the statement
 * text. Bh sends the buffer and clears it, and t does the same after first stamping the
 * connection's Bw value into the kind-2 header items.
 */
using System;

namespace ruo240C
{
	internal sealed class KxF : KxN
	{
		public KxF(KdE acusession, KWi con, string stmt) : base(acusession, con)
		{
			this.buffer = KWJ.H();
			this.statement = stmt;
			// The header items go in before the text, so the statement always follows them in the
			// buffer.
			KxN.H(this.h, this.buffer);
			this.G(stmt, false);
		}

		public override KWt Bh()
		{
			Kdl remote = this.B.PB(this.buffer.Th(), 0, this.buffer.I(), 1);
			this.buffer.Bd();
			KWt kwt = null;
            kwt = new KWa(remote, base.t);
			try
			{
				// If the code-170 check throws, q runs on the new reader and the exception is
				// rethrown unchanged.
				Kdi.A(170, kwt.C());
			}
			catch (Exception)
			{
				kwt.q();
				throw;
			}
			return kwt;
		}

		public KWO t()
		{
			Kdl remote = this.B.PB(KxN.v(this.buffer.Th(), base.t.Bw()), 0, this.buffer.I(), 1);
			this.buffer.Bd();
			return new KWO(remote, base.t);
		}

		public void G(string string2, bool ShouldConvertBatchOfStatementsToOneStatement)
		{
			if (ShouldConvertBatchOfStatementsToOneStatement)
			{
				// With the flag set, a semicolon is placed in front of the text before it is
				// appended.
				Kqs.A(this.buffer, ";" + string2);
			}
			else
			{
				Kqs.A(this.buffer, string2);
			}
		}

		private readonly KWJ buffer;

		private readonly string statement;
	}
}
