/*
 * Prepares a statement once and then batches executions of it. f builds the declaration with Kxa
 * and the prepare values with KxO. It sends them through a Kxd request, reads the results to the
 * end, and keeps the value of the first code-172 token as the handle. Each y call then appends one
 * execution to the buffer. Bh or E sends the buffer and writes fresh header items for the next
 * batch.
 */
namespace ruo240C
{
	internal sealed class Kxt : KxN
	{
		public Kxt(KdE session, il bytes, KWi con, vzU stmt)
			: base(session, con)
		{
			this.data = bytes;
			this.statement = stmt;
			this.buffer = KWJ.H();
			KxN.H(this.h, this.buffer);
		}

		public override KWt Bh()
		{
			Kdl kdl = this.B.PB(this.buffer.Th(), 0, this.buffer.I(), 3);
			this.buffer.Bd();
			// The header is rewritten after each send, so the next y call starts a new batch.
			KxN.H(this.h, this.buffer);
			this.firstBatch = true;
			return new KxJ(kdl, this.t);
		}

		public KWO E()
		{
			Kdl kdl = this.B.PB(KxN.v(this.buffer.Th(), this.t.Bw()), 0, this.buffer.I(), 3);
			this.buffer.Bd();
			KxN.H(this.h, this.buffer);
			this.firstBatch = true;
			return new KWO(kdl, this.t);
		}

		public void f(GKt parameters)
		{
			Kxa declaration = new Kxa(parameters, this.data, this.T, this.statement.U());
			declaration.G();
			KxO request = new KxO(this.statement.U(), parameters, KqG.BX(this.T.m));
			KxN prepare = new Kxd(this.B, 11, request.f(declaration.b()), this.t);
			KWt result = prepare.Bh();
			while (result.Ta())
			{
			}
			result.q();
			Kdi.D<KsJ>(this.B.F, this.B.dla, 170, result.C(), 3);
			Kdi.A(170, result.C());
			using (Kts<KsJ> kts = result.C().v())
			{
				while (kts.MoveNext())
				{
					KsJ current = kts.get_Current();
					if (current.Y == 172)
					{
						this.handle = ((RHR)current).c;
						break;
					}
				}
			}
			this.firstBatch = true;
		}

		public void y(GKt parameters)
		{
			bool flag = this.firstBatch;
			// Every execution after the first in a batch is preceded by a separator byte. It is
			// 255 when dir is at least KqF.o and 128 otherwise.
			if (!flag)
			{
				bool flag2 = this.T.dir >= KqF.o;
				if (flag2)
				{
					this.buffer.ia(255);
				}
				else
				{
					this.buffer.ia(128);
				}
			}
			// Each execution starts with 65535, then code 12 and the flags. Then come the KxU
			// values, each written as its N, Y, type and value.
			Kqs.x(this.buffer, 65535);
			Kqs.x(this.buffer, 12);
			Kqs.x(this.buffer, this.flags);
			KxU execute = new KxU(this.handle, parameters, this.T);
			vaG<Kzz> values = execute.L();
			using (Kts<Kzz> kts = values.v())
			{
				while (kts.MoveNext())
				{
					Kzz current = kts.get_Current();
					Kqs.q(this.buffer, current.N);
					Kqs.G(this.buffer, current.Y);
					KqF.k(this.buffer, this.T.dir, current.Q);
					KqF.G(this.buffer, this.T.dir, current.Q, current.H);
				}
			}
			this.firstBatch = false;
		}

		private vzU statement;

		private KWJ buffer;

		private object handle;

		private il data;

		private bool firstBatch = true;

		private int flags = 0;
	}
}
