/*
 * Holds small text records and a JSON tree, and runs a JSON feed client over ServiceBase.
 * AuthState, StringPair and FlaggedText wrap TextBuffer fields behind get/set methods. JsonNode
 * builds a tree from a JsonDocument by walking numbered paths, and writes the tree back out as
 * JSON text. FeedClient builds request URLs and sends them through b(...). HandleError passes
 * successful bodies to ParseResponse, which reads the paging token and the item paths.
 * ResolveEntryIndex loads one item into the entries list, the get/set helpers change that list,
 * and WriteEntries turns it into the body for add and update requests.
 */
using System;
using System.Data;

namespace App.Buffers
{
	#region AuthState

	/// <summary>
	/// Groups an enabled flag with two text buffers. Reset runs from the constructor, so a new
	/// instance has passed through the same calls as a reset one.
	/// </summary>
	internal sealed class AuthState : ICloneable
	{
		#region Variables

		private bool enabled = false;
		private TextBuffer primary = new TextBuffer();
		private TextBuffer secondary = new TextBuffer();

		#endregion

		#region Public Methods

		public AuthState()
		{
			Reset();
		}

		public void Reset()
		{
			enabled = false;
			primary.s();
			secondary.s();
		}

		public string GetPrimary()
		{
			string s = primary.p();
			return s;
		}

		public void SetPrimary(string s)
		{
			primary.A(s);
		}

		public string GetSecondary ()
		{
			string s = secondary.p();
			return s;
		}

		public void SetSecondary(string s)
		{
			secondary.A (s);
		}

		public bool IsEnabled ()
		{
			bool b = enabled;
			return b;
		}

		public void SetEnabled (bool b)
		{
			enabled = b;
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone refers to the same TextBuffer objects
		/// as the original. JsonNode.Clone differs: it gives each copy its own buffers.
		/// </summary>
		public object Clone ()
		{
			object o = MemberwiseClone ();
			return o;
		}

		#endregion
	}

	#endregion

	#region StringPair

	/// <summary>
	/// Holds two text buffers that are set and read independently. Clone shares both buffers with
	/// the original, as MemberwiseClone copies only references.
	/// </summary>
	internal sealed class StringPair : ICloneable
	{
		#region Variables

		TextBuffer first = new TextBuffer();
		TextBuffer second = new TextBuffer();

		#endregion

		#region Public Methods

		public StringPair()
		{
			Reset();
		}

		public void Reset()
		{
			first.s();
			second.s();
		}

		public string GetFirst()
		{
			string s = first.p ();
			return s;
		}

		public void SetFirst(string s)
		{
			first.A(s);
		}

		public string GetSecond()
		{
			string s = second.p();
			return s;
		}

		public void SetSecond(string s)
		{
			second.A(s);
		}

		public object Clone()
		{
			object o = MemberwiseClone();
			return o;
		}

		#endregion
	}

	#endregion

	#region FlaggedText

	/// <summary>
	/// Pairs one text buffer with an active flag. The constructor resets both, and Clone shares the
	/// buffer with the copy.
	/// </summary>
	internal sealed class FlaggedText : ICloneable
	{
		#region Variables

		private bool active;
		TextBuffer text = new TextBuffer();

		#endregion

		#region Public Methods

		public FlaggedText()
		{
			Reset();
		}

		public void Reset()
		{
			active = false;
			text.s();
		}

		public string GetText()
		{
			string s = text.p();
			return s;
		}

		public void SetText(string s)
		{
			text.A(s);
		}

		public bool IsActive()
		{
			bool b = active;
			return b;
		}

		public void SetActive(bool b)
		{
			active = b;
		}

		public object Clone()
		{
			object o = MemberwiseClone();
			return o;
		}

		#endregion
	}

	#endregion

	#region JsonNode

	/// <summary>
	/// A node of a JSON tree: a name, a scalar value or a list of child nodes, and the document
	/// path it was read from.
	/// </summary>
	internal sealed class JsonNode : ICloneable
	{
		#region Variables

		/// <summary>
		/// Used by WriteTo only for a node with no children and an empty value: 0 writes "", 1
		/// writes [] and 2 writes {}.
		/// </summary>
		private int depth;
		/// <summary>
		/// 0 makes WriteTo wrap the value in quotes, and 1 writes it bare. It is set only by
		/// ParseJson and SetBoolValue; SetValue leaves it unchanged.
		/// </summary>
		private int valueKind;
		TextBuffer name = new TextBuffer();
		TextBuffer value = new TextBuffer();
		ObjectList children = new ObjectList();
		TextBuffer path = new TextBuffer();

		#endregion

		#region Public Methods

		public JsonNode()
		{
			Reset ();
		}

		private void Reset ()
		{
			name.s();
			value.s();
			path.s();
			children.Clear();
			depth = 0;
			valueKind = 0;
		}

