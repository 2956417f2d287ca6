/*
 * Lists a table's columns. The table name is read from m, a ListColumns query is built with t, and
 * TableName, N1QLQuery and PushSchema=true are added to m before it goes to w.kY with a new MbI.
 * MFA uses this class for its column lookup.
 */
namespace taldeza {
	/// <summary>
	/// ListColumns
	/// </summary>
	internal class MFt : Mrb, qW
	{
		private string tableName;

		public string QS()
		{
			string empty = "";
			return empty;
		} // function

		public void Va(MLN obj)
		{
			w = obj;
			n(w);
			MWq service = (MWq)obj.OX("language.service");
			MIt query = service.OO("_query");
			tableName = m.YN("tablename");
			string n1qlQuery = t(tableName, "ListColumns");
			m.Qk("TableName", tableName);
			m.Qk("N1QLQuery", n1qlQuery);
			m.Qk("PushSchema", "true");
			cfi.Clear();
			w.kY(new MbI(), m);
		} // function
	} // class
} // namespace
