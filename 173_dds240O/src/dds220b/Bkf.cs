/*
 * Lists tables and emits one row per table. GC pages through ListTables requests of 100, passing
 * lastTableName as the start, and registers itself as the parser callback so that Lp gathers names
 * from each response. Paging goes on only while a page adds names and the total is a multiple of
 * 100. With UseSimpleNames, Hq.eh's form of a name is the key unless it clashes with a different
 * service name.
 */
using System;

namespace dds220b
{
	class Bkf : BEi, BM
	{

		public void GC(fU connection, CMk query, BEJ context)
		{
			// Nothing is listed unless xE.kx accepts the row producer.
			if (!xE.kx(context.o()))
				return;
			bool flag;
			useSimpleNames = connection.JL("UseSimpleNames", false);
			flag = true;
			while (flag)
			{
				int count = tableNames.TX();
				this.ListTablesPage(this.lastTableName, context);
				// For example, a first page of 100 names gives 100, a multiple of 100, so another
				// page is fetched. If it adds 37, the total of 137 stops the loop, and a page that
				// adds nothing stops it too.
				flag = tableNames.TX() > count && tableNames.TX() % 100 == 0;
			}
			// Bks.M turns the collected keys into the reported TableName values, while
			// other:tableApiName keeps the name the service returned.
			OTf dictionary = Bks.M(names);
			OTn<string> enumerator = this.names.W();
			try
			{
				while (enumerator.MoveNext())
				{
					string key = enumerator.Current;
					context.o().Or("TableName", (string)dictionary.D(key));
					context.o().Or("other:tableApiName", (string)tableNames.D(key));
					context.o().Or("SchemaName", connection.GJ());
					context.o().Or("CatalogName", connection.GL());
					context.o().Or("TableType", "TABLE");
					context.o().TJ();
				}
			}
			finally
			{
				if (enumerator != null)
					enumerator.Dispose();
			}
		}

		private void ListTablesPage(string startTableName, BEJ context)
		{
			JH request = new JH();
			if (!Hq.gk(startTableName))
			{
				request.D("/json/ExclusiveStartTableName", startTableName, BT<Bz>.w);
			}
			// This limit of 100 matches the multiple-of-100 test in GC.
			request.h("/json/Limit", "100");
			BU http = Bks.x(context.D());
			http.wD(Bks.g(context.D()));
			Bks.D(http, context.D(), "post", request.ToString(), "ListTables");
			JC parser = new JC(context.o());
			parser.o("/json");
			parser.a(this);
			BRd rud = new BRd(http, parser);
			rud.c(request.ToString());
			rud.S("POST");
		}

		public void uv(OYv worker, BEJ context)
		{
		}

		public bool Tq(BEJ context)
		{
			bool flag = false;
			return flag;
		}

		public void Lp(OnY parser)
		{
			int i = 0;
			// Entries of TableNames are read by index until Hq.gk accepts one. The last raw name
			// is kept as the start of the next page.
			while (!Hq.gk(parser.Ez().uq("TableNames", i)))
			{
				string str = parser.Ez().uq("TableNames", i);
				string str2 = useSimpleNames ? Hq.eh(str) : str;
				// If the simplified key already belongs to a different service name, the raw name
				// becomes the key. Names already present are skipped, so names holds each key
				// once.
				if (tableNames.ContainsKey(str2) && !str.Equals((string)tableNames.D(str2)))
				{
					str2 = str;
				}
				if (!tableNames.ContainsKey(str2))
				{
					tableNames.W(str2, str);
					this.names.Add(str2);
				}
				i++;
				this.lastTableName = str;
			}
		}

		//dictionary holds schemaless datasource table name (key) and API table name (value)
		private readonly OTf tableNames = new OTf();
		//list of schemaless datasource table names
		private readonly CER<string> names = new CER<string>();
		//for list paging
		private string lastTableName = "";
		//UseSimpleNames flag
		private bool useSimpleNames = false;
	}
}
