/*
 * Gives script code a handle for running operations, querying items and pushing response items
 * through a RequestContext, and streams result records out as CSV or TSV text. CallBuilder takes
 * the context's input, output and meta items as ItemWrappers and checks every call's arguments
 * before handing bare AttributeItem records to the context. ResultFormatter works out which
 * columns exist and which are selected from request meta data or query table info. CsvResultWriter
 * uses that state: Initialize must run before the first WriteResult, and the first record written
 * also fixes the header and column order for every later row. Small exception types, a continue
 * keyword node and a namespaced attribute value complete the file.
 */
using System;
using System.Net.Sockets;
using System.Globalization;

namespace ConnectionProperties
{
	/// <summary>
	/// Holds the request context plus three wrapped items: input is left read-only, while response
	/// and auxItem are marked writable so they can later serve as outputs.
	/// </summary>
	internal sealed  class CallBuilder : ContextHandle
	{
		/// <summary>
		/// Target of SendResponse; stays null when the context has no callback, and SendResponse
		/// then throws.
		/// </summary>
		private IQueueHost callback = null;
		private RequestContext context = null;
		private ItemWrapper input = null;
		private ItemWrapper auxItem = null;
		private ItemWrapper response = null;
		/// <summary>
		/// Wraps only the items the context actually holds, so any of input, response or auxItem
		/// may stay null when the matching Peek call returns null.
		/// </summary>
		public  CallBuilder (RequestContext a)
		{
			context = a;
			AttributeItem e = a.PeekOutput();
			bool g = e == null;
			if ((!g))
			{
				response = new ItemWrapper(e);
				response.SetWritable(true);
			}
			e = a.PeekItem();
			g = e == null;
			if ((!g))
			{
				input = new ItemWrapper(e);
			}
			e = a.PeekMeta();
			g = e == null;
			if ((!g))
			{
				auxItem = new ItemWrapper(e);
				auxItem.SetWritable(true);
			}
			callback = a.PeekCallback();
		}

		/// <summary>
		/// Unlike the first constructor, this one calls SetWritable on g and h directly, so both
		/// must be non-null or a NullReferenceException follows; e is kept as given.
		/// </summary>
		public  CallBuilder (RequestContext a, ItemWrapper e, ItemWrapper g, ItemWrapper h, IQueueHost o)
		{
			context = a;
			response = g;
			response.SetWritable(true);
			input = e;
			auxItem = h;
			auxItem.SetWritable(true);
			callback = o;
		}

		/// <summary>
		/// A null name is rejected up front, and the operation runs with no input, callback or
		/// outputs.
		/// </summary>
		public   void Invoke (string a)
		{
			bool e = !(a == null);
			if ((!e))
			{
				throw new 	QueueException("rsb:call", "The operation must be specified.");
			}
			context.RunNamed(a, null, null, null, null);
		}

		public   void Invoke (CallDefinition a)
		{
			bool e = !(a == null);
			if ((!e))
			{
				throw new 	QueueException("rsb:call", "The operation must be specified.");
			}
			context.RunRoute(a, null, null, null, null);
		}

		public   void InvokeAsync (string a)
		{
			InvokeAsyncWithOutputs(a, null, null, null, null);
		}

		public   void InvokeWithItem (CallDefinition a, IItem e)
		{
			Dispatch(null, a, e);
		}

		public   void InvokeWithItem (string a, IItem e)
		{
			Dispatch(a, null, e);
		}

