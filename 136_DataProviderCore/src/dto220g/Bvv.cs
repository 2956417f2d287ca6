/*
 * Holds column definitions and cached rows for a result set. Each added column gets an ordinal,
 * recorded in indexMap under both its exact and its lower-cased name and in lowerCaseIndexMap
 * under the lower-cased name; the Bda itself goes into columnList. Rows added from raw values are
 * wrapped with the current lowerCaseIndexMap, so rows added before any column get a null map.
 * resetMetaData clears the rows together with the column indexes.
 */
using System;

namespace dto220g
{
	internal class Bvv
	{
		private BPC dbMetaData;
		private Of columnList;
		private BSa<aOX> rows;
		private ajI lowerCaseIndexMap;
		/// <summary>
		/// Holds two keys per column, exact and lower-cased, both mapping to the same ordinal; it
		/// drives the duplicate checks and indexOf.
		/// </summary>
		private aIq<string, int> indexMap;
		public Bvv(BPC dmd, BSa<Bda> dsColumns)
		{
			this.dbMetaData = dmd;
			this.indexMap = new aIq<string, int>();
			this.rows = new BSa<aOX>();
			if (dsColumns != null)
			{
				var iter = dsColumns.U();
				try
				{
					while (iter.MoveNext())
					{
						Bda column = iter.Current;
						// Columns whose names clash with earlier ones are skipped, since add
						// returns false for them.
						add(column);
					}
				}
				finally
				{
					if (iter != null)
					{
						((System.IDisposable)iter).Dispose();
					}
				}
			}
		}

		public int size()
		{
			// Zero until the first add creates lowerCaseIndexMap.
			int result = this.lowerCaseIndexMap == null ? 0 : this.lowerCaseIndexMap.Q();
			return result;
		}

		public bool add(Bda attribute)
		{
			string name = attribute.M();
			// Duplicates are rejected regardless of case. After adding Name, indexMap holds Name
			// and name, so NAME fails on its lowered form and name fails on its exact form.
			if (this.indexMap.ContainsKey(name))
			{
				return false;
			}
			string loweredName = name.ToLower();
			if (this.indexMap.ContainsKey(loweredName))
			{
				return false;
			}
			// The first column gets ordinal 0. The same ordinal goes into indexMap under both
			// names and into lowerCaseIndexMap.
			int ordinal = this.columnList == null ? 0 : this.columnList.V();
			this.indexMap.BT(name, ordinal);
			this.indexMap.BT(loweredName, ordinal);
			if (this.lowerCaseIndexMap == null)
			{
				this.lowerCaseIndexMap = new ajI();
			}
			if (this.columnList == null)
			{
				this.columnList = new Of();
			}
			this.lowerCaseIndexMap.L(loweredName, ordinal);
			this.columnList.E(attribute);
			this.columnList.o();
			return true;
		}

		public bool add(BGY column)
		{
			string name = column.D();
			if (this.indexMap.ContainsKey(name))
			{
				return false;
			}
			string loweredName = name.ToLower();
			if (this.indexMap.ContainsKey(loweredName))
			{
				return false;
			}
			int ordinal = this.columnList == null ? 0 : this.columnList.V();
			this.indexMap.BT(name, ordinal);
			this.indexMap.BT(loweredName, ordinal);
			if (this.lowerCaseIndexMap == null)
			{
				this.lowerCaseIndexMap = new ajI();
			}
			if (this.columnList == null)
			{
				this.columnList = new Of();
			}
			this.lowerCaseIndexMap.L(loweredName, ordinal);
			// The string from column.D() is used for both Bda arguments, as in add(string).
			this.columnList.E(new Bda(name, name));
			this.columnList.o();
			return true;
		}

		public bool add(string name)
		{
			if (this.indexMap.ContainsKey(name))
			{
				return false;
			}
			string loweredName = name.ToLower();
			if (this.indexMap.ContainsKey(loweredName))
			{
				return false;
			}
			int ordinal = this.columnList == null ? 0 : this.columnList.V();
			this.indexMap.BT(name, ordinal);
			this.indexMap.BT(loweredName, ordinal);
			if (this.lowerCaseIndexMap == null)
			{
				this.lowerCaseIndexMap = new ajI();
			}
			if (this.columnList == null)
			{
				this.columnList = new Of();
			}
			this.lowerCaseIndexMap.L(loweredName, ordinal);
			this.columnList.E(new Bda(name, name));
			this.columnList.o();
			return true;
		}

		public int indexOf(string name)
		{
			// Tries an exact match first, then the lower-cased form. Example: with Name added,
			// indexOf('NAME') finds name and returns its ordinal, while an unknown name gives -1.
			if (this.indexMap.ContainsKey(name))
			{
				return indexMap.t(name);
			}
			string loweredName = name.ToLower();
			if (this.indexMap.ContainsKey(loweredName))
			{
				return indexMap.t(loweredName);
			}
			return -1;
		}

		public ajI getLowerCaseIndexMap()
		{
			ajI result = this.lowerCaseIndexMap;
			return result;
		}

		public BPC host()
		{
			BPC result = this.dbMetaData;
			return result;
		}

		public Bda[] getColumns()
		{
			BSa<Bda> dsColumns = new BSa<Bda>();
			// Declared columns win. Only when there are none does it fall back to the strings from
			// rows.Ov(0).Hl(); with neither columns nor rows, the list stays empty.
			if (this.columnList != null)
			{
				return this.columnList.X();
			}
			else if (this.rows.Ka() > 0)
			{
				string[] colNames = this.rows.Ov(0).Hl();
				var names = colNames;
				int i = 0;
				while (i < names.Length)
				{
					string prop = names[i];
					Bda column = new Bda(prop, prop);
					dsColumns.Add(column);
					i++;
				}
			}
			return dsColumns.U(typeof(Bda));
		}

		public BSa<aOX> getRows()
		{
			// Returns a new list holding the same row objects, so adding or removing rows through
			// it leaves the internal list unchanged.
			BSa<aOX> rows = new BSa<aOX>();
			var e = this.rows.U();
			try
			{
				while (e.MoveNext())
				{
					aOX row = e.Current;
					rows.Add(row);
				}
			}
			finally
			{
				if (e != null)
				{
					((System.IDisposable)e).Dispose();
				}
			}
			return rows;
		}

		public void addRow(aOX row)
		{
			rows.Add(row);
		}

		public void addRow(ajB values)
		{
			// The row is built over the current lowerCaseIndexMap reference, which is null before
			// any column is added.
			aOX cachedRow = new aOZ(new afS("", new aOw(false, lowerCaseIndexMap, values, (ajB)null)), true);
			this.addRow(cachedRow);
		}

		public void clearRows()
		{
			rows.Clear();
		}

		public void resetMetaData(BSa<Bda> dsColumns)
		{
			// Rows are cleared first because existing rows reference the old lowerCaseIndexMap.
			// That map is dropped here, and the columns are then re-added as in the constructor.
			rows.Clear();
			indexMap = new aIq<string, int>();
			columnList = null;
			lowerCaseIndexMap = null;
			if (dsColumns != null)
			{
				var iter = dsColumns.U();
				try
				{
					while (iter.MoveNext())
					{
						Bda column = iter.Current;
						add(column);
					}
				}
				finally
				{
					if (iter != null)
					{
						((System.IDisposable)iter).Dispose();
					}
				}
			}
		}
	}
}
