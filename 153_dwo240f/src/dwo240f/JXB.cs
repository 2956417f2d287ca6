using System;
using System.Collections;
using MelmeTro;
using System.Collections.Generic;

namespace dwo240f {
	/// <summary>
	/// Header transform: the first row seen builds the column-name index, and each later row is
	/// only given that index.
	/// </summary>
	internal class JXB : JXM {
		///<summary>
		/// Should columns past the header be given generated names?
		/// </summary>
		protected internal bool s;
		
		///<summary>
		/// Is a Header needed?
		/// </summary>
		private bool hasHeader;
		
		///<summary>
		/// Is a Dummy Item need to be pushed?
		/// </summary>
		private bool pushDummy;
		
		///<summary>
		/// Is this an empty data set?
		/// </summary>
		private bool isEmpty;
		
		///<summary>
		/// The Header Idx of the attributes.
		/// </summary>
		private JAC keyIndex;
		
		///<summary>
		/// The Header Idx of the attributes ignoring case.
		/// </summary>
		private JAC nameCounts;
		
		///<summary>
		/// Should case be respected
		/// </summary>
		private bool respectCase;
		
		///<summary>
		/// Get the header input.
		/// </summary>
		public override void TO(MelmeTro.RSBContext context) {
			hasHeader = LA.LS(context.GetInput("header"), false);
			pushDummy = LA.LS(context.GetInput("transform:pushdummy"), false);
			keyIndex = new JAC();
			nameCounts = new JAC();
			s = false;
			respectCase = LA.LS(context.GetInput("transform:respectcase"), false);
		}
		
		///<summary>
		/// Build the key index from the header row.
		/// </summary>
		public override void Tq(RSBItem item) {
			// An empty index marks the header row. Slot 0 always goes to "rows@next", so real
			// columns begin at ordinal 1.
			if(keyIndex.Q() == 0) {
				// The set counts as empty until a second row arrives, and that second row clears
				// the flag.
				this.isEmpty = true;
				int idx = 0;
				keyIndex.j("rows@next", idx++);
				IEnumerator valsIt = item.GetValues().GetEnumerator();
				while(valsIt.MoveNext())
				{
					object val = valsIt.Current;
					// String cells are passed through LA.sv and then LA.se before the emptiness
					// test, so a cell the helpers reduce to "" counts as blank.
					if((val != null)&&(val is string))
					{
						val = LA.se(LA.sv((string)val));
					}
					// A null or empty header cell takes the name from n(idx). The default n
					// returns "", so put stores "" and numbers any later blanks as "1", "2", and
					// so on.
					if((val == null)||((val is string)&&(((string)val).Length == 0)))
					{
						put(n(idx), idx++);
						continue;
					}
					// A JAL cell spreads across one ordinal per element, so a single cell can name
					// several columns.
					if(val is JAL)
					{
						IEnumerator atrIt = ((JAL)val).GetEnumerator();
						while(atrIt.MoveNext())
						{
							String atr = (String)atrIt.Current;
							put(atr, idx++);
						}
					} else {
						put((string)val, idx++);
					}
				}
			} else {
				this.isEmpty = false;
				// Once a data row exists, the placeholder row from TE is no longer pushed.
				pushDummy = false;
			}
			// Only runs when s is set, and names rows wider than the header by ordinal. The
			// default S returns null, which would fail in put on ToLower.
			if(((keyIndex.Q() <= item.GetValues().Count)&&(s)))
			{
				for(int i = keyIndex.Q();i <= item.GetValues().Count;i++)
				{
					put(this.S(i), i);
				}
			}
			// Every row, header included, shares this single index instance.
			item.SetKeyIndex((Hashtable)keyIndex);
		}
		
		///<summary>
		/// Get the name of a column that doesn't have one.
		/// override to provide different behavior.
		/// </summary>
		protected internal virtual string S(int index) {
			string name = null;
			return name;
		}
		
		/// <summary>
		/// Duplicate names are counted case-insensitively. With "Name" then "name", the second
		/// becomes "name1" and the third "name2"; the numbered name is also recorded so a later
		/// literal "name1" gets renamed.
		/// </summary>
		private void put(string name, int index) {
			if (!respectCase) {
				// Unless case is respected, stored names are lowercased as well.
				name = name.ToLower();
			}
			if(nameCounts.ContainsKey(name.ToLower())) {
				int count = (int)nameCounts.S(name.ToLower());
				string to_put = numberedName(name, count);
				keyIndex.j(to_put, index);
				nameCounts.j(name.ToLower(), count + 1);
				nameCounts.j(to_put.ToLower(), count + 1);
			} else {
				keyIndex.j(name, index);
				nameCounts.j(name.ToLower(), 1);
			}
		}
		
		private string numberedName(String name, int count) {
			string numbered = name + count;
			return numbered;
		}
		
		///<summary>
		/// Get the name of a column that doesn't have one.
		/// override to provide different behavior.
		/// </summary>
		protected internal virtual string n(int index) {
			string name = "";
			return name;
		}
		
		///<summary>
		/// There is more only when a header is expected.
		/// </summary>
		public override bool fT() {
			bool more = hasHeader;
			return more;
		}
		
		///<summary>
		/// Is this an empty data set?
		/// </summary>
		public override bool fI() {
			bool empty = isEmpty;
			return empty;
		}
		
		///<summary>
		/// Is this an empty data set?
		/// </summary>
		public override bool ff() {
			bool empty = isEmpty;
			return empty;
		}
		
		///<summary>
		/// Prepend a blank column if needed.
		/// </summary>
		public override void TE(RSBContext context) {
			// Only when the header arrived with no data rows: emits one row of "a" values, one per
			// indexed column, counting the rows@next slot.
			if(pushDummy) {
				JAL cols = new JAL();
				for(int i = 0;i < keyIndex.Count;i++)
				{
					cols.Add("a");
				}
				context.GetOutputItem().SetValues((ArrayList)cols);
			}
		}
	}
    /// <summary>
    /// Converts values in columns whose schema has "iscurrency" set, using LA.jQ, and leaves blank
    /// values alone.
    /// </summary>
    internal class JXN : JXM
    {
        private gEA<string> attrs = new gEA<string>();
        private string tableName;
        public override void TO(MelmeTro.RSBContext context)
        {
            this.tableName = context.GetInput("tablename");
            DDW[] schema = IO.U(context, this.tableName);
            for (int i = 0; i < schema.Length; ++i)
            {
                DDW col = schema[i];
                if (LA.LS(col.ML("iscurrency"), false))
                {
                    this.attrs.Add(col.U());
                }
            }
        }
        public override void Tq(MelmeTro.RSBItem item)
        {
            JAf<string> it = this.attrs.H();
            try
            {
                while (it.MoveNext())
                {
                    string attr = it.Current;
                    string val = item.GetAttr(attr);
                    if (!LA.Gh(val))
                    {
                        item.SetAttr(attr, LA.jQ(item.GetAttr(attr)));
                    }
                }
            }
            finally
            {
                if (it != null)
                {
                    ((IDisposable)it).Dispose();
                }
            }
        }
    }
	}
