/*
 * Runs the inner command with a new reader that StringUtil.Sj fills from j.Nm() and that is marked
 * FromRecordsAffected=true. Each row passed to Accept is collected. Then one row carrying
 * @affectedrows with the count is written, followed by copies of the collected rows. With
 * treatEmptyAsOne set, zero rows is reported as 1. Each oz call replaces the list, so rows from
 * earlier runs are dropped.
 */
using System;
using dlb211e;
using dlb235f;
namespace QueryEngine
{
    internal class RowsAffectedHandler : ICommand, IResultAcceptor
	{
		private readonly bool treatEmptyAsOne;
		
		private ICommand inner;
		
		private TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();
		
		public void oz(RequestContext2 j)
		{
			rows = new TypedList<ColumnSpec2>();
            ColumnSpec2 v = SchemaFactory.CreateReader();
			StringUtil.Sj(j.Nm(), v, false);
			v.HU("FromRecordsAffected", "true");
			j.GU(inner, v, (IResultAcceptor) this);
			if(treatEmptyAsOne && rows.CountItems() == 0)
			{
				SetAffectedRows(j, 1);
			}
			else
			{
                SetAffectedRows(j, rows.CountItems());
			}
            CopyRows(j, rows);
		}
		
        public static void CopyRows(RequestContext2 j, TypedList<ColumnSpec2> x)
		{
			Cursor2<ColumnSpec2> c = x.CreateEnumerator();
			try
			{
				while(c.MoveNext())
				{
	                // Each collected row is copied into j.Ns() and then j.Nb() is called, the same
	                // pattern SetAffectedRows uses for its single row.
	                RecordCopier.CopyRecord(c.get_Current(), j.Ns());
					j.Nb();
				}
			}
			finally
			{
				((IDisposable)c).Dispose();
			}
		}
		
        public static void SetAffectedRows(RequestContext2 k, int V_PC)
		{
			ColumnSpec2 k_A = k.Ns();
            k_A.HU("@affectedrows", V_PC + "");
			k.Nb();
		}
		
		public String ms()
		{
			String i_BA = null;
			return i_BA;
		}
		
        public void Accept(ColumnSpec2 x)
		{
            rows.Add(x);
		}
	}
}
