/*
 * Runs INSERT either as a bulk PeH result or through the standard plan-and-execute path. The bulk
 * path is chosen when aX.G(bnl) holds and option 153 is not set.
 */
using System;

namespace dgp230B
{
	/// <summary>Implements the BatchedInsertStatement class for the MongoDB provider.</summary>
	/// <remarks>The BatchedInsertStatement class is used to execute INSERT queries using either a high-performance
	/// technique or a standard fallback technique.</remarks>
	internal sealed class PuR : Pus
	{
		protected internal override void MM()
		{
			y();
			p();
		}

		protected internal override eD Ms()
		{
			bool bBulkInsertEnabled = aX.G(bnl);
			if (bBulkInsertEnabled && !bni.we((jWG)153, false))
			{
				Pcu xQuery = C;
				PcF xTableName = U();
				jsG<string, FH> table2colv = new jsG<string, FH>();
				if (xTableName != null && xTableName.D() != null)
				{
					aO oOptions = new aO();
					oOptions.V = false;
					oOptions.f = false;
					oOptions.M = false;
					oOptions.X = false;
					// Only columns whose wR() is true join the column list. When none do, the
					// original query is kept and table2colv stays empty.
					jWj[] columns = bni.b(xTableName.k(), xTableName.c(), xTableName.D(), oOptions);
					PTk<PTG> cl = new PTk<PTG>();
					for (int i = 0; i < columns.Length; i++)
					{
						if (columns[i].wR() != false)
						{
							cl.Add(new PLX(columns[i].a()));
						}
					}

					if (cl.m() > 0)
					{
						Pcc cdocs = new Pcc(null);
						cdocs.TC(cl);
						cdocs.TT(this.M);
						xQuery = new Pcu(cdocs);
						// The map is keyed by the lower-cased table name and holds metadata for
						// all columns, not just the selected ones.
						table2colv.J(xTableName.D().ToLower(), new FH(columns));
					}
				}

				PeH bulk = new PeH(bni, xQuery.X(), new Psk<vPy>());
				bulk.xr(table2colv);
				
				return bulk;
			}
			else {
				return Ae();
			}
		}

		public override void Cx(Pcu query)
		{
		}

		/// <summary>
		/// Uses k() and the reference count from a() instead of E and bnl.
		/// </summary>
		protected internal override eD Ae()
		{
			Dc a = W();
			jPb c = new jPb(C, k(), null, null);

			int iRefCount = this.a();

			P = a.uP(c);

			eD e = a.KM(P, u, iRefCount);

			return e;
		}
	}
}