		public string GetName()
		{
			string s = name.p();
			return s;
		}

		public int AssignName(string s)
		{
			int i = name.A(s);
			return (i);
		}

		public string GetValue()
		{
			string s = value.p();
			return s;
		}

		/// <summary>
		/// Calls O() on the stored value buffer itself rather than on a copy before the m("true")
		/// test. IsTrueEntry instead copies into a fresh buffer first.
		/// </summary>
		public bool IsTrueValue()
		{
			value.O();
			if(value.m("true"))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Sets valueKind to 1 after storing the text, so WriteTo emits true or false without
		/// quotes.
		/// </summary>
		public void SetBoolValue(bool b)
		{
			if(b)
				SetValue("true");
			else
				SetValue("false");
			valueKind = 1;
		}

		/// <summary>
		/// Any non-empty value puts depth back to 0. An empty value leaves depth as it was, so an
		/// empty leaf keeps its [] or {} form.
		/// </summary>
		public void SetValue(string s)
		{
			value.A(s);
			if(GetLength(s) > 0)
				SetDepth(0);
		}

		public int GetDepth()
		{
			int i = depth;
			return i;
		}

		/// <summary>
		/// Always returns 0, whatever the new depth.
		/// </summary>
		public int SetDepth(int newDepth)
		{
			depth = newDepth;
			int i = 0;
			return i;
		}

		/// <summary>
		/// Clears existing children, moves the document to nodePath and records the path. The node
		/// becomes a leaf or a parent depending on document.k().
		/// </summary>
		public void ParseJson(JsonDocument document, string nodePath)
		{
			ClearChildren ();
			document.n(nodePath);
			path.A (nodePath);
			if(document.k() <= 0)
			{
				// Leaf case: valueKind is chosen from the raw text before TrimQuotes runs. The
				// explicit SetDepth(0) covers an empty value, for which SetValue leaves depth
				// alone.
				TextBuffer text = new TextBuffer();
				AssignName (document.O());
				text.A (document.nn());
				valueKind = text.Eg("\"") ? 0 : 1;
				TrimQuotes(text);
				SetValue(text.p ());
				SetDepth(0);
			}
			else
			{
				TextBuffer childPath = new TextBuffer();

				// The count and the name are read before the loop, because each child's ParseJson
				// calls document.n with a different path before reading the same document.
				int count = document.k();
				AssignName (document.O());
				for(int i=0; i<count; i++)
				{
					JsonNode child = new JsonNode();
					// The child path is nodePath followed by "/[", i + 1 and "]". For nodePath
					// "/json/items/[1]", the first child's path is built from "/json/items/[1]",
					// "/[", 1 and "]".
					childPath.A (nodePath);
					childPath.E ("/[");
					childPath.t (i + 1);
					childPath.E ("]");
					child.ParseJson (document, childPath.p ());
					this.AddChild(child);
					// Runs on every pass, so the last child decides the depth: 2 if it has a name,
					// 1 if not.
					if(GetLength(child.GetName()) > 0)
						SetDepth(2);
					else
						SetDepth(1);
				}
			}
		}

		/// <summary>
		/// Appends this node as JSON text. A name prefix is written only when name.y() is above
		/// zero, so array elements come out without one.
		/// </summary>
		public void WriteTo(TextBuffer output)
		{
			int count;
			if(name.y() > 0)
			{
				output.E ("\"");
				output.E (GetName ());
				output.E ("\":");
			}
			if(GetChildCount () <= 0)
			{
				if(GetLength (GetValue ()) > 0)
				{
					if(valueKind == 0)
					{
						output.E ("\"");
						output.E (GetValue ());
						output.E ("\"");
					}
					else
						output.E (GetValue ());
				}
				else
				{
					if(GetDepth () == 0)
						output.E ("\"\"");
					else if (GetDepth () == 1)
						output.E ("[]");
					else
						output.E ("{}");
				}
			}
			else
			{
				// Only the first child's name decides between an object and an array. Children are
				// joined by ",\r\n", the last is followed by "\r\n", and the closing bracket gets
				// its own "\r\n".
				count = GetChildCount ();
				bool named = false;
				JsonNode child = this.GetChild (0);
				if(GetLength (child.GetName ()) > 0)
					named = true;
				if(named)
					output.E ("{\r\n");
				else
					output.E ("[\r\n");
				for(int index=0; index<count; index++)
				{
					child = this.GetChild (index);
					child.WriteTo (output);
					if(index != (count - 1))
						output.E (",\r\n");
					else
						output.E ("\r\n");
				}
				if(named)
					output.E ("}\r\n");
				else
					output.E ("]\r\n");
			}
		}

		/// <summary>
		/// The new node keeps valueKind 0, so WriteTo writes childValue in quotes.
		/// </summary>
		public void AddStringChild(string childName, string childValue)
		{
			JsonNode node = new JsonNode();
			node.AssignName(childName);
			node.SetValue(childValue);
			this.AddChild(node);
		}

		/// <summary>
		/// SetBoolValue sets valueKind 1, so this child is written as a bare true or false.
		/// </summary>
		public void AddBoolChild(string childName, bool childValue)
		{
			JsonNode node = new JsonNode();
			node.AssignName(childName);
			node.SetBoolValue(childValue);
			this.AddChild(node);
		}
		/// <summary>
		/// Deep copy: name, value and path get new buffers, and each child is cloned recursively.
		/// Edits to the copy's tree do not reach the original's list.
		/// </summary>
		public object Clone()
		{
			JsonNode o = (JsonNode) MemberwiseClone();
			o.name = new TextBuffer();
			o.name.A(name.p());
			o.value = new TextBuffer();
			o.value.A(value.p());
			o.path = new TextBuffer();
			o.path.A(path.p());
			o.children = new ObjectList();
			for(int i = 0; i < GetChildCount(); i++)
				o.children.Add(GetChild(i).Clone());
			return o;
		}

		#endregion
		
		#region Private Methods

		#region Children

		public void AddChild(JsonNode child)
		{
			children.Add(child);
		}

		public int GetChildCount()
		{
			int i = children.D();
			return i;
		}

		public void ClearChildren()
		{
			children.Clear();
		}

		/// <summary>
		/// Returns null for an index outside 0 to count minus 1 instead of failing.
		/// </summary>
		public JsonNode GetChild(int i)
		{
			if(i < 0 || i >= children.D())
				return null;
			return (JsonNode) children.G(i);
		}

		#endregion

		#region Helpers

		#region Text Helpers

		/// <summary>
		/// Treats null as length 0, so callers can pass a possibly null name or value.
		/// </summary>
		public static int GetLength(string text)
		{
			if(text == null) 
				return 0;
			int i = text.Length;
			return i;
		}

		/// <summary>
		/// The end check runs only when the start check matched, so text with a closing quote and
		/// no opening one is left alone. When y() is 1 it uses s(), because n(0, y() - 1) would ask
		/// for a length of 0.
		/// </summary>
		public static void TrimQuotes(TextBuffer text)
		{
			bool started = false;
			if(text.Eg("\"")) 
			{
				text.B(1);
				started = true;
			}
			if(started && text.z("\"")) 
			{
				if(text.y() == 1) 
					text.s();
				else
					text.n(0, text.y() - 1);
			}
		}

		#endregion

		#endregion

		#endregion
	}
	#endregion

