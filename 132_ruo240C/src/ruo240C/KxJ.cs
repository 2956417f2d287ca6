/*
 * Reads tokens from a response stream and tracks a four-value state for where it stands. Ta moves
 * on to the next token coded 209 or 210 and returns true there. It returns false when it stops on
 * code 129 with new column metadata, on code 255 with state Done, or at the end of the data. v
 * uses Ta to skip the rest of the current result and reports whether another result with metadata
 * follows.
 */
namespace ruo240C
{
	internal sealed class KxJ : KWt
	{
		public KxJ(Kdl stream, KWi connection) : base(stream, connection)
		{
			// The starting state depends only on whether the stream's metadata has any columns.
			if (this.r.P.Length > 0)
			{
				this.state = KxJ.State.Metadata;
			}
			else
			{
				this.state = KxJ.State.NoResult;
			}
		}

		public override bool Ta()
		{
			if (this.F)
			{
				throw KqO.D(null, "The query was canceled.", new object[0]);
			}
			if (!this.l.TP())
			{
				return false;
			}
			do
			{
				KsJ token = this.A(this.l, this.c.dir);
				if (token.Y == 210)
				{
					return true;
				}
				if (token.Y == 209)
				{
					return true;
				}
				// Code 255 keeps its count in N and ends the scan.
				if (token.Y == 255)
				{
                    Kza done = (Kza)token;
					this.N = done.N;
					this.state = KxJ.State.Done;
					break;
				}
				// Code 254 is ignored, and code 253 only updates N without stopping.
				if (token.Y == 254)
				{
				}
				else if (token.Y == 253)
				{
                    KzO doneToken = (KzO)token;
					this.N = doneToken.H;
				}
				else if (token.Y == 121)
				{
					this.state = KxJ.State.ReturnStatus;
					this.E.Add(token);
				}
				else if (token.Y == 172)
				{
					this.E.Add(token);
				}
				else if (token.Y == 129)
				{
                    KzN metadata = (KzN)token;
					// The column list, the value array and the name-to-index map are all rebuilt,
					// so lookups by name follow the new result.
					this.r = new Kzl(metadata.E);
					this.V = new object[this.r.f];
					this.dif = new GYl<string, int>();
					for (int i = 0; i < this.r.P.Length; i++)
					{
						KsE column = this.r.P[i];
						this.dif.f(column.g, i);
					}
					this.state = KxJ.State.Metadata;
					break;
				}
			}
			while (this.l.TP());
			// This is reached after a 255 or 129 token, or when data runs out, and it calls
			// S.uo(true) before reporting that no row was found.
			this.S.uo(true);
			return false;
		}

		public bool v()
		{
			bool result;
			if (!this.l.TP())
			{
				result = false;
			}
			else if (this.state == KxJ.State.ReturnStatus)
			{
				result = false;
			}
			else if (this.state == KxJ.State.Metadata)
			{
				// The first loop drains to the end of the current result. The second loop skips
				// over consecutive Done states. The result is true only if new metadata arrived
				// and data remains.
				do
				{
					this.Ta();
				}
				while (this.state != KxJ.State.Done && this.l.TP());
				do
				{
					this.Ta();
				}
				while (this.state == KxJ.State.Done && this.l.TP());
				result = (this.state == KxJ.State.Metadata && this.l.TP());
			}
			else if (this.state == KxJ.State.Done)
			{
				do
				{
					this.Ta();
				}
				while (this.state == KxJ.State.Done && this.l.TP());
				result = (this.state == KxJ.State.Metadata);
			}
			else
			{
				result = false;
			}
			return result;
		}

		private KxJ.State state;

		private enum State
		{
			NoResult,
			Metadata,
			Done,
			ReturnStatus
		}
	}
}
