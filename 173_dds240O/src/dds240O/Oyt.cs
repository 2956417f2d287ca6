/*
 * Works out which attributes a select must request and how response paths map back to column
 * names. The constructor reads the selected columns and table metadata. F and a set an override
 * expression and the parallel flag, and x then fills projection and columnMap, so x must run
 * before B or n are read. Each selected column is registered as a ColumnPath with plain and quoted
 * forms. leafCounts tracks how many selected columns share a leaf name, and MapColumns uses it to
 * choose projection roots and map keys.
 */
using System;

namespace dds240O
{
	internal class Oyt
	{
		/// <summary>
		/// Counts, per leaf name, the selected columns ending in it. Counts above 1 switch those
		/// columns to full-path mapping under a quoted root.
		/// </summary>
		private readonly Oky        leafCounts = new Oky();
		private readonly Oky        paths = new Oky();
		private readonly Lyk<LAP>   selected;
		private readonly yk         columns;
		private readonly LCj        table;
		/// <summary>
		/// Response path to column name, handed to the reader through B.
		/// </summary>
		private readonly Oky        columnMap = new Oky();
		private readonly Lyk<LAP>   projection = new Lyk<LAP>();
		private string              projectionOverride = null;
		private bool                parallel = false;
		private readonly char       separator;


		public Oyt(nX connection, LzX query)
		{
			selected = query.P().Sj();
			this.table = connection.x(connection.Oz(), connection.LH(), ((LAn)query.P()).s());
			columns = connection.m(connection.Oz(), connection.LH(), query.C().s());
			this.separator = OAm.T(connection);
		}

		public Oyt F(string expression)
		{
			this.projectionOverride = expression;
			Oyt result = this;
			return result;
		}

		public Oyt a(bool value)
		{
			this.parallel = value;
			Oyt result = this;
			return result;
		}

		public Oyt x()
		{
			int     index;
			string  path;
			bool    selectAll;
			LAP     column;
			Oky     remaining;
			Oyt     result;
			// With an override expression set, that expression is the whole projection, and every
			// column with other:fullpath is mapped by that path.
			bool    skip = jd.tP(this.projectionOverride);
			if (!skip)
			{
				this.AddProjection(this.projectionOverride);
				for (index = 0; index < columns.n(); index++)
				{
					path = columns.XV(index, "other:fullpath");
					skip = jd.tP(path);
					if (!skip)
					{
						columnMap.T(path, columns.s(index));
					}
				}
				result = this;
			}
			else
			{
				selectAll = false;
				LyC<LAP> iterator = selected.Y();
				try
				{
					while (iterator.MoveNext())
					{
						column = iterator.Current;
						// A document(...) selection means all attributes and stops registration of
						// any later columns.
						skip = !(column is LAz) || !jd.We(column.P(), "document");
						if (!skip)
						{
							selectAll = true;
							break;
						}
						RegisterColumn(column.P());
					}
				}
				finally
				{
					skip = iterator == null;
					if (!skip)
					{
						((IDisposable) iterator).Dispose();
					}
				}
				// "*" is used only when the registered paths cover every table column and leave
				// nothing over in remaining; selecting a,b from a table of a,b qualifies, but a
				// alone does not. A document selection skips the coverage check but still needs
				// remaining to be empty.
				remaining = (Oky) paths.Clone();
				skip = selectAll;
				if (!skip)
				{
					selectAll = true;
					foreach (ggg info in columns.B())
					{
						skip = !remaining.ContainsKey(info.d());
						if (!skip)
						{
							remaining.Remove(info.d());
						}
						else
						{
							selectAll = false;
							break;
						}
					}
				}
				skip = !selectAll || remaining.T() != 0;
				if (!skip)
				{
					this.AddProjection("*");
					MapColumns(false);
					result = this;
				}
				else
				{
					MapColumns(true);
					result = this;
				}
			}
			return result;
		}

