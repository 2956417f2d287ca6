using System;
using System.Data.Common;

namespace dgp200P
{
    internal sealed class uSu : uua
	{
		private readonly YQB[] rows;
		protected internal uSu(IE context, uNQ command, YQB[] rows) : base(context, command, new YaP())
		{
			this.rows = rows;
		}
		protected internal override byte[] AV()
		{
			string sourceName = uru.k(this.l, this.cxt);
			Xd schema = WN.x(this.g, null, sourceName, this.l.v());
			using (lTT<lTE> enumerator = this.cxp.u())
			{
				while (enumerator.MoveNext())
				{
					lTE current = enumerator.Current;
					bool flag = current.q() == null;
					if (flag)
					{
						// The schema.t result is wrapped in lTQ as returned, with no check before
						// use.
						current.u(new lTQ(schema.t(current.s())));
					}
				}
			}
			uuh writer = new uuh(null);
			writer.M();
			writer.D("update", 2);
			writer.H(this.l.v());
			writer.a();
			writer.D("updates", 4);
			bool flag2 = this.rows != null && this.rows.Length > 0;
			if (flag2)
			{
				for (int index = 0; index < this.rows.Length; index++)
				{
					lTh<lTE> fields = new lTh<lTE>();
					lTo filter = null;
					using (lTT<lTE> enumerator = this.cxp.u())
					{
						while (enumerator.MoveNext())
						{
							lTE current2 = enumerator.Current;
							string nameInDataSource = current2.s();
							string value = "";
							try
							{
								value = this.rows[index].wr(nameInDataSource);
							}
							catch (System.Exception)
							{
								throw;
							}
							lEN rvalue = new lEN(new lEh(lET.cHc, value));
							bool flag3 = NJ.wP("_id", current2.s());
							if (flag3)
							{
								// If no column is named _id, filter stays null for that row.
								filter = new lTo(new lrh("_id"), lhz.cFA, rvalue);
							}
							else
							{
								// The copied metadata lets WriteSetClause run its type check on
								// the row values too.
								lTE element = new lrh(current2.s(), rvalue);
								element.u(current2.q());
								fields.Add(element);
							}
						}
					}
					writer.D(string.Concat(index), 3);
					writer.D("q", 3);
					this.i(writer, filter);
					writer.a();
					writer.D("u", 3);
					this.WriteSetClause(writer, fields);
					writer.a();
					writer.D("multi", 8);
					writer.H(string.Concat(this.cxt.P));
					writer.a();
					writer.D("upsert", 8);
					writer.H(string.Concat(this.cxt.czj));
					writer.a();
					writer.a();
				}
			}
			else
			{
				writer.D("0", 3);
				writer.D("q", 3);
				this.i(writer, this.I);
				writer.a();
				writer.D("u", 3);
				this.WriteSetClause(writer, this.cxp);
				writer.a();
				writer.D("multi", 8);
				writer.H(string.Concat(this.cxt.P));
				writer.a();
				writer.D("upsert", 8);
				writer.H(string.Concat(this.cxt.czj));
				writer.a();
				writer.a();
			}
			writer.a();
			writer.x();
			byte[] result = writer.p();
			return result;
		}
		private void WriteSetClause(uuh writer, lTh<lTE> fields)
		{
			writer.D("$set", 3);
			using (lTT<lTE> enumerator = fields.u())
			{
				while (enumerator.MoveNext())
				{
					lTE current = enumerator.Current;
					laK metadata = current.q().L();
					// Columns whose __SOURCE_BSON_TYPE_NAME matches uuG.x(4) or uuG.x(3) are
					// refused with an exception. Every column needs q() set here, which is why AV
					// fills in missing metadata first.
					bool flag = NJ.wP(uuG.x(4), metadata.Ub("__SOURCE_BSON_TYPE_NAME")) || NJ.wP(uuG.x(3), metadata.Ub("__SOURCE_BSON_TYPE_NAME"));
					if (flag)
					{
						throw uNS.u(null, "This feature has not yet been implemented.", new object[0]);
					}
					lTo expression = new lTo(new lrh(current.s()), lhz.cFA, current.YJ());
					this.i(writer, expression);
				}
			}
			writer.a();
		}
	}
}
