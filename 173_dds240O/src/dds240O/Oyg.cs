/*
 * Sends a ListTables POST limited to 1, using the context's HTTP settings and no response reader.
 */
namespace dds240O
{
	internal class Oyg : OsX
	{
		public void Lr(nX connection, LzX query, Osm context)
		{
			WA  request = new WA();
			request.k("/json/Limit", "1", WC<WH>.u);

			Oy  http = OAm.n(context.l());
			http.Cg(OAm.i(context.l()));
			
			OAm.F(http, connection, "post", request.ToString(), "ListTables");
			OsF sender = new OsF(http, null);
			sender.n(request.ToString());
			sender.a();
		}
	}
}
