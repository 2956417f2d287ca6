/*
 * Adds generated id attributes to rows written by the lNu base, with a form that depends on the
 * output mode. Exceptions from the base event handlers are stored in k instead of being thrown. In
 * eb, each element start goes to the base first. In RELATIONAL mode (2), counters[0] then counts
 * root elements and counters[1] numbers rows. In FLATTENEDDOCUMENTS mode (1), each distinct table
 * path gets its own slot in tableIndexes, counters and tableNames, with its own numbering.
 * CreateSnapshot and RestoreSnapshot carry that state across partial batches, so numbering
 * continues. Once k is set, Jo, eb and eX ignore all further events.
 */
using System;


namespace XmlDataProvider
{
	internal class KeyedTableWriter : lNu
	{
		public KeyedTableWriter(IExecutionContext context) : base(context)
		{
		}
		
		public override void se(ItemList2<string> tables)
		{
			base.se(tables);
		}
		
		/// <summary>
		/// When false, eb adds no ids, CreateSnapshot returns null and RestoreSnapshot does
		/// nothing.
		/// </summary>
		private bool outputEnabled = true;
		
		public void SetOutputEnabled(bool enabled)
		{
			this.outputEnabled = enabled;
		}
		
		/// <summary>
		/// Name used for every id attribute; SetIdColumnName keeps "_id" when LJ(name) holds.
		/// </summary>
		private string idColumnName = "_id";
		
		public void SetIdColumnName(string name)
		{
			if (StringHelper.LJ(name))
			{
				return;
			}
			this.idColumnName = name;
		}
		
		private string rootPath = "";
		
		public void SetRootPath(string path)
		{
			if (StringHelper.LJ(path))
			{
				return;
			}
			// eb compares rootPath with G's text to count root elements. rootName is derived from
			// rootPath at the index after its last '/' and names the RELATIONAL parent id.
			this.rootPath = PathHelper.T(path, true);
			this.rootName = PathComparer.P(this.rootPath, this.rootPath.LastIndexOf('/') + 1);
		}
		
		private string rootName = null;
		
		/// <summary>
		/// 0 = document, 1 = FLATTENEDDOCUMENTS, 2 = RELATIONAL; SetOutputMode maps any other text
		/// to 0.
		/// </summary>
		private int outputMode = 0;
		
		public void SetOutputMode(string mode)
		{
			mode = mode.ToUpper();
			if (mode.ToUpper().Equals("RELATIONAL"))
			{
				this.outputMode = 2;
			}
			else if (mode.ToUpper().Equals("FLATTENEDDOCUMENTS"))
			{
				this.outputMode = 1;
			}
			else
			{
				this.outputMode = 0;
			}
		}
		
		private string nameSeparator = ":";
		
		public void SetNameSeparator(string separator)
		{
			this.nameSeparator = separator;
		}
		
		/// <summary>
		/// Row counters indexed by table slot. In RELATIONAL mode, slot 0 counts root elements and
		/// slot 1 numbers rows. GrowArrays doubles the array from its 12 starting slots.
		/// </summary>
		private int[] counters = new int[12]; // pos 0 is always root.
		
		/// <summary>
		/// Id attribute name per FLATTENEDDOCUMENTS slot: last path segment + separator + id
		/// column, e.g. "item:_id".
		/// </summary>
		private string[] tableNames = new string[12]; // pos 0 is always root.
		
		/// <summary>
		/// Table path to slot; the M() value is taken as the slot of each new path.
		/// </summary>
		private CountingMap<string, int> tableIndexes = new CountingMap<string, int>();
		
		/// <summary>
		/// Returns counters alone in RELATIONAL mode, and counters plus table names and slots in
		/// FLATTENEDDOCUMENTS mode. It returns null in document mode or when output is off.
		/// </summary>
		public ResultState CreateSnapshot()
		{
			// Since we'll want to restore the references to the
			// correct 'current table' that were used when doing
			// the previous partial batch...
			if (!this.outputEnabled)
			{
				return null;
			}
			if (this.outputMode == 2)
			{
				return new ResultState(this.counters, null, null);
			}
			else if (this.outputMode == 1)
			{
				return new ResultState(this.counters, this.tableNames, this.tableIndexes);
			}
			else
			{
				return null;
			}
		}
		
		/// <summary>
		/// Needs a non-null snapshot in modes 1 and 2, taken while outputMode and outputEnabled had
		/// their current values.
		/// </summary>
		public void RestoreSnapshot(ResultState snapshot)
		{
			if (!this.outputEnabled)
			{
				return;
			}
			if (this.outputMode == 2)
			{
				this.counters = snapshot.C;
			}
			else if (this.outputMode == 1)
			{
				this.counters = snapshot.C;
				this.tableNames = snapshot.j;
				this.tableIndexes = snapshot.S;
			}
		}
		
		/// <summary>
		/// Text events are dropped once k is set; a failure in the base is stored in k for the
		/// caller rather than thrown.
		/// </summary>
		public override void Jo(string text)
		{
			if (this.k != null)
			{
				return;
			}
			try
			{
				base.Jo(text);
			}
			catch (Exception ex)
			{
				this.k = ex;
			}
		}
		
