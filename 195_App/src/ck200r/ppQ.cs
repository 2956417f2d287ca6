/*
 * Keeps a registry of table mappings (ppw) keyed by lowercased name and derives Couchbase names
 * from those entries. Tables enter either directly through C or through V/P, which load schema
 * mappings via uQ.j and fill in bucket, scope and collection with fallbacks. The separator setters
 * and f (the dataverse path) should be called before loading or naming, since n, V and L read
 * them. Every lookup goes through y, which throws fD for names that were never registered.
 */
using System;
using ck200r.o200r;
using ck200r;

namespace ck200r
{
	using CView = ck200r.RRC<string, ck200r.ppw>;

	internal class ppQ
	{
		private CView tables;
		private String tableSeparator;
		private String flavorSeparator;
		private String projectSeparator;
		private bool useDataverse;
		private bool collectionOnly;
		private bool spLevel;
		private string[] dataversePath;

		public ppQ(bool useDataverse, bool spLevel)
		{
			tables = new CView();
			this.useDataverse = useDataverse;
			this.flavorSeparator = ".";
			this.tableSeparator = "_";
			projectSeparator = ".";
			this.collectionOnly = false;
			this.spLevel = spLevel;
		}

		public void e(string separator)
		{
			this.flavorSeparator = separator;
		}

		public void P(string separator)
		{
			this.tableSeparator = separator;
		}

		public void x(string separator)
		{
			this.projectSeparator = separator;
		}

		public void W(bool value)
		{
			this.collectionOnly = value;
		}

		public void f(string[] path)
		{
			this.dataversePath = path;
		}

		private bool c(string name)
		{
			bool exists = tables.ContainsKey(name.ToLower());
			return exists;
		}

		/// <summary>
		/// Loads a mapping only when the name is not registered yet; errors from uQ.j propagate to
		/// V.
		/// </summary>
		private void c(MQ connection, string name)
		{
			if (c(name))
			{
				return;
			}
			hnX mapping = uQ.j(connection, "EvdeFen", "Couchbase", name, true, true);
			n(mapping);
		}

	  
		public void P(ROO context, string tableName)
		{
			V((MQ)context.EQ("connection"), tableName);
		}

		/// <summary>
		/// Tries every prefix of the table name; for example, "orders_items_tags" tries "orders",
		/// then "orders_items", then the full name, so each prefix with a mapping is registered
		/// too. Prefixes whose error says "A table could not be found" are skipped, and other
		/// errors are wrapped in fD.
		/// </summary>
		public void V(MQ connection, string tableName)
		{
			string[] parts = Vb.oH(tableName, tableSeparator);
			RJI candidate = new RJI();
			for (int i = 0; i < parts.Length; i++)
			{
				if (i > 0)
				{
					candidate.DA(tableSeparator);
				}
				candidate.DA(parts[i]);

				try
				{
					c(connection, candidate.ToString());
				}
				catch (Exception ex)
				{
					string msg = Vb.FG(ex);
					if (msg.Contains("A table could not be found"))
					{
						continue;
					}
					throw new fD("Couchbase", Vb.FG(ex), ex);
				}
			}
		}

		/// <summary>
		/// Resolves names with ordered fallbacks: bucket from dfv, else b; flavor name from pfC.h
		/// of l, else the raw dgc value. With useDataverse, a Dataverse attribute becomes the
		/// bucket and dfv the collection. An empty bucket then takes dataversePath, plus the scope
		/// when it has two parts, and an empty collection takes the table name. Without
		/// useDataverse, an empty bucket takes the table name.
		/// </summary>
		private void n(hnX mapping)
		{
			string name = mapping.r();

			if (c(name))
			{
				return;
			}

			// get bucket name
			string bucket = mapping.QH(ppK.dfv);

			//Scope
			string dataset = Vb.Ue(mapping.QH(ppK.dga), "");
			//Collection
			string dataverse = Vb.Ue(mapping.QH(ppK.dgb), "");
			
			string flavorExpr = Vb.Ue(mapping.QH(ppK.l), "");
			string flavorValue = Vb.Ue(mapping.QH(ppK.D), "");
			string flavorName = pfC.h(flavorExpr);
			string flavorValName = pfC.h(flavorValue);

			string childPath = Vb.Ue(mapping.QH(ppK.dfx), "");

			string pathSpec = Vb.Ue(mapping.QH(ppK.dfw), "");

			bool isArray = Vb.UM(mapping.QH(ppK.T), false);

			if (Vb.hA(bucket))
			{
				bucket = mapping.QH(ppK.b);

			}

			if (Vb.hA(flavorName))
			{
				flavorName = Vb.Ue(mapping.QH(ppK.dgc), "");
			}
			
			// use the dataverse setting as the bucket when it is present
			string dataverseAttr = Vb.Ue(mapping.QH(ppK.a), "");
			if (useDataverse && !Vb.hA(dataverseAttr))
			{
				bucket = Vb.Ue(mapping.QH(ppK.a), "");
				dataverse = mapping.QH(ppK.dfv);
			}
			// otherwise take bucket and scope from the configured dataverse path
			if (Vb.hA(bucket) && useDataverse && dataversePath != null)
			{
				bucket = dataversePath[0];
				if (dataversePath.Length == 2)
				{
					dataset = dataversePath[1];
				}
			}
			// fall back to the table name
			if (useDataverse && Vb.hA(dataverse))
			{
				dataverse = name;
			}
			else if (!useDataverse && Vb.hA(bucket))
			{
				bucket = name;
			}
			
			this.C(name, bucket, dataset, dataverse, flavorName, flavorValName, childPath, pathSpec, isArray);
		}

