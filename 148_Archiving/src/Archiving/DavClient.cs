/*
 * Implements a WebDAV client on top of the base connection: each operation builds extra header
 * lines and, where needed, an XML body (propfind, propertyupdate or lockinfo), then sends it with
 * the method name passed to OH and clears that afterwards. Every send first calls
 * SaveRequestState, which re-applies the connection settings around base.vS(). PROPFIND and
 * PROPPATCH go through SendRequest, which clears the property and namespace lists and sets
 * responseMode to 1 so that OnBodyChunk streams successful response chunks into the
 * ResponseParser. Lock details, depth and the If header are kept between calls until ResetState
 * clears them. Connection events are forwarded to the SessionBase3 sink when one was supplied, and
 * AddResource collects resources up to the maxResources limit.
 */
using System;
using System.Text;
using System.Threading;
namespace Archiving
{
internal sealed class DavClient : EngineInfoProvider
{
/// <summary>
/// The text built by CreateRequestBuilder starts with this value, and header lines ending in CRLF
/// are appended after it.
/// </summary>
private string body = ""; public override string GetBody() { return this.body; }
/// <summary>
/// Cleared by ResetState; when non-empty, SendCopyOrMove converts it with ByteConverter.sP and
/// passes it to jn before sending.
/// </summary>
private string copyBody = "";
private string lockToken = "";
private string lockScope = "";
private string lockType = "write";
private string lockOwner = "";
/// <summary>
/// Held in header form: "" means no Timeout header, otherwise "Infinite" or "Second-N"; see
/// SetLockTimeout.
/// </summary>
private string lockTimeout = "";
public void SetDepth(int n) { depth = n; } public int GetDepth() { return depth; }
/// <summary>
/// Depth code read by AppendDepthHeader: 0 means no header, 1 sends "Depth: 0", 2 sends "Depth: 1"
/// and 3 sends "Depth: infinity".
/// </summary>
private int depth = 0;
	public bool allPropMode = false;
	/// <summary>
	/// Equals 1 only while SendRequest is sending; OnBodyChunk passes body chunks to the parser
	/// only in that mode.
	/// </summary>
	private int responseMode = 0;
	private ResponseParser parser = null;
	protected internal ObjectList namespaces = new ObjectList();
	private ObjectList properties = new ObjectList();
	private ObjectList resources = new ObjectList();
	public StringList selectedProperties = new StringList();
	/// <summary>
	/// -1 stores every resource, 0 stores none, and a positive value caps how many AddResource
	/// keeps.
	/// </summary>
	private int maxResources = -1;
	private bool overwrite = false;
	private string baseUrl = ""; public override string GetBaseUrl() { return this.baseUrl; }
	private string hostName = ""; public override string GetHostName() { return this.hostName; }
	protected internal string ifHeader = "";
	/// <summary>
	/// Set only when the constructor's first argument is a SessionBase3; when it is null, all event
	/// overrides do nothing.
	/// </summary>
	private SessionBase3 eventSink = null;

	/// <summary>
	/// An EdiException from Reset is swallowed so construction continues. The parser is created
	/// last, with this client and the second argument.
	/// </summary>
	public DavClient(object obj, object obj1)
		: base(obj, obj1)
	{
		if (obj is SessionBase3)
		{
			this.eventSink = (SessionBase3)obj;
		}
		try
		{
			this.Reset();
		}
		catch (EdiException)
		{
		}
		this.OB(0L);
		this.parser = new ResponseParser(this, obj1);
	}

	public override void SetBody(string s)
	{
		this.body = ByteConverter.f(s);
	}

	public override void Dispose(bool flag)
	{
		if (this.parser != null)
		{
			this.parser.Dispose();
		}
		base.Dispose(flag);
	}

	/// <summary>
	/// Codes other than 1 to 3 add no header, so the server applies its own default depth.
	/// </summary>
	private void AppendDepthHeader(EscapingBuilder tgc)
	{
		switch (this.depth)
		{
			case 1:
			{
				tgc.dCh("Depth: 0\r\n");
				break;
			}
			case 2:
			{
				tgc.dCh("Depth: 1\r\n");
				break;
			}
			case 3:
			{
				tgc.dCh("Depth: infinity\r\n");
				break;
			}
		}
	}

	public override void SetBaseUrl(string s)
	{
		this.baseUrl = ByteConverter.w(s);
	}

	public override void SetHostName(string s)
	{
		this.hostName = ByteConverter.w(s);
	}

	public override string GetIfHeader()
	{
		return this.ifHeader;
	}

