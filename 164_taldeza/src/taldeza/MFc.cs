/*
 * Deletes one row. The id from the query's MrN.cfn value and the table name are passed to w.SC
 * with a new MbL and this object. VQ adds each row passed to it to cfi, and HandleResult calls
 * w.OY only when at least one row was collected.
 */
namespace taldeza {
	/// <summary>
	/// DeleteOps
	/// </summary>
	internal class MFc : Mrb, qW, UU
	{
		private MIt connection;

		public string QS()
		{
			string str = "";
			return str;
		} // function

		public void Va(MLN obj)
		{
			w = obj;
			n(w);
			MWq service = (MWq)obj.OX("language.service");
			this.connection = service.OO("_connection");
			MIt query = service.OO("_query");
			string table = query.YN("table");
			this.m.Qk("id", query.YN(MrN.cfn));
			this.m.Qk("TableName", table);
			this.cfi.Clear();
			this.w.SC(new MbL(), this.m, this);
			this.HandleResult();
			return;
		} // function

		private void HandleResult()
		{
			if (this.cfi.e() > 0)
			{
				this.w.OY();
			} // if
		} // function

		public void VQ(MIt row)
		{
			this.cfi.Add(((MIW)row).W());
		} // function
	} // class
} // namespace
