/*
 * ItemList wraps ArrayList with named helpers, and EntryCollection extends it so each list change
 * is mirrored on a feed element, offsetting positions by the index of that element's first entry
 * child. AtomWriter keeps the feed and its EntryCollection, which Reset rebuilds together, plus
 * two MarkupParsers built with this writer. Its parse callbacks are passed on to the listener when
 * the user object given to the constructor implements IWriterListener, and are dropped otherwise.
 */
using System;
using System.Collections;

namespace DataProvider
{
	/// <summary>
	/// List of items with helper methods for access, insertion and removal.
	/// </summary>
        internal class ItemList : System.Collections.ArrayList
	{

                /// <summary>
                /// Constructor to create an empty DataProvider.ItemList
                /// </summary>
                public ItemList() : base() { }
                /// <summary>
                /// Constructor to create a DataProvider.ItemList from another collection
                /// </summary>
                /// <param name="c">Collection to initialize from</param>
                public ItemList(System.Collections.ICollection c) : base(c) { }
                /// <summary>
                /// Constructor to create a DataProvider.ItemList with an initial capacity
                /// </summary>
                /// <param name="v">Initial capacity of the list</param>
                public ItemList(int v) : base(v) { }

                internal int GetCount() { return base.Count; }
			
		/// <summary>
		/// Truncates or pads with nulls to reach newEnd items: with 3 items, Resize(1) removes two
		/// and Resize(5) appends two nulls.
		/// </summary>
		internal void Resize(int newEnd) 
		{ 
			if (newEnd < GetCount()) 
				RemoveRange(newEnd, GetCount() - newEnd); 
			else
				while (newEnd > GetCount())
					Add(null);
		}
			
                internal virtual void InsertItem(Object item, int index) { Insert(index, item); }
                internal virtual void AppendItem(Object item) { Add(item); }
                internal virtual void AppendAll(System.Collections.ICollection items) { AddRange(items); }
                /// <summary>
                /// Swaps the argument order and goes through the virtual InsertItem, so overrides
                /// of InsertItem also govern this call.
                /// </summary>
                internal virtual void InsertAt(int index, Object item) { InsertItem(item, index); }
		
                internal virtual void SetAt(Object item, int index) { this[index] = item; }

                internal bool IsEmpty() { return Count == 0; }
                internal Object GetAt(int ind) { return this[ind]; }
                internal Object ItemAt(int ind) { return this[ind]; }
			
                /// <summary>
                /// Returns false and leaves the list unchanged when the item is absent; only the
                /// first equal item is removed.
                /// </summary>
                internal virtual bool RemoveItem(Object item)
                {
                        int index = IndexOf(item);
                        bool rembool = (index != -1);
                        if (rembool)
                                RemoveAt(IndexOf(item));
                        return rembool;
                }
			
                internal virtual void RemoveAtIndex(int index)
                {
                        RemoveAt(index);
                }
			
		public override System.String ToString()
		{
			System.Text.StringBuilder a_buffer = new System.Text.StringBuilder();
			
			a_buffer.Append('[');
			for (int a_index = 0; a_index < Count; ++a_index)
			{
				if (a_index > 0)
					a_buffer.Append(", ");
				a_buffer.Append(this[a_index].ToString());
			}
			a_buffer.Append(']');
			
			return a_buffer.ToString();
		}
		
                /// <summary>
                /// Creates a shallow copy of this list
                /// </summary>
                /// <returns></returns>
                public override System.Object Clone()
                {
                        // Returns a plain ItemList holding the same item references, also when
                        // called on a derived list.
                        return new ItemList(this);
                }
		
	}

	internal sealed class EntryCollection : ItemList, System.ICloneable
	{
		internal ElementDefinition element = null;
		
		internal EntryCollection(ElementDefinition node)
		{
			element = node;
		}
		