	/// <summary>
	/// Takes a lock on eeo while storing the converted value; the lock is released only if it was
	/// actually acquired.
	/// </summary>
	public override void SetIfHeader(string s)
	{
		bool flag = false;
		try
		{
			System.Threading.Monitor.Enter(this.eeo, ref flag);
			this.ifHeader = ByteConverter.w(s);
		}
		finally
		{
			if (flag)
			{
				System.Threading.Monitor.Exit(this.eeo);
			}
		}
	}

	/// <summary>
	/// Attaching a non-null stream clears the stored If header, so it is not sent with later
	/// requests.
	/// </summary>
	public override void OnResourceAttached(NativeStream cxa)
	{
		base.OnResourceAttached(cxa);
		if (cxa != null)
		{
			this.ifHeader = "";
		}
	}

	/// <summary>
	/// After the base handler runs, the If header is cleared whenever eie is non-null.
	/// </summary>
	public override void OnResourceDetached(NativeStream cxa)
	{
		base.OnResourceDetached(cxa);
		if (this.eie != null)
		{
			this.ifHeader = "";
		}
	}

	public void SetLockToken(string s)
	{
		this.lockToken = ((s == null) ? "" : s);
	}

	public string GetLockToken()
	{
		return this.lockToken;
	}

	public void SetLockScope(string s)
	{
		this.lockScope = ((s == null) ? "" : s);
	}

	public string GetLockScope()
	{
		return this.lockScope;
	}

	public void SetLockType(string s)
	{
		this.lockType = ((s == null) ? "" : s);
	}

	public string GetLockType()
	{
		return this.lockType;
	}

	public void SetLockOwner(string s)
	{
		this.lockOwner = ((s == null) ? "" : s);
	}

	public string GetLockOwner()
	{
		return this.lockOwner;
	}

	/// <summary>
	/// For example, 300 becomes "Second-300", -1 becomes "Infinite" and 0 becomes "", which
	/// suppresses the Timeout header.
	/// </summary>
	public void SetLockTimeout(int i)
	{
		this.lockTimeout = ((i == 0) ? "" : ((i == -1) ? "Infinite" : ("Second-" + System.Convert.ToString(i))));
	}

	/// <summary>
	/// The comparison ignores case. For "Second-300" the text from ap with offset 7 (the length of
	/// "second-") is parsed as a long and cast to int, giving 300; "Infinite" gives -1 and anything
	/// else gives 0. Non-numeric text after the prefix makes long.Parse throw.
	/// </summary>
	public int GetLockTimeout()
	{
		if (this.lockTimeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("second-", StringComparison.Ordinal))
		{
			return (int)long.Parse(ByteConverter.ap(this.lockTimeout, 7));
		}
		else if (this.lockTimeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("infinite"))
		{
			return -1;
		}
		else
		{
			return 0;
		}
	}

	public ObjectList GetNamespaces()
	{
		return this.namespaces;
	}

	/// <summary>
	/// Adds "DAV:" as the default namespace only if no declaration already uses that URI, so
	/// repeated calls do not add duplicates.
	/// </summary>
	protected internal void EnsureDavNamespace()
	{
		int i;
		for (i = 0; i < this.namespaces.Count; i++)
		{
			NamespaceDeclaration vTr = (NamespaceDeclaration)this.namespaces[i];
			if ("DAV:".Equals(vTr.D()))
			{
				return;
			}
		}
		this.namespaces.Add(new NamespaceDeclaration("DAV:", "xmlns"));
	}

	/// <summary>
	/// Returns every declaration, each with a leading space, ready to place after an element name.
	/// An EdiException during the loop is swallowed, and the text built so far is returned.
	/// </summary>
	protected internal string BuildNamespaceAttributes()
	{
		EscapingBuilder tgc = new EscapingBuilder();
		this.EnsureDavNamespace();
		int i;
		try
		{
			for (i = 0; i < this.namespaces.Count; i++)
			{
				NamespaceDeclaration vTr = (NamespaceDeclaration)this.namespaces[i];
				tgc.dCh(" " + vTr.ToString());
			}
		}
		catch (EdiException)
		{
		}
		string gen = tgc.K();
		return gen;
	}

	public RecipientItem GetProperty(int i)
	{
		this.EnsureProperty(i);
		RecipientItem csP = (RecipientItem)this.properties[i];
		return csP;
	}

	/// <summary>
	/// Throws EdiException 202 for an index outside the list; a null slot is filled with a new
	/// KeyDetails before callers cast it.
	/// </summary>
	internal void EnsureProperty(int i)
	{
		if (i < 0 || i >= this.properties.Count)
		{
			throw new EdiException(202, "Invalid DAVPropertyIndex.");
		}
		if (this.properties[i] == null)
		{
			this.properties.SetItem(new KeyDetails(), i);
		}
	}

