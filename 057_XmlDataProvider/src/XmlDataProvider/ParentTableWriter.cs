/*
 * Extends the lNK writer to add id and parent-id key columns to written nodes and to drop subtrees
 * listed in a parent key index. The setters fix mode, names and separator. se resets the per-batch
 * key list and turns PARENTTABLES naming off outside FLATTENEDDOCUMENTS mode. While skipDepth is
 * positive, eb and eX pass nothing to the base, and exceptions are stored in k. so passes the
 * current node D or its children to sv. sv registers key columns before the base writes each node.
 * b filters rows and pf renames values on their way to the base.
 */
using System;



namespace XmlDataProvider
{
	internal class ParentTableWriter : lNK
	{
		/// <summary>
		/// When false, sv registers no key columns.
		/// </summary>
		private bool keyEnabled = true;
		private string idColumnName = "_id";
		/// <summary>
		/// 1 after SetParentTablesMode("PARENTTABLES"): column names are then prefixed with the
		/// node path taken relative to ParentPath.
		/// </summary>
		private int parentTablesMode = 0;
		private string nameSeparator = ":";
		private string rootName = null;
		private int outputMode = 0;
		/// <summary>
		/// Paths (parent path + '/' + element name) whose subtrees are skipped in RELATIONAL mode;
		/// null when none are set.
		/// </summary>
		private CountingMap<string, string> parentKeyIndex = null;
		/// <summary>
		/// Set when se receives an empty table list.
		/// </summary>
		private bool tablesCleared = false;
		/// <summary>
		/// Key column names registered in the current batch, without duplicates; se clears it.
		/// </summary>
		private ItemList2<string> writtenKeyNames = new ItemList2<string>();
		/// <summary>
		/// RELATIONAL parent key names, without duplicates; se does not clear this list.
		/// </summary>
		private ItemList2<string> parentKeyNames = new ItemList2<string>();
		/// <summary>
		/// Nesting count of skipped indexed elements.
		/// </summary>
		private int skipDepth = 0;
		/// <summary>
		/// Column prefix for the node sv is writing; it is reset to empty after every node.
		/// </summary>
		internal string CurrentPath = "";
		/// <summary>
		/// Path above the first node sv saw with PARENTTABLES naming. It is cleared when a node's
		/// H() or that node's H() is null.
		/// </summary>
		internal string ParentPath = null;
		
		public ParentTableWriter(IExecutionContext context) : base(context)
		{
		}
		
		public override void se(ItemList2<string> tables)
		{
			base.se(tables);
			// An empty table list also clears v.
			if (tables.Ue() == 0)
			{
				((AggregateMode)this).v.Clear();
				this.tablesCleared = true;
			}
			this.writtenKeyNames.Clear();
			// PARENTTABLES naming carries over between batches only in FLATTENEDDOCUMENTS mode.
			if (this.outputMode != 1)
			{
				this.parentTablesMode = 0;
			}
		}
		
		public override void rQ()
		{
			// With dtn set, D first moves to its H() node when there is one; so(true) then runs
			// its write step unconditionally.
			if (this.dtn && this.s.j() && base.D.H() != null)
			{
				base.D = base.D.H();
			}
			this.so(true);
			// In RELATIONAL mode, an extra row is built when x is 0 after the flush, s.w() is
			// false and s.x() has entries. The row holds s.x() and an ItemList sized to its count,
			// and goes to dts if set, else through dtq.CJ().
			if (this.outputMode == 2 && base.x == 0 && !this.s.w() && this.s.x().T() > 0) 
			{
				IRequestParameters row = this.dtq.Co();
				row.CQ(true);
				row.Cl(new ItemList(this.s.x().T()));
				row.Cp(this.s.x());
				if (this.dts == null)
				{
					this.dtq.CJ();
				}
				else
				{
					this.dts.Jk(this.dtq);
				}
			}
			base.rQ();
		}
		
		public ItemList2<string> GetWrittenKeyNames()
		{
			return this.writtenKeyNames;
		}
		
		public ItemList2<string> GetParentKeyNames()
		{
			return this.parentKeyNames;
		}
		
		public void SetKeyEnabled(bool enabled)
		{
			this.keyEnabled = enabled;
		}
		
		public void SetIdColumnName(string name)
		{
			if (StringHelper.LJ(name))
			{
				return;
			}
			this.idColumnName = name;
		}
		