	#region FeedClient

	/// <summary>
	/// JSON feed client on ServiceBase. Requests go out through b(...), responses come back through
	/// HandleError, and the fields of the selected entry are kept as JsonNode objects in entries.
	/// </summary>
	internal sealed class FeedClient : ServiceBase
	{
		#region Variables

		/// <summary>
		/// Chooses how ParseResponse treats the body: 0 reads one entry at "/json", 1 reads a page
		/// of items, and 2 ignores the body. ClearState and DeleteEntry set 2.
		/// </summary>
		protected internal int operation;
		IEntryHandler handler = null;
		JsonDocument document;
		int apiKind;
		TextBuffer baseUrl = new TextBuffer();
		TextBuffer feedUrl = new TextBuffer();
		/// <summary>
		/// Filled by ParseResponse from the response's paging field. FetchWithQuery sends it back
		/// as pageToken, or uses it as the whole URL when apiKind is 1.
		/// </summary>
		TextBuffer nextPageToken = new TextBuffer();
		TextBuffer itemsPath = new TextBuffer();
		/// <summary>
		/// Top-level fields of the entry selected by ResolveEntryIndex. WriteEntries serialises
		/// this list as the request body.
		/// </summary>
		ObjectList entries = new ObjectList();

		#endregion

		#region Public Methods

		/// <summary>
		/// Methods that call handler without a null check (NotifyEntry, GetEntryCount and the other
		/// Notify overrides) need entryHandler to be non-null.
		/// </summary>
		public FeedClient(object owner, object settings, IEntryHandler entryHandler) : base(owner, settings) 
		{
			document = new JsonDocument(owner, settings);
			handler = entryHandler;
			base.H.A("application/json");
			apiKind = 0;
			itemsPath.A("/json/items");
			// Any exception from ClearState is caught and dropped here, so construction still
			// completes.
			try 
			{
				ClearState();
			} 
			catch(System.Exception e) 
			{ 
			};
		}

		/// <summary>
		/// Setting operation to 2 makes ParseResponse ignore bodies until a request method sets 0
		/// or 1.
		/// </summary>
		private void ClearState() 
		{
			operation = 2;
			ConfigureDocument();
			baseUrl.s();
			feedUrl.s();
			entries.Clear();
			nextPageToken.s();
		}

