/*
 * Drives JSON create, read, update, delete and list requests against a base URL, which is feedUrl
 * when set and primaryUrl otherwise, and keeps the selected entry as JsonNode fields in entries.
 * Each request method sets state and then calls SendText. OnCompleted later reads the reply,
 * raises DriveException for error bodies, and passes successful ones to ProcessResponse, which
 * uses state to ignore the body, treat it as one entry, or walk its items array and keep the
 * paging token. SetStatusCode loads one registered item's fields into entries and copies its etag
 * into RequestLine, and WriteEntries turns entries back into the body for Add and Update. The
 * field helpers read and edit entries by name, and the remaining overrides forward events to the
 * shared TransferContext.
 */
using System;

namespace CalendarEvents
{
	internal sealed class EntryClient : TransferRequest
	{

		/// <summary>
		/// Request mode read by ProcessResponse: 0 after add, update and single-entry get, where
		/// the whole body is one entry; 1 after a list, where items are walked and the paging token
		/// kept; 2 after delete and reset, where the body is ignored.
		/// </summary>
		protected internal int state;

		private JsonReader jsonReader;

		/// <summary>
		/// Paging dialect. 0 sends pageToken and maxResults and reads /json/nextPageToken. 1 sends
		/// top and reuses the stored nextLink or deltaLink as the whole next URL. 2 reads
		/// /json/cursor. The constructor sets 0.
		/// </summary>
		private int apiStyle;

		/// <summary>
		/// Receiver of forwarded events. ResetReader allows null, but OnStatusChanged,
		/// GetMaxResults and the forwarding overrides call it directly, so it must be set before
		/// they run.
		/// </summary>
		private TransferContext context = null;

		private TextBuffer primaryUrl = new TextBuffer();

		private TextBuffer feedUrl = new TextBuffer();

		/// <summary>
		/// Paging value from the last list reply; GetHeaders and SetNextPageToken expose it, and
		/// BuildListRequest sends it back.
		/// </summary>
		private TextBuffer nextPageToken = new TextBuffer();

		/// <summary>
		/// Path of the array that ProcessResponse walks in list replies; item paths are built on
		/// it.
		/// </summary>
		private TextBuffer itemsPath = new TextBuffer();

		/// <summary>
		/// Top-level fields of the selected entry as JsonNode objects, filled by SetStatusCode and
		/// serialized by WriteEntries.
		/// </summary>
		private ObjectList entries = new ObjectList();

