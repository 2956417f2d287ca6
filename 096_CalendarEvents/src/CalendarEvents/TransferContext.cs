/*
 * Keeps a list of EntryClient entries plus a fallback DefaultEntry, and routes reads and writes to
 * them. Most accessors act on the entry at CurrentIndex. They fall back to DefaultEntry when
 * GetEntryAt finds nothing at that index. The broadcast methods walk indexes 0 to 9 and stop at
 * the first missing entry. GetTransferredValue maps named properties onto these accessors and
 * forwards unknown names to the entries and then to the base class. HeaderPairs collects the name
 * and value pairs given to SetHeader, and the empty virtual On... methods do nothing unless
 * overridden.
 */
using System;

namespace CalendarEvents
{
    class TransferContext : yC
    {
	/// <summary>
	/// Index into Entries that GetCurrentEntry uses; ResetFields sets it back to 0.
	/// </summary>
	protected internal int CurrentIndex;

	/// <summary>
	/// Fallback used whenever CurrentIndex has no entry, so GetCurrentEntry does not hand null to
	/// the accessors that call it.
	/// </summary>
	protected internal EntryClient DefaultEntry;

	protected internal bool IncludeQueryParams;

	private int position;

	/// <summary>
	/// The constructor starts this at -1; it is only read and written through GetMaxResults,
	/// SetMaxResults and the MaxResults property.
	/// </summary>
	private int maxResults;

	/// <summary>
	/// Has no setter method; only the ReturnRawString property in GetTransferredValue assigns it.
	/// </summary>
	private bool returnRawString;

	protected internal ObjectList HeaderPairs = new ObjectList();

	protected internal ObjectList Entries = new ObjectList();

	/// <summary>
	/// DefaultEntry is created before the try block and gets this context as its third argument.
	/// Exceptions inside the try are dropped, so if ResetFields throws, maxResults keeps the int
	/// default of 0 instead of -1.
	/// </summary>
	public TransferContext(Object owner, Object settings) : base(settings)
	{
		DefaultEntry = new EntryClient(owner, settings, this);

		Entries.Clear();

		try {
		    ResetFields();

		    maxResults = -1;

		    returnRawString = false;

		    this.IncludeQueryParams = false;
		}
		catch (System.Exception) {}
	}

	/// <summary>
	/// Returns CurrentIndex and position to zero and calls HeaderPairs.B(0); maxResults, the two
	/// flags and Entries are left as they are.
	/// </summary>
	private void ResetFields()
	{
		CurrentIndex = 0;

		position = 0;

		HeaderPairs.B(0);

		return;
	}

	public int GetMaxResults()
	{
		int result = maxResults;

		return result;
	}

	public void SetMaxResults(int value)
	{
		maxResults = value;

		return;
	}

	public virtual void ResetAll()
	{
		ResetFields();

		return;
	}

	public void FlushCurrent()
	{
		EntryClient entry = GetCurrentEntry();

		entry.YS();

		return;
	}

	/// <summary>
	/// Example: with two entries and CurrentIndex 5, GetEntryAt returns null and DefaultEntry is
	/// used.
	/// </summary>
	protected internal virtual EntryClient GetCurrentEntry()
	{
		EntryClient entry = GetEntryAt(CurrentIndex);

		EntryClient result;

		if (entry != null) {
		    result = entry;
		}
		else {
		    result = DefaultEntry;
		}

		return result;
	}

	/// <summary>
	/// Returns null for any index not below Entries.A(); a negative index is not filtered here.
	/// </summary>
	EntryClient GetEntryAt(int index)
	{
		EntryClient result;

		if (index < Entries.A()) {
		    result = (EntryClient)Entries.y(index);
		}
		else {
		    result = null;
		}

		return result;
	}

	/// <summary>
	/// Stops at the first index with no entry and never goes past index 9, so at most ten entries
	/// receive the text. Each entry is cast to TransferRequest, and an entry of another type throws
	/// InvalidCastException.
	/// </summary>
	public void AppendToEntries(string text)
	{
		for (int index = 0; index < 10; index++) {
		    EntryClient entry = GetEntryAt(index);

		    if (entry == null) {
			break;
		    }

		    ((TransferRequest)entry).AppendBody(text);
		}

		return;
	}

	/// <summary>
	/// A path for which this.y returns 0 is ignored; otherwise only the current entry receives it.
	/// </summary>
	public void SetQueryString(string path)
	{
		if (this.y(path) != 0) {
		    EntryClient entry = GetCurrentEntry();

		    entry.SelectPath(path);
		}

		return;
	}

	public string GetCurrentPath()
	{
		EntryClient entry = GetCurrentEntry();

		string result = entry.ReadKind();

		return result;
	}

	public ObjectList GetCurrentHeaders()
	{
		ObjectList result = GetCurrentEntry().ReadArray();

		return result;
	}

	public Hr GetCurrentResponse()
	{
		Hr result = GetCurrentEntry().CN();

		return result;
	}

	/// <summary>
	/// Same walk as AppendToEntries, from index 0 to 9 and stopping at the first gap, but with no
	/// cast.
	/// </summary>
	public void SetResponseForEntries(Hr response)
	{
		for (int index = 0; index < 10; index++) {
		    EntryClient entry = GetEntryAt(index);

		    if (entry == null) {
			break;
		    }

		    entry.As(response);
		}

		return;
	}

	public int GetPosition()
	{
		int result = position;

		return result;
	}

	/// <summary>
	/// Overrides the base setter; the value is only stored here, and GetPosition returns it.
	/// </summary>
	public override void SetPosition(int value)
	{
		position = value;

		return;
	}

	public bool GetReturnRawString()
	{
		bool result = returnRawString;

		return result;
	}

