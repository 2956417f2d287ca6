using System;

namespace dds220b
{
	class BkT : BEi
	{
		/// <summary>
		/// Connectivity check: a ListTables call limited to one table, relying on the request to
		/// raise any failure.
		/// </summary>
		public void GC(fU connection, CMk query, BEJ context)
		{
			JH jsonWriter = new JH();

			//just select one table to see if we can connect, 
			//this will throw its own exception if there's a problem
			jsonWriter.D("/json/Limit", "1", BT<Bz>.aki);

			BU http = Bks.x(context.D());
			http.wD(Bks.g(context.D()));
			Bks.D(http, connection, "post", jsonWriter.ToString(), "ListTables");

			BRd rud = new BRd(http, null);
			rud.c(jsonWriter.ToString());
			rud.l();
		}

		public void uv(OYv worker, BEJ context)
		{
		}

		public bool Tq(BEJ context)
		{
			bool flag = false;
			return flag;
		}
	}
}