		public void SetParentTablesMode(string mode)
		{
			mode = mode.ToUpper();
			// Only "PARENTTABLES", in any case, turns the naming on.
			if (mode.Equals("PARENTTABLES"))
			{
				this.parentTablesMode = 1;
			}
			else
			{
				this.parentTablesMode = 0;
			}
		}
		
		public void SetNameSeparator(string separator)
		{
			this.nameSeparator = separator;
		}
		
		public void SetRootName(string path)
		{
			if (StringHelper.LJ(path))
			{
				return;
			}
			string cleanPath = PathHelper.T(path, true);
			// rootName is derived from the cleaned path at the index after its last '/'.
			this.rootName = PathComparer.P(cleanPath, cleanPath.LastIndexOf('/') + 1);
		}
		
		public void SetOutputMode(string mode)
		{
			mode = mode.ToUpper();
			if (mode.Equals("RELATIONAL"))
			{
				this.outputMode = 2;
			}
			else if (mode.Equals("FLATTENEDDOCUMENTS"))
			{
				this.outputMode = 1;
			}
			else
			{
				this.outputMode = 0;
			}
		}
		
		public void SetParentKeyIndex(CountingMap<string, string> index)
		{
			// An empty index is stored as null, so eb skips the lookup entirely.
			if (index == null || index.M() == 0)
			{
				this.parentKeyIndex = null;
			}
			else
			{
				this.parentKeyIndex = index;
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
				// A prefix such as "ns:" is cut from the element name before looking up s.H() +
				// '/' + name. For example, "ns:Item" under "/doc" is looked up as "/doc/Item". A
				// match raises skipDepth.
				if (this.parentKeyIndex != null && this.outputMode == 2 && this.s.j())
				{
					// Has child, remove if has prefix.
					if (elementName.IndexOf(':') > 0)
					{
						this.dtv = PathComparer.P(elementName, elementName.IndexOf(':') + 1);
					}
					else
					{
						this.dtv = elementName;
					}
					if (this.parentKeyIndex.ContainsKey(this.s.H() + '/' + this.dtv))
					{
						this.skipDepth++;
					}
				}
				// Every element inside a skipped subtree is dropped, indexed or not.
				if (this.skipDepth > 0)
				{
					return;
				}
				base.eb(namespaceUri, elementName, localName, isEmpty);
			}
			catch (Exception ex)
			{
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
				// The end tag is matched the same way; only an indexed one lowers skipDepth. dtj
				// is cleared and Q.y(0) runs, so the base never sees the end.
				if (this.skipDepth > 0)
				{
					// Has child, remove if has prefix.
					if (elementName.IndexOf(':') > 0)
					{
						this.dtv = PathComparer.P(elementName, elementName.IndexOf(':') + 1);
					}
					else
					{
						this.dtv = elementName;
					}
					if (this.parentKeyIndex.ContainsKey(this.s.H() + '/' + this.dtv))
					{
						this.skipDepth--;
					}
					this.dtj = false;
					((AggregateMode)this).Q.y(0);
					return;
				}
				base.eX(namespaceUri, elementName, localName, isEmpty);
			}
			catch (Exception ex)
			{
				this.k = ex;
			}
		}
		
		protected internal override void so(bool force)
		{
			// Runs when forced, or when D has no H() node, D.x() holds and T() has at least m
			// entries. With RELATIONAL keys on and a non-empty D.w() on a D without x(), D itself
			// goes to sv. Otherwise each child in T() goes to sv when x() holds. D.R() follows in
			// both cases.
			if (force || (base.D.H() == null && base.D.x() && base.D.T().H() >= this.m))
			{
				base.x = 0;
				if ((this.outputMode == 2) && this.keyEnabled && !base.D.x() && !StringHelper.LJ(base.D.w()))
				{
					this.sv(base.D);
				}
				else if (base.D.x())
				{
					ObservableList<lNw> children = base.D.T();
					for (int index = 0; index < children.H(); index++)
					{
						this.sv(children.P(index));
					}
				}
				base.D.R();
			}
		}
		