	/// <summary>
	/// The current entry must be a TransferRequest; otherwise the cast throws InvalidCastException.
	/// </summary>
	public void AddHeaderToCurrent(string header)
	{
		EntryClient entry = GetCurrentEntry();

		((TransferRequest)entry).AddHeader(header);

		return;
	}

	public string GetCurrentElement()
	{
		EntryClient entry = GetCurrentEntry();

		string result = entry.ReadRaw();

		return result;
	}

	public string GetCurrentParent()
	{
		EntryClient entry = GetCurrentEntry();

		string result = entry.ReadBody();

		return result;
	}

	public string GetCurrentSubTree()
	{
		EntryClient entry = GetCurrentEntry();

		string result = entry.ReadTail();

		return result;
	}

	public string GetCurrentText()
	{
		EntryClient entry = GetCurrentEntry();

		string result = entry.GetRequestLine();

		return result;
	}

	/// <summary>
	/// A null name is stored as an empty string. If I(name, criteria) returns 0 for an existing
	/// pair, the value is added to that pair as a further option and no new pair is made; otherwise
	/// a new pair holding name and value is appended.
	/// </summary>
	public void SetHeader(string name, string value)
	{
		if (name == null) {
		    name = "";
		}

		for (int index = 0; index < HeaderPairs.A(); index++) {
		    ImapFetchCriteria pair = (ImapFetchCriteria)HeaderPairs.y(index);

		    if (I(name, pair.GetCriteria()) == 0) {
			pair.AddOption(value);

			return;
		    }
		}

		ImapFetchCriteria added = new ImapFetchCriteria();

		added.AddCriterion(name);
		added.AddOption(value);

		HeaderPairs.Add((Object)added);

		return;
	}

	/// <summary>
	/// For each known name, a true property.K() makes the branch return the current value as text;
	/// otherwise the branch assigns from the property and the method ends with "". XElement through
	/// XChildXText have no assignment, so they do nothing when K() is false.
	/// </summary>
	protected internal override string GetTransferredValue(PropertyBag property)
	{
		if (property.T("MaxResults")) {
		    if (property.K()) {
			return GetMaxResults() + "";
		    }

		    SetMaxResults(property.W());
		}
		else if (property.T("IncludeQueryParams")) {
		    if (property.K()) {
			return IncludeQueryParams + "";
		    }

		    this.IncludeQueryParams = property.A();
		}
		else if (property.T("ReturnRawString")) {
		    if (property.K()) {
			return returnRawString + "";
		    }

		    returnRawString = property.A();
		}
		else if (property.T("XPath")) {
		    if (property.K()) {
			return GetCurrentPath();
		    }

		    SetQueryString(property.y());
		}
		else if (property.T("XElement")) {
		    if (property.K()) {
			return GetCurrentElement();
		    }
		}
		else if (property.T("XParent")) {
		    if (property.K()) {
			return GetCurrentParent();
		    }
		}
		else if (property.T("XSubTree")) {
		    if (property.K()) {
			return GetCurrentSubTree();
		    }
		}
		else if (property.T("XText")) {
		    if (property.K()) {
			return GetCurrentText();
		    }
		}
		else if (property.T("XChildCount")) {
		    if (property.K()) {
			return GetCurrentHeaders().A() + "";
		    }
		}
		else if (property.T("XChildName")) {
		    if (property.K()) {
			int index = property.m();

			// An index outside the range 0 to GetCurrentHeaders().A() returns "" without reading
			// the list; for example, index -1 yields "".
			if (index >= 0 && index < GetCurrentHeaders().A()) {
			    XO child = (XO)GetCurrentHeaders().y(index);

			    return child.L();
			}

			return "";
		    }
		}
		else if (property.T("XChildXText")) {
		    if (property.K()) {
			int index = property.m();

			if (index >= 0 && index < GetCurrentHeaders().A()) {
			    XO child = (XO)GetCurrentHeaders().y(index);

			    return child.s();
			}

			return "";
		    }
		}
		else {
		    // For an unknown name, a read asks only the current entry. A write goes to each entry
		    // from index 0 until the first gap, at most ten, and then to the base class, whose
		    // exceptions are dropped.
		    if (property.K()) {
			return GetCurrentEntry().GetTransferredHeaders(property);
		    }

		    for (int index = 0; index < 10; index++) {
			EntryClient entry = GetEntryAt(index);

			if (entry == null) {
			    break;
			}

			entry.GetTransferredHeaders(property);
		    }

		    try {
			base.GetTransferredValue(property);
		    }
		    catch (System.Exception) {}
		}

		return "";
	}

	/// <summary>
	/// OnWrite and the callbacks below are empty here and have an effect only through an override.
	/// </summary>
	protected internal virtual void OnWrite(TextBuffer output)
	{
		return;
	}

	public virtual void OnResponseStarted(int status)
	{
		return;
	}

	public virtual void OnHeader(int index, string header)
	{
		return;
	}

	public virtual void OnData(int index, string text)
	{
		return;
	}

	public virtual void OnResetIndex(int index)
	{
		return;
	}

	public override void OnError(int code, string message)
	{
		return;
	}

	public virtual void OnPair(string name, string value)
	{
		return;
	}

	public virtual void OnRequestLine(string method, string url, string version, string status, string reason, bool last)
	{
		return;
	}

	public virtual void OnEntryIndex(int index)
	{
		return;
	}

	public virtual void OnChunk(string name, int index, string text)
	{
		return;
	}

	public virtual void OnRange(int index, long offset, int length, byte[] data)
	{
		return;
	}

	public virtual void OnMessage(string message)
	{
		return;
	}

	public virtual void OnPayload(byte[] data, string name, string type, string text, bool[] flags)
	{
		return;
	}
    }
}