		private void MapColumns(bool group)
		{
			Oky     groups = new Oky();
			Oke     keys = paths.C();
			bool    skip;
			while (keys.GO())
			{
				string          name = (string) keys.GX();
				ColumnPath      column = (ColumnPath) paths.l(name);
				string          root = null;
				string          target;
				LCd<string>     members;
				// Leaf names shared by several selected columns are projected under the column's
				// quoted root and mapped by full path. Unique leaves use the api name and relative
				// path, switched to full path by the rule below.
				skip = (int) leafCounts.l(column.Leaf()) <= 1;
				if (!skip)
				{
					root = column.QuotedRoot();
					columnMap.T(column.FullPath(), name);
				}
				else
				{
					root = column.ApiName();
					target = column.RelativePath();
					// Parallel scans always map by full path, whatever group says.
					skip = this.parallel ? false : group;
					if (!skip)
					{
						target = column.FullPath();
					}
					columnMap.T(target, name);
				}
				// Collects column names per projection root. T returns the previous list, which
				// gets this name and is stored back, so each root keeps all its members.
				skip = !group;
				if (!skip)
				{
					members = new LCd<string>();
					members.Add(name);
					members = (LCd<string>) groups.T(root, members);
					skip = members == null;
					if (!skip)
					{
						members.Add(name);
						groups.T(root, members);
					}
				}
			}
			// A root that starts with another root is folded into it. Each child member is
			// remapped with the parent path cut by OFI.B from just after its last separator. The
			// child root is then dropped, so only the parent is projected.
			skip = !group;
			if (!skip)
			{
				keys = groups.C();
				while (keys.GO())
				{
					string          first = (string) keys.GX();
					Oke             others = groups.C();
					while (others.GO())
					{
						string  second = (string) others.GX();
						skip = jd.We(first, second);
						if (!skip)
						{
							string  parent = null;
							string  child = null;
							skip = !first.StartsWith(second);
							if (!skip)
							{
								parent = second;
								child = first;
							}
							else
							{
								skip = !second.StartsWith(first);
								if (!skip)
								{
									parent = first;
									child = second;
								}
							}
							skip = child == null || !groups.ContainsKey(child);
							if (!skip)
							{
								Okz<string> entries = ((LCd<string>) groups.l(child)).a();
								try
								{
									while (entries.MoveNext())
									{
										string  member = entries.Current;
										string  parentPath = ((ColumnPath) paths.l(((LCd<string>) groups.l(parent)).rc(0))).FullPath();
										string  childPath = ((ColumnPath) paths.l(member)).FullPath();
										// A parent with no separator in its full path leaves the
										// child path unchanged.
										skip = parentPath.IndexOf(separator) <= -1;
										if (!skip)
										{
											childPath = childPath.Replace(parentPath, OFI.B(parentPath, parentPath.LastIndexOf(separator) + 1));
										}
										columnMap.T(childPath, member);
									}
								}
								finally
								{
									skip = entries == null;
									if (!skip)
									{
										((IDisposable) entries).Dispose();
									}
								}
								groups.Remove(child);
							}
						}
					}
				}
			}
			// Every root left in groups becomes one projected attribute. Without grouping, groups
			// stays empty and nothing is added here.
			keys = groups.C();
			while (keys.GO())
			{
				this.AddProjection((string) keys.GX());
			}
		}

		private void RegisterColumn(string name)
		{
			string      relativePath = null;
			string      leaf = null;
			string      fullPath = null;
			string      apiName = null;
			// Known columns take relative path, full path and api name from their metadata, with
			// the leaf being the last relative-path part split by jd.IN.
			int         index = columns.J(name, null);
			string[]    parts;
			bool        skip = index <= -1;
			if (!skip)
			{
				relativePath = columns.P(index).uj("other:relativepath");
				parts = jd.IN(relativePath, this.separator);
				leaf = parts[parts.Length - 1];
				fullPath = columns.P(index).uj("other:fullpath");
				apiName = columns.P(index).uj("other:apiname");
			}
			// Columns without a relative path get one from Osy over table.m(0), the separator and
			// the name, and get their plain and quoted forms from T.
			skip = !jd.tP(relativePath);
			if (!skip)
			{
				relativePath = new Osy(this.table, this.separator).P(this.table.m(0) + this.separator + name).Q();
				parts = jd.IN(relativePath, this.separator);
				leaf = parts[parts.Length - 1];
				OFj         plain = new OFj();
				OFj         quoted = new OFj();
				T(name, plain, quoted, this.separator);
				fullPath = plain.ToString();
				apiName = quoted.ToString();
			}
			ColumnPath  column = new ColumnPath(name, relativePath, leaf, fullPath, apiName, this.separator);
			paths.T(name, column);
			// T returns the previous count, so the first sighting stores 1 and later ones store
			// previous + 1.
			object      previous = leafCounts.T(leaf, 1);
			skip = previous == null;
			if (!skip)
			{
				leafCounts.T(leaf, (int) previous + 1);
			}
		}