		protected internal override void sv(lNw node)
		{
			if (this.parentTablesMode == 1)
			{
				// ParentPath is taken from the first node as everything before its last '/', or ""
				// for a top-level path. For example, "/doc/item" gives "/doc" and CurrentPath
				// "item", and "/a" gives "" and "a".
				if (this.ParentPath == null)
				{
					int slash = node.w().LastIndexOf('/');
					if (slash > 0)
					{
						this.ParentPath = node.w().Substring(0, slash);
					}
					else
					{
						this.ParentPath = "";
					}
				}
				this.CurrentPath = node.w().Substring(this.ParentPath.Length + 1);
				// With D set, a name equal to PathHelper.l becomes the parent's last segment, and
				// a trailing '/' + PathHelper.l is trimmed.
				if (((AggregateMode)this).D)
				{
					if (this.CurrentPath.Equals(PathHelper.l))
					{
						this.CurrentPath = PathComparer.P(this.ParentPath, this.ParentPath.LastIndexOf('/') + 1);
					}
					else if (this.CurrentPath.EndsWith('/' + PathHelper.l))
					{
						this.CurrentPath = PathComparer.P(this.CurrentPath, 0, this.CurrentPath.Length - 2);
					}
				}
				if (this.CurrentPath.Length == 0)
				{
					this.CurrentPath = "xml";
				}
				// Slashes become the separator and one more is appended, e.g. "item/sub" with ":"
				// gives "item:sub:"; an empty path uses "xml".
				this.CurrentPath = StringHelper.lR(this.CurrentPath, "/", this.nameSeparator) + this.nameSeparator;
			}
			if (this.keyEnabled)
			{
				if (this.outputMode == 2)
				{
					// A parent key named rootName + id column, e.g. "b_id", is added when rootName
					// is set, then the row key named by the id column; both are registered with a
					// null value.
					if (!StringHelper.LJ(this.rootName))
					{
						string parentKey = this.rootName + this.idColumnName;
						this.s.H(node.w() + '/' + parentKey, parentKey, (string) null);
						if (!this.parentKeyNames.Contains(parentKey))
						{
							this.parentKeyNames.Add(parentKey);
						}
					}
					this.s.H(node.w() + '/' + this.idColumnName, this.idColumnName, (string) null);
					// There will be some dupes to protect against.
					if (!this.writtenKeyNames.Contains(this.idColumnName))
					{
						this.writtenKeyNames.Add(this.idColumnName);
					}
				}
				else if (this.outputMode == 1)
				{
					// The key is prefixed by CurrentPath under PARENTTABLES naming. Otherwise it
					// takes GetTableName plus the separator, e.g. "/doc/item" gives "item:_id".
					string keyName;
					if (this.parentTablesMode == 1)
					{
						keyName = this.CurrentPath + this.idColumnName;
					}
					else
					{
						keyName = this.GetTableName(node.w()) + this.nameSeparator + this.idColumnName;
					}
					this.s.H(node.w() + '/' + this.idColumnName, keyName, (string) null);
					// There will be some dupes to protect against.
					if (!this.writtenKeyNames.Contains(keyName))
					{
						this.writtenKeyNames.Add(keyName);
					}
				}
			}
			// Keys are registered before the base writes the node, and CurrentPath is cleared
			// afterward so it doesn't carry into the next node.
			base.sv(node);
			if (node.H() == null || node.H().H() == null)
			{
				this.ParentPath = null;
			}
			this.CurrentPath = "";
		}
		
		protected internal override void b(string name, lqZ item, CountingMap<string, int> firstIndexes, CountingMap<string, int> secondIndexes, CountingMap<string, ValueJoiner> joiners, int level)
		{
			// A row is not added when its firstIndexes entry (-1 if missing) equals lNw.dst and
			// its key is in v.
			if (this.outputMode == 2)
			{
				int index = (firstIndexes.ContainsKey(item.T())) ? firstIndexes.T(item.T()) : -1;
				if (index == lNw.dst && ((AggregateMode)this).v.Contains(item.T()))
				{
					return; // don't add this row
				}
			}
			base.b(name, item, firstIndexes, secondIndexes, joiners, level);
		}
		
		protected internal override void pf(string path, string value)
		{
			// Under PARENTTABLES naming, values are recorded with CurrentPath as their prefix
			// instead of going to the base.
			if (this.parentTablesMode == 1)
			{
				this.s.w(path, this.CurrentPath, (string) null, value);
			}
			else
			{
				base.pf(path, value);
			}
		}
		
		/// <summary>
		/// Returns the last path segment, or the one before it when D is set and the last is
		/// PathHelper.l; an empty result becomes "xml".
		/// </summary>
		private string GetTableName(string path)
		{
			int slash = path.LastIndexOf('/');
			string name = PathComparer.P(path, slash + 1);
			if (((AggregateMode)this).D && name.Equals(PathHelper.l))
			{
				path = PathComparer.P(path, 0, slash);
				slash = path.LastIndexOf('/');
				name = PathComparer.P(path, slash + 1);
			}
			if (StringHelper.LJ(name))
			{
				return "xml";
			}
			return name;
		}
	}
	
}
