/*
 * Inserts one row. The query's column names and values are split on '|' and paired by index. An id
 * column in any case is sent as "id" and every other column as a repeated columnname#/columnvalue#
 * pair, then the parameters go to w.SC with a new MbA and this object. VQ gathers the incoming
 * rows into cfi, and HandleResult reports from the first one.
 */
using System;
namespace taldeza {
	/// <summary>
	/// InsertOps
	/// </summary>
	internal class MFM : Mrb, qW, UU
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
			string[] names = MGL.h(query.YN(MrN.cfl), false, '|');
			string[] values = MGL.h(query.YN(MrN.a), false, '|');
			int i = 0;
			while (i < names.Length)
			{
				string name = names[i];
				// Values are indexed by the names' position, so the value list must have at least
				// as many entries as the name list.
				string value = values[i];
				bool flag = name.ToLower().Equals("id");
				if (flag)
				{
					this.m.Qk("id", value);
				}
				else
				{
					this.m.Qk("columnname#", name);
					this.m.Qk("columnvalue#", value);
				} // if
				i++;
			} // for
			this.m.Qk("TableName", table);
			this.cfi.Clear();
			this.w.SC(new MbA(), this.m, this);
			this.HandleResult();
			return;
		} // function

		private void HandleResult()
		{
			if (this.cfi.e() > 0)
			{
				MSy result = (MSy)this.cfi.W(0);
				// Copies id and cb:success from the first collected row under the keys "id" and
				// "successs", and does nothing when no row came back.
				this.w.kV("id", result.c("id"));
				this.w.kV("successs", result.c("cb:success"));
				this.w.OY();
			} // if
		} // function

		public void VQ(MIt row)
		{
			this.cfi.Add(((MIW)row).W());
		} // function
	} // class
} // namespace