		public void SetBaseUrl(string url) 
		{
			baseUrl.A(url); 
		}

		public string GetBaseUrl() 
		{
			string url = baseUrl.p();
			return url; 
		}

		public string GetFallbackUrl() 
		{
			string url = feedUrl.p();
			return url; 
		}

		public void SetNextPageToken(string token) 
		{
			nextPageToken.A(token); 
		}

		public string GetNextPageToken() 
		{
			string token = nextPageToken.p();
			return token; 
		}

		public void SetOperation(int value) 
		{
			operation = value; 
		}

		public void ParseDocument(string path) 
		{
			document.n(path); 
		}

		public string GetDocumentText() 
		{ 
			string text = document.z(); 
			return text; 
		}

		public string GetDocumentValue()
		{
			string text = document.O();
			return text; 
		}

		public string GetDocumentName() 
		{ 
			string text = document.p(); 
			return text; 
		}

		public string GetDocumentKey() 
		{ 
			string text = document.na(); 
			return text; 
		}

		public string GetDocumentCurrent() 
		{ 
			string text = document.nn(); 
			return text; 
		}

		public ObjectList GetDocumentNodes() 
		{
			ObjectList nodes = document.X(); 
			return nodes; 
		}

		public override void ResetState() 
		{
			ClearState(); 
			base.ResetState(); 
		}

		#endregion

		#region Requests

		/// <summary>
		/// Two checks come first: the URL must be non-empty, and base.a must be empty.
		/// ResolveEntryIndex fills base.a from an "etag" field, so an entry loaded with one blocks
		/// Add until the index is set to -1.
		/// </summary>
		public void AddEntryCore(string url, ObjectList parameters, bool withQuery) 
		{
			if(t(url) == 0) {
				throw new ServiceException(601, "You must provide an URL when performing an Add.");
			}
			if(base.a.y() != 0) {
				throw new ServiceException(611, "The ETag value must be empty before creating a new entry. Set Index to -1 to clear existing entries.");
			}
			operation = 0;
			TextBuffer body = new TextBuffer();
			TextBuffer fullUrl = new TextBuffer();
			if(withQuery)
			{
				// With withQuery set, J builds the final URL from url and parameters into fullUrl,
				// and that result replaces url.
				J (url, fullUrl, parameters);
				url = fullUrl.p ();
			}
			this.WriteEntries(body);
			b(url, 2, 2, body.p ());
		}

		/// <summary>
		/// feedUrl is used whenever feedUrl.y() is nonzero, and baseUrl otherwise. The same rule
		/// applies in FetchWithQuery and BuildEntryPath.
		/// </summary>
		public void AddEntry(ObjectList parameters, bool withQuery) 
		{
			if(baseUrl.y() == 0 && feedUrl.y() == 0) {
				throw new ServiceException(601, "You must provide an URL when performing an Add.");
			}
			if(base.a.y() != 0) {
				throw new ServiceException(611, "The ETag value must be empty before creating a new entry. Set Index to -1 to clear existing entries.");
			}
			if(feedUrl.y() == 0)
				AddEntryCore(baseUrl.p(), parameters, withQuery);
			else
				AddEntryCore(feedUrl.p (), parameters, withQuery);
		}

		public void UpdateEntryCore(string url, bool replace, ObjectList parameters, bool withQuery) 
		{
			if((baseUrl.y() == 0 && feedUrl.y() == 0) || t(url) == 0) {
				throw new ServiceException(601, "You must provide an URL when performing an Update.");
			}
			operation = 0;
			TextBuffer body = new TextBuffer();
			TextBuffer fullUrl = new TextBuffer();
			if(withQuery)
			{
				J (url, fullUrl, parameters);
				url = fullUrl.p ();
			}
			this.WriteEntries(body);
			// The replace and non-replace calls differ only in b's second argument. The body and
			// the third argument are the same.
			if(replace)
			{
				b(url, 5, 5, body.p ());
			}
			else
			{
				b(url, 4, 5, body.p ());
			}
		}

		/// <summary>
		/// Updates the entry whose "id" field is loaded in entries. The URL comes from
		/// BuildEntryPath, so the id must be present before this is called.
		/// </summary>
		public void UpdateEntryById(bool replace, ObjectList parameters, bool withQuery) 
		{
			TextBuffer path;
			if(baseUrl.y() == 0 && feedUrl.y() == 0) {
				throw new ServiceException(601, "You must provide an URL when performing an Update.");
			}
			if(t(GetEntryValue ("id")) == 0) {
				throw new ServiceException(601, "Invalid entry index, can't get entry id.");
			}
			path = new TextBuffer();
			BuildEntryPath(GetEntryValue ("id"), path);
			UpdateEntryCore(path.p (), replace, parameters, withQuery);
		}

