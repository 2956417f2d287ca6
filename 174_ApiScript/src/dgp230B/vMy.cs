/*
 * Base for select-style commands. ge copies ordering, SetHaving, grouping and paging values from a
 * Pcc into F, W, T, dra and O. Yu writes a $query element with filter e plus an $orderby built by
 * the overridable TN. Yw writes the projection gK returns for dqz.
 */
namespace dgp230B
{
	using System;

	internal class vMy : vMW
	{
		protected internal PTM W;
		protected internal PTk<PcX> F = new PTk<PcX>();
		protected internal PTk<PTX> T = new PTk<PTX>();

		public vMy(MH connection, vTL statement, vkk options) : base(connection, statement, options)
		{
		}

		protected internal override Psk<vMP> gK(PTk<PTG> columns)
		{
			// A PcH that vNW.k matches against vNW.s gets an empty projection list instead of the
			// requested columns.
			if (this.G is PcH && vNW.k((PcH)this.G, vNW.s))
			{
				return base.gK(new PTk<PTG>());
			}
			return base.gK(columns);
		}

		protected internal override byte[] Yu()
		{
			vsH writer = new vsH(this);
			writer.L();
			writer.c("$query", 3);
			f(writer, this.e);
			writer.v();
			if (!Ga.UG(S.K))
			{
				vMW.k(writer, S.K, S.C);
			}
			writer.c("$orderby", 3);
			this.TN(writer, this.F);
			writer.v();
			U(writer);
			writer.S();
			return writer.J();
		}

		protected internal override byte[] Yw()
		{
			vsH writer = new vsH(null);
			writer.L();
			Psk<vMP> projection = gK(dqz);
			vRs.f(writer, projection);
			writer.S();
			return writer.J();
		}

		protected internal override void ge(PHR statement)
		{
			// G is cast to Pcc after base.ge, so a statement whose G is not a Pcc throws here.
			base.ge(statement);
			Pcc select = (Pcc)this.G;
			SetOrderBy(select.sA());
			this.SetHaving(select.f());
			SetGroupBy(select.sI());
			// base.T sets vMW's T, not the T field declared here, which SetGroupBy fills.
			base.T = select.p();
			dra = select.R();
			O = select.L();
		}

		protected internal virtual void TN(vsH writer, PTk<PcX> orderBy)
		{
			PTb<PcX> items = orderBy.o();
			try
			{
				while (items.MoveNext())
				{
					PcX item = items.Current;
					vNy path = vNy.X(new string[] { item.a() }, new string[] { item.a() }, ",", S.N[0]);
					writer.c(vNy.TM(path, "."), 16);
					if (item.q() == PHc.Ascending)
					{
						writer.W("1");
					}
					else
					{
						writer.W("-1");
					}
					writer.v();
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable)items).Dispose();
				}
			}
		}

		private void SetGroupBy(PTk<PTX> groupBy)
		{
			T = groupBy;
		}

		private void SetHaving(PTM having)
		{
			W = having;
		}

		private void SetOrderBy(PTk<PcX> orderBy)
		{
			this.F = orderBy;
		}
	}
}