	internal void ClearProperties()
	{
		this.properties.Clear();
	}

	public ObjectList GetProperties()
	{
		return this.properties;
	}

	public int GetPropertyCount()
	{
		return this.properties.Count;
	}

	/// <summary>
	/// Shrinking or keeping the size goes through SetSize; growing appends new RecipientItem
	/// entries up to the requested count.
	/// </summary>
	internal void ResizeProperties(int i)
	{
		if (i <= this.properties.Count)
		{
			this.properties.SetSize(i);
			return;
		}
		for (int j = this.properties.Count; j < i; j++)
		{
			this.properties.Add(new RecipientItem());
		}
	}

	/// <summary>
	/// Uses the same rules as EnsureProperty, applied to the resource list.
	/// </summary>
	private void EnsureResource(int i)
	{
		if (i < 0 || i >= this.GetResourceCount())
		{
			throw new EdiException(202, "Invalid DAVResourceIndex.");
		}
		if (this.resources[i] == null)
		{
			this.resources.SetItem(new KeyDetails(), i);
		}
	}

	public ObjectList GetResources()
	{
		return this.resources;
	}

	public int GetResourceCount()
	{
		return this.resources.Count;
	}

	/// <summary>
	/// Handles three names and passes all others to the base class. When dlz() is false the value
	/// is stored and "" is returned; otherwise the current value is returned as text. IsDir is
	/// answered only in the dlz() case, using dlp() as the resource index.
	/// </summary>
	protected internal override string ReadPropertyValue(ConfigItem tai)
	{
		string text;
		if (tai.dCh("MaxResources"))
		{
			if (!tai.dlz())
			{
				this.maxResources = tai.dSg();
				text = "";
			}
			else
			{
				text = string.Concat(this.maxResources);
			}
		}
		else if (tai.dCh("IsDir") && tai.dlz())
		{
			int num = tai.dlp();
			this.EnsureResource(num);
			text = string.Concat(((KeyDetails)this.resources[num]).D());
		}
		else if (tai.dCh("QueryPropertyNames"))
		{
			if (!tai.dlz())
			{
				this.selectedProperties.y();
				// The selected list is cleared and refilled from the comma-separated pieces;
				// reading joins them with commas again, so "a,b" round-trips.
				string[] array = ByteConverter.Bp(tai.dSW(), ",", true);
				for (int num = 0; num < array.Length; num++)
				{
					this.selectedProperties.dCR(array[num]);
				}
				text = "";
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder();
				if (this.selectedProperties.r() > 0)
				{
					stringBuilder.Append(this.selectedProperties.dCh(0));
					for (int num = 1; num < this.selectedProperties.r(); num++)
					{
						stringBuilder.Append(",");
						stringBuilder.Append(this.selectedProperties.dCh(num));
					}
				}
				text = stringBuilder.ToString();
			}
		}
		else
		{
			text = base.ReadPropertyValue(tai);
		}
		return text;
	}

	/// <summary>
	/// Matches names with ByteConverter.av and returns the first matching index, or -1. Each probe
	/// goes through GetProperty, so null slots are filled.
	/// </summary>
	public int FindPropertyIndex(string s)
	{
		int num;
		for (num = 0; num < this.properties.Count; num++)
		{
			if (ByteConverter.av(s, this.GetProperty(num).n()))
			{
				return num;
			}
		}
		return -1;
	}

	public int FindEmptyPropertyIndex()
	{
		int num;
		for (num = 0; num < this.properties.Count; num++)
		{
			if (ByteConverter.av("", this.GetProperty(num).n()))
			{
				return num;
			}
		}
		return -1;
	}

	/// <summary>
	/// An existing property with the name has its value replaced. Otherwise the first entry whose
	/// name is empty is reused if its value is also empty; failing both, a new RecipientItem is
	/// appended. A reused entry keeps its other fields.
	/// </summary>
	public void SetProperty(string s, string s1)
	{
		int iIndex_u = this.FindPropertyIndex(s);
		if (iIndex_u == -1)
		{
			for (int num4 = 0; num4 < this.properties.Count; num4++)
			{
				int num = this.FindEmptyPropertyIndex();
				if (num == -1)
				{
					break;
				}
				if (this.GetProperty(num).I().Equals(""))
				{
					iIndex_u = num;
					break;
				}
			}
		}
		if (iIndex_u == -1)
		{
			this.properties.Add(new RecipientItem("DAV:", s, 0, "", s1, ""));
		}
		else
		{
			this.GetProperty(iIndex_u).n(s);
			this.GetProperty(iIndex_u).I(s1);
		}
	}