		/// <summary>
		/// Builds plain and quoted forms of a separated name; a part accepted by jd.Lo is attached
		/// in brackets to the part before it. If jd.Lo accepts 0, a.0.b with '.' gives a[0].b and
		/// "a"[0]."b".
		/// </summary>
		public static void T(string name, OFj plain, OFj quoted, char separator)
		{
			string[]    parts = jd.IN(name, separator);
			int         i = 0;
			while (i < parts.Length)
			{
				string  part = parts[i];
				plain.WW(part);
				quoted.WW("\"").WW(part).WW("\"");
				bool    skip = i + 1 >= parts.Length || !jd.Lo(parts[i + 1]);
				if (!skip)
				{
					plain.WW("[").WW(parts[i + 1]).WW("]");
					quoted.WW("[").WW(parts[i + 1]).WW("]");
					i++;
				}
				skip = i >= parts.Length - 1;
				if (!skip)
				{
					plain.WW(separator);
					quoted.WW(separator);
				}
				i++;
			}
		}

		private void AddProjection(string name)
		{
			LAP     column;
			// "*" becomes a gtR node; any other name becomes an LPF.
			bool    skip = !name.Equals("*");
			if (!skip)
			{
				column = new gtR();
			}
			else
			{
				column = new LPF(name);
			}
			projection.Add(column);
		}

		public Oky B()
		{
			Oky result = columnMap;
			return result;
		}

		public Lyk<LAP> n(bool sort)
		{
			string[] names;
			Oky byName;
			// Sorting goes through a name-keyed map, so entries sharing a name all come back as
			// the last one stored under it.
			bool skip = !sort;
			if (!skip)
			{
				names = new string[projection.a()];
				byName = new Oky();
				for (int i = 0; i < projection.a(); i++)
				{
					names[i] = projection.d(i).P();
					byName.T(names[i], projection.d(i));
				}
				jd.wP(names);
				projection.Clear();
				foreach (string name in names)
				{
					projection.Add((LAP) byName.l(name));
				}
			}
			Lyk<LAP> result = projection;
			return result;
		}

		internal sealed class ColumnPath
		{
			private readonly string     name;
			private readonly string     relativePath;
			private readonly string     leaf;
			private readonly string     fullPath;
			private readonly string     apiName;
			private readonly char       separator;


			public string RelativePath()
			{
				string result = relativePath;
				return result;
			}

			public string Leaf()
			{
				string result = leaf;
				return result;
			}

			public string ApiName()
			{
				string result = apiName;
				return result;
			}

			public string FullPath()
			{
				string result = fullPath;
				return result;
			}

			/// <summary>
			/// Cuts apiName with OFI.g at root.Length + 2, the 2 matching the two quotes T adds
			/// around the first part.
			/// </summary>
			public string QuotedRoot()
			{
				string root = jd.IN(name, separator)[0];
				string result = OFI.g(apiName, 0, root.Length + 2);
				return result;
			}

			public ColumnPath(string name, string relativePath, string leaf, string fullPath, string apiName, char separator)
			{
				this.name = name;
				this.relativePath = relativePath;
				this.leaf = leaf;
				this.fullPath = fullPath;
				this.apiName = apiName;
				this.separator = separator;
			}
		}
	}
}
