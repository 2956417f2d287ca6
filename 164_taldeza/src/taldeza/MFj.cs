/*
 * Updates one row. The id comes from the query's MrN.D value, and the column names and values are
 * split on '|' and sent as repeated columnname#/columnvalue# pairs. The table and these parameters
 * then go to w.SC with a new Mby and this object. VQ gathers the returned rows into cfi, and
 * HandleResult copies id and cb:success from the first one.
 */
using System;
namespace taldeza {
	/// <summary>
	/// UpdateOps
	/// </summary>
	internal class MFj : Mrb, qW, UU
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
			connection = service.OO("_connection");
			MIt query = service.OO("_query");
			string table = query.YN("table");
			string[] names = MGL.h(query.YN(MrN.f), false, '|');
			string[] values = MGL.h(query.YN(MrN.cfm), false, '|');
			
            m.Qk("id", query.YN(MrN.D));
			int i = 0;
			while(i < names.Length) {
				// Any column named id, in any case, throws MSt before SC is reached, so a request
				// that tries to change the id sends nothing.
				bool flag = !names[i].ToLower().Equals("id");
				if(!flag) {
        			throw new MSt("CouchbaseException", "ID column (primary key) is read-only.");
				} // if

				m.Qk("columnname#", names[i]);
				m.Qk("columnvalue#", values[i]);
				i++;
			} // while

			m.Qk("TableName", table);
			cfi.Clear();
			w.SC(new Mby(), m, this);

			HandleResult();
		}

		private void HandleResult()
		{
			if (cfi.e() > 0)
			{
				MSy result = (MSy)cfi.W(0);
				w.kV("id", result.c("id"));
				w.kV("successs", result.c("cb:success"));
				w.OY();
			}
		} // function

		public void VQ(MIt row)
		{
			cfi.Add(((MIW)row).W());
		} // function
	} // class
} // namespace