	/// <summary>
	/// The arguments go to the declaration in swapped order: the first is the prefix and the second
	/// is the namespace URI, matching NamespaceDeclaration("DAV:", "xmlns").
	/// </summary>
	public void AddNamespace(string s, string s1)
	{
		this.namespaces.Add(new NamespaceDeclaration(s1, s));
	}

	/// <summary>
	/// The name match is exact and case-sensitive; an unknown name throws EdiException 472.
	/// </summary>
	public string GetPropertyValue(string s)
	{
		int num;
		for (num = 0; num < this.properties.Count; num++)
		{
			if (this.GetProperty(num).n().Equals(s))
			{
				return this.GetProperty(num).I();
			}
		}
		throw new EdiException(472, "No such property: " + s + ".");
	}

	public override void Reset()
	{
		this.ResetState();
	}

	/// <summary>
	/// Resources and maxResources survive this reset. lockType ends up "" here, not its initializer
	/// value "write", so after construction no locktype is sent unless one is set.
	/// </summary>
	protected internal void ResetState()
	{
		base.vS();
		this.body = (this.copyBody = (this.lockToken = (this.lockScope = (this.lockType = (this.lockOwner = (this.lockTimeout = ""))))));
		this.ifHeader = "";
		this.depth = 0;
		this.overwrite = false;
		this.properties.Clear();
		this.namespaces.Clear();
		this.selectedProperties.y();
	}

	/// <summary>
	/// With no lock token, a lockinfo body requests a new lock; with a token, an If header carries
	/// it and no body is sent, which refreshes the existing lock. jn is restored to
	/// AuthenticatorBase.d and OH is cleared even if sending fails.
	/// </summary>
	public void LockResource(string s)
	{
		EscapingBuilder tgc = this.CreateRequestBuilder();
		this.AppendDepthHeader(tgc);
		if (this.lockTimeout.Length > 0)
		{
			tgc.dCh("Timeout: ").dCh(this.lockTimeout).dCh("\r\n");
		}
		if (this.lockToken.Length > 0)
		{
			tgc.dCh("If: (<").dCh(this.lockToken).dCh(">)\r\n");
		}
		this.SaveRequestState();
		base.jS(s);
		this.OH("LOCK");
		base.SetBody(tgc.K());
		if (this.lockToken.Length == 0)
		{
			this.jn(ByteConverter.sP(this.BuildLockInfo()));
		}
		try
		{
			base.dWF(2);
		}
		finally
		{
			this.OH("");
			this.jn(AuthenticatorBase.d);
		}
		// Only "200" or "201" count as success; any other status throws EdiException 9999 with the
		// raw text from bz().
		if (this.jr(this.bz()).Equals("200") || this.jr(this.bz()).Equals("201"))
		{
			FeedParser vVx = new FeedParser(null, this.eeo);
			vVx.q(((AuthenticatorBase)this).Y.dCN(this.RU()), true);
			// Each lock field is overwritten from the response's activelock element, or set to ""
			// when that element is absent.
			if (vVx.YO("/prop/lockdiscovery/activelock/locktype/[1]"))
			{
				vVx.YX("/prop/lockdiscovery/activelock/locktype/[1]");
				this.lockType = vVx.bm();
			}
			else
			{
				this.lockType = "";
			}
			if (vVx.YO("/prop/lockdiscovery/activelock/lockscope/[1]"))
			{
				vVx.YX("/prop/lockdiscovery/activelock/lockscope/[1]");
				this.lockScope = vVx.bm();
			}
			else
			{
				this.lockScope = "";
			}
			if (vVx.YO("/prop/lockdiscovery/activelock/owner/href"))
			{
				vVx.YX("/prop/lockdiscovery/activelock/owner/href");
				this.lockOwner = vVx.bU();
			}
			else
			{
				this.lockOwner = "";
			}
			if (vVx.YO("/prop/lockdiscovery/activelock/timeout"))
			{
				vVx.YX("/prop/lockdiscovery/activelock/timeout");
				this.lockTimeout = vVx.bU();
			}
			else
			{
				this.lockTimeout = "";
			}
			if (vVx.YO("/prop/lockdiscovery/activelock/locktoken/href"))
			{
				vVx.YX("/prop/lockdiscovery/activelock/locktoken/href");
				this.lockToken = vVx.bU();
				return;
			}
			// Reached on success when no locktoken href was returned; the other lock fields have
			// already been updated.
			throw new EdiException(476, "Server did not return a locktokens value.");
		}
		else
		{
			throw new EdiException(9999, "Unknown server response: " + this.bz() + ".");
		}
	}