		/// <summary>
		/// Either a name or a definition must be given; when both are, the name wins and RunNamed
		/// is used. A null input becomes a fresh, non-writable empty item, and any IItem that is
		/// not an ItemWrapper is rejected, because only a wrapper can yield the record the context
		/// needs.
		/// </summary>
		public   void Dispatch (string a, CallDefinition e, IItem g)
		{
			ItemWrapper h = null;
			bool o = (a != null) || (e != null);
			if ((!o))
			{
				throw new 	QueueException("rsb:call", "The operation must be specified.");
			}
			o = !(g == null);
			if ((!o))
			{
				g = new 	ItemWrapper(new 	AttributeItem());
			}
			o = !((g as 	ItemWrapper) != null);
			if ((!o))
			{
				h = (ItemWrapper)g;
			}
			else
			{
				throw new 	QueueException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			o = a == null;
			if ((!o))
			{
				context.RunNamed(a, h.GetRecord(), null, null, null);
			}
			else
			{
				context.RunRoute(e, h.GetRecord(), null, null, null);
			}
		}

		public   void InvokeAsyncWithItem (string a, IItem e)
		{
			InvokeAsyncWithOutputs(a, e, null, null, null);
		}

		public   void InvokeWithCallback (string a, IItem e, ILinkVisitor g)
		{
			DispatchWithCallback(a, null, e, g);
		}

		public   void InvokeWithCallback (CallDefinition a, IItem e, ILinkVisitor g)
		{
			DispatchWithCallback(null, a, e, g);
		}

		/// <summary>
		/// Follows the same checks as Dispatch, then wraps the visitor in a CallbackAdapter so the
		/// context can report results to it.
		/// </summary>
		public   void DispatchWithCallback (string a, CallDefinition e, IItem g, ILinkVisitor h)
		{
			ItemWrapper o = null;
			CallbackAdapter p = null;
			bool r = (a != null) || (e != null);
			if ((!r))
			{
				throw new 	QueueException("rsb:call", "The operation must be specified.");
			}
			r = !(g == null);
			if ((!r))
			{
				g = new 	ItemWrapper(new 	AttributeItem());
			}
			r = !((g as 	ItemWrapper) != null);
			if ((!r))
			{
				o = (ItemWrapper)g;
			}
			else
			{
				throw new 	QueueException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			p = new 	CallbackAdapter(h);
			r = a == null;
			if ((!r))
			{
				context.RunNamed(a, o.GetRecord(), p, null, null);
			}
			else
			{
				context.RunRoute(e, o.GetRecord(), p, null, null);
			}
		}

		public   void InvokeAsyncWithCallback (string a, IItem e, ILinkVisitor g)
		{
			InvokeAsyncWithOutputs(a, e, g, null, null);
		}

		public   void InvokeWithOutput (string a, IItem e, ILinkVisitor g, IItem h)
		{
			DispatchWithOutput(a, null, e, g, h);
		}

		public   void InvokeWithOutput (CallDefinition a, IItem e, ILinkVisitor g, IItem h)
		{
			DispatchWithOutput(null, a, e, g, h);
		}

		/// <summary>
		/// Outputs must be writable wrappers. A missing output is created writable here, but a
		/// wrapper taken from an input (for example one returned by QueryItems) is not writable and
		/// is refused with the input-as-output error.
		/// </summary>
		public   void DispatchWithOutput (string a, CallDefinition e, IItem g, ILinkVisitor h, IItem o)
		{
			ItemWrapper p = null;
			ItemWrapper r = null;
			CallbackAdapter s;
			bool t = (a != null) || (e != null);
			if ((! t))
			{
				throw new 	QueueException("rsb:call", "The operation must be specified.");
			}
			t = !(g == null);
			if ((! t))
			{
				g = new 	ItemWrapper(new 	AttributeItem());
			}
			t = !(o == null);
			if ((! t))
			{
				o = new 	ItemWrapper(new 	AttributeItem());
				((ItemWrapper)o).SetWritable(true);
			}
			t = !((g as 	ItemWrapper) != null);
			if ((! t))
			{
				p = (ItemWrapper)g;
			}
			else
			{
				throw new 	QueueException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			t = !((o as 	ItemWrapper) != null);
			if ((! t))
			{
				r = (ItemWrapper)o;
			}
			else
			{
				throw new 	QueueException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			t = r.IsWritable();
			if ((! t))
			{
				throw new 	QueueException("rsb:call", "Input item cannot be used as an output item for another operation.");
			}
			s = null;
			s = new 	CallbackAdapter(h);
			t = a == null;
			if ((! t))
			{
				context.RunNamed(a, p.GetRecord(), s, r.GetRecord(), null);
			}
			else
			{
				context.RunRoute(e, p.GetRecord(), s, r.GetRecord(), null);
			}
		}

		public   void InvokeAsyncWithOutput (string a, IItem e, ILinkVisitor g, IItem h)
		{
			InvokeAsyncWithOutputs(a, e, g, h, null);
		}

		public   void InvokeWithOutputs (string a, IItem e, ILinkVisitor g, IItem h, IItem o)
		{
			DispatchWithOutputs(a, null, e, g, h, o);
		}

		/// <summary>
		/// Only the name is checked for null here, and a non-null name always selects RunNamed.
		/// Both output slots pass the same create-if-missing and writability checks as
		/// DispatchWithOutput.
		/// </summary>
		public   void DispatchWithOutputs (string a, CallDefinition e, IItem g, ILinkVisitor h, IItem o, IItem p)
		{
			ItemWrapper r = null;
			ItemWrapper s = null;
			ItemWrapper t = null;
			CallbackAdapter u;
			bool w = !(a == null);
			if ((! w))
			{
				throw new 	QueueException("rsb:call", "The operation must be specified.");
			}
			w = !(g == null);
			if ((! w))
			{
				g = new 	ItemWrapper(new 	AttributeItem());
			}
			w = !(o == null);
			if ((! w))
			{
				o = new 	ItemWrapper(new 	AttributeItem());
				((ItemWrapper)o).SetWritable(true);
			}
			w = !(p == null);
			if ((! w))
			{
				p = new 	ItemWrapper(new 	AttributeItem());
				((ItemWrapper)p).SetWritable(true);
			}
			w = !((g as 	ItemWrapper) != null);
			if ((! w))
			{
				r = (ItemWrapper)g;
			}
			else
			{
				throw new 	QueueException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			w = !((o as 	ItemWrapper) != null);
			if ((! w))
			{
				s = (ItemWrapper)o;
			}
			else
			{
				throw new 	QueueException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			w = !((p as 	ItemWrapper) != null);
			if ((! w))
			{
				t = (ItemWrapper)p;
			}
			else
			{
				throw new 	QueueException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			w = s.IsWritable();
			if ((! w))
			{
				throw new 	QueueException("rsb:call", "Input item cannot be used as an output item for another operation.");
			}
			w = t.IsWritable();
			if ((! w))
			{
				throw new 	QueueException("rsb:call", "Input item cannot be used as an output item for another operation.");
			}
			u = null;
			u = new 	CallbackAdapter(h);
			w = a == null;
			if ((! w))
			{
				context.RunNamed(a, r.GetRecord(), u, s.GetRecord(), t.GetRecord());
			}
			else
			{
				context.RunRoute(e, r.GetRecord(), u, s.GetRecord(), t.GetRecord());
			}
		}

		/// <summary>
		/// Unlike the synchronous paths, null items stay null records instead of becoming empty
		/// items, the visitor goes to context.Dispatch unwrapped, and items are cast straight to
		/// ItemWrapper without the friendly type check.
		/// </summary>
		public   void InvokeAsyncWithOutputs (string a, IItem e, ILinkVisitor g, IItem h, IItem o)
		{
			bool p = !(a == null);
			if ((!p))
			{
				throw new 	QueueException("rsb:callasync", "The operation must be specified.");
			}
			AttributeItem r = null;
			AttributeItem s = null;
			AttributeItem t = null;
			p = e == null;
			if ((!p))
			{
				r = ((ItemWrapper)e).GetRecord();
			}
			p = h == null;
			if ((!p))
			{
				s = ((ItemWrapper)h).GetRecord();
			}
			p = o == null;
			if ((!p))
			{
				t = ((ItemWrapper)o).GetRecord();
			}
			// Writability is checked only after the records are read, so a bad cast fails before
			// this rule is applied.
			p = (h == null) || ((ItemWrapper)h).IsWritable();
			if ((!p))
			{
				throw new 	QueueException("rsb:call", "Input item cannot be used as an output item for another operation.");
			}
			p = (o == null) || ((ItemWrapper)o).IsWritable();
			if ((!p))
			{
				throw new 	QueueException("rsb:call", "Input item cannot be used as an output item for another operation.");
			}
			context.Dispatch(a, r, g, s, t);
		}

		public   void RemoveFromResponse (string a)
		{
			response.SetFlag(a);
		}

		/// <summary>
		/// Items made here are writable, so they may be passed as outputs to DispatchWithOutput or
		/// DispatchWithOutputs.
		/// </summary>
		public   IItem CreateEmptyItem ()
		{
			AttributeItem a = new 	AttributeItem();
			ItemWrapper e = new 	ItemWrapper(a);
			e.SetWritable(true);
			IItem g = (IItem)e;
			return g;
		}

		public   RequestContext GetContext ()
		{
			RequestContext a = context;
			return a;
		}

		/// <summary>
		/// Queries run against the path of the context's default scope; see RunQuery for how items
		/// are unwrapped and rewrapped.
		/// </summary>
		public   IItem[] QueryItems (string a, IItem e)
		{
			FeedReader g = new 	FeedReader(context, (string)context.DefaultScope.GetPath(), a);
			IItem[] h = RunQuery(g, e, null);
			return h;
		}

		public   IItem[] QueryItemsWithOutput (string a, IItem e, IItem g)
		{
			FeedReader h = new 	FeedReader(context, (string)context.DefaultScope.GetPath(), a);
			IItem[] p = RunQuery(h, e, g);
			return p;
		}

		public   string GetString (string a)
		{
			string e = input.GetString(a);
			return e;
		}

		public   string GetStringAt (string a, int e)
		{
			string g = input.GetIndexedString(a, e);
			return g;
		}

		/// <summary>
		/// Returns how many values the input holds under the name, not a parsed integer.
		/// </summary>
		public   int GetIntValue (string a)
		{
			int e = input.GetValueCount(a);
			return e;
		}

		public   IItem GetInputItem ()
		{
			IItem a = (IItem)input;
			return a;
		}

		public   IItem GetAuxItem ()
		{
			IItem a = (IItem)auxItem;
			return a;
		}

		public   IItem GetResponseItem ()
		{
			IItem a = (IItem)response;
			return a;
		}

		/// <summary>
		/// A null name returns null without calling the resolver.
		/// </summary>
		public   string ResolveText (string a)
		{
			string e;
			bool g = !(a == null);
			if ((!g))
			{
				e = null;
			}
			else
			{
				e = AttributeNames.Resolve(context, a);
			}
			return e;
		}

		/// <summary>
		/// The callback is required. When the SnapshotItems option is set, a snapshot of the
		/// response record is written instead of the live record. The finally block runs
		/// RemoveFromResponse("*") even if WriteResult throws, so the next push starts from
		/// whatever that call leaves behind.
		/// </summary>
		public   void SendResponse ()
		{
			bool g = !(callback == null);
			if ((!g))
			{
				throw new 	QueueException("rsb:push", "Callback can't be null.");
			}
			try
			{
				AttributeItem a = response.GetRecord();
				g = !context.Options.SnapshotItems;
				if ((!g))
				{
					AttributeItem e = AttributeItem.Snapshot(a, true);
					a = e;
				}
				callback.WriteResult(context, a);
			}
			finally
			{
				RemoveFromResponse("*");
			}
		}

		/// <summary>
		/// Sets rss:title and rss:description on the response and pushes it right away.
		/// </summary>
		public   void SendWithTitle (string a, string e)
		{
			response.SetText("rss:title", a);
			response.SetText("rss:description", e);
			SendResponse();
		}

		public   void SetResponseValue (string a, string e)
		{
			response.SetText(a, e);
		}

		public   void AddResponseValue (string a, string e, int g)
		{
			response.SetTextAt(a, e, g);
		}

		public   object GetContextValue (string a)
		{
			object e = context.GetService(a);
			return e;
		}

		public   object GetContextObject (string a)
		{
			object e = context.GetObject(a);
			return e;
		}

		public   void SetContextValue (string a, object e)
		{
			context.SetObject(a, e);
		}

		public   IItem[] QueryItems (CallDefinition a, IItem e)
		{
			FeedReader g = new 	FeedReader(context, (string)context.DefaultScope.GetPath(), a);
			IItem[] h = RunQuery(g, e, null);
			return h;
		}

		public   IItem[] QueryItemsWithOutput (CallDefinition a, IItem e, IItem g)
		{
			FeedReader h = new 	FeedReader(context, (string)context.DefaultScope.GetPath(), a);
			IItem[] p = RunQuery(h, e, g);
			return p;
		}

		/// <summary>
		/// Null input or output items and a missing auxItem reach Process as null records. Each
		/// result record is wrapped in a new, non-writable ItemWrapper, so an empty result list
		/// gives an empty array.
		/// </summary>
		private   IItem[] RunQuery (FeedReader a, IItem e, IItem g)
		{
			AttributeItem h = null;
			bool p = !(e == null);
			if ((!p))
			{
			}
			else
			{
				h = ((ItemWrapper)e).GetRecord();
			}
			AttributeItem o = null;
			p = !(g == null);
			if ((!p))
			{
			}
			else
			{
				o = ((ItemWrapper)g).GetRecord();
			}
			AttributeItem r = null;
			p = !(auxItem == null);
			if ((!p))
			{
			}
			else
			{
				r = auxItem.GetRecord();
			}
			ItemList s = context.Process(a, h, o, r);
			IItem[] u = new 	IItem[s.Size()];
			int t = 0;
			while (true)
			{
				if ((!(t < s.Size())))
				{
					break;
				}
				u[t] = new 	ItemWrapper((AttributeItem)s.GetAt(t));
				t++;
			}
			IItem[] w = u;
			return w;
		}

		public   ItemCollectionBase CreateCallHandle (CallDefinition a, IItem e)
		{
			ItemCollectionBase g = new 	ItemCollection(this, a, e);
			return g;
		}

		public   ItemCollectionBase CreateCallHandle (string a, IItem e)
		{
			ItemCollectionBase g = new 	ItemCollection(this, a, e);
			return g;
		}
	}
	internal sealed  class BreakException : ScriptException
	{
		/// <summary>
		/// Fixed code rsb:break with a message limiting its use to loops and calls.
		/// </summary>
		public  BreakException (CommandContext a) : base("rsb:break", "rsb:break can only be used within a loop or call.", a)
		{
		}
	}
	internal sealed  class ContinueStatement : ScriptKeyword
	{
		private string keywordName = null;
		private CommandContext command;
		/// <summary>
		/// The keyword takes no attributes; any attribute at construction throws, naming the
		/// keyword.
		/// </summary>
		public  ContinueStatement (CommandContext a)
		{
			command = a;
			keywordName = KeywordDefinition.GetName(a);
			bool b = a.Attributes == null || ((a.Attributes).Size() == 0);
			if ((!b))
			{
				throw new 	ScriptException(GetName(), GetName() + " should not have any attributes.", command);
			}
		}

		/// <summary>
		/// Ends by throwing; the finally block still calls NotifyLeave, so every NotifyEnter stays
		/// paired with a leave.
		/// </summary>
		public   void Execute (RequestContext a)
		{
			a.SetStage(command.Stage);
			a.NotifyEnter((ScriptKeyword)this);
			try
			{
				throw new 	BreakException(command);
			}
			finally
			{
				a.NotifyLeave((ContinueStatement)this);
			}
		}

		public   string GetName ()
		{
			string a = keywordName;
			return a;
		}

		/// <summary>
		/// A ScriptWriter gets generated source text from Emit; any other output only receives the
		/// keyword name.
		/// </summary>
		public   void Accept (ScriptOutput a)
		{
			bool b = !((a as 	ScriptWriter) != null);
			if ((!b))
			{
				Emit((ScriptWriter)a);
			}
			else
			{
				a.WriteKeyword(GetName());
			}
		}

		/// <summary>
		/// Writes the command's source location first when there is one, then the throw statement
		/// text.
		/// </summary>
		private   void Emit (ScriptWriter a)
		{
			bool b = command != null;
			if ((!b))
			{
			}
			else
			{
				a.WriteLocation(command).NewLine();
			}
			a.Write("throw new RSBContinueException(null)").EndStatement();
		}
		/// <summary>
		/// One definition shared by all instances; its first argument is the keyword name and the
		/// next three are prefixed variants of it.
		/// </summary>
		internal static 	KeywordDefinition KeywordDefinition = new KeywordDefinition("continue", "rsb:continue", "api:continue", "arc:continue", new string[0]);
	}
	/// <summary>
	/// Every text setting starts as an empty string rather than null, and each instance gets its
	/// own Attributes map.
	/// </summary>
	internal sealed  class TextOptions
	{
		public TextOptions ()
		{
		}
		public string Header = "";
		public string Footer = "";
		public string Prefix = "";
		public string Suffix = "";
		public string Separator = "";
		public string Quote = "";
		public string Template = "";
		public string Format = "";
		public string Culture = "";
		public string Encoding = "";
		public string Root = "";
		public string Indent = "";
		public PropertyMap Attributes = new 	PropertyMap();
	}
	internal sealed  class ItemReadOnlyException : QueueException
	{
		internal  ItemReadOnlyException () : base("rsb:item", "This item cannot be modified.")
		{
		}
	}
	internal sealed  class WrappedException : QueueException
	{
		/// <summary>
		/// Copies the code, message and detail of the given exception into a new one.
		/// </summary>
		internal  WrappedException (QueueException a) : base(a.GetCode(), a.GetMessage(), a.GetDetail())
		{
		}
	}
	internal sealed  class MelmeTroException : Exception
	{
		private int errorCode = 0;
		public static  string GetMessage (Exception a)
		{
			string b = a.Message;
			return b;
		}
		/// <summary>
		/// Keeps a MelmeTroException's own code, uses the socket error code for a SocketException,
		/// and falls back to 700 for anything else.
		/// </summary>
		private static  int GetCodeFor (Exception a)
		{
			int b;
			bool c = !((a as 	MelmeTroException) != null);
			if ((!c))
			{
				b = ((MelmeTroException)a).GetErrorCode();
			}
			else
			{
				c = !((a as 	SocketException) != null);
				if ((!c))
				{
					b = ((SocketException)a).ErrorCode;
				}
				else
				{
					b = 700;
				}
			}
			return b;
		}
		/// <summary>
		/// For a foreign exception the text becomes "System error: " followed by its message.
		/// </summary>
		private static  string GetTextFor (Exception a)
		{
			string b;
			bool c = !((a as 	MelmeTroException) != null);
			if ((!c))
			{
				b = ((MelmeTroException)a).GetMessageText();
			}
			else
			{
				b = "System error: " +  GetMessage(a);
			}
			return b;
		}
		public  MelmeTroException (Exception a, int b, string c) : base(c, a)
		{
			errorCode = b;
		}

		public  MelmeTroException (Exception a, string b) : this(a, GetCodeFor(a), b)
		{
		}

		public  MelmeTroException (int a, string b) : this(null, a, b)
		{
		}

		/// <summary>
		/// Chains through GetTextFor and then GetCodeFor, so a is read twice. It must be non-null,
		/// since GetMessage reads a.Message.
		/// </summary>
		public  MelmeTroException (Exception a) : this(a, GetTextFor(a))
		{
		}

		public   int GetErrorCode ()
		{
			int a = errorCode;
			return a;
		}

		public   string GetMessageText ()
		{
			string a = Message;
			return a;
		}
	}
	/// <summary>
	/// Shared column logic for result writers: ColumnMap maps lowercased column keys to a display
	/// name and a format, and ColumnOrder keeps those keys in the order they were found.
	/// </summary>
	internal abstract  class ResultFormatter : OutputFormatter, IQueueHost
	{
		protected internal sealed  class ColumnMapping
		{
			public string Name, Format;
			public  ColumnMapping (string a, string b)
			{
				Name = a;
				Format = b;
			}
		}
		protected internal PropertyMap ColumnMap = new 	PropertyMap();
		protected internal ItemList ColumnOrder = new 	ItemList();
		protected internal AttributeItem RequestData = null;
		protected internal bool SelectAllColumns = false;
		protected internal PropertyMap SelectedColumns = new 	PropertyMap();
		protected internal bool RestrictColumns = true;
		protected internal TableInfo ColumnInfo = null;
		public abstract   void WriteResult (RequestContext p0, AttributeItem p1);
		public abstract   void WriteError (RequestContext p0, QueueException p1);
		public abstract   void Finish (RequestContext p0);
		/// <summary>
		/// RequestData falls back to the context's meta item, so that item must exist. Column info
		/// loads only when odata:restrictcolumns is true, which defaults to false; otherwise
		/// RestrictColumns is cleared and no odata:select parsing happens. Each selected entry is
		/// stored under its lowercased display name, or under the lowercased entry itself when it
		/// has no mapping.
		/// </summary>
		public virtual   void Initialize (RequestContext a)
		{
			bool h = !(RequestData == null);
			if ((!h))
			{
				RequestData = a.PeekMetaItem();
			}
			RestrictColumns = true;
			h = !PropertyNameValidator.ToBool(RequestData.GetAttr("odata:restrictcolumns"), false);
			if ((!h))
			{
				LoadColumnInfo(a);
			}
			else
			{
				RestrictColumns = false;
			}
			h = !RestrictColumns;
			if ((!h))
			{
				string b = RequestData.TryGetAttr("odata:select", true);
				h = AttributeNames.IsEmpty(b);
				if ((!h))
				{
					string[] c = PropertyNameValidator.SplitList(b, true);
					int e = 0;
					while (true)
					{
						if ((!(e < c.Length)))
						{
							break;
						}
						string g = GetColumnName((c[e].ToLower()));
						h = !AttributeNames.IsEmpty(g);
						if ((!h))
						{
							g = c[e];
						}
						SelectedColumns.Put((g.ToLower()), c[e]);
						e++;
					}
				}
				// Becomes true only when no columns were selected and the table info lists a "*"
				// select column.
				SelectAllColumns = ((SelectedColumns.Size() <= 0) && HasWildcardColumn(ColumnInfo));
			}
		}

		/// <summary>
		/// The priv:columninfo text holds comma-separated entries of the form key@name@format, and
		/// each entry needs at least three parts or the array index throws. For example,
		/// id@Identifier@int adds id to ColumnOrder and maps it to Identifier with format int.
		/// Without that text, columns come from the table info on top of the query stack or from
		/// the operation named by _opname, using the label as the name (or the column name when the
		/// label is empty) and the data type as the format.
		/// </summary>
		private   void LoadColumnInfo (RequestContext a)
		{
			string b = RequestData.TryGetAttr("priv:columninfo", true);
			bool u = PropertyNameValidator.IsEmpty(b);
			if ((!u))
			{
				string[] c = PropertyNameValidator.Split(b, ',');
				int e = 0;
				while (true)
				{
					if ((!(e < c.Length)))
					{
						break;
					}
					string[] g = PropertyNameValidator.Split(c[e], '@');
					ColumnOrder.Add(g[0].ToLower());
					ColumnMap.Put((g[0].ToLower()), new ResultFormatter.ColumnMapping(g[1], g[2]));
					e++;
				}
			}
			else
			{
				u = a.Options.QueryStack.GetCount() <= 0;
				if ((!u))
				{
					QueryDefinition h = (QueryDefinition)a.Options.QueryStack.Peek();
					u = h == null;
					if ((!u))
					{
						ColumnInfo = h.GetTableInfo();
					}
				}
				else
				{
					string p = RequestData.TryGetAttr("_opname", false);
					u = p == null;
					if ((!u))
					{
						ColumnInfo = (TableInfo)a.Options.Operations.Get(p);
					}
				}
				u = (ColumnInfo == null) || (!(ColumnInfo.Columns.Size() > 0));
				if ((!u))
				{
					for (int e = 0; e < ColumnInfo.Columns.Size(); e++)
					{
						ColumnDefinition q = (ColumnDefinition)ColumnInfo.Columns.GetAt(e);
						string r = q.Name;
						string s = q.Label;
						u = !PropertyNameValidator.IsEmpty(s);
						if ((!u))
						{
							s = r;
						}
						string t = q.DataType;
						ColumnOrder.Add(r.ToLower());
						ColumnMap.Put((r.ToLower()), new ResultFormatter.ColumnMapping(s, t));
					}
				}
			}
		}

		protected internal   ItemList GetColumns ()
		{
			ItemList a = ColumnOrder;
			return a;
		}

		/// <summary>
		/// Keys are stored lowercased, so callers must pass lowercased names; an empty or unknown
		/// key gives an empty string.
		/// </summary>
		protected internal   string GetColumnName (string a)
		{
			bool e = !AttributeNames.IsEmpty(a) && (ColumnMap.ContainsKey(a));
			string c;
			if ((!e))
			{
				c = "";
			}
			else
			{
				ResultFormatter.ColumnMapping b = (ResultFormatter.ColumnMapping)ColumnMap.Get(a);
				c = b.Name;
			}
			return c;
		}

		protected internal   string GetColumnFormat (string a)
		{
			bool e = !AttributeNames.IsEmpty(a) && (ColumnMap.ContainsKey(a));
			string c;
			if ((!e))
			{
				c = "";
			}
			else
			{
				ResultFormatter.ColumnMapping b = (ResultFormatter.ColumnMapping)ColumnMap.Get(a);
				c = b.Format;
			}
			return c;
		}

		public static   string FormatIso8601 (string a, string b)
		{
			string c = FormatValue(a, b, "yyyy-MM-dd'T'HH:mm:ss.ffffzzz");
			return c;
		}

		/// <summary>
		/// Date and datetime values are parsed with the invariant culture and reformatted with c.
		/// Boolean values become exactly true or false, with false as the parse default. Any other
		/// type returns the value unchanged.
		/// </summary>
		public static   string FormatValue (string a, string b, string c)
		{
			bool h = !PropertyNameValidator.EqualsIgnoreCase(b, "Date") && !PropertyNameValidator.EqualsIgnoreCase(b, "datetime");
			if ((!h))
			{
				DateTimeValue e = DateTimeValue.Parse(a, false, System.Globalization.CultureInfo.InvariantCulture);
				a = e.Format(c);
			}
			else
			{
				h = !PropertyNameValidator.EqualsIgnoreCase(b, "Boolean");
				if ((!h))
				{
					a = ((PropertyNameValidator.ParseBool(a, false)) ? "true" : "false");
				}
			}
			string g = a;
			return g;
		}

		/// <summary>
		/// A null table gives false; otherwise only an exact "*" name counts.
		/// </summary>
		public static   bool HasWildcardColumn (TableInfo a)
		{
			bool g = !(a == null);
			bool e;
			if ((!g))
			{
				e = false;
			}
			else
			{
				e = false;
				for (int b = 0; b < a.SelectColumns.Size(); b++)
				{
					ColumnDefinition c = (ColumnDefinition)a.SelectColumns.GetAt(b);
					g = !c.Name.Equals("*");
					if ((!g))
					{
						e = true;
						break;
					}
				}
			}
			return e;
		}
		protected  ResultFormatter ()
		{
		}
	}
	/// <summary>
	/// Buffers text for the current record and flushes it after every row. columns holds the column
	/// order fixed by the first record's header, and separator is a comma for csv or a tab
	/// otherwise.
	/// </summary>
	internal sealed  class CsvResultWriter : ResultFormatter
	{
		private char separator = ',';
		private SqlTextBuilder buffer = new 	SqlTextBuilder();
		private bool skipRssColumns = false;
		private ItemList columns = null;
		private string lineBreak = "\r\n";
		private ItemList headerColumns;
		private int rowCount = 0;
		/// <summary>
		/// The header source is the ColumnOrder list when columns are restricted, or else the first
		/// record's own attribute names. A name is skipped when it fails to parse, when it has the
		/// rss prefix while skipRssColumns is set, or when a selection exists that contains neither
		/// the name nor "*". Every name kept is added to columns, so rows carry the same cells in
		/// the same order.
		/// </summary>
		private string BuildHeader (AttributeItem b)
		{
			SqlTextBuilder c = new 	SqlTextBuilder();
			bool e;
			bool r = !RestrictColumns;
			if ((!r))
			{
				headerColumns = GetColumns();
			}
			else
			{
				headerColumns = b.QueryValues(null, false);
			}
			e = true;
			int g = 0;
			while (true)
			{
				if ((!(g < headerColumns.Size())))
				{
					break;
				}
				string h = (string)headerColumns.Get(g);
				AttributeRef p = AttributeNames.Parse(h);
				r = p != null && (p.Prefix == null || !p.Prefix.Equals("rss") || !this.skipRssColumns);
				if ((!r))
				{
				}
				else
				{
				r = SelectedColumns.Size() <= 0 || SelectedColumns.ContainsKey(p.Name) || SelectedColumns.ContainsKey("*");
				if ((!r))
				{
				}
				else
				{
				r = e;
				if ((!r))
				{
					c.Append(separator);
				}
				else
				{
					e = false;
				}
				columns.Add(h);
				AppendColumnName(c, p, g);
			}
		}
		g++;
	}
	c.Append(lineBreak);
	string q = c.ToString();
	return q;
}
/// <summary>
/// e is the name's position in the header list, not in the output. A name at position 0 that is
/// exactly ID or starts with ID_ is lowercased, so ID_KEY becomes id_key.
/// </summary>
private   void AppendColumnName (SqlTextBuilder b, AttributeRef c, int e)
{
	string g = c.Name;
	bool h = SelectAllColumns;
	if ((!h))
	{
		g = PropertyNameValidator.Coalesce(GetColumnName(c.Name), g);
	}
	h = e != 0 || (!g.Equals("ID") && !g.StartsWith("ID_"));
	if ((!h))
	{
		g = g.ToLower();
	}
	b.Append(QuoteValue(g));
}
/// <summary>
/// Writes one cell per header column in header order; attributes that are not in the header never
/// appear.
/// </summary>
private   string BuildRow (AttributeItem b)
{
	SqlTextBuilder c = new 	SqlTextBuilder();
	for (int e = 0; e < columns.Size(); e++)
	{
		bool q = e == 0;
		if ((!q))
		{
			c.Append(separator);
		}
		string g = (string)columns.Get(e);
		string h = FormatCell(b, g);
		c.Append(h);
	}
	string p = c.ToString();
	return p;
}
/// <summary>
/// Multiple values are joined by JoinValues. Only a non-empty value with a known format goes
/// through FormatIso8601, which changes only date, datetime and Boolean columns.
/// </summary>
private   string FormatCell (AttributeItem b, string c)
{
	string e = GetColumnFormat(c); //datatype
	string g = JoinValues(b.FindValues(c, true)); //value
	bool p = AttributeNames.IsEmpty(e) || AttributeNames.IsEmpty(g);
	if ((!p))
	{
		g = ResultFormatter.FormatIso8601(g, e);
	}
	string h = QuoteValue(g);
	return h;
}
/// <summary>
/// Wraps the value in double quotes only when it contains the separator or a double quote, doubles
/// every embedded quote, and drops carriage returns and line feeds. For example, a"b becomes
/// "a""b", while a plain abc comes back unchanged.
/// </summary>
private   string QuoteValue (string b)
{
	string c = "";
	bool e = false;
	bool g = false;
	bool q = b.IndexOf(separator) == -1;
	if ((!q))
	{
		e = true;
	}
	q = b.IndexOf('"') == (-1);
	if ((!q))
	{
		g = true;
	}
	q = !e && !g;
	if ((!q))
	{
		c += "\"";
	}
	int h = 0;
	while (true)
	{
		if ((!(h < b.Length)))
		{
			break;
		}
		char p = b[h];
		q = !(p == '"');
		if ((!q))
		{
			c += "\"\"";
		}
		else
		{
			q = !(p == '\r');
			if ((!q))
			{
			}
			else
			{
				q = !(p == '\n');
				if ((!q))
				{
				}
				else
				{
					c = String.Concat(c, p);
				}
			}
		}
		h++;
	}
	q = !e && !g;
	if ((!q))
	{
		c += "\"";
	}
	string r = c;
	return r;
}
/// <summary>
/// The first record builds the header, which ends with its own line break; every later row is
/// preceded by lineBreak, so no trailing newline is written.
/// </summary>
public override   void WriteResult (RequestContext b, AttributeItem c)
{
	bool e = rowCount == 0;
	if ((!e))
	{
		buffer.Append(lineBreak);
	}
	e = !(columns == null);
	if ((!e))
	{
		columns = new 	ItemList();
		buffer.Append(BuildHeader(c));
	}
	buffer.Append(BuildRow(c));
	rowCount++;
	this.FlushOutput(b);
}
public override   void Finish (RequestContext b)
{
}
/// <summary>
/// The buffer is reset even when there is no response stream, so that text is discarded. Any
/// failure while encoding or writing is rethrown as a QueueException carrying the original message.
/// </summary>
protected internal   void FlushOutput (RequestContext b)
{
	try
	{
		byte[] c = TextEncoder.GetBytes(buffer.ToString());
		bool g = b.ResponseStream != null;
		if ((!g))
		{
		}
		else
		{
			b.ResponseStream.Write(c);
			b.ResponseStream.Flush();
		}
		buffer = new 	SqlTextBuilder();
	}
	catch (Exception e)
	{
		throw new 	QueueException("rsb:console_repsonse", "Unable to write csv/tsv to the response." + "The write failed because of the following error." + MelmeTroException.GetMessage(e));
	}
}
/// <summary>
/// A null list gives an empty string, a single value is returned as is, and several values are
/// joined with single spaces.
/// </summary>
private   string JoinValues (ItemList b)
{
	string c = "";
	bool h = b != null;
	string g;
	if ((!h))
	{
		g = c;
	}
	else
	{
		h = !(b.Size() == 1);
		if ((!h))
		{
			c = (string)b.Get(0);
			g = c;
		}
		else
		{
			for (int e = 0; e < b.Size(); e++)
			{
				h = e == 0;
				if ((!h))
				{
					c += " ";
				}
				c += (string)b.Get(e);
			}
			g = c;
		}
	}
	return g;
}
/// <summary>
/// Writes the error code and message as two quoted cells on their own line, after any rows already
/// sent.
/// </summary>
public override   void WriteError (RequestContext b, QueueException c)
{
	bool e = rowCount == 0;
	if ((!e))
	{
		buffer.Append(lineBreak);
	}
	buffer.Append(QuoteValue("rsb:ecode:: " + c.GetCode()));
	buffer.Append(separator);
	buffer.Append(QuoteValue("rsb:emessage:: " + c.GetMessage()));
	this.FlushOutput(b);
}
/// <summary>
/// base.Initialize must run first so column state exists before the separator and file name are
/// chosen. For a file name, the value starts one character past the key and ends at the next tab,
/// or runs to the end of the text when no tab follows. So filename=r.csv followed by a tab gives
/// r.csv. Without a filename option, the meta item's rss:title plus the extension is used; failing
/// both, a fixed default name is used. Only the format csv selects a comma; every other format
/// writes tab-separated text.
/// </summary>
public override   void Initialize (RequestContext b)
{
	base.Initialize(b);
	string c = b.Options.Format;
	string e = null;
	string g = null;
	bool z = !AttributeNames.HasOption("ex_non_rss", b.Options);
	if ((!z))
	{
		this.skipRssColumns = true;
	}
	z = !AttributeNames.HasOption("filename", b.Options);
	if ((!z))
	{
		string h = b.Options.FormatOptions;
		int p = h.IndexOf("filename") + 9;
		int q = h.IndexOf('\t', p);
		z = q <= p;
		if ((!z))
		{
			e = StringHelper.Substring(h, p, q);
		}
		else
		{
			e = StringHelper.SubstringFrom(h, p);
		}
	}
	else
	{
		AttributeItem r = b.PeekMetaItem();
		g = r.GetAttr("rss:title");
	}
	z = !c.Equals("csv");
	if ((!z))
	{
		string t = "melmetro.csv";
		z = e == null;
		if ((!z))
		{
			t = e;
		}
		else
		{
			z = g == null;
			if ((!z))
			{
				t = g + ".csv";
			}
		}
		// The header is set only when the context holds an item under the empty name.
		z = b.FindItem("") == null;
		if ((!z))
		{
			b.FindItem("").SetAttr("Content-Disposition", "attachment; filename=" + t);
		}
		separator = ',';
	}
	else
	{
		string t = "melmetro.tsv";
		z = e == null;
		if ((!z))
		{
			t = e;
		}
		else
		{
			z = g == null;
			if ((!z))
			{
				t = g + ".tsv";
			}
		}
		z = b.FindItem("") == null;
		if ((!z))
		{
			b.FindItem("").SetAttr("Content-Disposition", "attachment; filename=" + t);
		}
		separator = '\t';
	}
	string u = null;
	z = !AttributeNames.HasOption("columnnames", b.Options);
	if ((!z))
	{
		string h = b.Options.FormatOptions;
		int p = h.IndexOf("columnnames") + "columnnames".Length + 1;
		int q = h.IndexOf('\t', p);
		z = q <= p;
		if ((!z))
		{
			u = StringHelper.Substring(h, p, q);
		}
		else
		{
			u = StringHelper.SubstringFrom(h, p);
		}
	}
	// A columnnames option fills headerColumns with lowercased names split on commas.
	z = PropertyNameValidator.IsEmpty(u);
	if ((!z))
	{
		headerColumns = new 	ItemList();
		string[] ah = PropertyNameValidator.SplitValues(u, true, ',');
		int ao = 0;
		while (true)
		{
			if ((!(ao < ah.Length)))
			{
				break;
			}
			string w = ah[ao];
			headerColumns.Add(w.ToLower());
			ao++;
		}
	}
}
}
/// <summary>
/// A namespaced name/value pair whose identity depends only on NamespaceUri and Name; Prefix and
/// Value take no part in equality.
/// </summary>
internal sealed  class ScopedAttribute : AttributeBase
{
	internal string Name, NamespaceUri, Prefix, Value;
	public ScopedAttribute ()
	{
		Name = "";
		NamespaceUri = "";
		Prefix = "";
		Value = "";
	}
	public  ScopedAttribute (string b, string c, string g, string h)
	{
		Name = b;
		NamespaceUri = c;
		Prefix = g;
		Value = h;
	}

	public   string GetName ()
	{
		string b = Name;
		return b;
	}

	public   string GetPrefix ()
	{
		string b = Prefix;
		return b;
	}

	public   string GetValue ()
	{
		string b = Value;
		return b;
	}

	/// <summary>
	/// A colon after the first character means the text is compared with prefix:name; otherwise
	/// only the bare name is compared, so :x is matched against Name as a whole.
	/// </summary>
	public   bool MatchesName (string b)
	{
		bool c;
		bool g = b.IndexOf(':') <= 0;
		if ((!g))
		{
			c = b.Equals(Prefix + ":" + Name);
		}
		else
		{
			c = b.Equals(Name);
		}
		return c;
	}

	/// <summary>
	/// Against a string this uses MatchesName; against another ScopedAttribute it compares
	/// namespace URI and name; anything else falls back to the base comparison.
	/// </summary>
	public override   bool Equals (object b)
	{
		bool g = !((b as 	string) != null);
		bool c;
		if ((!g))
		{
			c = MatchesName((string)b);
		}
		else
		{
			g = !((b as 	ScopedAttribute) != null);
			if ((!g))
			{
				ScopedAttribute h = (ScopedAttribute)b;
				c = NamespaceUri.Equals(h.NamespaceUri) && Name.Equals(h.Name);
			}
			else
			{
				c = base.Equals(b);
			}
		}
		return c;
	}

	/// <summary>
	/// Combines the same two fields Equals compares, namespace times 31 plus name, so equal
	/// attributes hash alike.
	/// </summary>
	public override   int GetHashCode ()
	{
		int b = (NamespaceUri == null ? 0 : NamespaceUri.GetHashCode()) * 31 + (Name == null ? 0 : Name.GetHashCode());
		return b;
	}

	/// <summary>
	/// Writes prefix: only when a prefix exists, and quotes the value with single quotes when it
	/// holds a double quote, so Value a"b gives name='a"b'.
	/// </summary>
	public override   string ToString ()
	{
		SqlTextBuilder b = new 	SqlTextBuilder();
		bool g = Prefix.Length <= 0;
		if ((!g))
		{
			b.Append(Prefix + ":");
		}
		char c = Value.IndexOf('"') >= 0 ? '\'' : '"';
		b.Append(Name + "=" + c + Value + c);
		string q = b.ToString();
		return q;
	}

	/// <summary>
	/// MemberwiseClone makes a shallow copy; all four fields are strings.
	/// </summary>
	public override   object Clone ()
	{
		object b = MemberwiseClone();
		return b;
	}
}
}
