/*
 * Parses CRLF-delimited "name: value" header text into lists of FtpCommand entries, and builds RSS
 * feed XML from a tree of elements. HeaderBlock turns raw text into one entry per logical line,
 * joining lines that begin with a space or tab, and can search those entries and write them back
 * out. RssFeedComponent owns one RssChannel and a list of feed items and tracks a modified flag.
 * GetXml rebuilds the cached XML only when the feed or an item has changed, writing the prolog,
 * the rss tag with namespaces, the channel, the image and textInput blocks, then the items.
 * Callbacks from the base class go to an optional event sink.
 */
using System;
using System.Collections;

namespace DataProvider {
	internal sealed class HeaderBlock {
		/// <summary>
		/// Only space and tab count, and a line starting with either is treated as a continuation
		/// of the line before it.
		/// </summary>
		private static bool IsWhitespace( char a ) {
			bool d = (a == ' ' || a == '\t');
			return d;
		}
		
		/// <summary>
		/// SetText only stores the text; ParseFields must be called afterwards to refresh the
		/// fields list.
		/// </summary>
		private string text = "";
		
		private ItemList fields = new ItemList();
		
		internal HeaderBlock() {
			
		}
		
		/// <summary>
		/// This constructor parses at once, while the parameterless one leaves the fields list
		/// empty until SetText and ParseFields are called.
		/// </summary>
		internal HeaderBlock(string a) {
			SetText(a);
			ParseFields();
		}
		
		public void SetText(string a) {
			text = a;
		}
		
		public int GetFieldCount() {
			int a = fields.Count;
			return a;
		}
		
		public string GetFieldName(int a) {
			// FormatHeaders writes the IsEnabled string in front of the colon, so here it is read
			// as the field name.
			string d = ((FtpCommand) fields[a]).IsEnabled();
			return d;
		}
		
		public string GetFieldValue(int a) {
			string d = ((FtpCommand) fields[a]).GetText();
			return d;
		}
		
		public void ParseFields() {
			ParseHeaders(fields, text);
		}
		
		/// <summary>
		/// Null, empty or whitespace-led input gives "". Otherwise the cut point is the first
		/// colon, or the line length when there is no colon; for "Subject: hi" the cut point is 7.
		/// </summary>
		internal static string GetHeaderName(string a) {
			int d;
			string f;
			bool g = ( a != null && a.Length != 0 && !IsWhitespace(a[0]) );
			if ( !g ) {
				f = "";
			}
			else {
				d = a.IndexOf(':');
				g = !( d == -1 );
				if ( !g ) {
					d = a.Length;
				}
				f = StringHelper.yN(a, 0, d);
			}
			return f;
		}
		
		/// <summary>
		/// A line that begins with whitespace is taken from index 0. Otherwise ": " is preferred
		/// and two characters are skipped, then a bare colon with one skipped; a line with no colon
		/// yields "". For "A: b" the value starts at index 3.
		/// </summary>
		internal static string GetHeaderValue(string a) {
			int d;
			string f;
			bool g = ( a != null && a.Length != 0 && !IsWhitespace(a[0]) );
			if ( !g ) {
				f = StringHelper.ss(a, 0);
			}
			else {
				d = a.IndexOf(": ", System.StringComparison.Ordinal);
				g = ( d == -1 );
				if ( !g ) {
					f = StringHelper.ss(a, d + 2);
				}
				else {
					d = a.IndexOf(':');
					g = !( d == -1 );
					if ( !g ) {
						f = "";
					}
					else {
						f = StringHelper.ss(a, d + 1);
					}
				}
			}
			return f;
		}
		
		public static void ParseHeaders(ItemList a, string d) {
			ParseHeaderLines(a, d, (string[]) null);
		}
		
		/// <summary>
		/// The list is always cleared first, so a parse replaces the old entries. The optional
		/// array is an error slot: only f[0] is written, and a later invalid line overwrites an
		/// earlier message.
		/// </summary>
		public static void ParseHeaderLines(ItemList a, string d, string[] f) {
			a.Clear();
			bool w = ( d != null && d.Length != 0 );
			if ( !w ) {
				return;
			}
			
			// g is the read cursor; each outer pass collects one logical line into i, which may
			// span several physical lines.
			int g = 0;
			while ( g < d.Length ) {
				string i = "";
				while ( g < d.Length ) {
					int j = d.IndexOf("\r\n", g, System.StringComparison.Ordinal);
					if ( j == -1 ) {
						int l = g;
						g = d.Length;
						i += StringHelper.ss(d, l);
						break;
					}
					i += StringHelper.yN(d, g, j);
					g = j + 2;
					// A next line that starts with a space or tab continues this one, and the CRLF
					// between them stays inside i. A CRLF at the very end stops the loop because g
					// then equals the length.
					w = ( g != d.Length && IsWhitespace(d[g]) );
					if ( !w ) {
						break;
					}
					i += "\r\n";
				}
				// Empty logical lines, such as the one produced by a doubled CRLF, are skipped.
				if ( i.Length == 0 ) {
					continue;
				}
				
				// The colon search ignores colons inside double quotes, because each quote flips
				// r. In "\"x:y\": v" the colon that counts is at index 5.
				int q = 0;
				bool r = false;
				while ( q < i.Length ) {
					char s = i[q];
					if ( s == '"' ) {
						r = !r;
					}
					if ( s == ':' && !r ) {
						break;
					}
					q++;
				}
				// A line with no unquoted colon is dropped and, when an error slot was passed,
				// reported there.
				if ( !( q < i.Length ) ) {
					if ( f != null ) {
						f[0] = ( "Invalid header line '" + i + "'." );
					}
					continue;
				}
				// The postfix q++ moves q past the colon, so the value scan starts just after it.
				string t = StringHelper.yN(i, 0, q++);
				t = t.Trim();
				// Leading spaces and tabs are skipped here, and Trim later removes trailing ones;
				// CRLFs inside a folded value stay in place.
				while ( ( q < i.Length ) && IsWhitespace(i[q]) ) {
					q++;
				}
				string u = StringHelper.ss(i, q);
				u = u.Trim();
				// An empty name, as in ": more", passes the value to the entry taken from
				// StackUtil.q on the list instead of adding a new entry.
				if ( t.Length == 0 ) {
					((FtpCommand) StackUtil.q(a)).AppendText(u);
				}
				else {
					a.Add(new FtpCommand(t, u));
				}
			}
		}
		