		public void ReplaceEntry(ObjectList parameters, bool withQuery) 
		{
			UpdateEntryById(true, parameters, withQuery); 
		}

		/// <summary>
		/// -1 means no result limit, because FetchWithQuery adds a maximum only when maxResults is
		/// 0 or more.
		/// </summary>
		public void FetchAll() 
		{ 
			FetchPage(-1); 
		}

		public void FetchPage(int maxResults) 
		{
			ObjectList parameters = new ObjectList();
			FetchWithQuery(parameters, maxResults); 
		}

		public void FetchWithQuery(ObjectList parameters, int maxResults) 
		{
			TextBuffer url;
			if(t (GetBaseUrl()) == 0 && feedUrl.y() == 0) {
				throw new ServiceException(601, "URL is empty.");
			}
			operation = 1;
			url = new TextBuffer();
			// When apiKind is 1, a stored token is used as the complete request URL, and
			// parameters and maxResults are not added.
			if(nextPageToken.y() > 0 && apiKind == 1)
			{
				url.A (nextPageToken.p ());
			}
			else
			{
				ObjectList query;
				QueryParameter param, extra;
				bool hasPageToken = false;
				bool hasMaxResults = false;
				// The page-size parameter is named "maxResults" for apiKind 0 and "top" otherwise.
				// A caller-supplied parameter with either name takes priority over the added one.
				bool usesPageToken = apiKind == 0;
				string maxName = apiKind == 0 ? "maxResults" : "top";
				query = new ObjectList ();
				for(int i = 0; i < parameters.D (); i++)
				{
					param = (QueryParameter)parameters.G (i);
					if(usesPageToken && base.t (param.u (), "pageToken") == 0)
					{
						hasPageToken = true;
					}
					if(t (param.u (), maxName) == 0)
					{
						hasMaxResults = true;
					}
					query.Add (param);
				}
				// Example with apiKind 0, no parameters, a stored token and maxResults 10: the
				// query gets pageToken set to the token, then maxResults set to 10.
				if(usesPageToken && !hasPageToken && nextPageToken.y() > 0)
				{
					extra = new QueryParameter ();
					extra.Q ("pageToken");
					extra.F (nextPageToken.p ());
					query.Add (extra);
				}
				if(!hasMaxResults &&  maxResults >= 0)
				{
					extra = new QueryParameter ();
					extra.Q (maxName);
					extra.B (maxResults);
					query.Add (extra);
				}

				if(feedUrl.y() == 0)
				{
					J (baseUrl.p(), url, query);
				}
				else
				{
					J (feedUrl.p (), url, query);
				}
			}
			b(url.p (), 1, 1, "");
		}

		/// <summary>
		/// Deletes the entry whose "id" field is currently loaded in entries.
		/// </summary>
		public override void DeleteCurrentEntry() 
		{
			DeleteEntry(GetEntryValue("id")); 
		}

		public void DeleteEntry(string id) 
		{
			TextBuffer path;
			if(baseUrl.y() == 0 && feedUrl.y() == 0) {
				throw new ServiceException(601, "You must provide an URL when performing an Delete.");
			}
			if(t(id) == 0) {
				throw new ServiceException(601, "Invalid entry index, can't get entry id.");
			}
			// operation 2 makes ParseResponse skip the delete response.
			operation = 2;
			path = new TextBuffer();
			BuildEntryPath(id, path);
			b(path.p(), 3, 6, "");
		}

		public void GetEntry(string id) 
		{
			TextBuffer path;
			if(baseUrl.y() == 0 && feedUrl.y() == 0) {
				throw new ServiceException(601, "You must provide an URL when performing get entry.");
			}
			// operation 0 makes ParseResponse treat the reply as one entry at "/json".
			operation = 0;
			path = new TextBuffer();
			BuildEntryPath(id, path);
			b(path.p(), 1, 1, "");
		}

		/// <summary>
		/// For the "FeedURL" setting, context.G() decides the direction: either feedUrl is
		/// returned, or context.m() is stored into feedUrl and an empty string is returned. Other
		/// settings go to the base class.
		/// </summary>
		protected internal override string GetFeedValue(RequestContext context) 
		{
			string result;
			if(context.G("FeedURL")) {
				if(context.G()) {
					result = feedUrl.p();
				} else {
					feedUrl.A(context.m());
					result = "";
				}
			} 
			else 
			{
				result = base.GetFeedValue(context);
			}
			return result;
		}

