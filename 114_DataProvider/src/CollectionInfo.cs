namespace DataProvider
{
	using System;

	/// <summary>
	/// Class for establishing collection names.
	/// The table name either key in the same 
	/// case or found on the server (which is often lowercase).
	/// </summary>
	internal sealed class CollectionInfo
	{
		public readonly string Name;
		public readonly PathNode Table;

		private CollectionInfo(string name, PathNode collection)
		{
			Name = name;
			Table = collection;
		}

		/// <summary>
		/// A method to assemble the proper table citation name.
		/// </summary>
		public static CollectionInfo Create(TableRef command)
		{
			CollectionInfo rcn = TryCreate(command, null);

			return rcn;
		}


		/// <summary>
		/// A method to assemble the proper table citation name.
		/// </summary>
		public static CollectionInfo TryCreate(TableRef command, IDataSource cc)
		{
			string tableCiteName = command.GetFullName();
			// The full name becomes a dotted path; the first child is the database level.
			PathNode actualCollection = PathNode.ParseDotted(tableCiteName, tableCiteName);
			PathNode currentCollection = actualCollection.Children.Get(0);
			CollectionInfo res;

			// A name with no part below the first level is not treated as a collection, so null is
			// returned.
			if (currentCollection.Children == null || 0 == currentCollection.Children.Count())
			{
				// We don't process collection queries.
				res = null;
			}
			else
			{
				string tableName = currentCollection.Value;
				// Stays empty if the table lookup throws, so no match is found and null is
				// returned.
				TableInfo[] tables = new TableInfo[0];

				try
				{
					// Without a data source the name is trusted as is, by listing a single table
					// of that name.
					if (null == cc)
					{
						tables = new TableInfo[1];
						TableInfo table = new TableInfo(null, null, tableName, "TABLE", null, null, false, null);
						tables[0] = table;
					}
					else
					{
						tables = cc.GetTables(null, command.GetSchema(), null);
					}
				}
				catch (Exception)
				{
				}

				res = null;
				// Is there any case insensitive match?
				foreach (TableInfo qoq in tables)
				{
					// Matching uses NameEquals, which the comment above takes to ignore case; the
					// name kept is the one cited, not the server's.
					if (NameUtil.NameEquals(tableName, qoq.GetName()))
					{
						CollectionInfo acph = new CollectionInfo(tableName, currentCollection);

						res = acph;
						break;
					}
				}
			}
			return res;
		}
		/// <summary>
		/// A method to extract the root table name.
		/// </summary>
		public string GetName()
		{
		    // Assumes Table has at least one child; a leaf Table would fail here.
		    string roottable = Table.Children.Get(0).Value;

		    return roottable;
		}

		/// <summary>
		/// A method to extract the qualified table name.
		/// </summary>
		public string GetQualifiedName()
		{
		    PathNode nextcoll = Table;
			TextBuilder qualednm = new TextBuilder();

		    // Joins every level below Table with dots, following only the first child each time;
		    // for a.b.c below Table this gives "a.b.c".
		    do
		    {
			    nextcoll = nextcoll.Children.Get(0);

			    if (qualednm.Length() > 0)
			    {
			        qualednm.Append(".");
			    }
			    qualednm.Append(nextcoll.Value);
		    } while (nextcoll.Children != null && nextcoll.Children.Count() > 0);
		    string qname = qualednm.ToString();

		    return qname;
		}
	}
}
