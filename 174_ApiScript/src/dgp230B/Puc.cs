/*
 * Upsert variant that identifies its table and permission check through the statement's fV() part.
 * It chooses bulk execution when the BULK_UPSERT capability is present and the mode reported by
 * bni.bP((jWG)13) is not General. NV always returns 0, and NQ, xA and xs all return null.
 */
namespace dgp230B
{
	/// <summary>Implements the UpsertStatement class for the MongoDB provider.</summary>
	internal sealed class Puc : PuT
	{
		protected internal override void MM()
		{
			((RZ)this).y();
			if (MA())
				M = ((RZ)this).U();
		}

		protected internal override void Mx()
		{
			base.Mx();
			// The check applies only when the statement has an fV() part.
			if (this.s && !bni.bK(Zy.E) && ((RZ)this).C.fV() != null)
				throw Zc.q("UpsertStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
							"UPSERT"});
		}

		protected internal override bool Aw()
		{
			return (Ga.ul(bni.bQ(((RZ)this).C.X()), "BULK_UPSERT")
                && !Ga.uQ("General", bni.bP((jWG)13)));
		}

		protected internal override int NV(FR queryExecutor, PHR queryResult)
		{
			int result = 0;
			return result;
		}

		protected internal override bool AK()
		{
			// Same condition that Au uses before reading the table name, so a true result here
			// means Au returns a table.
			return ((RZ)this).C != null && ((RZ)this).C.fV() != null && ((RZ)this).C.fV().U() != null;
		}

		protected internal override PcF Au()
		{
			PcH upsert;
			PcF result;
			if (((RZ)this).C != null && ((RZ)this).C.fV() != null && ((RZ)this).C.fV().U() != null)
			{
				upsert = ((RZ)this).C.fV().U();
				result = upsert.AY();
			}
			else
				result = null;
			return result;
		}

		protected internal override string NQ(PTk<PTG> columns, jWj[] keyvalues)
		{
			string result = null;
			return result;
		}

		protected internal override string xA(PTk<PTG> columns)
		{
			string result = null;
			return result;
		}

		protected internal override string xs(PTk<PTG> columns)
		{
			string result = null;
			return result;
		}
	}
}