		/// <summary>
		/// Returns the index of the first child whose bDG() is entry, or 0 when there is none, so
		/// collection positions map onto child positions after any leading non-entry children.
		/// </summary>
		private int findEntry()
		{
			int i = 0;
			int count = element.bDL();
			while (i < count)
			{
				if (element.xj(i).bDG().Equals("entry"))
					break;
				i++;
			}
			return (i == count)?0:i;
		}
		
		/// <summary>
		/// Example: with children title, id, entry, entry, findEntry gives 2, so Insert(1, e)
		/// places e's element at child 3 and e at list index 1.
		/// </summary>
		public override void  Insert(int index, object item)
		{
			int entryIndex = findEntry();
			
			element.B(((AtomEntry) item).GetElement(), entryIndex + index);
			
			base.Insert(index, item);
		}
		
		/// <summary>
		/// Appends the entry's element after all existing children, not at the entry offset used by
		/// Insert.
		/// </summary>
		public override int Add(object item)
		{			
			element.Y(((AtomEntry) item).GetElement());
			
			int retVal = base.Add(item);
			
			return retVal;
		}
		
		public override void  Clear()
		{
			while (element.o("entry") != null)
				element.H("entry");
			
			base.Clear();
		}
		
		/// <summary>
		/// The element is passed to T before the list is searched, whatever RemoveItem then
		/// returns.
		/// </summary>
		internal override bool RemoveItem(object entry)
		{
			element.T(((AtomEntry) entry).GetElement());
			
			bool recVal = base.RemoveItem(entry);
			
			return recVal;
		}
		
		/// <summary>
		/// Uses the same offset as Insert, so index counts from the first entry child.
		/// </summary>
		internal override void  RemoveAtIndex(int index)
		{
			int entryIndex = findEntry();
			
			element.F(entryIndex + index);
			
			base.RemoveAtIndex(index);
		}
		
		internal override void  InsertItem(object item, int index)
		{
			int entryIndex = findEntry();
			
			element.B(((AtomEntry) item).GetElement(), entryIndex + index);

			base.InsertItem(item, index);
		}
	}

	/// <summary> Internal class used to support ATOM processing.
	/// 
	/// </summary>
	internal sealed class AtomWriter : DnsHttpTransportBase
	{
		/// <summary>
		/// Separate from feed; Reset only clears it.
		/// </summary>
		private ItemList entries = new ItemList();
		private AtomFeed atomFeed = new AtomFeed();
		private EntryCollection feed = null;
		private AtomEntry entry = new AtomEntry();
		private byte[] dataBuffer = ByteConstants.DefaultKey;
		
		protected internal MarkupParser MainWriter = null;
		protected internal MarkupParser ShadowWriter = null;
		
		private System.String baseUri = "";
		private System.String language = "";
		private System.String title = "";
		private System.String contentType = "";
		private int maxEntries = - 1;
		private IWriterListener listener = null;
		
		/// <summary>
		/// The user object becomes the listener only when it implements IWriterListener. Both
		/// parsers must exist before Reset, which calls them, and an ArchiveException from Reset is
		/// caught so construction still completes.
		/// </summary>
		public AtomWriter(object user, object password) : base(user, password)
		{
			if (user is IWriterListener)
			{
				this.listener = (IWriterListener) user;
			}
			pY(0L);

			MainWriter = new MarkupParser(this, password);
			ShadowWriter = new MarkupParser(this, password);
			
			this.J.g("UTF-8");
			
			//Eat the error
			try { Reset(); } catch (ArchiveException) { }
		}
		