		public override void eb(string namespaceUri, string elementName, string localName, bool isEmpty)
		{
			if (this.k != null)
			{
				return;
			}
			try
			{
				base.eb(namespaceUri, elementName, localName, isEmpty);
				// When s.j() is false, the only work is counting into counters[0] each RELATIONAL
				// element whose G text equals rootPath; no id is added.
				if (!this.s.j())
				{
					if (this.outputMode == 2 && this.G.ToString().Equals(this.rootPath))
					{
						this.counters[0]++;
					}
					return;
				}
				if (this.outputEnabled)
				{
					string idPath;
					int tableIndex;
					// Since the path nodes are incrementing for every batch, we're
					// going to hash what our 'current table' is, and reference
					// it from there. tableIndexes is a hash of the paths used and what pos they're
					// assigned to.
					if (this.dtn && this.counters[0] <= 0)
					{
						if (this.outputMode == 1) 
						{
							// flattened mode.  Identify which table.
							if (!this.tableIndexes.ContainsKey(this.s.H()))
							{
								// New table, assign it.
								this.tableIndexes.rD(this.s.H(), 0);
								this.tableNames[0] = ("xml" + this.nameSeparator + this.idColumnName);
							}
							this.counters[0] = 1;
						}
						else 
						{
							this.counters[0] = 1;
						}
						idPath = "/" + this.idColumnName;
						if (this.dte.ContainsKey(idPath)) 
						{
							this.s.H(idPath, (string) this.dte.H(idPath), "1");
						}
						else 
						{
							this.s.H(idPath, ("xml" + this.nameSeparator + this.idColumnName), "1");
						}
					}
					else if (this.outputMode == 2)
					{
						// Applies only when J.L() equals the length of s.H(). The element gets a
						// parent id set to counters[0] when rootName is set, and a row id set to
						// counters[1] after incrementing. For example, two roots seen and the
						// third row give parent 2 and row 3.
						if (this.s.j() && (this.J.L() == this.s.H().Length))
						{
							string currentPath = this.J.ToString();
							// Set the ParentRowId attribute.
							if (!StringHelper.LJ(this.rootName))
							{
								// rootName and id column join with no separator, e.g. "b" and
								// "_id" give "b_id"; a name mapped in dte for this path takes
								// precedence.
								string parentIdPath = currentPath + '/' + this.rootName + this.idColumnName;
								if (this.dte.ContainsKey(parentIdPath)) 
								{
									this.s.H(parentIdPath, (string) this.dte.H(parentIdPath), StringHelper.LD(this.counters[0]));
								}
								else 
								{
									this.s.H(parentIdPath, this.rootName + this.idColumnName, StringHelper.LD(this.counters[0]));
								}
							}
							// Set the RowId attribute.
							this.counters[1]++;
							idPath = currentPath + '/' + this.idColumnName;
							if (this.dte.ContainsKey(idPath)) 
							{
								this.s.H(idPath, (string) this.dte.H(idPath), StringHelper.LD(this.counters[1]));
							}
							else 
							{
								this.s.H(idPath, this.idColumnName, StringHelper.LD(this.counters[1]));
							}
						}
					}
					else if (this.outputMode == 1 && (this.J.L() == this.s.H().Length))
					{
						// A new path takes the next slot, growing the arrays when that slot
						// reaches their length, and its counter starts at 0. Its name comes from
						// the last segment, e.g. "/doc/item" gives "item:_id".
						if (!this.tableIndexes.ContainsKey(this.s.H()))
						{
							// New table, assign it.
							tableIndex = this.tableIndexes.M();
							this.tableIndexes.rD(this.s.H(), tableIndex);
							if (tableIndex >= this.counters.Length)
							{
								this.GrowArrays();
							}
							this.counters[tableIndex] = 0;
							this.tableNames[tableIndex] = this.s.H().Substring(this.s.H().LastIndexOf('/') + 1) + this.nameSeparator + this.idColumnName;
						}
						else
						{
							// get index
							tableIndex = this.tableIndexes.T(this.s.H());
						}
						// Numbering is per table, so the first row of each new table gets id 1.
						this.counters[tableIndex]++;
						idPath = this.J.ToString() + '/' + this.idColumnName;
						if (this.dte.ContainsKey(idPath)) 
						{
							this.s.H(idPath, (string) this.dte.H(idPath), StringHelper.LD(this.counters[tableIndex]));
						}
						else 
						{
							this.s.H(idPath, this.tableNames[tableIndex], StringHelper.LD(this.counters[tableIndex]));
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure in the id logic is kept in k; later events are then ignored.
				this.k = ex;
			}
		}
		
		public override void eX(string namespaceUri, string elementName, string localName, bool isEmpty)
		{
			if (this.k != null)
			{
				return;
			}
			try
			{
				base.eX(namespaceUri, elementName, localName, isEmpty);
			}
			catch (Exception ex)
			{
				this.k = ex;
			}
		}
		
		/// <summary>
		/// Doubles both arrays, e.g. 12 to 24. Entries below tableIndexes.M() - 1 are copied, and
		/// the new slot is filled by eb after this returns.
		/// </summary>
		private void GrowArrays()
		{
			int size = this.counters.Length * 2;
			int[] newCounters = new int[size];
			string[] newTableNames = new string[size];
			for (int index = 0; index < this.tableIndexes.M() - 1; index++)
			{
				newCounters[index] = this.counters[index];
				newTableNames[index] = this.tableNames[index];
			}
			this.counters = newCounters;
			this.tableNames = newTableNames;
		}
		
		/// <summary>
		/// Finds path's index in s.x() and returns the name at that index in s.E(), taking element
		/// 0 when the entry is an ItemList. It returns null when the path is unknown, the list is
		/// empty or the index is out of range.
		/// </summary>
		public string ResolveTableName(string path)
		{
			if (this.s.x().ContainsKey(path))
			{
				ItemList values = this.s.E();
				if (values.K() > 0)
				{
					int index = (int) this.s.x().H(path);
					if (index < values.K())
					{
						if (values.T(index) is ItemList)
						{
							return (string) ((ItemList) values.T(index)).T(0);
						}
						else
						{
							return (string) values.T(index);
						}
					}
				}
			}
			return null;
		}
	}
}