		/// <summary>
		/// With an error and a non-empty body, every code except 301 goes through
		/// ThrowServiceError, which always throws. A 301, or an empty body, rethrows the error as
		/// given. The body is parsed only when there is no error and parse is set.
		/// </summary>
		protected internal override void HandleError(ServiceException error, bool parse) 
		{
			TextBuffer body = new TextBuffer();
			w(body);
			if(error != (ServiceException) null)
			{
				if(body.y() > 0)
				{
					if(error.Q() != 301)
					{
						this.ThrowServiceError(body);
					}
					else
					{
						throw error;
					}
				}
				else
				{
					throw error;
				}
			}
			if(parse)
			{
				ParseResponse(body.p ());
			}
		}

		public int GetEntryCount() 
		{
			int count = handler.w();
			return count; 
		}

		protected internal override void OnEntryCount(int count) 
		{
			base.OnEntryCount(count);
			base.Z(GetEntryCount());
		}

		#endregion

		#region Private Methods

		#region Response Handling

		private void ConfigureDocument()
		{
			document.H ();
			document.w (true);
			// With no handler the flag passed to c is true. Otherwise it is the opposite of
			// handler.m().
			document.c (handler != (IEntryHandler) null ? !handler.m() : true);
		}

		/// <summary>
		/// Always throws. An unparsable body becomes error 605 carrying the raw body. Otherwise the
		/// text at /json/error/message, stripped of quotes, is passed to the handler and thrown as
		/// 602 or 605.
		/// </summary>
		private void ThrowServiceError(TextBuffer body)
		{
			TextBuffer message = new TextBuffer ();

			ConfigureDocument ();
			try 
			{
				document.wo (body.p ());
			}
			catch (System.Exception parseError)
			{
				throw new ServiceException (605, body.p ());
			}
			try
			{
				document.n ("/json/error/message");
				message.A (document.nn ());
				JsonNode.TrimQuotes (message);
			}
			catch (System.Exception readError)
			{
				// If the message path cannot be read, message is filled from body.n() instead.
				message.r (body.n ());
			}
			if(handler != (IEntryHandler) null)
			{
				handler.m (message);
			}
			// Only these two message texts map to 602. Every other message is 605.
			if(message.EC ("Invalid Credentials") || message.EC ("Login Required"))
			{
				throw new ServiceException (602, message.p ());
			}
			else
			{
				throw new ServiceException (605, message.p ());
			}
		}

		private void ParseResponse(string text) 
		{
			string path;
			bool found;
			int count, index;
			TextBuffer itemPath;
			// When operation is 2, agc and agb are left untouched along with everything else.
			if(operation != 2) 
			{
				agc = -1;
				agb.B(0);
				if(text != (string) null && t(text) > 0) 
				{
					ConfigureDocument();
					document.wo(text);
					document.n("/json");
					if(operation == 0) 
					{
						agb.p("/json");
						F(0);
						NotifyEntry(0);
					} 
					else
					{
						path = "";
						if(apiKind == 1) 
						{
							// When apiKind is 1, "@odata.nextLink" is tried first and
							// "@odata.deltaLink" second. The first one present becomes the stored
							// token, without its quotes.
							path = "/json/@odata.nextLink";
						} 
						else if(apiKind == 0) 
						{
							path = "/json/nextPageToken";
						} 
						else if(apiKind == 2)
						{
							path = "/json/cursor";
						}
						found = false;
						if(document.D(path)) 
						{
							found = true;
						} 
						else
						{
							if(apiKind == 1) 
							{
								path = "/json/@odata.deltaLink";
								if(document.D(path)) 
								{
									found = true;
								}
							}
						}
						if(found) 
						{
							document.n(path);
							nextPageToken.A(document.nn());
							JsonNode.TrimQuotes(nextPageToken);
						} 
						else 
						{
							nextPageToken.s();
						}
						// Each item under "/json/items" is visited as "/json/items/[n]", with n
						// starting at 1, while the index passed to F and NotifyEntry starts at 0.
						// With no items array, only F(-1) runs.
						if(document.D(itemsPath.p ()))
						{
							document.n(itemsPath.p ());
							count = document.k();
							for(index = 0; index < count; index++) 
							{
								itemPath = new TextBuffer ();
								itemPath.A (itemsPath.p ());
								itemPath.E ("/[");
								itemPath.t (index + 1);
								itemPath.E ("]");
								document.n (itemPath.p ());
								agb.p (itemPath.p ());
								F(index);
								NotifyEntry(index);
							}
						}
						else
						{
							F(-1);
						}
					}
				} 
			}
		}

		#endregion

		#region Entry Index

		/// <summary>
		/// create is false, so the etag only updates an "etag" field that is already in entries.
		/// </summary>
		public override void OnEtagChanged(string etag) 
		{
			SetEntryValue("etag", etag, false); 
			base.OnEtagChanged(etag);
		}

