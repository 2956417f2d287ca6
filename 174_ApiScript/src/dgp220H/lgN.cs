/*
 * Reads every document of a collection over the connection dlv. HA first sends one command built
 * from dlx and the query dlw. It then keeps requesting further batches by cursor id until the id
 * is 0 or a reply holds no batch. Each request registers its response object with f under a fresh
 * request id before the message is sent. For both kinds of request, the wire format is picked by
 * comparing base.U.q with lbe.M.
 */
namespace dgp220H
{
	/// <summary>Class that is used to read a collection from the database.</summary>
	internal sealed class lgN : lgm
	{
		public lgN(lmK connection, string c, string d) : base(connection, c, d)
		{
		}

		public lgN(lmK connection, string c, string d, Xqe<Xqj> columns) : base(connection, c, d, columns)
		{
		}

		protected internal override Xma<lrw> HA()
		{
			int requestId = dlv.m();
			Xgb command = new Xgb((qa)null);
			command.gs(dlx);
			command.gN(new XgD(dlw));
			lrc writer = new lvD(null, base.U);
			writer.WM(command);
			byte[] message;
			if (base.U.q.v(lbe.M) >= 0)
			{
				message = lND.n(requestId, writer.cy());
			}
			else
			{
				message = lND.a(requestId, base.G, lND.E, writer.cy(), writer.cW(), 0, -1, base.U.dkd);
			}
			lmi response = lmi.Y(1, dlv);
			f.D(requestId, response);
			dlv.S(message);
			// When dkk of dlv.j() is at least 3, each request and reply is also passed to dlv's
			// extra calls.
			if (dlv.j().dkk >= 3)
			{
				dlv.g(requestId, G, dlw, U.dkd, 0, -1);
			}
			Xma<lrw> documents = new Xma<lrw>();
			lqF reply = lqF.Q(response, requestId);
			lrj result = new lrj((lrl)null);
			this.a(response, result);
			f.w(reply.w().S());
			// The first reply carries its documents under lgm.k and the cursor id under lgm.v;
			// later replies use lgm.H for the batch.
			lrw batch = lqg.a(result.B().Ay(0), lgm.k);
			lrw cursorId = lqg.a(result.B().Ay(0), lgm.v);
			// A reply with no batch at all ends the read with an empty list.
			if (null == batch)
			{
				return documents;
			}
			if (batch.w() > 0)
			{
				lgm.h(batch);
			}
			documents.K(batch.j());
			if (dlv.j().dkk >= 3)
			{
				dlv.qq(reply.w().h(), reply.w().S(), yh.oo(string.Concat(cursorId.dgj), 0L), batch.w());
			}
			long cursor;
			while (true)
			{
				// The cursor id is read as text and parsed with 0 as the default, so an id of 0 or
				// an unparsable one stops the loop.
				cursor = yh.oo(string.Concat(cursorId.dgj), 0L);
				if (cursor == 0L)
				{
					break;
				}
				requestId = dlv.m();
				byte[] nextMessage;
				if (base.U.q.v(lbe.M) >= 0)
				{
					nextMessage = lND.S(requestId, G, dlw, cursor, base.U.dkd, base.U.C);
				}
				else
				{
					nextMessage = lND.a(requestId, G, dlw, cursor, base.U.dkd, base.U.C);
				}
				response = lmi.Y(1, dlv);
				f.D(requestId, response);
				dlv.S(nextMessage);
				if (dlv.j().dkk >= 3)
				{
					dlv.H(requestId, G, dlw, cursor, 0);
				}
				reply = lqF.Q(response, requestId);
				result = new lrj((lrl)null);
				this.a(response, result);
				f.w(reply.w().S());
				lrw nextBatch = lqg.a(result.B().Ay(0), lgm.H);
				cursorId = lqg.a(result.B().Ay(0), lgm.v);
				if (nextBatch == null)
				{
					break;
				}
				// An empty batch adds nothing, but the loop still continues while the cursor id is
				// non-zero.
				if (nextBatch.w() > 0)
				{
					lgm.h(nextBatch);
					documents.K(nextBatch.j());
				}
				if (dlv.j().dkk >= 3)
				{
					dlv.qq(reply.w().h(), reply.w().S(), yh.oo(string.Concat(cursorId.dgj), 0L), nextBatch.w());
				}
			}
			return documents;
		}
	}

}