	/// <summary>
	/// Sends the stored token in a Lock-Token header. The response status is not checked, and the
	/// token is not cleared.
	/// </summary>
	public void UnlockResource(string s)
	{
		EscapingBuilder tgc = this.CreateRequestBuilder();
		if (this.lockToken.Length > 0)
		{
			tgc.dCh("Lock-Token: <").dCh(this.lockToken).dCh(">\r\n");
		}
		this.SaveRequestState();
		base.SetBody(tgc.K());
		base.jS(s);
		this.OH("UNLOCK");
		try
		{
			base.dWF(2);
		}
		finally
		{
			this.OH("");
		}
	}

	public void CreateCollection(string s)
	{
		this.SaveRequestState();
		base.SetBody(this.CreateRequestBuilder().K());
		base.jS(s);
		this.OH("MKCOL");
		try
		{
			base.dWF(2);
		}
		finally
		{
			this.OH("");
		}
		// A 207 multi-status reply means part of the operation failed, so it is raised as
		// EdiException 471.
		if (this.jr(this.bz()).Equals("207"))
		{
			throw new EdiException(471, "Server error: " + this.bz());
		}
	}

	/// <summary>
	/// The stored If header applies only to this request; the finally block clears it on the base
	/// even if sending throws.
	/// </summary>
	public void GetResource(string s)
	{
		try
		{
			this.SaveRequestState();
			base.SetIfHeader(this.ifHeader);
			base.SetBody(this.CreateRequestBuilder().K());
			base.jS(s);
			base.dWF(1);
		}
		finally
		{
			base.SetIfHeader("");
		}
	}

	/// <summary>
	/// The buffer is handed to jn only for this call and replaced with AuthenticatorBase.d
	/// afterwards, including on failure.
	/// </summary>
	public void PutResource(string s, byte[] buffer)
	{
		this.SaveRequestState();
		this.jn(buffer);
		base.SetBody(this.CreateRequestBuilder().K());
		try
		{
			base.G(s);
		}
		finally
		{
			this.jn(AuthenticatorBase.d);
		}
	}

	/// <summary>
	/// Like GetResource, the If header is passed to n for this call only and reset in the finally
	/// block.
	/// </summary>
	public void QueryResource(string s)
	{
		try
		{
			this.SaveRequestState();
			((BaseConnection)this).n(this.ifHeader);
			base.SetBody(this.CreateRequestBuilder().K());
			base.dWC(s);
		}
		finally
		{
			((BaseConnection)this).n("");
		}
	}

	public void CopyResource(string s, string s1)
	{
		this.SendCopyOrMove("COPY", s, s1);
	}

	public void MoveResource(string s, string s1)
	{
		this.SendCopyOrMove("MOVE", s, s1);
	}

	public void DeleteResource(string s)
	{
		this.SaveRequestState();
		base.SetBody(this.CreateRequestBuilder().K());
		base.jS(s);
		this.OH("DELETE");
		try
		{
			base.dWF(2);
		}
		finally
		{
			this.OH("");
		}
		if (this.jr(this.bz()).Equals("207"))
		{
			throw new EdiException(471, "Server error: " + this.bz());
		}
	}

	public void ListPropertyNames(string s)
	{
		// The body is built before SendRequest clears the namespace list. With prefix "D:" it
		// reads <D:propfind …><D:propname/></D:propfind>.
		string text = this.GetNamespacePrefix();
		string s1 = string.Concat(new string[]
		{
			"<?xml version=\"1.0\" encoding=\"utf-8\"?><",
			text,
			"propfind",
			this.BuildNamespaceAttributes(),
			"><",
			text,
			"propname/></",
			text,
			"propfind>"
		});
		this.SendRequest(s, "PROPFIND", s1);
	}

	public void FindProperties(string s)
	{
		this.SendRequest(s, "PROPFIND", this.BuildPropfindBody());
	}

	public void PatchProperties(string s)
	{
		this.SendRequest(s, "PROPPATCH", this.BuildPropertyUpdateBody());
	}