		/// <summary>
		/// An index outside the accepted range becomes -1 when allowReset is set. -1 itself is
		/// always accepted. Any other out-of-range value throws 629. With -1, entries and base.a
		/// stay as cleared at the start.
		/// </summary>
		public override void ResolveEntryIndex(int index, bool allowReset) 
		{
			entries.Clear();
			base.a.s();
			int count;
			TextBuffer itemPath;
			JsonNode node;
			if (index < 0 || index >= base.w()) 
			{
				if(allowReset) 
				{
					index = -1;
				} 
				else if(index != -1) 
				{
					throw new ServiceException(629, "Invalid entry index.");
				}
			}
			agc = index;
			if (index > -1) 
			{
				document.n(agb.u(index));
				count = document.k();
				itemPath = new TextBuffer();
				// Each direct child of the item becomes one JsonNode, read from the item path
				// followed by "/[", i + 1 and "]".
				for(int i = 0; i < count; i++) 
				{
					node = new JsonNode();
					itemPath.A(agb.u(index));
					itemPath.E("/[");
					itemPath.t(i + 1);
					itemPath.E("]");
					node.ParseJson(document, itemPath.p ());
					entries.Add(node);
				}
				base.a.s();
				// base.a takes the value of the first entry named "etag". AddEntryCore checks this
				// value.
				for(int i = 0; i < entries.D();i++) 
				{
					node = (JsonNode) entries.G(i);
					if(t(node.GetName(), "etag") == 0) 
					{
						base.a.A(node.GetValue());
						break;
					}
				}
			}
		}

		#endregion

		#endregion

		#region Entry Access

		/// <summary>
		/// Example: an entry "title" with value x, followed by a parsed unquoted "done" of true,
		/// gives {\r\n"title":"x",\r\n"done":true\r\n}\r\n.
		/// </summary>
		protected internal void WriteEntries(TextBuffer output)
		{
			output.s ();
			output.E ("{\r\n");
			for (int i = 0; i < entries.D (); i++) 
			{
				JsonNode node = (JsonNode) entries.G (i);
				node.WriteTo (output);
				if (i < (entries.D () - 1))
				{
					output.E (",\r\n");
				}
				else
				{
					output.E ("\r\n");
				}
			}
			output.E ("}\r\n");
		}

		protected internal JsonNode FindEntry (string name)
		{
			JsonNode node = FindOrCreateEntry (name, false);
			return node;
		}

		/// <summary>
		/// Returns the first entry whose name matches. With create set, a missing name is appended
		/// as an empty node, and the last list element is returned.
		/// </summary>
		protected internal JsonNode FindOrCreateEntry (string name, bool create)
		{
			
			JsonNode node;
			for (int i = 0; i < entries.D (); i++) 
			{
				node = (JsonNode) entries.G (i); 
				if(t (node.GetName (), name) == 0)
				{
					return node;
				}
			}
			if(create) 
			{
				node = new JsonNode ();
				node.AssignName (name);
				entries.Add (node);
				return (JsonNode) entries.G (entries.D () - 1);
			} 
			else 
			{
				return (JsonNode) null;
			}
		}

		protected internal JsonNode FindChild (JsonNode parent, string childName)
		{
			JsonNode child = FindOrCreateChild (parent, childName, false);
			return (child);
		}

		/// <summary>
		/// A null parent gives null even when create is true. New children are added after the
		/// existing ones.
		/// </summary>
		protected internal JsonNode FindOrCreateChild (JsonNode parent, string childName, bool create)
		{
			if(parent == (JsonNode) null)
			{
				return (JsonNode) null;
			}
			for(int i = 0; i < parent.GetChildCount (); i++) 
			{
				JsonNode child = parent.GetChild (i);
				if(t (childName, child.GetName ()) == 0) 
				{
					return child;
				}
			}
			if(create) 
			{
				JsonNode added;
				added = new JsonNode ();
				added.AssignName (childName);
				parent.AddChild (added);
				return parent.GetChild (parent.GetChildCount() - 1);
			} 
			else 
			{
				return (JsonNode) null;
			}
		}

		/// <summary>
		/// A missing field gives "" rather than null, so callers can pass the result straight to
		/// t(...).
		/// </summary>
		protected internal string GetEntryValue (string name)
		{
			JsonNode node = FindEntry (name);
			if(node != (JsonNode) null)
			{
				if(t (node.GetName (), name) == 0)
				{
					return node.GetValue ();
				}
			}
			return "";
		}