		/// <summary>
		/// Each entry becomes "Name: value\r\n". An entry with an empty name gets no colon, only
		/// the leading space and the value.
		/// </summary>
		public static string FormatHeaders(ItemList a) {
			string d = "";
			for ( int f = 0; f < a.Count; f++ ) {
				FtpCommand g = (FtpCommand) a[f];
				if ( g.IsEnabled().Length > 0 ) {
					d = d + g.IsEnabled() + ":";
				}
				d = d + " " + g.GetText() + "\r\n";
			}
			return d;
		}
		
		/// <summary>
		/// VerbMatches decides how names compare; the search stops at the first match.
		/// </summary>
		public static bool ContainsField(ItemList a, string d) {
			for ( int f = 0; f < a.Count; f++ ) {
				FtpCommand g = (FtpCommand) a[f];
				if ( g.VerbMatches(d) ) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// A null list returns null rather than failing; otherwise the first entry that matches is
		/// returned.
		/// </summary>
		public static FtpCommand FindField(ItemList a, string d) {
			if ( a == null ) {
				return null;
			}
			for ( int f = 0; f < a.Count; f++ ) {
				FtpCommand g = (FtpCommand) a[f];
				if ( g.VerbMatches(d) ) {
					return g;
				}
			}
			return null;
		}
		
		/// <summary>
		/// A missing field gives "" rather than null, so callers can't tell it apart from an empty
		/// value.
		/// </summary>
		public static string FindFieldValue(ItemList a, string d) {
			FtpCommand f = FindField(a, d);
			string g;
			bool i = ( f != null );
			if ( !i ) {
				g = "";
			}
			else {
				g = f.GetText();
			}
			return g;
		}
		
		/// <summary>
		/// The CRLF is added back only when the next line starts with neither a space nor a tab.
		/// CRLFs before continuation lines, and one at the very end, are left out.
		/// </summary>
		public static string UnfoldLines(string a) {
			string d = "";
			int f = 0;
			while ( f < a.Length ) {
				int g = a.IndexOf("\r\n", f, System.StringComparison.Ordinal);
				if ( g < 0 ) {
					d += StringHelper.ss(a, f);
					f = a.Length;
				}
				else {
					d += StringHelper.yN(a, f, g);
					f = g + 2;
					bool j = ( f >= a.Length || IsWhitespace(a[f]) );
					if ( !j ) {
						d += "\r\n";
					}
				}
			}
			return d;
		}
	}
	
	/// <summary>
	/// Holds two integers set once by the constructor. The static tables store one per element
	/// name; the first value is one of 1, 2 or 4, the numbers listed in VersionCodes, and the
	/// second is 0 or 1.
	/// </summary>
	internal sealed class ElementRule {
		private int kind = 0;
		
		private int required = 0;
		
		internal ElementRule(int a, int c) {
			kind = a;
			required = c;
		}
	}
	
	internal sealed class RssFeedComponent : DnsHttpTransportBase, IRssFeed, IRssWriter {
		/// <summary>
		/// This array is indexed by the version field, 0 to 3. Entry 0 is empty, and BuildXml
		/// writes no version attribute when the version is 0.
		/// </summary>
		private static string[] VersionNames;
		private static int[] VersionCodes;
		private static Hashtable ChannelRules;
		private static Hashtable AuxiliaryRules;
		private static Hashtable ExtensionRules;
		private static Hashtable ItemRules;
		/// <summary>
		/// The rule tables are keyed by element name, and channel sub-elements use "parent/child"
		/// keys such as "image/url". AuxiliaryRules and ExtensionRules are created here but get no
		/// entries.
		/// </summary>
		static RssFeedComponent() {
			string[] aa = new string[4];
			
			aa[0] = "";
			aa[1] = "0.91";
			aa[2] = "0.92";
			aa[3] = "2.0";
			VersionNames = aa;
			
			VersionCodes = new int[] {0, 1, 2, 4};
			ChannelRules = new Hashtable();
			AuxiliaryRules = new Hashtable();
			ExtensionRules = new Hashtable();
			ItemRules = new Hashtable();
			
			SystemUtils.SyncSet(ChannelRules, "title", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "link", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "description", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "language", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "copyright", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "managingEditor", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "webMaster", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "pubDate", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "lastBuildDate", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "docs", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "ttl", new ElementRule(4,0));
			SystemUtils.SyncSet(ChannelRules, "generator", new ElementRule(4,0));
			SystemUtils.SyncSet(ChannelRules, "rating", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "skipHours", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "skipDays", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "category", new ElementRule(4,0));
			SystemUtils.SyncSet(ChannelRules, "cloud", new ElementRule(2,0));
			SystemUtils.SyncSet(ChannelRules, "image/description", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "image/url", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "image/title", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "image/link", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "image/width", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "image/height", new ElementRule(1,0));
			SystemUtils.SyncSet(ChannelRules, "textInput/title", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "textInput/description", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "textInput/name", new ElementRule(1,1));
			SystemUtils.SyncSet(ChannelRules, "textInput/link", new ElementRule(1,1));
			SystemUtils.SyncSet(ItemRules, "title", new ElementRule(1,1));
			SystemUtils.SyncSet(ItemRules, "description", new ElementRule(1,1));
			SystemUtils.SyncSet(ItemRules, "link", new ElementRule(1,0));
			SystemUtils.SyncSet(ItemRules, "author", new ElementRule(4,0));
			SystemUtils.SyncSet(ItemRules, "comments", new ElementRule(4,0));
			SystemUtils.SyncSet(ItemRules, "pubDate", new ElementRule(4,0));
			SystemUtils.SyncSet(ItemRules, "source", new ElementRule(2,0));
			SystemUtils.SyncSet(ItemRules, "category", new ElementRule(2,0));
			SystemUtils.SyncSet(ItemRules, "guid", new ElementRule(4,0));
			SystemUtils.SyncSet(ItemRules, "enclosure", new ElementRule(2,0));
		}
		
		/// <summary>
		/// The channel is separate from items; HasChanges checks the modified flag and item
		/// dirtiness only.
		/// </summary>
		private RssChannel channel = new RssChannel();
		private ItemList namespaceList = new ItemList();
		
		private ItemList items = new ItemList();
		/// <summary>
		/// -1 is the default; the code here only stores this value and returns it through
		/// ProcessProperty.
		/// </summary>
		private int maxItems = -1;
		
		private int version = 0;
		
		private string xmlProlog = "";
		
		/// <summary>
		/// xmlData holds the last built or parsed XML bytes that GetXml returns while nothing has
		/// changed.
		/// </summary>
		private byte[] xmlData = ByteConstants.DefaultKey;
		private bool modified = false;
		
		private MarkupParser parser = null;
		
		private StateResetter resetter = null;
		
		private bool checkContentType = true;
		
		private RssEventSink eventSink = null;
		
		public int ValueFormat = 0;
		
		/// <summary>
		/// Events reach the sink only when the first argument is an RssEventSink. The parser and
		/// resetter must exist before ResetFeed runs, because it calls both; an ArchiveException
		/// raised by that reset is swallowed.
		/// </summary>
		public RssFeedComponent(object aa, object ab) : base(aa, ab) {
			bool ae = ( aa is RssEventSink );
			if ( ae ) {
				eventSink = (RssEventSink) aa;
			}
			pY(0L);
			parser = new MarkupParser(this, ab);
			J.g("UTF-8");
			resetter = new StateResetter(this, ab);
			
			try {
				ResetFeed();
			}
			catch (ArchiveException) {
			}
		}
		
		/// <summary>
		/// Helpers are disposed before the base class; either may be null if construction failed
		/// part way.
		/// </summary>
		public override void Dispose(bool aa) {
			bool ab = ( parser == null );
			if ( !ab ) {
				parser.Dispose();
			}
			ab = ( resetter == null );
			if ( !ab ) {
				resetter.Dispose();
			}
			base.Dispose(aa);
		}
		
		/// <summary>
		/// When building throws ArchiveException, the catch converts data from the exception into
		/// xmlData, so the caller gets a string instead of an exception. The modified flag stays
		/// set, so the next call builds again.
		/// </summary>
		public string GetXml() {
			bool ac = HasChanges();
			if ( ac ) {
				try {
					BuildXml();
				}
				catch (ArchiveException aa) {
					xmlData = StringHelper.rZ(aa.A());
				}
			}
			string ab = J.B(xmlData);
			return ab;
		}
		
		/// <summary>
		/// One dirty item forces a rebuild even when the feed itself is unchanged.
		/// </summary>
		private bool HasChanges() {
			if ( modified ) {
				return true;
			}
			for ( int aa = 0; aa < items.Count; aa++ ) {
				if ( GetItem(aa).IsDirty ) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Only 0 to 3 are accepted because the value indexes VersionNames; for example, 3 writes
		/// version="2.0".
		/// </summary>
		public void SetVersion(int aa) {
			bool ab = ( aa >= 0 && !(aa > 3) );
			if ( !ab ) {
				throw new ArchiveException(230, "Invalid RSS version.");
			}
			version = aa;
			modified = true;
		}
		
		public NameValuePair2 GetNamespace(int aa) {
			EnsureNamespace(aa);
			NameValuePair2 ab = (NameValuePair2) namespaceList[aa];
			return ab;
		}
		
		/// <summary>
		/// This fills an empty slot with a new NameValuePair2 on first access but never grows the
		/// list, so indexes outside the current count throw error 232.
		/// </summary>
		internal void EnsureNamespace(int aa) {
			bool ab = ( aa >= 0 && aa < namespaceList.Count );
			if ( !ab ) {
				throw new ArchiveException(232, "Invalid array index.");
			}
			if ( namespaceList[aa] == null ) {
				namespaceList.SetAt(new NameValuePair2(), aa);
			}
		}
		
		private void CheckItemIndex(int aa) {
			bool ab = ( aa >= 0 && aa < items.Count );
			if ( !ab ) {
				throw new ArchiveException(232, "Invalid array index.");
			}
		}
		
		private FeedItem GetItem(int aa) {
			CheckItemIndex(aa);
			FeedItem ab = (FeedItem) items[aa];
			return ab;
		}
		
		/// <summary>
		/// BuildXml passes this value to dirty items as their EscapeMode: 0 escapes markup
		/// characters and 1 writes values raw.
		/// </summary>
		public void SetValueFormat(int aa) {
			bool ab = ( aa == 0 || aa == 1 );
			if ( !ab ) {
				throw new ArchiveException(202, "Invalid value for ValueFormat.");
			}
			ValueFormat = aa;
		}
		
		public int GetValueFormat() {
			int aa = ValueFormat;
			return aa;
		}
		
		/// <summary>
		/// A key with no value reads the setting, and a key with a value writes it and returns "".
		/// XMLProlog marks the feed modified; MaxItems and CheckContentType do not. Keys not listed
		/// here go to the base class.
		/// </summary>
		protected internal override string ProcessProperty(ConfigEntry aa) {
			if ( aa.KeyIs("ValueFormat") ) {
				if ( aa.IsBareKey() ) {
					return string.Concat(GetValueFormat());
				}
				SetValueFormat(aa.GetInt());
			}
			else if ( aa.KeyIs("GetPropertyCount") ) {
				// The raw value is a path such as "item[2]/category", and the reply is that child
				// count as a string.
				return CountProperty(aa.GetRawValue());
			}
			else if ( aa.KeyIs("MaxItems") ) {
				if ( aa.IsBareKey() ) {
					return string.Concat(maxItems);
				}
				maxItems = aa.GetInt();
			}
			else if ( aa.KeyIs("XMLProlog") ) {
				if ( aa.IsBareKey() ) {
					return xmlProlog;
				}
				xmlProlog = aa.GetValue();
				modified = true;
			}
			else if ( aa.KeyIs("ItemAdditionalData") && !aa.IsBareKey() ) {
				int ab = aa.ParseIndex();
				if ( ab >= 0 && ab < items.Count ) {
					((FeedItem) items[ab]).GetAttribute(aa.GetValue());
				}
			}
			else if ( aa.KeyIs("CheckContentType") ) {
				if ( aa.IsBareKey() ) {
					return string.Concat(checkContentType);
				}
				checkContentType = aa.GetBoolean();
			}
			else {
				return base.ProcessProperty(aa);
			}
			return "";
		}
		
		/// <summary>
		/// Part 0 picks the channel or an item and part 1 names the children to count; any
		/// attribute part is ignored.
		/// </summary>
		private string CountProperty(string aa) {
			string[] ab = SplitPropertyPath(aa);
			RssElement ac = ResolveElement(ab[0]);
			string ae = ac.CountChildrenNamed(ab[1]);
			return ae;
		}
		
		/// <summary>
		/// The owner is the text before the first slash; with no slash, or a slash at index 0, it
		/// is "channel", and a leading slash then stays in the rest. The rest splits at the first
		/// '@' into child name and attribute, with "" when there is no '@'. In
		/// "item[2]/enclosure@url" the slash is at index 7.
		/// </summary>
		private string[] SplitPropertyPath(string aa) {
			string[] ab = new string[3];
			int ac = aa.IndexOf("/", System.StringComparison.Ordinal);
			if ( ac <= 0 ) {
				ab[0] = "channel";
			}
			else {
				ab[0] = StringHelper.yN(aa, 0, ac);
				aa = StringHelper.ss(aa, ac + 1);
			}
			ac = aa.IndexOf("@", System.StringComparison.Ordinal);
			if ( ac >= 0 ) {
				ab[1] = StringHelper.yN(aa, 0, ac);
				ab[2] = StringHelper.ss(aa, ac + 1);
			}
			else {
				ab[1] = aa;
				ab[2] = "";
			}
			return ab;
		}
		
		/// <summary>
		/// GetXml runs first, so pending changes are built into XML before the base parse, and
		/// xmlData is refreshed afterwards.
		/// </summary>
		public override void ParseXml(string aa) {
			pw(J.v(GetXml()));
			base.ParseXml(aa);
			xmlData = StringHelper.q(Np());
		}
		
		/// <summary>
		/// The version returns to 3, so a fresh feed writes version="2.0". ValueFormat returns to
		/// 0, and the resetter runs last after the parser is closed and set to build a DOM.
		/// </summary>
		public override void ResetFeed() {
			channel.ResetElement();
			items.Clear();
			xmlData = ByteConstants.DefaultKey;
			version = 3;
			namespaceList.Clear();
			parser.CloseDocument();
			parser.SetBuildDom(true);
			xmlProlog = "";
			modified = false;
			SetValueFormat(0);
			resetter.r();
		}
		
		/// <summary>
		/// Item references are one-based with brackets and checked case-insensitively: for
		/// "item[3]" the ']' is at index 6, the number 3 is read, and list index 2 is used. A bare
		/// "item" leaves ab at -1 and throws error 232.
		/// </summary>
		private RssElement ResolveElement(string aa) {
			if ( StringHelper.sj(aa, "channel") ) {
				return channel;
			}
			bool ae = aa.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("item", System.StringComparison.Ordinal);
			if ( !ae ) {
				throw new ArchiveException(233, "Invalid property name (" + aa + ").");
			}
			int ab = -1;
			if ( aa.Length > 4 ) {
				if ( aa[4] != '[' ) {
					throw new ArchiveException(233, "Invalid property name (" + aa + ").");
				}
				ab = aa.IndexOf("]", 4, System.StringComparison.Ordinal);
			}
			if ( ab <= -1 ) {
				throw new ArchiveException(232, "Invalid array index.");
			}
			ab = int.Parse(StringHelper.yN(aa, 5, ab)) - 1;
			return (RssElement) items[ab];
		}
		
		/// <summary>
		/// The items are written before the channel's close tag, so they sit inside the channel
		/// element after its children and the image and textInput blocks.
		/// </summary>
		private void BuildXml() {
			string aa = ( version != 0 ? ( "version=\"" + VersionNames[version] + "\"" ) : "" );
			TextBuilder2 ab;
			NameValuePair2 ae;
			// On an RssChannel reference, SetElementValue writes the "generator" child, so this
			// fills the generator only when it is empty.
			if ( channel.GetGenerator().Equals("") ) {
				channel.SetElementValue("IPWorks Version 7.0 RSS Component");
			}
			ab = new TextBuilder2();
			// A custom prolog replaces the default XML declaration entirely, and a CRLF is added
			// when the prolog doesn't end with one.
			if ( xmlProlog != null && xmlProlog.Length > 0 ) {
				ab.byu(xmlProlog);
				if ( !xmlProlog.EndsWith("\r\n", System.StringComparison.Ordinal) ) {
					ab.byu("\r\n");
				}
			}
			else {
				ab.byu("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			}
			ab.byu("<rss " + aa);
			// GetNamespace fills any null slot with an empty NameValuePair2 before it is written.
			for ( int ac = 0; ac < namespaceList.Count; ac++ ) {
				ae = GetNamespace(ac);
				ab.byu("");
				if ( ae.B().Length > 0 ) {
					ab.byu(":");
					ab.byu(ae.B());
				}
				ab.byu("=\"");
				ab.byu(ae.s());
				ab.byu("\"");
			}
			ab.byu(">\r\n");
			channel.WriteOpenTag(ab);
			channel.WriteChildren(ab);
			channel.WriteImage(ab);
			channel.WriteTextInput(ab);
			// Dirty items are rebuilt using the feed's ValueFormat; clean items reuse the text
			// returned by RenderText.
			for ( int ac = 0; ac < items.Count; ac++ ) {
				if ( GetItem(ac).IsDirty ) {
					((RssElement) items[ac]).ItemAt(GetValueFormat());
					((RssElement) items[ac]).WriteElement(ab);
				}
				else {
					ab.byu(GetItem(ac).RenderText());
				}
			}
			channel.WriteCloseTag(ab);
			ab.byu("");
			// The modified flag is cleared only after the whole build succeeds.
			xmlData = StringHelper.rZ(ab.d());
			modified = false;
		}
		
		/// <summary>
		/// Each event override forwards only when a sink was given to the constructor; otherwise
		/// the event is dropped.
		/// </summary>
		public override void OnStatus(int aa, string ab) {
			bool ac = ( eventSink == null );
			if ( !ac ) {
				eventSink.tL(aa, ab);
			}
		}
		
		/// <summary>
		/// The last argument is not passed on to the sink.
		/// </summary>
		public override void OnHeaderEvent(string aa, int ab, string ac, string ae) {
			bool ag = ( eventSink == null );
			if ( !ag ) {
				eventSink.Qf(aa, ab, ac);
			}
		}
		
		public override void OnMessageCode(int aa, string ab) {
			bool ac = ( eventSink == null );
			if ( !ac ) {
				eventSink.tN(aa, ab);
			}
		}
		
		public override void OnCode(int aa) {
			bool ab = ( eventSink == null );
			if ( !ab ) {
				eventSink.beZ(aa);
			}
		}
		
		public override void OnChunk(int aa, long ab, byte[] ac) {
			bool ae = ( eventSink == null );
			if ( !ae ) {
				eventSink.Rt(aa, ab, eoj[aa].x(ab), ac);
			}
		}
		
		public override void OnEnd(int aa) {
			bool ab = ( eventSink == null );
			if ( !ab ) {
				eventSink.bDu(aa);
			}
		}
		
		public override void OnElement(int aa, string ab) {
			bool ac = ( eventSink == null );
			if ( !ac ) {
				eventSink.tP(aa, ab);
			}
		}
		
		public override void OnAttribute(string aa, string ab) {
			bool ac = ( eventSink == null );
			if ( !ac ) {
				eventSink.tO(aa, ab);
			}
		}
		
		public override void OnFlags(string aa, bool[] ab) {
			bool ac = ( eventSink == null );
			if ( !ac ) {
				eventSink.ti(aa, ab);
			}
		}
		
		public override void OnEntity(string aa, string ab, string ac, string ae, string ag, bool ah) {
			bool ai = ( eventSink == null );
			if ( !ai ) {
				eventSink.bV(aa, ab, ac, ae, ag, ah);
			}
		}
		
		public override void OnProcessingInstruction(string aa, int ab, string ac) {
			bool ae = ( eventSink == null );
			if ( !ae ) {
				eventSink.QS(aa, ab, ac);
			}
		}
		
		public override void OnDeclaration(int aa, string ab, string ac) {
			bool ae = ( eventSink == null );
			if ( !ae ) {
				eventSink.QZ(aa, ab, ac);
			}
		}
		
		public void OnComment(string aa, string ab) {
			bool ac = ( eventSink == null );
			if ( !ac ) {
				eventSink.tc(aa, ab);
			}
		}
		
		public void OnRawElement(int aa, string ab, string ac, string ae, string ag, string ah, string ai, string aj, string ak, string aq) {
			bool ar = ( eventSink == null );
			if ( !ar ) {
				eventSink.h(aa, ab, ac, ae, ag, ah, ai, aj, ak, aq);
			}
		}
		
		/// <summary>
		/// These handlers have empty bodies, so the matching parser callbacks have no effect.
		/// </summary>
		public void OnIgnoredDirective(string aa) {
			
		}
		
		public void OnIgnoredText(string aa) {
			
		}
		
		public void OnIgnoredDtd(string aa, string ab, string ac, bool ae) {
			
		}
		
		public void OnIgnoredEvdefen(string aa) {
			
		}
		
		public void OnIgnoredEntityList(string aa, string[] ab) {
			
		}
		
		public void OnIgnoredComment(string aa) {
			
		}
		
		public void OnIgnoredNotation(string aa) {
			
		}
		
		/// <summary>
		/// This appends to the prolog but doesn't set modified, so the instruction appears only
		/// when something else triggers a rebuild. Since any non-empty prolog replaces the default
		/// declaration, adding an instruction also drops that declaration.
		/// </summary>
		public void AddProcessingInstruction(string aa) {
			xmlProlog = xmlProlog + "<?" + aa + "?>\r\n";
		}
		
		public void OnIgnoredAttributeList(string aa, string ab) {
			
		}
		
		public void OnIgnoredExternalId(string aa, string ab, string ac, bool ae) {
			
		}
		
		public void OnIgnoredCharRef(string aa, string ab) {
			
		}
	}
	
	/// <summary>
	/// The element is itself the list of its child elements. Attributes are kept separately, and
	/// childCache is only cleared in the code here.
	/// </summary>
	internal class RssElement : ItemList {
		private string elementName = "";
		
		private string elementValue = "";
		
		/// <summary>
		/// Set by SetValueByPath on the element the path is resolved from, not on the child, and
		/// cleared by WriteElement and ResetElement.
		/// </summary>
		internal bool IsDirty = false;
		
		internal ItemList attributes = new ItemList();
		
		internal ItemList childCache = new ItemList();
		
		/// <summary>
		/// Zero escapes text on output and any other value writes it raw; WriteChildren passes the
		/// mode down to every child.
		/// </summary>
		public int EscapeMode = 0;
		
		public RssElement(string a, string c) : base() {
			elementName = a;
			elementValue = c;
		}
		
		/// <summary>
		/// Only direct children are counted, and names are compared exactly, case included.
		/// </summary>
		public string CountChildrenNamed(string a) {
			int c = 0;
			for ( int d = 0; d < GetCount(); d++ ) {
				RssElement f = GetChild(d);
				if ( f.GetElementName().Equals(a) ) {
					c++;
				}
			}
			return string.Concat(c);
		}
		
		/// <summary>
		/// The first piece names the child and a second piece, if present, names an attribute. A
		/// missing child gives "", but a missing attribute gives null from GetAttribute.
		/// </summary>
		public string GetValueByPath(string a) {
			string[] c = StringHelper.OF(a, "@");
			RssElement d = FindChildByPath(c[0]);
			string f;
			if ( d == null ) {
				f = "";
			}
			else if ( c.Length > 1 ) {
				f = d.GetAttribute(c[1]);
			}
			else {
				f = d.GetElementValue();
			}
			return f;
		}
		
		/// <summary>
		/// A missing child is created with the whole path piece as its name, so "image/url" becomes
		/// one direct child named that way, not a nested element.
		/// </summary>
		public void SetValueByPath(string a, string c) {
			string[] d = StringHelper.OF(a, "@");
			RssElement f = FindChildByPath(d[0]);
			if ( f == null ) {
				f = new RssElement(d[0], "");
				Add(f);
			}
			if ( d.Length > 1 ) {
				f.SetAttribute(d[1], c);
			}
			else {
				f.SetElementValue(c);
			}
			IsDirty = true;
		}
		
		public string GetElementName() {
			string a = elementName;
			return a;
		}
		
		public string GetElementValue() {
			string a = elementValue;
			return a;
		}
		
		public void SetElementValue(string a) {
			elementValue = a;
		}
		
		public string GetAttribute(string a) {
			XmlAttribute c = FindAttribute(a);
			string d;
			if ( c == null ) {
				d = null;
			}
			else {
				d = c.s;
			}
			return d;
		}
		
		/// <summary>
		/// Matches on local name only, ignoring the prefix, and returns the first match.
		/// </summary>
		private XmlAttribute FindAttribute(string a) {
			for ( int c = 0; c < attributes.Count; c++ ) {
				if ( ((XmlAttribute) attributes[c]).GetLocalName().Equals(a) ) {
					return (XmlAttribute) attributes[c];
				}
			}
			return null;
		}
		
		public void SetAttribute(string a, string c) {
			XmlAttribute d = FindAttribute(a);
			if ( d == null ) {
				attributes.Add(d = new XmlAttribute());
				d.localName = a;
			}
			d.s = c;
		}
		
		public RssElement GetChild(int a) {
			RssElement c = (RssElement) GetAt(a);
			return c;
		}
		
		/// <summary>
		/// An exact name match wins. Otherwise a path that starts with the child's name and ends in
		/// ']' returns the child that many places after it, counting every following sibling;
		/// "category[1]" returns the sibling right after the first "category". A child with an
		/// empty name matches any path ending in ']'.
		/// </summary>
		public RssElement FindChildByPath(string a) {
			for ( int c = 0; c < GetCount(); c++ ) {
				RssElement d = GetChild(c);
				if ( d.GetElementName().Equals(a) ) {
					return d;
				}
				bool i = ( a.StartsWith(d.GetElementName(), System.StringComparison.Ordinal) && a.EndsWith("]", System.StringComparison.Ordinal) );
				if ( i ) {
					return GetChild(c + int.Parse(StringHelper.yN(a, a.IndexOf("[", System.StringComparison.Ordinal) + 1, a.Length - 1)));
				}
			}
			return null;
		}
		
		/// <summary>
		/// Names starting with "image/" or, ignoring case, "textinput/" are skipped, since
		/// WriteImage and WriteTextInput write those. An element with content gets "&gt;", followed
		/// by CRLF only when it has children and no text; one without content is self-closed.
		/// </summary>
		public void WriteOpenTag(TextBuilder2 a) {
			bool c = !elementName.StartsWith("image/", System.StringComparison.Ordinal) && !elementName.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal);
			if ( !c ) {
				return;
			}
			a.byu("<" + elementName);
			WriteAttributes(a);
			if ( IsEmpty() ) {
				a.byu(elementValue.Length > 0 ? ">" : ">\r\n");
			}
			else {
				a.byu("/>\r\n");
			}
		}
		
		/// <summary>
		/// Returns true when the element has text or children, and the writers use it to choose
		/// between a full element and a self-closing tag.
		/// </summary>
		public bool IsEmpty() {
			bool a = ( elementValue.Length > 0 || GetCount() > 0 );
			return a;
		}
		
		public void WriteAttributes(TextBuilder2 a) {
			for ( int c = 0; c < attributes.Count; c++ ) {
				XmlAttribute d = (XmlAttribute) attributes[c];
				a.byu(" ");
				if ( d.prefix.Length > 0 ) {
					a.byu(d.prefix + ":");
				}
				a.byu(d.localName + "=\"" + Escape(d.s, true) + "\"");
			}
		}
		
		/// <summary>
		/// The close tag is written only when the open tag was not self-closing.
		/// </summary>
		public void WriteCloseTag(TextBuilder2 a) {
			bool c = !elementName.StartsWith("image/", System.StringComparison.Ordinal) && !elementName.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal);
			if ( !c ) {
				return;
			}
			if ( IsEmpty() ) {
				a.byu("</" + elementName + ">\r\n");
			}
		}
		
		/// <summary>
		/// Text comes before children, and each child takes this element's EscapeMode before it is
		/// written, so ValueFormat reaches every nested level.
		/// </summary>
		public virtual void WriteChildren(TextBuilder2 a) {
			bool d = !elementName.StartsWith("image/", System.StringComparison.Ordinal) && !elementName.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal);
			if ( !d ) {
				return;
			}
			if ( IsEmpty() ) {
				a.byu(EscapeMode == 0 ? Escape(elementValue, false) : elementValue);
				for ( int c = 0; c < GetCount(); c++ ) {
					GetChild(c).ItemAt(EscapeMode);
					GetChild(c).WriteElement(a);
				}
			}
		}
		
		public void ItemAt(int a) {
			EscapeMode = a;
		}
		
		/// <summary>
		/// Only &lt;, &gt; and &amp; are always escaped; " is escaped only when c is true, as for
		/// attribute values. Apostrophes pass through. For example, a&lt;b &amp; "c" becomes
		/// a&amp;lt;b &amp;amp; "c" in text.
		/// </summary>
		protected static string Escape(string a, bool c) {
			TextBuilder2 d = new TextBuilder2();
			for ( int f = 0; f < a.Length; f++ ) {
				char i = a[f];
				switch (i) {
				case '"':
					if ( c ) {
						d.byu("&quot;");
					}
					else {
						d.byu(i);
					}
					break;
				case '<':
					d.byu("&lt;");
					break;
				case '>':
					d.byu("&gt;");
					break;
				case '&':
					d.byu("&amp;");
					break;
				default:
					d.byu(i);
					break;
				}
			}
			string j = d.d();
			return j;
		}
		
		public void WriteElement(TextBuilder2 a) {
			WriteOpenTag(a);
			WriteChildren(a);
			WriteCloseTag(a);
			IsDirty = false;
		}
		
		/// <summary>
		/// An element named "item" loses its name on reset; other names are kept.
		/// </summary>
		public virtual void ResetElement() {
			Clear();
			attributes.Clear();
			childCache.Clear();
			if ( elementName.Equals("item") ) {
				elementName = "";
			}
			elementValue = "";
			IsDirty = false;
		}
		
		public override object Clone() {
			object a = base.Clone();
			return a;
		}
	}
	
	/// <summary>
	/// Several members here reuse base-class names without override and mean something else:
	/// GetElementName reads image/description, GetCount reads image/link, GetElementValue reads
	/// textInput/name, and CountChildrenNamed, GetValueByPath, SetElementValue and GetAttribute set
	/// description, docs, generator and title. Calls through an RssChannel reference reach these;
	/// calls through an RssElement reference, or from inside base methods, reach the base versions.
	/// </summary>
	internal sealed class RssChannel : RssElement {
		public RssChannel() : this("", "") {
			
		}
		
		/// <summary>
		/// Because ResetElement is virtual, the override below runs here; after it, the title is
		/// set from a and the description from c.
		/// </summary>
		public RssChannel(string a, string c) : base("channel", "") {
			ResetElement();
			IsDirty = true;
			GetAttribute(a);
			CountChildrenNamed(c);
		}
		
		/// <summary>
		/// After the base clear, the generator and docs children get fixed text through the reused
		/// setter names.
		/// </summary>
		public override void ResetElement() {
			base.ResetElement();
			SetElementValue("IPWorks Version 8.0 RSS Component");
			GetValueByPath("http://backend.userland.com/rss2");
		}
		
		public string GetGenerator() {
			string a = base.GetValueByPath("generator");
			return a;
		}
		
		public string GetElementName() {
			string a = base.GetValueByPath("image/description");
			return a;
		}
		
		public string GetImageHeight() {
			string a = base.GetValueByPath("image/height");
			return a;
		}
		
		public string GetCount() {
			string a = base.GetValueByPath("image/link");
			return a;
		}
		
		public string GetImageTitle() {
			string a = base.GetValueByPath("image/title");
			return a;
		}
		
		public string GetImageUrl() {
			string a = base.GetValueByPath("image/url");
			return a;
		}
		
		public string GetImageWidth() {
			string a = base.GetValueByPath("image/width");
			return a;
		}
		
		public string GetTextInputDescription() {
			string a = base.GetValueByPath("textInput/description");
			return a;
		}
		
		public string GetTextInputLink() {
			string a = base.GetValueByPath("textInput/link");
			return a;
		}
		
		public string GetElementValue() {
			string a = base.GetValueByPath("textInput/name");
			return a;
		}
		
		public string GetTextInputTitle() {
			string a = base.GetValueByPath("textInput/title");
			return a;
		}
		
		public void CountChildrenNamed(string a) {
			SetValueByPath("description", a);
		}
		
		public void GetValueByPath(string a) {
			SetValueByPath("docs", a);
		}
		
		public void SetElementValue(string a) {
			SetValueByPath("generator", a);
		}
		
		public void GetAttribute(string a) {
			SetValueByPath("title", a);
		}
		
		/// <summary>
		/// The image block is written only when title, url and link are all non-empty; description,
		/// height and width are optional.
		/// </summary>
		public void WriteImage(TextBuilder2 a) {
			bool c = ( GetImageTitle().Length != 0 && GetImageUrl().Length != 0 && GetCount().Length != 0 );
			if ( !c ) {
				return;
			}
			a.byu("<image>\r\n<title>" + Escape(GetImageTitle(), false) + "</title>\r\n");
			a.byu("<url>" + Escape(GetImageUrl(), false) + "</url>\r\n");
			a.byu("<link>" + Escape(GetCount(), false) + "</link>\r\n");
			if ( GetElementName().Length > 0 ) {
				a.byu("<description>" + Escape(GetElementName(), false) + "</description>\r\n");
			}
			if ( GetImageHeight().Length > 0 ) {
				a.byu("<height>" + Escape(GetImageHeight(), false) + "</height>\r\n");
			}
			if ( GetImageWidth().Length > 0 ) {
				a.byu("<width>" + Escape(GetImageWidth(), false) + "</width>\r\n");
			}
			a.byu("</image>\r\n");
		}
		
		/// <summary>
		/// All four textInput values must be non-empty, and the block is written with the lowercase
		/// tag "textinput".
		/// </summary>
		public void WriteTextInput(TextBuilder2 a) {
			bool c = ( GetTextInputDescription().Length != 0 && GetTextInputLink().Length != 0 && GetElementValue().Length != 0 && GetTextInputTitle().Length != 0 );
			if ( !c ) {
				return;
			}
			a.byu("<textinput>\r\n<description>" + Escape(GetTextInputDescription(), false) + "</description>\r\n");
			a.byu("<link>" + Escape(GetTextInputLink(), false) + "</link>\r\n");
			a.byu("<name>" + Escape(GetElementValue(), false) + "</name>\r\n");
			a.byu("<title>" + Escape(GetTextInputTitle(), false) + "</title>\r\n</textinput>\r\n");
		}
		
		/// <summary>
		/// This skips ResetElement so that a clone starts with no children.
		/// </summary>
		private RssChannel(bool a) : base("channel", "") {
			IsDirty = true;
		}
		
		/// <summary>
		/// Only children are copied, and those that are ICloneable are cloned; the new channel's
		/// value and attributes start empty.
		/// </summary>
		public override object Clone() {
			RssChannel a = new RssChannel(true);
			for ( int c = 0; c < base.GetCount(); c++ ) {
				if ( GetAt(c) is ICloneable ) {
					a.Add(((RssElement) GetAt(c)).Clone());
				}
				else {
					a.Add(GetAt(c));
				}
			}
			return a;
		}
	}
}