	/// <summary>
	/// Clears collected resources first. With no selected properties the body is empty; otherwise
	/// allprop is followed by each selected name as an empty element. allPropMode is true only for
	/// the duration of the send.
	/// </summary>
	public void FindAllProperties(string s)
	{
		this.allPropMode = true;
		this.resources.Clear();
		string s2 = "";
		if (this.selectedProperties.r() > 0)
		{
			EscapingBuilder tgc = new EscapingBuilder();
			tgc.dCh("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			string text = this.GetNamespacePrefix();
			tgc.dCh("<" + text + "propfind" + this.BuildNamespaceAttributes() + ">").dCh("<" + text + "allprop/>");
			for (int num = 0; num < this.selectedProperties.r(); num++)
			{
				tgc.dCh("<").dCh(this.selectedProperties.dCh(num)).dCh("/>");
			}
			tgc.dCh("</" + text + "propfind>");
			s2 = tgc.K();
		}
		this.SendRequest(s, "PROPFIND", s2);
		this.allPropMode = false;
	}

	/// <summary>
	/// Adds "Cache-Control: no-cache" only when bP().K() is non-empty.
	/// </summary>
	protected internal EscapingBuilder CreateRequestBuilder()
	{
		EscapingBuilder tgc = new EscapingBuilder(this.body);
		if (this.bP().K().Length > 0)
		{
			tgc.dCh("Cache-Control: no-cache\r\n");
		}
		return tgc;
	}

	private void SendCopyOrMove(string s, string s1, string s2)
	{
		EscapingBuilder tgc = this.CreateRequestBuilder();
		// The destination is passed through ByteConverter.sx only when bE() is true.
		tgc.dCh("Destination: ").dCh(this.bE() ? ByteConverter.sx(s2) : s2).dCh("\r\n");
		this.AppendDepthHeader(tgc);
		// The Overwrite header is written only when the flag is set; otherwise no header is sent
		// and the server default applies.
		if (this.overwrite)
		{
			tgc.dCh("Overwrite: ").dCh("T").dCh("\r\n");
		}
		if (this.lockToken.Length > 0)
		{
			tgc.dCh("If: (<").dCh(this.lockToken).dCh(">)\r\n");
		}
		if (this.copyBody.Length > 0)
		{
			this.jn(ByteConverter.sP(this.copyBody));
		}
		this.SaveRequestState();
		this.OH(s);
		base.jS(s1);
		base.SetBody(tgc.K());
		try
		{
			base.dWF(2);
		}
		finally
		{
			this.OH("");
		}
		// As with DELETE and MKCOL, a 207 reply is treated as failure and raised as EdiException
		// 471.
		if (this.jr(this.bz()).Equals("207"))
		{
			throw new EdiException(471, "Server error: " + this.bz());
		}
	}

	/// <summary>
	/// Only the standard values are given the DAV prefix: with prefix "D:", scope "exclusive"
	/// becomes &lt;D:exclusive/&gt;, while any other value is written as given. The owner element
	/// is always included, even when empty.
	/// </summary>
	private string BuildLockInfo()
	{
		EscapingBuilder tgc = new EscapingBuilder();
		string text = this.GetNamespacePrefix();
		tgc.dCh("<?xml version=\"1.0\" encoding=\"utf-8\"?>").dCh("<" + text + "lockinfo" + this.BuildNamespaceAttributes() + ">");
		if (this.lockScope.Length > 0)
		{
			string text2 = this.lockScope;
			if (text2.Equals("exclusive") || text2.Equals("shared"))
			{
				text2 = text + text2;
			}
			tgc.dCh("<" + text + "lockscope>").dCh("<").dCh(text2).dCh("/>").dCh("</" + text + "lockscope>");
		}
		if (this.lockType.Length > 0)
		{
			string text2 = this.lockType;
			if (text2.Equals("write"))
			{
				text2 = text + text2;
			}
			tgc.dCh("<" + text + "locktype>").dCh("<").dCh(text2).dCh("/>").dCh("</" + text + "locktype>");
		}
		tgc.dCh("<" + text + "owner>").dCh("<" + text + "href>").dCh(this.lockOwner).dCh("</" + text + "href>").dCh("</" + text + "owner>");
		tgc.dCh("</" + text + "lockinfo>");
		return tgc.K();
	}

	/// <summary>
	/// Returns the prefix of the last DAV: declaration that has a real prefix, for example "D:".
	/// When "DAV:" is declared only as the default (xmlns), the result is "" and elements stay
	/// unprefixed.
	/// </summary>
	protected internal string GetNamespacePrefix()
	{
		string cns = "";
		for (int num = 0; num < this.namespaces.Count; num++)
		{
			NamespaceDeclaration vTr = (NamespaceDeclaration)this.namespaces[num];
			if (vTr.D().Equals("DAV:") && vTr.U().Length > 0 && !vTr.U().Equals("xmlns"))
			{
				cns = ((NamespaceDeclaration)this.namespaces[num]).U() + ":";
			}
		}
		return cns;
	}

	/// <summary>
	/// An empty property list asks for allprop. Otherwise each property gets the prefix of its own
	/// namespace, or the DAV prefix when it has no namespace.
	/// </summary>
	private string BuildPropfindBody()
	{
		EscapingBuilder tgc = new EscapingBuilder();
		tgc.dCh("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
		string text = this.GetNamespacePrefix();
		tgc.dCh("<" + text + "propfind" + this.BuildNamespaceAttributes() + ">");
		if (this.properties.Count != 0)
		{
			tgc.dCh("<" + text + "prop>");
			for (int num = 0; num < this.properties.Count; num++)
			{
				RecipientItem csP = this.GetProperty(num);
				tgc.dCh("<").dCh((csP.G().Length > 0) ? this.FindNamespacePrefix(csP.G()) : text).dCh(csP.n() + "/>");
			}
			tgc.dCh("</" + text + "prop>");
		}
		else
		{
			tgc.dCh("<" + text + "allprop/>");
		}
		tgc.dCh("</" + text + "propfind>");
		return tgc.K();
	}

	/// <summary>
	/// Returns "" when the URI is undeclared or declared only as default, so the element is then
	/// written without a prefix.
	/// </summary>
	private string FindNamespacePrefix(string s)
	{
		for (int num = 0; num < this.namespaces.Count; num++)
		{
			NamespaceDeclaration vTr = (NamespaceDeclaration)this.namespaces[num];
			if (vTr.D().Equals(s) && !vTr.U().Equals("xmlns"))
			{
				return vTr.U() + ":";
			}
		}
		return "";
	}

	/// <summary>
	/// Indexed by a property's operation code: 1 writes a set block, 2 a remove block, and 0 is
	/// skipped by BuildPropertyUpdateBody.
	/// </summary>
	static DavClient()
	{
		DavClient.propertyOperations = new string[]
		{
			"",
			"set",
			"remove"
		};
	}

	/// <summary>
	/// Each property with a non-zero code gets its own set or remove block. A non-empty value
	/// becomes element content; an empty value gives a self-closing element. A code above 2 indexes
	/// past propertyOperations and throws.
	/// </summary>
	private string BuildPropertyUpdateBody()
	{
		EscapingBuilder tgc = new EscapingBuilder();
		string text = this.GetNamespacePrefix();
		tgc.dCh("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
		tgc.dCh("<" + text + "propertyupdate" + this.BuildNamespaceAttributes() + ">");
		bool flag = false;
		for (int num = 0; num < this.properties.Count; num++)
		{
			int num2 = this.GetProperty(num).c();
			if (num2 != 0)
			{
				flag = true;
				RecipientItem csP = this.GetProperty(num);
				tgc.dCh("<" + text + DavClient.propertyOperations[num2] + ">").dCh("<" + text + "prop>").dCh("<").dCh((csP.G().Length > 0) ? this.FindNamespacePrefix(csP.G()) : text).dCh(csP.n());
				if (csP.I().Length > 0)
				{
					tgc.dCh(">" + csP.I() + "</").dCh((csP.G().Length > 0) ? this.FindNamespacePrefix(csP.G()) : text).dCh(csP.n() + ">");
				}
				else
				{
					tgc.dCh("/>");
				}
				tgc.dCh("</" + text + "prop>").dCh("</" + text + DavClient.propertyOperations[num2] + ">");
			}
		}
		// Throws EdiException 477 when every property has code 0, so no empty propertyupdate is
		// sent.
		if (!flag)
		{
			throw new EdiException(477, "PatchProperties cannot be performed when no property operations are specified.");
		}
		tgc.dCh("</" + text + "propertyupdate>");
		return tgc.K();
	}

	/// <summary>
	/// The property and namespace lists are emptied and the parser is prepared through dig() before
	/// sending, so the response fills them afresh. The finally block restores jn, OH and
	/// responseMode even when sending throws.
	/// </summary>
	protected internal void SendRequest(string url, string s, string s1)
	{
		this.SaveRequestState();
		EscapingBuilder tgc = this.CreateRequestBuilder();
		this.AppendDepthHeader(tgc);
		base.SetBody(tgc.K());
		this.dWo("text/xml; charset=\"utf-8\"");
		this.OH(s);
		base.jS(url);
		this.jn(ByteConverter.sP(s1));
		this.responseMode = 1;
		this.properties.SetSize(0);
		this.namespaces.Clear();
		this.parser.dig();
		try
		{
			base.dWF(2);
		}
		finally
		{
			this.jn(AuthenticatorBase.d);
			this.OH("");
			this.responseMode = 0;
		}
	}

	/// <summary>
	/// Captures several connection settings and a clone of bP() before base.vS(), then applies them
	/// again together with baseUrl and hostName. If cloning fails, the error is swallowed and that
	/// entry is not re-applied.
	/// </summary>
	protected internal void SaveRequestState()
	{
		AuthorizationEntry vih = null;
		string text = this.D();
		try
		{
			vih = (AuthorizationEntry)this.bP().Clone();
		}
		catch (System.Exception)
		{
		}
		int num = this.bn();
		string text2 = this.bD();
		string text3 = this.bl();
		ObjectList cxT = new ObjectList();
		cxT.AddRange((System.Collections.ICollection)this.RO());
		base.vS();
		base.j(text);
		base.SetBaseUrl(this.baseUrl);
		base.SetHostName(this.hostName);
		this.jd(num);
		this.jG(text2);
		this.jV(text3);
		this.OS(cxT);
		if (vih != null)
		{
			this.jP(vih);
		}
	}

	private static string[] propertyOperations;

	/// <summary>
	/// Chunks are parsed only when a sink exists, ean1 is 1, SendRequest is active and the status
	/// text starts with "2". Parser errors go to ddN, and any EdiException raised there is
	/// swallowed so the transfer continues.
	/// </summary>
	public override void OnBodyChunk(int ean1, long ean2, byte[] buffer)
	{
		if (this.eventSink != null)
		{
			this.eventSink.hg(ean1, ean2, this.eih[ean1].c(ean2), buffer);
			try
			{
				if (ean1 == 1 && this.responseMode == 1 && this.jr(this.bz()).StartsWith("2", StringComparison.Ordinal))
				{
					try
					{
						string s = ByteConverter.su(buffer);
						this.parser.dRT(s);
					}
					catch (EdiException ex)
					{
						this.ddN(ex);
					}
				}
			}
			catch (EdiException)
			{
			}
		}
	}

	public override void OnStatusMessage(string eas, int ean1, string eas1, string eas2)
	{
		if (this.eventSink != null)
		{
			this.eventSink.TB(eas, ean1, eas1);
		}
	}

	public override void OnNotification(int ean, string eas)
	{
		if (this.eventSink != null)
		{
			this.eventSink.Ei(ean, eas);
		}
	}

	public override void OnWarning(int ean, string eas)
	{
		base.OnWarning(ean, eas);
		if (this.eventSink != null)
		{
			this.eventSink.Eg(ean, eas);
		}
	}

	/// <summary>
	/// Forwarded only while eel is null.
	/// </summary>
	public override void OnStatus(string eas, string eas1)
	{
		if (this.eventSink != null && this.eel == null)
		{
			this.eventSink.Eh(eas, eas1);
		}
	}

	public override void OnSelection(string eas, bool[] eab)
	{
		if (this.eventSink != null)
		{
			this.eventSink.Ek(eas, eab);
		}
	}

	public override void OnNoticeWithCode(string eas, int ean, string eas1)
	{
		if (this.eventSink != null)
		{
			this.eventSink.TN(eas, ean, eas1);
		}
	}

	public override void OnErrorDetail(int ean, string eas, string eas1)
	{
		if (this.eventSink != null)
		{
			this.eventSink.TQ(ean, eas, eas1);
		}
	}

	public override void OnBeginItems(int ean)
	{
		if (this.eventSink != null)
		{
			this.eventSink.dTd(ean);
		}
	}

	public override void OnEndItems(int ean)
	{
		if (this.eventSink != null)
		{
			this.eventSink.dTW(ean);
		}
	}

	public override void OnItemInfo(int ean, string eas)
	{
		if (this.eventSink != null)
		{
			this.eventSink.ET(ean, eas);
		}
	}

	/// <summary>
	/// Like OnStatus, this is suppressed while eel is non-null.
	/// </summary>
	public override void OnItemDetails(string eas, string eas1, string eas2, string eas3, string eas4, bool eab)
	{
		if (this.eventSink != null && this.eel == null)
		{
			this.eventSink.dd(eas, eas1, eas2, eas3, eas4, eab);
		}
	}

	public void NotifyEntry(string str, string str1)
	{
		if (this.eventSink != null)
		{
			this.eventSink.ER(str, str1);
		}
	}

	/// <summary>
	/// With maxResources 2, a third resource is not stored, but the sink is still told about it.
	/// The flag b is stored but not passed to the sink.
	/// </summary>
	public void AddResource(string i1, string str, string str1, string str2, string str3, string str4, bool b)
	{
		if (this.maxResources == -1 || (this.maxResources > 0 && this.resources.Count < this.maxResources))
		{
			KeyDetails csM = new KeyDetails(i1, str, str1, str2, str3, str4, b);
			this.resources.Add(csM);
		}
		if (this.eventSink != null)
		{
			this.eventSink.dW(i1, str, str1, str2, str3, str4);
		}
	}
}
}