		protected internal bool IsTrueEntry (string name)
		{
			TextBuffer text = new TextBuffer ();
			text.A (GetEntryValue (name));
			text.O ();
			if(text.m ("true"))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Changes only the first matching entry. When the name is missing and create is set, the
		/// new node goes through entries.F instead of Add.
		/// </summary>
		protected internal void SetEntryValue (string name, string value, bool create)
		{
			JsonNode node = FindEntry (name);
			if(node != (JsonNode) null)
			{
				if(t (node.GetName (), name) == 0)
				{
					node.SetValue (value);
				}
			}
			else if (create)
			{
				JsonNode added;
				added = new JsonNode ();
				added.AssignName (name);
				added.SetValue (value);
				entries.F (added);
			}
		}

		protected internal string GetChildValue (string name, string childName)
		{
			JsonNode node = FindEntry (name);
			if(node != (JsonNode) null) 
			{
				JsonNode child = FindChild (node, childName);
				if(child != (JsonNode) null)
				{
					return child.GetValue ();
				}
			}
			return "";
		}

		protected internal bool IsTrueField (string name, string childName)
		{
			TextBuffer text = new TextBuffer ();
			text.A (GetChildValue (name, childName));
			text.O ();
			if(text.m ("true"))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// An existing child gets the new value and the method returns. With create set, a missing
		/// parent entry and then a missing child are added, and the value is stored only on the new
		/// child.
		/// </summary>
		protected internal void SetChildValue (string name, string childName, string value, bool create)
		{
			JsonNode node = FindEntry (name);
			if(node != (JsonNode) null)
			{
				JsonNode child = FindChild (node, childName);
				if(child != (JsonNode) null)
				{
					child.SetValue (value);
					return;
				}
			}
			if (create)
			{
				if(node == (JsonNode) null)
				{
					JsonNode added;
					added = new JsonNode ();
					added.AssignName (name);
					entries.Add (added);
					node = FindEntry (name);
				}
				JsonNode existing = FindChild (node, childName);
				if(existing == (JsonNode) null) 
				{
					JsonNode added;
					added = new JsonNode ();
					added.AssignName (childName);
					added.SetValue (value);
					node.AddChild (added);
				}
			}
		}

		/// <summary>
		/// The value is stored as "True" or "False".
		/// </summary>
		protected internal void SetChildBool (string name, string childName, bool value, bool create)
		{
			// A child created here keeps valueKind 0, so WriteTo writes the text in quotes rather
			// than as a JSON boolean.
			if(value)
			{
				SetChildValue (name, childName, "True", create);
			}
			else
			{
				SetChildValue (name, childName, "False", create);
			}
		}

		/// <summary>
		/// Only the index of the first match is passed to entries.B.
		/// </summary>
		protected internal void RemoveEntry (string name)
		{
			int found = -1;
			for (int i = 0; i < entries.D (); i++) 
			{
				JsonNode node = (JsonNode) entries.G (i);
				if(t (node.GetName (), name) == 0) 
				{
					found = i;
					break;
				}
			}
			if(found != -1)
			{
				entries.B (found);
			}
		}

		/// <summary>
		/// Builds an entry URL from feedUrl, or from baseUrl when feedUrl is empty. A "/" is added
		/// only when path.z("/") is false, and the id goes last through EY. An empty id throws 601
		/// before path is touched.
		/// </summary>
		protected internal void BuildEntryPath (string id, TextBuffer path)
		{
			if(t (id) == 0) 
			{
				throw new ServiceException (601, "You must provide an Entry ID.");
			}
			path.s ();
			if(feedUrl.y() == 0)
			{
				path.En (baseUrl);
			}
			else
			{
				path.En (feedUrl);
			}
			if(!path.z ("/"))
			{
				path.E ("/");
			}
			path.EY (id);
		}

		#endregion

		#region Notifications

		/// <summary>
		/// Each Notify override hands its arguments to the matching handler method. NotifyMessage
		/// also calls the base class first.
		/// </summary>
		protected internal override void NotifyEntry(int index) 
		{
			handler.ho(index);
		}

		public override void NotifyStatus(int code, string text) 
		{
			handler.x(code, text);
		}

		public override void NotifyMessage(int code, string text) 
		{
			base.NotifyMessage(code, text); 
			handler.S(code, text);
		}

		public override void NotifyFlag(int flag) 
		{
			handler.hf(flag);
		}

		public override void NotifyText(int code, string text) 
		{
			handler.a(code, text);
		}

		public override void NotifyPair(string first, string second) 
		{
			handler.M(first, second);
		}

		public override void NotifyFull(string first, string second, string third, string fourth, string fifth, bool flag) 
		{
			handler.R(first, second, third, fourth, fifth, flag);
		}

		public override void NotifyCount(int count) 
		{
			handler.hC(count);
		}

		public override void NotifyNamedInt(string name, int value, string text) 
		{
			handler.d(name, value, text);
		}

		public override void NotifyBytes(int code, long position, int length, byte[] data) 
		{
			handler.P(code, position, length, data);
		}

		public override void NotifyString(string text) 
		{
			handler.hb(text);
		}

		public override void NotifyArrays(byte[] data, string first, string second, string third, bool[] flags) 
		{
			handler.b(data, first, second, third, flags);
		}

		#endregion
	}
	#endregion
}
