/*
 * Decides which paths to request and how response paths map back to result column names. Callers
 * set the fixed path with y(string) and the parallel flag with D(bool), then call D(), which fills
 * selectColumns and columnMap for y() and i(bool) to read. With a fixed path, that path alone is
 * selected. Otherwise each requested column is resolved into a ColumnPath. If the request covers
 * exactly the table's columns, "*" is selected. If not, explicit entries are built by grouping
 * columns under an object name and folding groups whose name starts another group's name into the
 * shorter one. leafCounts decides which kind of group name a column gets.
 */
using System;

namespace dds220b
{
	internal class Bka
	{
		public Bka(fU connection, CMk query)
		{
			this.requestedColumns = query.t().kI();
			this.catalog = connection.l(connection.GL(), connection.GJ(), ((CGd)query.t()).B());
			this.table = connection.x(connection.GL(), connection.GJ(), query.Q().B());
			this.separator = Bks.a(connection);
		}

		public Bka y(string path)
		{
			this.fixedPath = path;
			return this;
		}

		public Bka D(bool v)
		{
			this.parallelScan = v;
			return this;
		}

		public OTf y()
		{
			OTf result = this.columnMap;
			return result;
		}

		/// <summary>
		/// When sort is set, the names are ordered by Hq.TC and the list is rebuilt by looking each
		/// name up in a map made from the current list.
		/// </summary>
		public CsH<CsG> i(bool sort)
		{
			if (sort)
			{
				string[] array = new string[this.selectColumns.Q()];

				OTf dictionary = new OTf();

				for (int i = 0; i < this.selectColumns.Q(); i++)
				{
					array[i] = this.selectColumns.D(i).y();
					dictionary.W(array[i], this.selectColumns.D(i));
				}

				Hq.TC(array);

				this.selectColumns.Clear();

				string[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					string key = array2[i];
					this.selectColumns.Add((CsG)dictionary.D(key));
				}
			}

			CsH<CsG> result = this.selectColumns;
			return result;
		}