		public EntryClient(object owner, object config, TransferContext transferContext) : base(owner, config)
		{
			jsonReader = new JsonReader(owner, config);
			context = transferContext;
			UrlBuffer.F("application/json");
			apiStyle = 0;
			itemsPath.F("/json/items");
			// Exceptions from this first reset are swallowed, so construction completes even if
			// the reader reset throws.
			try
			{
				ResetFields();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// State 2 makes any late reply be ignored. Entries is emptied, the reader is reset, and
		/// the URL and token buffers each get the same O() call.
		/// </summary>
		private void ResetFields()
		{
			state = 2;
			ResetReader();
			primaryUrl.O();
			feedUrl.O();
			entries.Clear();
			nextPageToken.O();
		}

		/// <summary>
		/// Passes value to primaryUrl, the fallback base URL for every request builder below.
		/// </summary>
		public void AppendBody(string value)
		{
			primaryUrl.F(value);
		}

		public string GetPrimaryUrl()
		{
			string value = primaryUrl.g();
			return value;
		}

		public string GetFeedUrl()
		{
			string value = feedUrl.g();
			return value;
		}

		public void SetNextPageToken(string value)
		{
			nextPageToken.F(value);
		}

		/// <summary>
		/// Returns the stored paging token.
		/// </summary>
		public string GetHeaders()
		{
			string value = nextPageToken.g();
			return value;
		}

		public void SetState(int value)
		{
			state = value;
		}

		public void SelectPath(string xpath)
		{
			jsonReader.Q(xpath);
		}

		public string ReadKind()
		{
			string value = jsonReader.mm();
			return value;
		}

		public string ReadRaw()
		{
			string value = jsonReader.H();
			return value;
		}

		public string ReadBody()
		{
			string value = jsonReader.B();
			return value;
		}

		public string ReadTail()
		{
			string value = jsonReader.mK();
			return value;
		}

		public string GetRequestLine()
		{
			string value = jsonReader.ms();
			return value;
		}

		public ObjectList ReadArray()
		{
			ObjectList value = jsonReader.r();
			return value;
		}

		/// <summary>
		/// Resets this class's fields before the base reset runs.
		/// </summary>
		public override void ResetState()
		{
			ResetFields();
			base.ResetState();
		}

		/// <summary>
		/// Sends the current entries as the body to url. RequestLine holds the etag of a selected
		/// entry (see SetStatusCode), so Add is refused with 611 while an entry is selected. State
		/// 0 makes the reply load as a single entry. With appendQuery, BuildQueryString first joins
		/// parameters onto url.
		/// </summary>
		public void AddEntry(string url, ObjectList parameters, bool appendQuery)
		{
			if (y(url) == 0)
			{
				throw new DriveException(601, "You must provide an URL when performing an Add.");
			}
			if (RequestLine.n() != 0)
			{
				throw new DriveException(611, "The ETag value must be empty before creating a new entry. Set Index to -1 to clear existing entries.");
			}
			state = 0;
			TextBuffer body = new TextBuffer();
			TextBuffer target = new TextBuffer();
			if (appendQuery)
			{
				BuildQueryString(url, target, parameters);
				url = target.g();
			}
			WriteEntries(body);
			SendText(url, 2, 2, body.g());
		}

		/// <summary>
		/// Targets feedUrl when it is set and primaryUrl otherwise; with neither set it raises 601.
		/// </summary>
		public void AddToCollection(ObjectList parameters, bool appendQuery)
		{
			if (primaryUrl.n() == 0 && feedUrl.n() == 0)
			{
				throw new DriveException(601, "You must provide an URL when performing an Add.");
			}
			if (RequestLine.n() != 0)
			{
				throw new DriveException(611, "The ETag value must be empty before creating a new entry. Set Index to -1 to clear existing entries.");
			}
			if (feedUrl.n() == 0)
			{
				AddEntry(primaryUrl.g(), parameters, appendQuery);
			}
			else
			{
				AddEntry(feedUrl.g(), parameters, appendQuery);
			}
		}

		/// <summary>
		/// A base URL must be configured even though the request goes to url. There is no etag
		/// check here, unlike AddEntry. replace picks first code 5 and otherwise 4; the second code
		/// is 5 either way.
		/// </summary>
		public void UpdateEntry(string url, bool replace, ObjectList parameters, bool appendQuery)
		{
			bool valid = (primaryUrl.n() != 0 || feedUrl.n() != 0) && y(url) != 0;
			if (!valid)
			{
				throw new DriveException(601, "You must provide an URL when performing an Update.");
			}
			state = 0;
			TextBuffer body = new TextBuffer();
			TextBuffer target = new TextBuffer();
			if (appendQuery)
			{
				BuildQueryString(url, target, parameters);
				url = target.g();
			}
			WriteEntries(body);
			if (replace)
			{
				SendText(url, 5, 5, body.g());
			}
			else
			{
				SendText(url, 4, 5, body.g());
			}
		}

		/// <summary>
		/// Targets the selected entry. Its "id" field must be non-empty, otherwise 601 is raised,
		/// and BuildEntryPath joins it to the base URL.
		/// </summary>
		public void UpdateById(bool replace, ObjectList parameters, bool appendQuery)
		{
			if (primaryUrl.n() == 0 && feedUrl.n() == 0)
			{
				throw new DriveException(601, "You must provide an URL when performing an Update.");
			}
			if (y(GetFieldValue("id")) == 0)
			{
				throw new DriveException(601, "Invalid entry index, can't get entry id.");
			}
			TextBuffer entryPath = new TextBuffer();
			BuildEntryPath(GetFieldValue("id"), entryPath);
			UpdateEntry(entryPath.g(), replace, parameters, appendQuery);
		}

		/// <summary>
		/// Always sends a full replace of the selected entry.
		/// </summary>
		public void UpdateCurrentEntry(ObjectList parameters, bool appendQuery)
		{
			UpdateById(true, parameters, appendQuery);
		}

		/// <summary>
		/// Passing -1 means no limit criterion is added.
		/// </summary>
		public void ListAllEntries()
		{
			ListEntries(-1);
		}

		public void ListEntries(int maxResults)
		{
			ObjectList parameters = new ObjectList();
			BuildListRequest(parameters, maxResults);
		}

		/// <summary>
		/// Sets state 1 and sends a listing request. With apiStyle 1 and a stored token, the token
		/// alone is the URL, so parameters and maxResults are ignored. Otherwise the caller's
		/// criteria are copied, and a pageToken (style 0 only) and a limit named maxResults or top
		/// are added unless the caller supplied them. Example: style 0, no criteria, a stored token
		/// and maxResults 25 give pageToken then maxResults=25.
		/// </summary>
		public void BuildListRequest(ObjectList parameters, int maxResults)
		{
			if (y(GetPrimaryUrl()) == 0 && feedUrl.n() == 0)
			{
				throw new DriveException(601, "URL is empty.");
			}
			state = 1;
			TextBuffer url = new TextBuffer();
			if (nextPageToken.n() > 0 && apiStyle == 1)
			{
				url.F(nextPageToken.g());
			}
			else
			{
				ObjectList query = new ObjectList();
				bool hasPageToken = false;
				bool hasLimit = false;
				bool usesPageToken = apiStyle == 0;
				string limitName = apiStyle == 0 ? "maxResults" : "top";
				for (int i = 0; i < parameters.A(); i++)
				{
					// Every parameter must be an ImapFetchCriteria; any other type fails this
					// cast.
					ImapFetchCriteria criteria = (ImapFetchCriteria)parameters.y(i);
					if (usesPageToken && m(criteria.GetCriteria(), "pageToken") == 0)
					{
						hasPageToken = true;
					}
					if (m(criteria.GetCriteria(), limitName) == 0)
					{
						hasLimit = true;
					}
					query.Add(criteria);
				}
				if (usesPageToken && !hasPageToken && nextPageToken.n() > 0)
				{
					ImapFetchCriteria token = new ImapFetchCriteria();
					token.AddCriterion("pageToken");
					token.AddOption(nextPageToken.g());
					query.Add(token);
				}
				// A negative maxResults, such as ListAllEntries' -1, leaves the limit out.
				if (!hasLimit && maxResults >= 0)
				{
					ImapFetchCriteria limit = new ImapFetchCriteria();
					limit.AddCriterion(limitName);
					limit.SetOptionCount(maxResults);
					query.Add(limit);
				}
				if (feedUrl.n() == 0)
				{
					BuildQueryString(primaryUrl.g(), url, query);
				}
				else
				{
					BuildQueryString(feedUrl.g(), url, query);
				}
			}
			SendText(url.g(), 1, 1, "");
		}

		/// <summary>
		/// Deletes the entry whose id is in the loaded fields; with no entry selected, DeleteEntry
		/// raises 601.
		/// </summary>
		public override void OnSent()
		{
			DeleteEntry(GetFieldValue("id"));
		}

		/// <summary>
		/// State 2 makes ProcessResponse ignore the reply, so the selected entry and Sequence keep
		/// their contents.
		/// </summary>
		public void DeleteEntry(string id)
		{
			if (primaryUrl.n() == 0 && feedUrl.n() == 0)
			{
				throw new DriveException(601, "You must provide an URL when performing an Delete.");
			}
			if (y(id) == 0)
			{
				throw new DriveException(601, "Invalid entry index, can't get entry id.");
			}
			state = 2;
			TextBuffer entryPath = new TextBuffer();
			BuildEntryPath(id, entryPath);
			SendText(entryPath.g(), 3, 6, "");
		}

		/// <summary>
		/// Fetches one entry by id, and state 0 loads the reply as the single entry 0. The id is
		/// not checked here, but BuildEntryPath rejects an empty one.
		/// </summary>
		public void AddHeader(string id)
		{
			if (primaryUrl.n() == 0 && feedUrl.n() == 0)
			{
				throw new DriveException(601, "You must provide an URL when performing get entry.");
			}
			state = 0;
			TextBuffer entryPath = new TextBuffer();
			BuildEntryPath(id, entryPath);
			SendText(entryPath.g(), 1, 1, "");
		}

		/// <summary>
		/// Intercepts the "FeedURL" property. One branch reports feedUrl; the other stores the
		/// property's value there and returns an empty string. Every other property goes to the
		/// base.
		/// </summary>
		protected internal override string GetTransferredHeaders(PropertyBag property)
		{
			if (property.T("FeedURL"))
			{
				if (property.K())
				{
					return feedUrl.g();
				}
				feedUrl.F(property.y());
				return "";
			}
			return base.GetTransferredHeaders(property);
		}

		/// <summary>
		/// The body is read first so both paths can use it. An error with a body goes to
		/// ThrowResponseError for a parsed message, except the 301 case, which rethrows the
		/// original error as an empty body does. ProcessResponse runs only when there was no error
		/// and success is set.
		/// </summary>
		protected internal override void OnCompleted(DriveException error, bool success)
		{
			TextBuffer content = new TextBuffer();
			ReadContent(content);
			if (error != null)
			{
				if (content.n() > 0 && error.m() != 301)
				{
					ThrowResponseError(content);
				}
				else
				{
					throw error;
				}
			}
			if (success)
			{
				ProcessResponse(content.g());
			}
		}

		/// <summary>
		/// Returns the context's position; a null context throws here.
		/// </summary>
		public int GetMaxResults()
		{
			int value = context.GetPosition();
			return value;
		}

		/// <summary>
		/// After the base body is written, the context position is passed to base.z.
		/// </summary>
		protected internal override void WriteBody(int value)
		{
			base.WriteBody(value);
			base.z(GetMaxResults());
		}

		/// <summary>
		/// The last call gets false when the context asks for raw strings, and true when there is
		/// no context.
		/// </summary>
		private void ResetReader()
		{
			jsonReader.m();
			jsonReader.V(true);
			jsonReader.B(context != null ? !context.GetReturnRawString() : true);
		}

		/// <summary>
		/// Always throws. A body the reader can't parse becomes 605 with the raw text. Otherwise
		/// the unquoted /json/error/message is used, with a fallback from the content if that path
		/// fails. The context sees the message before credential messages map to 602 and all others
		/// to 605.
		/// </summary>
		private void ThrowResponseError(TextBuffer content)
		{
			TextBuffer message = new TextBuffer();
			ResetReader();
			try
			{
				jsonReader.n(content.g());
			}
			catch (Exception)
			{
				throw new DriveException(605, content.g());
			}
			try
			{
				jsonReader.Q("/json/error/message");
				message.F(jsonReader.ms());
				JsonNode.Unquote(message);
			}
			catch (Exception)
			{
				message.E(content.c());
			}
			if (context != null)
			{
				context.OnWrite(message);
			}
			if (message.jY("Invalid Credentials") || message.jY("Login Required"))
			{
				throw new DriveException(602, message.g());
			}
			throw new DriveException(605, message.g());
		}

		/// <summary>
		/// StatusCode -1 and Sequence.T(0) run before the empty check, so an empty reply still
		/// leaves no entry selected.
		/// </summary>
		private void ProcessResponse(string response)
		{
			if (state == 2)
			{
				return;
			}
			StatusCode = -1;
			Sequence.T(0);
			if (response == null || y(response) <= 0)
			{
				return;
			}
			ResetReader();
			jsonReader.n(response);
			jsonReader.Q("/json");
			// A single-entry reply registers /json itself as entry 0 and reports it.
			if (state == 0)
			{
				Sequence.d("/json");
				SetStatus(0);
				OnStatusChanged(0);
				return;
			}
			string tokenPath = "";
			if (apiStyle == 1)
			{
				tokenPath = "/json/@odata.nextLink";
			}
			else if (apiStyle == 0)
			{
				tokenPath = "/json/nextPageToken";
			}
			else if (apiStyle == 2)
			{
				tokenPath = "/json/cursor";
			}
			// For apiStyle 1, a missing nextLink falls back to deltaLink. When there is no token
			// at all, nextPageToken gets the same O() call that ResetFields gives it.
			bool hasToken = false;
			if (jsonReader.O(tokenPath))
			{
				hasToken = true;
			}
			else if (apiStyle == 1)
			{
				tokenPath = "/json/@odata.deltaLink";
				if (jsonReader.O(tokenPath))
				{
					hasToken = true;
				}
			}
			if (hasToken)
			{
				jsonReader.Q(tokenPath);
				nextPageToken.F(jsonReader.ms());
				JsonNode.Unquote(nextPageToken);
			}
			else
			{
				nextPageToken.O();
			}
			if (jsonReader.O(itemsPath.g()))
			{
				jsonReader.Q(itemsPath.g());
				int count = jsonReader.mc();
				// Item paths are 1-based, so i = 0 gives /json/items/[1]. Each path goes to
				// Sequence, which SetStatusCode indexes to load that item, and SetStatus and
				// OnStatusChanged report index i.
				for (int i = 0; i < count; i++)
				{
					TextBuffer itemPath = new TextBuffer();
					itemPath.F(itemsPath.g());
					itemPath.V("/[");
					itemPath.B(i + 1);
					itemPath.V("]");
					jsonReader.Q(itemPath.g());
					Sequence.d(itemPath.g());
					SetStatus(i);
					OnStatusChanged(i);
				}
			}
			else
			{
				// A reply without the items array reports -1.
				SetStatus(-1);
			}
		}

		/// <summary>
		/// Writes the etag only into an existing etag field, since create is false, before the base
		/// stores it.
		/// </summary>
		public override void SetRequestLine(string value)
		{
			SetOrAddField("etag", value, false);
			base.SetRequestLine(value);
		}

		/// <summary>
		/// Selects the entry at index among those ProcessResponse registered. Out-of-range indexes
		/// become -1 when clamp is set; otherwise only -1 is accepted and others raise 629. At -1,
		/// entries stays empty. For a valid index, each child of the entry's path becomes a
		/// JsonNode, and the first field named etag is copied into RequestLine.
		/// </summary>
		public override void SetStatusCode(int index, bool clamp)
		{
			entries.Clear();
			RequestLine.O();
			if (!(index >= 0 && index < GetSequence()))
			{
				if (clamp)
				{
					index = -1;
				}
				else if (index != -1)
				{
					throw new DriveException(629, "Invalid entry index.");
				}
			}
			StatusCode = index;
			if (index > -1)
			{
				jsonReader.Q(Sequence.x(index));
				int count = jsonReader.mc();
				TextBuffer childPath = new TextBuffer();
				for (int i = 0; i < count; i++)
				{
					JsonNode node = new JsonNode();
					childPath.F(Sequence.x(index));
					childPath.V("/[");
					childPath.B(i + 1);
					childPath.V("]");
					node.Load(jsonReader, childPath.g());
					entries.Add(node);
				}
				RequestLine.O();
				for (int i = 0; i < entries.A(); i++)
				{
					JsonNode node = (JsonNode)entries.y(i);
					if (m(node.GetName(), "etag") == 0)
					{
						RequestLine.F(node.GetValue());
						break;
					}
				}
			}
		}

		/// <summary>
		/// Serializes entries as one JSON object, with a comma after every field but the last; with
		/// no entries the output is just the two braces.
		/// </summary>
		protected internal void WriteEntries(TextBuffer output)
		{
			output.O();
			output.V("{\r\n");
			for (int i = 0; i < entries.A(); i++)
			{
				JsonNode node = (JsonNode)entries.y(i);
				node.WriteTo(output);
				if (i >= entries.A() - 1)
				{
					output.V("\r\n");
				}
				else
				{
					output.V(",\r\n");
				}
			}
			output.V("}\r\n");
		}

		protected internal JsonNode FindEntry(string name)
		{
			JsonNode node = FindOrAddEntry(name, false);
			return node;
		}

		/// <summary>
		/// The first field with a matching name wins; with create, a new empty field is appended
		/// and returned.
		/// </summary>
		protected internal JsonNode FindOrAddEntry(string name, bool create)
		{
			for (int i = 0; i < entries.A(); i++)
			{
				JsonNode node = (JsonNode)entries.y(i);
				if (m(node.GetName(), name) == 0)
				{
					return node;
				}
			}
			if (!create)
			{
				return null;
			}
			JsonNode added = new JsonNode();
			added.SetName(name);
			entries.Add(added);
			return (JsonNode)entries.y(entries.A() - 1);
		}

		protected internal JsonNode FindChild(JsonNode parent, string name)
		{
			JsonNode child = FindOrAddChild(parent, name, false);
			return child;
		}

		/// <summary>
		/// A null parent yields null even with create, so the parent must exist first.
		/// </summary>
		protected internal JsonNode FindOrAddChild(JsonNode parent, string name, bool create)
		{
			if (parent == null)
			{
				return null;
			}
			for (int i = 0; i < parent.GetChildCount(); i++)
			{
				JsonNode child = parent.GetChild(i);
				if (m(name, child.GetName()) == 0)
				{
					return child;
				}
			}
			if (!create)
			{
				return null;
			}
			JsonNode added = new JsonNode();
			added.SetName(name);
			parent.AddChildNode(added);
			return parent.GetChild(parent.GetChildCount() - 1);
		}

		/// <summary>
		/// A missing field reads as an empty string.
		/// </summary>
		protected internal string GetFieldValue(string name)
		{
			JsonNode node = FindEntry(name);
			if (node != null && m(node.GetName(), name) == 0)
			{
				return node.GetValue();
			}
			return "";
		}

		protected internal bool GetFieldBool(string name)
		{
			TextBuffer text = new TextBuffer();
			text.F(GetFieldValue(name));
			text.T();
			return text.u("true");
		}

		/// <summary>
		/// Only the first field of that name changes; without create, a missing field stays absent.
		/// </summary>
		protected internal void SetOrAddField(string name, string value, bool create)
		{
			JsonNode node = FindEntry(name);
			if (node != null && m(node.GetName(), name) == 0)
			{
				node.SetValue(value);
			}
			else if (create)
			{
				JsonNode added = new JsonNode();
				added.SetName(name);
				added.SetValue(value);
				entries.r(added);
			}
		}

		protected internal string GetField(string name, string childName)
		{
			JsonNode node = FindEntry(name);
			if (node != null)
			{
				JsonNode child = FindChild(node, childName);
				if (child != null)
				{
					return child.GetValue();
				}
			}
			return "";
		}

		protected internal bool GetBoolField(string name, string childName)
		{
			TextBuffer text = new TextBuffer();
			text.F(GetField(name, childName));
			text.T();
			return text.u("true");
		}

		/// <summary>
		/// Sets a child value under a top-level field. With create, a missing parent is appended
		/// first and a missing child is added with value; without create, nothing is added.
		/// </summary>
		protected internal void SetField(string name, string childName, string value, bool create)
		{
			JsonNode node = FindEntry(name);
			JsonNode child;
			if (node != null)
			{
				child = FindChild(node, childName);
				if (child != null)
				{
					child.SetValue(value);
					return;
				}
			}
			if (create)
			{
				if (node == null)
				{
					JsonNode added = new JsonNode();
					added.SetName(name);
					entries.Add(added);
					node = FindEntry(name);
				}
				child = FindChild(node, childName);
				if (child == null)
				{
					JsonNode newChild = new JsonNode();
					newChild.SetName(childName);
					newChild.SetValue(value);
					node.AddChildNode(newChild);
				}
			}
		}

		/// <summary>
		/// Writes "True" or "False"; GetBoolField and GetFieldBool pass the text through T() before
		/// matching "true".
		/// </summary>
		protected internal void SetBoolField(string name, string childName, bool value, bool create)
		{
			if (value)
			{
				SetField(name, childName, "True", create);
			}
			else
			{
				SetField(name, childName, "False", create);
			}
		}

		/// <summary>
		/// Removes only the first field with that name; an absent name does nothing.
		/// </summary>
		protected internal void RemoveEntry(string name)
		{
			int index = -1;
			for (int i = 0; i < entries.A(); i++)
			{
				JsonNode node = (JsonNode)entries.y(i);
				if (m(node.GetName(), name) == 0)
				{
					index = i;
					break;
				}
			}
			if (index != -1)
			{
				entries.F(index);
			}
		}

		/// <summary>
		/// Builds the base URL plus id, using feedUrl when set and primaryUrl otherwise, and adds
		/// "/" between them when the n("/") check fails. An empty id raises 601.
		/// </summary>
		protected internal void BuildEntryPath(string id, TextBuffer output)
		{
			if (y(id) == 0)
			{
				throw new DriveException(601, "You must provide an Entry ID.");
			}
			output.O();
			if (feedUrl.n() == 0)
			{
				output.jA(primaryUrl);
			}
			else
			{
				output.jA(feedUrl);
			}
			if (!output.n("/"))
			{
				output.V("/");
			}
			output.jE(id);
		}

		protected internal override void OnStatusChanged(int index)
		{
			context.OnResponseStarted(index);
		}

		/// <summary>
		/// These overrides pass their arguments to the matching context handler; k(code, text) runs
		/// the base first.
		/// </summary>
		public override void t(int code, string text)
		{
			context.OnHeader(code, text);
		}

		public override void k(int code, string text)
		{
			base.k(code, text);
			context.OnData(code, text);
		}

		public override void Yo(int index)
		{
			context.OnResetIndex(index);
		}

		public override void l(int code, string text)
		{
			context.OnError(code, text);
		}

		public override void P(string name, string value)
		{
			context.OnPair(name, value);
		}

		public override void Y(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			context.OnRequestLine(first, second, third, fourth, fifth, flag);
		}

		public override void Yv(int index)
		{
			context.OnEntryIndex(index);
		}

		public override void t(string text, int code, string detail)
		{
			context.OnChunk(text, code, detail);
		}

		public override void l(int code, long position, int length, byte[] data)
		{
			context.OnRange(code, position, length, data);
		}

		public override void Yk(string message)
		{
			context.OnMessage(message);
		}

		public override void k(byte[] data, string first, string second, string third, bool[] flags)
		{
			context.OnPayload(data, first, second, third, flags);
		}

	}

}