		/// <summary>
		/// The first registration wins, and later calls with the same name in any letter case are
		/// ignored.
		/// </summary>
		public void C(string name, string bucket, string dataset, string dataverse, string flavorName, string flavorValName, string childPath, string pathSpec, bool isArray)
		{
			if (c(name))
			{
				return;
			}

			ppw table = new ppw();
			table.g = name;
			table.y = bucket;
			table.D = dataset;
			table.B = dataverse;
			table.C = flavorName;
			table.E = flavorValName;
			table.v = childPath;
			table.k = pathSpec;
			table.f = isArray;

			tables.L(name.ToLower(), table);
		}

		private ppw y(string name)
		{
			string nameLower = name.ToLower();
			if (!tables.ContainsKey(nameLower))
			{
				throw new fD("Couchbase", "Table [" + name + "] was not found in loaded schemas");
			}
			ppw table = tables.e(nameLower);

			return table;
		}

		/// <summary>
		/// Appends to L's name the child path parts up to the index of the last '[' in the path
		/// spec, after a trailing '[' is dropped. For example, project "b", child path "x_y" and
		/// spec "[{[" trims to "[{"; the last '[' sits at 0, which gives "b_x". A spec of "{["
		/// trims to "{" and gives "b".
		/// </summary>
		public string V(string name)
		{
			ppw table = y(name);

			string baseName = this.L(name);
			string pathSpec = this.Df(name);

			string[] fullPath = Vb.oH(table.v, tableSeparator);

			if (pathSpec.EndsWith("["))
			{
				pathSpec = RJX.r(pathSpec, 0, pathSpec.Length - 1); //chop off extra [ from ds definition
			}

			int lastArray = pathSpec.LastIndexOf('['); //they can have either single [ (string case), or double [[ (array case), so we'll find it from here
			string tableName;
			if (lastArray == -1)
			{
				tableName = baseName;
			}
				
			else
			{
				RJI retval = new RJI();

				retval.DA(baseName);
				for (int i = 0; i <= lastArray; i++)
				{
					retval.DA(tableSeparator);
					retval.DA(fullPath[i]);
				}

				tableName = retval.ToString();
			}

			return tableName;
		}
		
		/// <summary>
		/// With useDataverse and collectionOnly, only the collection is used. Otherwise bucket,
		/// scope and collection are joined by projectSeparator with empty parts skipped, giving
		/// "b.s.c" or "b.c". A non-empty flavor name appends flavorSeparator and the flavor value.
		/// </summary>
		public string L(string name)
		{
			ppw table = y(name);
			string projectName;
			if (useDataverse && collectionOnly)
			{
				// use the collection name as-is
				projectName = table.B;
			}
			else
			{
				projectName = table.y;
				
				if (!Vb.hA(table.D))
				{
					projectName = projectName + projectSeparator + table.D;
				}
				if (!Vb.hA(table.B))
				{
					projectName = projectName + projectSeparator + table.B;
				}
			}
			string finalName;
			if (table.C.Equals(""))
			{
				finalName = projectName;
			}
			else
			{
				finalName = projectName + this.flavorSeparator + table.E;
			}
			return finalName;
		}

		/// <summary>
		/// These accessors each return one field of the registered entry and throw fD through y for
		/// unknown names.
		/// </summary>
		public string z(string name)
		{
			string dbName = y(name).y;
			return dbName;
		}

		public string De(string name)
		{
			string psName = y(name).D;
			return psName;
		}

		public string DP(string name)
		{
			string phName = y(name).B;
			return phName;
		}

		public string Dx(string name)
		{
			string ftName = y(name).C;
			return ftName;
		}

		public string DW(string name)
		{
			string childPath = y(name).v;
			return childPath;
		}

		public string Df(string name)
		{
			string pathSpec = y(name).k;
			return pathSpec;
		}

		public bool Dc(string name)
		{
			bool db = y(name).f;
			return db;
		}
   }
}