		public Bka D()
		{
			// A fixed path skips column resolution: it becomes the only select entry, and every
			// table column with other:fullpath is mapped from that path to table.g's value.
			if (!Hq.gk(this.fixedPath))
			{
				this.AddSelectColumn(this.fixedPath);

				for (int i = 0; i < table.a(); i++)
				{
					string fullPath = table.JX(i, "other:fullpath");
					if (!Hq.gk(fullPath))
					{
						this.columnMap.W(fullPath, table.g(i));
					}
				}
				return this;
			}

			CsR<CsG> enumerator = this.requestedColumns.t();
			try
			{
				while (enumerator.MoveNext())
				{
					CsG column = enumerator.Current;
					this.AddColumn(column.y());
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}

			// "*" is used only if every table column is among the requested names and none is left
			// over. For a table with a and b, a request for a, b gives "*", while a request for a,
			// b, c leaves c and gives explicit columns.
			bool allRequested = true;
			OTf remaining = (OTf)this.columns.Clone();

			CYE[] array = table.i();
			for (int j = 0; j < array.Length; j++)
			{
				CYE columnInfo = array[j];
				if (remaining.ContainsKey(columnInfo.h()))
				{
					remaining.Remove(columnInfo.h());
				}
				else
				{
					allRequested = false;
					break;
				}
			}

			if (allRequested && remaining.TX() == 0)
			{
				this.AddSelectColumn("*");

				// For "*", explicitColumns is false, so every column is mapped by full path.
				this.BuildColumnMap(false);
				return this;
			}

			this.BuildColumnMap(true);
			return this;
		}

		private void BuildColumnMap(bool explicitColumns)
		{
			OTf groups = new OTf();

			OTG hashEnumerator = this.columns.TI();
			while (hashEnumerator.Td())
			{
				string key = (string)hashEnumerator.Tf();

				Bka.ColumnPath column = (Bka.ColumnPath)this.columns.D(key);

				string group = null;

				// A leaf name shared by several requested columns groups them under their quoted
				// top-level object and maps them by full path. A unique leaf is grouped by its own
				// API name and mapped by full path for parallel scans or "*", otherwise by
				// relative path.
				if ((int)this.leafCounts.D(column.LeafName()) > 1)
				{
					group = column.QuotedRoot();
					this.columnMap.W(column.FullPath(), key);
				}
				else
				{
					group = column.ApiName();
					string value;
					if (this.parallelScan || !explicitColumns)
					{
						value = column.FullPath();
					}
					else
					{
						value = column.RelativePath();
					}
					this.columnMap.W(value, key);
				}

				if (explicitColumns)
				{
					//make a collection containing all the fields within the object
					CER<string> members = new CER<string>();
					members.Add(key);

					// The result of W is taken as the list already held for the group. When there
					// is one, the key is added to it and the list is stored again, so each group
					// keeps all its keys.
					members = (CER<string>)groups.W(group, members);
					if (members != null)
					{
						members.Add(key);
						groups.W(group, members);
					}
				}
			}

			if (explicitColumns)
			{
				// Every ordered pair of distinct group names is compared. When one starts with the
				// other, the longer group's members are mapped again relative to the shorter group
				// and the longer group is dropped, so only the outer name is selected.
				hashEnumerator = groups.TI();
				while (hashEnumerator.Td())
				{
					string str = (string)hashEnumerator.Tf();
					OTG hashEnumerator2 = groups.TI();
					while (hashEnumerator2.Td())
					{
						string str2 = (string)hashEnumerator2.Tf();
						if (Hq.OF(str, str2))
						{
							continue;
						}
						//walk the hashtable and remove objects whose full name starts with the shorter name
						//before removing them though, coalesce them into a new name
						string text = null;
						string key3 = null;

						if (str.StartsWith(str2))
						{
							text = str2;
							key3 = str;
						}
						else if (str2.StartsWith(str))
						{
							text = str;
							key3 = str2;
						}

						if (key3 != null && groups.ContainsKey(key3))
						{
							OTn<string> members = ((CER<string>)groups.D(key3)).W();
							try
							{
								while (members.MoveNext())
								{
									string member = members.Current;
									string text2 = ((Bka.ColumnPath)this.columns.D(((CER<string>)groups.D(text)).uE(0))).FullPath();
									string text3 = ((Bka.ColumnPath)this.columns.D(member)).FullPath();

									// The reference path is the full path of the shorter group's
									// first member. If it contains the separator, it is replaced
									// within the member's full path by OTz.c's result for its part
									// after the last separator.
									if (text2.IndexOf(this.separator) > -1)
									{
										text3 = text3.Replace(text2, OTz.c(text2, text2.LastIndexOf(this.separator) + 1));
									}

									this.columnMap.W(text3, member);
								}
							}
							finally
							{
								if (members != null)
								{
									members.Dispose();
								}
							}

							groups.Remove(key3);
						}
					}
				}

				//add the remainder to the collection
				hashEnumerator = groups.TI();
				while (hashEnumerator.Td())
				{
					this.AddSelectColumn((string)hashEnumerator.Tf());
				}
			}
		}

		private void AddColumn(string name)
		{
			string relativePath = null;
			string leafName = null;
			string fullPath = null;
			string apiName = null;

			// Metadata from table.c supplies the paths, and the last element of the Hq.DT result
			// for the relative path is taken as the leaf name.
			int index = this.table.c(name, null);
			if (index > -1)
			{
				relativePath = this.table.y(index).rv("other:relativepath");
				string[] array = Hq.DT(relativePath, this.separator);

				leafName = array[array.Length - 1];
				fullPath = this.table.y(index).rv("other:fullpath");
				apiName = this.table.y(index).rv("other:apiname");
			}
			// Columns without a relative path are resolved through BEY under the catalog's first
			// entry, with full and API names built by Bka.i.
			if (Hq.gk(relativePath))
			{
				relativePath = new BEY(this.catalog, this.separator).K(string.Concat(this.catalog.l(0), this.separator, name)).D();

				string[] array2 = Hq.DT(relativePath, this.separator);
				leafName = array2[array2.Length - 1];

				OdB plain = new OdB();
				OdB quoted = new OdB();
				Bka.i(name, plain, quoted, this.separator);

				fullPath = plain.ToString();
				apiName = quoted.ToString();
			}

			Bka.ColumnPath column = new Bka.ColumnPath(name, relativePath, leafName, fullPath, apiName, this.separator);

			this.columns.W(name, column);

			//add to our count dictionary
			object obj = this.leafCounts.W(leafName, 1);
			if (obj != null)
			{
				this.leafCounts.W(leafName, (int)obj + 1);
			}
		}

		/// <summary>
		/// Each element of the Hq.DT result goes to plain as is and to quoted in double quotes.
		/// When Hq.gy accepts the following element, it is written to both as a bracketed suffix
		/// and skipped. The separator goes between elements but not after the last; for elements a,
		/// 0, b this gives a[0].b and "a"[0]."b".
		/// </summary>
		public static void i(string path, OdB plain, OdB quoted, char c)
		{
			string[] array = Hq.DT(path, c);

			for (int j = 0; j < array.Length; j++)
			{
				string part = array[j];

				plain.EG(part);
				quoted.EG("\"").EG(part).EG("\"");

				if (j + 1 < array.Length && Hq.gy(array[j + 1]))
				{
					plain.EG("[").EG(array[j + 1]).EG("]");
					quoted.EG("[").EG(array[j + 1]).EG("]");
					j++;
				}

				if (j < array.Length - 1)
				{
					plain.EG(c);
					quoted.EG(c);
				}
			}
		}

		private void AddSelectColumn(string name)
		{
			CsG column;
			if (name.Equals("*"))
			{
				column = new Cfw();
			}
			else
			{
				column = new Cwv(name);
			}
			this.selectColumns.Add(column);
		}

		private readonly CsH<CsG> requestedColumns = null;
		private readonly qd table = null;
		private readonly CEw catalog = null;
		private readonly char separator;
		private string fixedPath = null;
		private bool parallelScan = false;

		private readonly OTf leafCounts = new OTf();
		private readonly OTf columns = new OTf();
		private readonly OTf columnMap = new OTf();

		private readonly CsH<CsG> selectColumns = new CsH<CsG>();

		internal sealed class ColumnPath
		{
			public ColumnPath(string name, string relativePath, string leafName, string fullPath, string apiName, char c)
			{
				this.name = name;
				this.relativePath = relativePath;
				this.leafName = leafName;
				this.fullPath = fullPath;
				this.apiName = apiName;
				this.separator = c;
			}

			public string RelativePath()
			{
				string result = this.relativePath;
				return result;
			}

			public string LeafName()
			{
				string result = this.leafName;
				return result;
			}

			public string ApiName()
			{
				string result = this.apiName;
				return result;
			}

			public string FullPath()
			{
				string result = this.fullPath;
				return result;
			}

			/// <summary>
			/// The length taken is the root plus the two double quotes Bka.i writes around each
			/// element of the API name.
			/// </summary>
			public string QuotedRoot()
			{
				string root = Hq.DT(this.name, this.separator)[0];

				string result = OTz.i(this.apiName, 0, root.Length + 2);

				return result;
			}

			private readonly string name;
			private readonly string relativePath;
			private readonly string leafName;
			private readonly string fullPath;
			private readonly string apiName;
			private readonly char separator;
		}
	}
}