		/// <summary>
		/// Disposes each parser that was created, then the base.
		/// </summary>
		public override void  Dispose(bool reconnect)
		{
			if (MainWriter != null)
				MainWriter.Dispose();
			if (ShadowWriter != null)
				ShadowWriter.Dispose();
			base.Dispose(reconnect);
		}
		
		
		/// <summary>Initialize the data structures for refreshing data</summary>
		public override void  Reset()
		{
			// A new feed and an EntryCollection bound to its element are created together, so
			// collection changes land in that feed; both parsers are then closed, set to build a
			// DOM and told to ignore the Atom namespace.
			atomFeed = new AtomFeed();
			feed = new EntryCollection(atomFeed.GetFeed());
			
			entry = new AtomEntry();
			dataBuffer = ByteConstants.DefaultKey;
			
            entries.Clear();
			MainWriter.CloseDocument();
			MainWriter.SetBuildDom(true);
			
			ShadowWriter.CloseDocument();
			ShadowWriter.SetBuildDom(true);
			
			MainWriter.Ignore("http://www.w3.org/2005/Atom");
			ShadowWriter.Ignore("http://www.w3.org/2005/Atom");
		}
		
		public override void  SetContentType(System.String value)
		{
			contentType = value;
		}
		
		public override System.String GetContentType()
		{
			return contentType;
		}
		
		
		public override void  SetTitle(System.String value)
		{
			this.title = StringHelper.B(value);
		}
		
		public override System.String GetTitle()
		{
			return title;
		}
		
		
		public void  SetLanguage(System.String language)
		{
			this.language = language;
		}
		public void  SetBaseUri(System.String baseUri)
		{
			this.baseUri = baseUri;
		}
		
		
		/// <summary>
		/// For the MaxEntries key, a bare key returns the current value as text (initially "-1"),
		/// while a key with a value stores GetInt() and returns ""; every other key goes to the
		/// base.
		/// </summary>
		protected internal override System.String GetAttributeValue(ConfigEntry name)
		{
			if (name.KeyIs("MaxEntries"))
			{
				if (name.IsBareKey())
					return maxEntries.ToString();
				maxEntries = name.GetInt();
			}
			else
				return base.GetAttributeValue(name);
			
			return "";
		}
		
		/// <summary>
		/// Each callback below forwards to the listener when one was set and does nothing
		/// otherwise.
		/// </summary>
		public override void  OnDeclaration(int index, System.String val)
		{
			if (listener != null)
			{
				listener.GS(index, val);
			}
		}
		
		public override void  OnStartTag(System.String s, int ind, System.String dir, System.String t)
		{
			if (listener != null)
			{
				listener.QV(s, ind, dir);
			}
		}
		
		public override void  OnEndTag(int index, System.String dir)
		{
			// The base handler runs first, whether or not a listener is set.
			base.OnEndTag(index, dir);
			if (listener != null)
			{
				listener.GZ(index, dir);
			}
		}
		
		public override void  OnWhitespace(int index)
		{
			if (listener != null)
			{
				listener.beN(index);
			}
		}
		
		public override void  OnBinary(int index, long val, byte[] origBytes)
		{
			if (listener != null)
			{
				// The third argument comes from eoj[index].x(val), so index must be valid for eoj.
				listener.RQ(index, val, eoj[index].x(val), origBytes);
			}
		}
		
		public override void  OnLiteral(int index)
		{
			if (listener != null)
			{
				listener.beL(index);
			}
		}
		
		public override void  OnNumberedText(int index, System.String val)
		{
			if (listener != null)
			{
				listener.tu(index, val);
			}
		}
		
		public override void  OnPair(System.String name, System.String val)
		{
			if (listener != null)
			{
				listener.tb(name, val);
			}
		}
		
		public override void  OnBoolArray(System.String name, bool[] vals)
		{
			if (listener != null)
			{
				listener.te(name, vals);
			}
		}
		
		public override void  OnRecord(System.String s, System.String str, System.String s1, System.String s2, System.String s3, bool b)
		{
			if (listener != null)
			{
				listener.S(s, str, s1, s2, s3, b);
			}
		}
		
		public override void  OnIntRecord(System.String s, int ind, System.String dir)
		{
			if (listener != null)
			{
				listener.QQ(s, ind, dir);
			}
		}
		
		public override void  OnEntry(int index, System.String s1, System.String s2)
		{
			if (listener != null)
			{
				listener.Qw(index, s1, s2);
			}
		}
		
	}
}
