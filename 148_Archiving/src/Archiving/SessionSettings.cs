using System;
using Archiving;
namespace Archiving {
	/// <summary>
	/// Adapts one AtomDocument to the driver. Setters wrap any EdiException in a ClientException,
	/// while getters and listener calls pass their exceptions through unwrapped.
	/// </summary>
	internal class SessionSettings:EventListener,ISecureClient,IDisposable {
		private AtomDocument atom=null;
		private ISettingsListener listener=null;
		
		/// <summary>
		/// With no listener, every NotifyListener* call below is dropped silently.
		/// </summary>
		public SessionSettings():this(null) {
		}
		
		public SessionSettings(ISettingsListener listener):this(listener,null) {
		}
		
		/// <summary>
		/// A null owner makes this instance its own owner in the AtomDocument, so the document
		/// always receives a non-null owner.
		/// </summary>
		public SessionSettings(ISettingsListener listener,object owner) {
			this.listener=listener;
			// Any EdiException from these initial calls is swallowed, so construction does not
			// fail because of them. The document may then keep whatever state it had before the
			// failing call.
			try {
				
				// This instance is passed as the first argument, which ties the document to this
				// object.
				this.atom=new AtomDocument(this,(owner==null?this:owner));
				this.atom.Ox("");
				
				this.atom.dWz("");
				// Code 0 passed here is also the BASIC code in SetAuthType, so a new instance
				// reports auth type BASIC.
				this.atom.OO(0);
				// Code 0 passed here is also the NEVER code in SetRedirectMode, so a new instance
				// reports redirect mode NEVER.
				this.atom.Ou(0);
				this.atom.dWE("");
				this.atom.dWv("");
				this.atom.SetSlug("");
				
				// Code 0 passed here is also the AUTOMATIC code in SetDefaultMode.
				this.atom.su(0);
				// SetIntervalSeconds writes through the same call, so a new instance starts at an
				// interval of 60 seconds.
				this.atom.ddE(60);
				// SetRawLength writes through the same call, so a new instance starts with a raw
				// length of 0.
				this.atom.OB(0);
				this.atom.SetFilePath("");
				
				this.atom.dWp("");
			}
			catch(EdiException) {
			}
		}
		
		/// <summary>
		/// Calling this twice does nothing the second time, because the field is cleared after the
		/// first call. After Dispose every other member throws NullReferenceException, since the
		/// field is null.
		/// </summary>
		public void Dispose() {
			if(this.atom!=null) {
				this.atom.Dispose();
				this.atom=null;
			}
		}
		
		public virtual string GetName() {
			return this.atom.bU();
		}
		
		public virtual void SetName(string value) {
			try {
				this.atom.Ox(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		/// <summary>
		/// The getters in this class are not wrapped in try/catch. Any exception from the document
		/// reaches the caller unchanged.
		/// </summary>
		public virtual byte[] GetData() {
			return this.atom.ToBytes();
		}
		
		public virtual void SetData(byte[] value) {
			try {
				this.atom.Load(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// BQ receives the range as given, so offset and length are not checked here.
		/// </summary>
		public virtual void SetDataRange(byte[] data,int offset,int length) {
			try {
				this.atom.Load(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The text is converted with TextCodec2.V, using the value from atom.ov() as its second
		/// argument, before it is loaded as bytes.
		/// </summary>
		public virtual void SetDataText(string value) {
			try {
				this.atom.Load(TextCodec2.V(value,this.atom.ov()));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetHost() {
			return this.atom.vQ();
		}
		
		public virtual void SetHost(string value) {
			try {
				this.atom.dWz(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual int GetAuthTypeCode() {
			return this.atom.bQ();
		}
		
		/// <summary>
		/// Codes 0 to 6 map to names. Any other code throws EdiException, which is rethrown as
		/// ClientException.
		/// </summary>
		public virtual string GetAuthType() {
			try {
				int value=this.GetAuthTypeCode();
				
				switch(value) {
					case 0:
					return "BASIC";
					case 1:
					return "DIGEST";
					case 2:
					return "PROPRIETARY";
					case 3:
					return "NONE";
					case 4:
					return "NTLM";
					case 5:
					return "NEGOTIATE";
					case 6:
					return "OAUTH";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetAuthType(int value) {
			try {
				this.atom.OO(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Matching ignores case through ToUpper, which uses the current culture. A null value
		/// throws before the switch is reached.
		/// </summary>
		public virtual void SetAuthType(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "BASIC":
					this.SetAuthType(0);
					break;
					case "DIGEST":
					this.SetAuthType(1);
					break;
					case "PROPRIETARY":
					this.SetAuthType(2);
					break;
					case "NONE":
					this.SetAuthType(3);
					break;
					case "NTLM":
					this.SetAuthType(4);
					break;
					case "NEGOTIATE":
					this.SetAuthType(5);
					break;
					case "OAUTH":
					this.SetAuthType(6);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		/// <summary>
		/// This replaces any existing feed state with a new empty FeedDocument. Feed-level getters
		/// such as GetNodeTitle throw NullReferenceException until a state exists.
		/// </summary>
		public virtual void AddDefaultItem() {
			try {
				this.atom.SetState(new FeedDocument());
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual bool IsRootNull() {
			try {
				return this.atom.GetState()==null;
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads straight from the feed state with no null check, so IsRootNull should be checked
		/// first.
		/// </summary>
		public virtual string GetNodeTitle() {
			return this.atom.GetState().AuthorEmail();
		}
		
		public virtual void SetNodeTitle(string value) {
			try {
				this.atom.GetState().SetAuthorEmail(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeValue() {
			return this.atom.GetState().AuthorName();
		}
		
		public virtual void SetNodeValue(string value) {
			try {
				this.atom.GetState().SetAuthorName(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeKind() {
			return this.atom.GetState().AuthorUri();
		}
		
		public virtual void SetNodeKind(string value) {
			try {
				this.atom.GetState().SetAuthorUri(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeOwner() {
			return this.atom.GetState().CategoryLabel();
		}
		
		public virtual void SetNodeOwner(string value) {
			try {
				this.atom.GetState().SetCategoryLabel(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeTag() {
			return this.atom.GetState().CategoryScheme();
		}
		
		public virtual void SetNodeTag(string value) {
			try {
				this.atom.GetState().SetCategoryScheme(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeNote() {
			return this.atom.GetState().CategoryTerm();
		}
		
		public virtual void SetNodeNote(string value) {
			try {
				this.atom.GetState().SetCategoryTerm(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeAlias() {
			return this.atom.GetState().ContributorEmail();
		}
		
		public virtual void SetNodeAlias(string value) {
			try {
				this.atom.GetState().SetContributorEmail(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeLabel() {
			return this.atom.GetState().ContributorName();
		}
		
		public virtual void SetNodeLabel(string value) {
			try {
				this.atom.GetState().SetContributorName(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeDetail() {
			return this.atom.GetState().ContributorUri();
		}
		
		public virtual void SetNodeDetail(string value) {
			try {
				this.atom.GetState().SetContributorUri(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeComment() {
			return this.atom.GetState().Generator();
		}
		
		public virtual void SetNodeComment(string value) {
			try {
				this.atom.GetState().SetGenerator(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeSource() {
			return this.atom.GetState().Icon();
		}
		
		public virtual void SetNodeSource(string value) {
			try {
				this.atom.GetState().SetIcon(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeTarget() {
			return this.atom.GetState().Id();
		}
		
		public virtual void SetNodeTarget(string value) {
			try {
				this.atom.GetState().SetId(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeScope() {
			return this.atom.GetState().LinkHref();
		}
		
		public virtual void SetNodeScope(string value) {
			try {
				this.atom.GetState().SetLinkHref(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeMode() {
			return this.atom.GetState().LinkHreflang();
		}
		
		public virtual void SetNodeMode(string value) {
			try {
				this.atom.GetState().SetLinkHreflang(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeFilter() {
			return this.atom.GetState().LinkLength();
		}
		
		public virtual void SetNodeFilter(string value) {
			try {
				this.atom.GetState().SetLinkLength(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeIdentity() {
			return this.atom.GetState().LinkRel();
		}
		
		public virtual void SetNodeIdentity(string value) {
			try {
				this.atom.GetState().SetLinkRel(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeRealm() {
			return this.atom.GetState().LinkTitle();
		}
		
		public virtual void SetNodeRealm(string value) {
			try {
				this.atom.GetState().SetLinkTitle(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeProfile() {
			return this.atom.GetState().LinkType();
		}
		
		public virtual void SetNodeProfile(string value) {
			try {
				this.atom.GetState().SetLinkType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeRoute() {
			return this.atom.GetState().Logo();
		}
		
		public virtual void SetNodeRoute(string value) {
			try {
				this.atom.GetState().SetLogo(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeMarker() {
			return this.atom.GetState().Rights();
		}
		
		public virtual void SetNodeMarker(string value) {
			try {
				this.atom.GetState().SetRights(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		/// <summary>
		/// Holds the raw code. GetBodyFormat accepts only 0 (TEXT), 1 (HTML) and 2 (XHTML).
		/// </summary>
		public virtual int GetBodyFormatCode() {
			return this.atom.GetState().RightsType();
		}
		
		public virtual string GetBodyFormat() {
			try {
				int value=this.GetBodyFormatCode();
				
				switch(value) {
					case 0:
					return "TEXT";
					case 1:
					return "HTML";
					case 2:
					return "XHTML";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The int overload passes the code through without a range check, so any rejection is left
		/// to the document.
		/// </summary>
		public virtual void SetBodyFormat(int value) {
			try {
				this.atom.GetState().SetRightsType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetBodyFormat(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "TEXT":
					this.SetBodyFormat(0);
					break;
					case "HTML":
					this.SetBodyFormat(1);
					break;
					case "XHTML":
					this.SetBodyFormat(2);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetNodeHeader() {
			return this.atom.GetState().Subtitle();
		}
		
		public virtual void SetNodeHeader(string value) {
			try {
				this.atom.GetState().SetSubtitle(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual int GetHeaderFormatCode() {
			return this.atom.GetState().SubtitleType();
		}
		
		public virtual string GetHeaderFormat() {
			try {
				int value=this.GetHeaderFormatCode();
				
				switch(value) {
					case 0:
					return "TEXT";
					case 1:
					return "HTML";
					case 2:
					return "XHTML";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetHeaderFormat(int value) {
			try {
				this.atom.GetState().SetSubtitleType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetHeaderFormat(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "TEXT":
					this.SetHeaderFormat(0);
					break;
					case "HTML":
					this.SetHeaderFormat(1);
					break;
					case "XHTML":
					this.SetHeaderFormat(2);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetNodeFooter() {
			return this.atom.GetState().Title();
		}
		
		public virtual void SetNodeFooter(string value) {
			try {
				this.atom.GetState().SetTitle(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual int GetFooterFormatCode() {
			return this.atom.GetState().TitleType();
		}
		
		public virtual string GetFooterFormat() {
			try {
				int value=this.GetFooterFormatCode();
				
				switch(value) {
					case 0:
					return "TEXT";
					case 1:
					return "HTML";
					case 2:
					return "XHTML";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetFooterFormat(int value) {
			try {
				this.atom.GetState().SetTitleType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetFooterFormat(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "TEXT":
					this.SetFooterFormat(0);
					break;
					case "HTML":
					this.SetFooterFormat(1);
					break;
					case "XHTML":
					this.SetFooterFormat(2);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetNodeBody() {
			return this.atom.GetState().Updated();
		}
		
		public virtual void SetNodeBody(string value) {
			try {
				this.atom.GetState().SetUpdated(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual bool IsNodeEnabled() {
			return this.atom.po();
		}
		
		public virtual void SetNodeEnabled(bool value) {
			try {
				this.atom.dWd(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetNodeDescription() {
			return this.atom.GetContentType();
		}
		
		public virtual void SetNodeDescription(string value) {
			try {
				this.atom.SetContentType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		/// <summary>
		/// Index getters cast the list element directly. A bad index or an element of another type
		/// throws, and that exception is not wrapped.
		/// </summary>
		public virtual string GetEntryName(int index) {
			return ((AttributeItem)this.atom.RO()[index]).P();
		}
		
		public virtual string GetEntryValue(int index) {
			return ((AttributeItem)this.atom.RO()[index]).s();
		}
		
		public virtual string GetEntryKind(int index) {
			return ((AttributeItem)this.atom.RO()[index]).A();
		}
		
		public virtual void SetEntryText(int index,string value) {
			try {
				((AttributeItem)this.atom.RO()[index]).U(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetEntryLabel(int index) {
			return ((AttributeItem)this.atom.RO()[index]).G();
		}
		
		
		public virtual bool IsEntryFlag(int index) {
			return ((AttributeItem)this.atom.RO()[index]).O();
		}
		
		
		public virtual string GetEntryTitle(int index) {
			return ((AttributeItem)this.atom.RO()[index]).n();
		}
		
		public virtual void SetEntryTitle(int index,string value) {
			try {
				((AttributeItem)this.atom.RO()[index]).r(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		/// <summary>
		/// Indexed field members act on atom.GetEntries(). The *FieldItem* members act on the
		/// single entry returned by GetCurrentEntry.
		/// </summary>
		public virtual string GetFieldName(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).AuthorEmail();
		}
		
		public virtual void SetFieldName(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetAuthorEmail(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldValue(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).AuthorName();
		}
		
		public virtual void SetFieldValue(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetAuthorName(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldType(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).AuthorUri();
		}
		
		public virtual void SetFieldType(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetAuthorUri(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldLabel(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).CategoryLabel();
		}
		
		public virtual void SetFieldLabel(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetCategoryLabel(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldHint(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).CategoryScheme();
		}
		
		public virtual void SetFieldHint(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetCategoryScheme(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldNote(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).CategoryTerm();
		}
		
		public virtual void SetFieldNote(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetCategoryTerm(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldTag(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Content();
		}
		
		public virtual void SetFieldTag(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetContent(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual int GetFieldLength(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).ContentType();
		}
		
		public virtual void SetFieldLength(int index,int value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetContentType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldCaption(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).ContributorEmail();
		}
		
		public virtual void SetFieldCaption(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetContributorEmail(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldPrefix(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).ContributorName();
		}
		
		public virtual void SetFieldPrefixValue(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetContributorName(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldSuffix(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).ContributorUri();
		}
		
		public virtual void SetFieldSuffix(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetContributorUri(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldUnit(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Copyright();
		}
		
		public virtual void SetFieldUnit(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetCopyright(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldCode(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Created();
		}
		
		public virtual void SetFieldCode(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetCreated(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldRemark(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).GetXml();
		}
		
		/// <summary>
		/// Loads the value into the entry at this index, which replaces that entry's content.
		/// GetFieldRemark returns the same content as XML through GetXml.
		/// </summary>
		public virtual void SetFieldRemark(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).Load(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldKey(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Id();
		}
		
		public virtual void SetFieldKey(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetId(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldAlias(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Issued();
		}
		
		public virtual void SetFieldAlias(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetIssued(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldSeparator(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).LinkHref();
		}
		
		public virtual void SetFieldSeparator(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetLinkHref(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldDelimiter(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).LinkHreflang();
		}
		
		public virtual void SetFieldDelimiter(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetLinkHreflang(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldQuote(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).LinkLength();
		}
		
		public virtual void SetFieldQuote(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetLinkLength(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldEscape(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).LinkRel();
		}
		
		public virtual void SetFieldEscape(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetLinkRel(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldPattern(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).LinkTitle();
		}
		
		public virtual void SetFieldPattern(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetLinkTitle(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldMask(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).LinkType();
		}
		
		public virtual void SetFieldMask(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetLinkType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldRange(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Modified();
		}
		
		public virtual void SetFieldRange(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetModified(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldDefault(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Published();
		}
		
		public virtual void SetFieldDefault(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetPublished(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldOption(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Rights();
		}
		
		public virtual void SetFieldOption(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetRights(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual int GetFieldWidth(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).RightsType();
		}
		
		public virtual void SetFieldWidth(int index,int value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetRightsType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldHeight(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Source();
		}
		
		public virtual void SetFieldHeight(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetSource(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldSummary(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Summary();
		}
		
		public virtual void SetFieldSummary(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetSummary(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual int GetFieldDepth(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).SummaryType();
		}
		
		public virtual void SetFieldDepth(int index,int value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetSummaryType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldStyle(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Title();
		}
		
		public virtual void SetFieldStyle(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetTitle(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual int GetFieldWeight(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).TitleType();
		}
		
		public virtual void SetFieldWeight(int index,int value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetTitleType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetFieldColor(int index) {
			return ((EntryDocument)this.atom.GetEntries()[index]).Updated();
		}
		
		public virtual void SetFieldColor(int index,string value) {
			try {
				((EntryDocument)this.atom.GetEntries()[index]).SetUpdated(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddRawItem() {
			try {
				this.atom.wR(new ResetRequest());
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Wrapped in try/catch because atom.Uy() itself may throw. The proxy getters below
		/// dereference Uy() without checking for null.
		/// </summary>
		public virtual bool IsProxyNull() {
			try {
				return this.atom.Uy()==null;
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual bool IsProxyEnabled() {
			return this.atom.Uy().M();
		}
		
		public virtual void SetProxyEnabled(bool value) {
			try {
				this.atom.Uy().D(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual int GetProxyModeCode() {
			return this.atom.Uy().K();
		}
		
		/// <summary>
		/// The codes are not contiguous. 0 to 3 are NONE, TUNNEL, SOCKS4 and SOCKS5, and SOCKS4A is
		/// 10. Codes 4 to 9 throw.
		/// </summary>
		public virtual string GetProxyMode() {
			try {
				int value=this.GetProxyModeCode();
				
				switch(value) {
					case 0:
					return "NONE";
					case 1:
					return "TUNNEL";
					case 2:
					return "SOCKS4";
					case 3:
					return "SOCKS5";
					case 10:
					return "SOCKS4A";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetProxyMode(int value) {
			try {
				this.atom.Uy().K(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetProxyMode(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "NONE":
					this.SetProxyMode(0);
					break;
					case "TUNNEL":
					this.SetProxyMode(1);
					break;
					case "SOCKS4":
					this.SetProxyMode(2);
					break;
					case "SOCKS5":
					this.SetProxyMode(3);
					break;
					case "SOCKS4A":
					this.SetProxyMode(10);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetProxyHost() {
			return this.atom.Uy().f();
		}
		
		public virtual void SetProxyHost(string value) {
			try {
				this.atom.Uy().n(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetProxyUser() {
			return this.atom.Uy().L();
		}
		
		public virtual void SetProxyUser(string value) {
			try {
				this.atom.Uy().G(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual int GetProxyPort() {
			return this.atom.Uy().t();
		}
		
		public virtual void SetProxyPort(int value) {
			try {
				this.atom.Uy().c(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetProxyPassword() {
			return this.atom.Uy().b();
		}
		
		public virtual void SetProxyPassword(string value) {
			try {
				this.atom.Uy().I(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		/// <summary>
		/// Code 1 (ALWAYS) and code 2 (SAME_SCHEME) are both written through SetRedirectMode to Ou.
		/// </summary>
		public virtual int GetRedirectModeCode() {
			return this.atom.Rn();
		}
		
		public virtual string GetRedirectMode() {
			try {
				int value=this.GetRedirectModeCode();
				
				switch(value) {
					case 0:
					return "NEVER";
					case 1:
					return "ALWAYS";
					case 2:
					return "SAME_SCHEME";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetRedirectMode(int value) {
			try {
				this.atom.Ou(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetRedirectMode(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "NEVER":
					this.SetRedirectMode(0);
					break;
					case "ALWAYS":
					this.SetRedirectMode(1);
					break;
					case "SAME_SCHEME":
					this.SetRedirectMode(2);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual bool IsCacheEnabled() {
			return this.atom.bT();
		}
		
		public virtual string GetCacheDirectory() {
			return this.atom.bf();
		}
		
		public virtual void SetCacheDirectory(string value) {
			try {
				this.atom.Oa(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetCacheFile() {
			return this.atom.vh();
		}
		
		public virtual void SetCacheFile(string value) {
			try {
				this.atom.dWE(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetCacheKey() {
			return this.atom.pY();
		}
		
		public virtual void SetCacheKey(string value) {
			try {
				this.atom.ddv(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetHeaderName(int index) {
			return ((NamespaceDeclaration)this.atom.GetNamespaces()[index]).U();
		}
		
		public virtual void SetHeaderName(int index,string value) {
			try {
				((NamespaceDeclaration)this.atom.GetNamespaces()[index]).r(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetHeaderValue(int index) {
			return ((NamespaceDeclaration)this.atom.GetNamespaces()[index]).D();
		}
		
		/// <summary>
		/// Despite the name, this writes to the namespace list (GetNamespaces), not to an entry.
		/// SetFieldPrefixValue is the entry contributor-name setter.
		/// </summary>
		public virtual void SetFieldPrefix(int index,string value) {
			try {
				((NamespaceDeclaration)this.atom.GetNamespaces()[index]).G(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetRawText() {
			return this.atom.GetTitle();
		}
		
		public virtual void SetRawText(string value) {
			try {
				this.atom.SetTitle(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetRawName(int index) {
			return ((AttachmentItem)this.atom.RG()[index]).G();
		}
		
		public virtual void SetRawName(int index,string value) {
			try {
				((AttachmentItem)this.atom.RG()[index]).A(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetRawValue(int index) {
			return ((AttachmentItem)this.atom.RG()[index]).r();
		}
		
		public virtual void SetRawValue(int index,string value) {
			try {
				((AttachmentItem)this.atom.RG()[index]).b(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetPrimaryText() {
			return this.atom.vu();
		}
		
		public virtual void SetPrimaryText(string value) {
			try {
				this.atom.dWv(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		/// <summary>
		/// The three overloads each pass a new AuthorizationEntry to atom.jP. They differ only in
		/// which constructor arguments are supplied.
		/// </summary>
		public virtual void AddProxyEntry() {
			try {
				this.atom.jP(new AuthorizationEntry());
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddProxyEntryHost(string host,int port) {
			try {
				this.atom.jP(new AuthorizationEntry(host,port));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual void AddProxyEntryFull(string host,int port,string user,string password) {
			try {
				this.atom.jP(new AuthorizationEntry(host,port,user,password));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual bool IsProxyItemNull() {
			try {
				return this.atom.bP()==null;
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetProxyAuthCode() {
			return this.atom.bP().n();
		}
		
		/// <summary>
		/// Covers codes 0 to 5 only. Unlike GetAuthType, code 6 has no name here and throws.
		/// </summary>
		public virtual string GetProxyAuth() {
			try {
				int value=this.GetProxyAuthCode();
				
				switch(value) {
					case 0:
					return "BASIC";
					case 1:
					return "DIGEST";
					case 2:
					return "PROPRIETARY";
					case 3:
					return "NONE";
					case 4:
					return "NTLM";
					case 5:
					return "NEGOTIATE";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetProxyAuth(int value) {
			try {
				this.atom.bP().U(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetProxyAuth(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "BASIC":
					this.SetProxyAuth(0);
					break;
					case "DIGEST":
					this.SetProxyAuth(1);
					break;
					case "PROPRIETARY":
					this.SetProxyAuth(2);
					break;
					case "NONE":
					this.SetProxyAuth(3);
					break;
					case "NTLM":
					this.SetProxyAuth(4);
					break;
					case "NEGOTIATE":
					this.SetProxyAuth(5);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual bool IsProxyFlag() {
			return this.atom.bP().w();
		}
		
		public virtual void SetProxyFlag(bool value) {
			try {
				this.atom.bP().q(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetProxyTitle() {
			return this.atom.bP().X();
		}
		
		public virtual void SetProxyTitle(string value) {
			try {
				this.atom.bP().K(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetProxyIndex() {
			return this.atom.bP().U();
		}
		
		public virtual void SetProxyIndex(int value) {
			try {
				this.atom.bP().s(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetProxyKey() {
			return this.atom.bP().K();
		}
		
		public virtual void SetProxyKey(string value) {
			try {
				this.atom.bP().H(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetProxyTypeCode() {
			return this.atom.bP().t();
		}
		
		/// <summary>
		/// The codes here differ from GetProxyMode. For example, TUNNEL is 3 in this list but 1 in
		/// GetProxyMode, so the two sets of codes must not be mixed.
		/// </summary>
		public virtual string GetProxyType() {
			try {
				int value=this.GetProxyTypeCode();
				
				switch(value) {
					case 0:
					return "AUTOMATIC";
					case 1:
					return "ALWAYS";
					case 2:
					return "NEVER";
					case 3:
					return "TUNNEL";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetProxyType(int value) {
			try {
				this.atom.bP().M(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetProxyType(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "AUTOMATIC":
					this.SetProxyType(0);
					break;
					case "ALWAYS":
					this.SetProxyType(1);
					break;
					case "NEVER":
					this.SetProxyType(2);
					break;
					case "TUNNEL":
					this.SetProxyType(3);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetProxyNote() {
			return this.atom.bP().O();
		}
		
		public virtual void SetProxyNote(string value) {
			try {
				this.atom.bP().b(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetSessionValue() {
			return this.atom.bY();
		}
		
		public virtual void SetSessionValue(string value) {
			try {
				this.atom.Or(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetSessionKey() {
			return this.atom.GetSlug();
		}
		
		public virtual void SetSessionKey(string value) {
			try {
				this.atom.SetSlug(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddKeyMaterial() {
			try {
				this.atom.ddY(new KeyMaterial());
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddKeyMaterial(string value) {
			try {
				this.atom.ddY(new KeyMaterial(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The array is cloned before it is stored, so later changes to the caller's array do not
		/// reach the stored key. Null is passed through as null.
		/// </summary>
		public virtual void AddKeyMaterial(byte[] value) {
			try {
				this.atom.ddY(new KeyMaterial(value!=null?(byte[])value.Clone():null));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// storeType uses the store codes listed in GetPrimaryKeyStore, from 0 to 23 plus 99 for
		/// AUTO.
		/// </summary>
		public virtual void AddKeyMaterial(int storeType,string store,string password,string subject) {
			try {
				this.atom.ddY(new KeyMaterial(storeType,store,password,subject));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddKeyMaterial(int storeType,string store,string password,string subject,string extra) {
			try {
				this.atom.ddY(new KeyMaterial(storeType,store,password,subject,extra));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddKeyMaterial(int storeType,string store,string password,byte[] encoded) {
			try {
				this.atom.ddY(new KeyMaterial(storeType,store,password,encoded!=null?(byte[])encoded.Clone():null));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddKeyMaterial(int storeType,byte[] store,string password,string subject) {
			try {
				this.atom.ddY(new KeyMaterial(storeType,(store!=null?(byte[])store.Clone():null),password,subject));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddKeyMaterial(int storeType,byte[] store,string password,string subject,string extra) {
			try {
				this.atom.ddY(new KeyMaterial(storeType,(store!=null?(byte[])store.Clone():null),password,subject,extra));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Both arrays are cloned independently, and each stays null if it was passed as null.
		/// </summary>
		public virtual void AddKeyMaterial(int storeType,byte[] store,string password,byte[] encoded) {
			try {
				this.atom.ddY(new KeyMaterial(storeType,(store!=null?(byte[])store.Clone():null),password,(encoded!=null?(byte[])encoded.Clone():null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual bool IsPrimaryKeyNull() {
			try {
				return this.atom.pu()==null;
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The primary-key getters dereference atom.pu() without a null check. Call AddKeyMaterial
		/// first or check IsPrimaryKeyNull.
		/// </summary>
		public virtual string GetPrimaryKeyName() {
			return this.atom.pu().dWW();
		}
		
		public virtual byte[] GetPrimaryKeyData() {
			return this.atom.pu().ddu();
		}
		
		/// <summary>
		/// The value is cloned, which keeps the stored bytes independent of the caller's array.
		/// </summary>
		public virtual void SetPrimaryKeyData(byte[] value) {
			try {
				this.atom.pu().K(value!=null?(byte[])value.Clone():null);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetPrimaryKeyDataRange(byte[] data,int offset,int length) {
			try {
				this.atom.pu().K(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The string form is converted to bytes by ByteConverter.sQ, and no copy is needed because
		/// the result is a new array.
		/// </summary>
		public virtual void SetPrimaryKeyData(string value) {
			try {
				this.atom.pu().K(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetPrimaryKeyPath() {
			return this.atom.pu().dWi();
		}
		
		public virtual string GetPrimaryKeyFile() {
			return this.atom.pu().dWm();
		}
		
		public virtual void SetPrimaryKeyFile(string value) {
			try {
				this.atom.pu().y(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetPrimaryKeyPassword() {
			return this.atom.pu().dih();
		}
		
		public virtual string GetPrimaryKeyAlias() {
			return this.atom.pu().dik();
		}
		
		public virtual string GetPrimaryKeyLabel() {
			return this.atom.pu().diR();
		}
		
		public virtual string GetPrimaryKeyTag() {
			return this.atom.pu().dWR();
		}
		
		public virtual string GetPrimaryKeyNote() {
			return this.atom.pu().dWB();
		}
		
		public virtual bool IsPrimaryKeyFlag() {
			return this.atom.pu().dWS();
		}
		
		public virtual string GetPrimaryKeyScope() {
			return this.atom.pu().dWl();
		}
		
		public virtual string GetPrimaryKeyOwner() {
			return this.atom.pu().dWN();
		}
		
		public virtual string GetPrimaryKeyRealm() {
			return this.atom.pu().dWx();
		}
		
		public virtual void SetPrimaryKeyRealm(string value) {
			try {
				this.atom.pu().j(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetPrimaryKeyLength() {
			return this.atom.pu().dWY();
		}
		
		public virtual string GetPrimaryKeyFormat() {
			return this.atom.pu().dWa();
		}
		
		public virtual string GetPrimaryKeyEncoding() {
			return this.atom.pu().dWF();
		}
		
		public virtual byte[] GetPrimaryKeyBytes() {
			return this.atom.pu().ddS();
		}
		
		public virtual void SetPrimaryKeyBytes(byte[] value) {
			try {
				this.atom.pu().H(value!=null?(byte[])value.Clone():null);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetPrimaryKeyBytesRange(byte[] data,int offset,int length) {
			try {
				this.atom.pu().H(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetPrimaryKeyBytes(string value) {
			try {
				this.atom.pu().H(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetPrimaryKeyHash() {
			return this.atom.pu().ddB();
		}
		
		public virtual void SetPrimaryKeyHash(string value) {
			try {
				this.atom.pu().X(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetPrimaryKeyStoreCode() {
			return this.atom.pu().ddN();
		}
		
		/// <summary>
		/// The codes run 0 to 23 in sequence, then jump to 99 for AUTO. Values from 24 to 98 throw.
		/// </summary>
		public virtual string GetPrimaryKeyStore() {
			try {
				int value=this.GetPrimaryKeyStoreCode();
				
				switch(value) {
					case 0:
					return "USER";
					case 1:
					return "MACHINE";
					case 2:
					return "PFXFILE";
					case 3:
					return "PFXBLOB";
					case 4:
					return "JKSFILE";
					case 5:
					return "JKSBLOB";
					case 6:
					return "PEMKEY_FILE";
					case 7:
					return "PEMKEY_BLOB";
					case 8:
					return "PUBLIC_KEY_FILE";
					case 9:
					return "PUBLIC_KEY_BLOB";
					case 10:
					return "SSHPUBLIC_KEY_BLOB";
					case 11:
					return "P7BFILE";
					case 12:
					return "P7BBLOB";
					case 13:
					return "SSHPUBLIC_KEY_FILE";
					case 14:
					return "PPKFILE";
					case 15:
					return "PPKBLOB";
					case 16:
					return "XMLFILE";
					case 17:
					return "XMLBLOB";
					case 18:
					return "JWKFILE";
					case 19:
					return "JWKBLOB";
					case 20:
					return "SECURITY_KEY";
					case 21:
					return "BCFKSFILE";
					case 22:
					return "BCFKSBLOB";
					case 23:
					return "PKCS11";
					case 99:
					return "AUTO";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetPrimaryKeyStore(int value) {
			try {
				this.atom.pu().n(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The names here must stay in step with the switch in GetPrimaryKeyStore, so that the
		/// name-to-code-to-name round trip holds.
		/// </summary>
		public virtual void SetPrimaryKeyStore(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "USER":
					this.SetPrimaryKeyStore(0);
					break;
					case "MACHINE":
					this.SetPrimaryKeyStore(1);
					break;
					case "PFXFILE":
					this.SetPrimaryKeyStore(2);
					break;
					case "PFXBLOB":
					this.SetPrimaryKeyStore(3);
					break;
					case "JKSFILE":
					this.SetPrimaryKeyStore(4);
					break;
					case "JKSBLOB":
					this.SetPrimaryKeyStore(5);
					break;
					case "PEMKEY_FILE":
					this.SetPrimaryKeyStore(6);
					break;
					case "PEMKEY_BLOB":
					this.SetPrimaryKeyStore(7);
					break;
					case "PUBLIC_KEY_FILE":
					this.SetPrimaryKeyStore(8);
					break;
					case "PUBLIC_KEY_BLOB":
					this.SetPrimaryKeyStore(9);
					break;
					case "SSHPUBLIC_KEY_BLOB":
					this.SetPrimaryKeyStore(10);
					break;
					case "P7BFILE":
					this.SetPrimaryKeyStore(11);
					break;
					case "P7BBLOB":
					this.SetPrimaryKeyStore(12);
					break;
					case "SSHPUBLIC_KEY_FILE":
					this.SetPrimaryKeyStore(13);
					break;
					case "PPKFILE":
					this.SetPrimaryKeyStore(14);
					break;
					case "PPKBLOB":
					this.SetPrimaryKeyStore(15);
					break;
					case "XMLFILE":
					this.SetPrimaryKeyStore(16);
					break;
					case "XMLBLOB":
					this.SetPrimaryKeyStore(17);
					break;
					case "JWKFILE":
					this.SetPrimaryKeyStore(18);
					break;
					case "JWKBLOB":
					this.SetPrimaryKeyStore(19);
					break;
					case "SECURITY_KEY":
					this.SetPrimaryKeyStore(20);
					break;
					case "BCFKSFILE":
					this.SetPrimaryKeyStore(21);
					break;
					case "BCFKSBLOB":
					this.SetPrimaryKeyStore(22);
					break;
					case "PKCS11":
					this.SetPrimaryKeyStore(23);
					break;
					case "AUTO":
					this.SetPrimaryKeyStore(99);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetPrimaryKeyIssuer() {
			return this.atom.pu().dWh();
		}
		
		public virtual void SetPrimaryKeyIssuer(string value) {
			try {
				this.atom.pu().U(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetPrimaryKeySubject() {
			return this.atom.pu().dda();
		}
		
		public virtual string GetPrimaryKeyThumbprint() {
			return this.atom.pu().dWo();
		}
		
		public virtual string GetPrimaryKeySerial() {
			return this.atom.pu().dWp();
		}
		
		public virtual string GetPrimaryKeyDigest() {
			return this.atom.pu().dWv();
		}
		
		public virtual string GetPrimaryKeyUri() {
			return this.atom.pu().dWz();
		}
		
		public virtual void SetPrimaryKeyUri(string value) {
			try {
				this.atom.pu().b(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetPrimaryKeyVersion() {
			return this.atom.pu().dim();
		}
		
		public virtual void SetPrimaryKeyVersion(int value) {
			try {
				this.atom.pu().nV(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetPrimaryKeyUsage() {
			return this.atom.pu().did();
		}
		
		/// <summary>
		/// This works like AddKeyMaterial but stores the key through atom.sQ. The secondary getters
		/// then read it through atom.UJ().
		/// </summary>
		public virtual void AddSecondaryKeyMaterial() {
			try {
				this.atom.sQ(new KeyMaterial());
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddSecondaryKeyMaterial(string value) {
			try {
				this.atom.sQ(new KeyMaterial(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddSecondaryKeyMaterial(byte[] value) {
			try {
				this.atom.sQ(new KeyMaterial(value!=null?(byte[])value.Clone():null));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddSecondaryKeyMaterial(int storeType,string store,string password,string subject) {
			try {
				this.atom.sQ(new KeyMaterial(storeType,store,password,subject));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddSecondaryKeyMaterial(int storeType,string store,string password,string subject,string extra) {
			try {
				this.atom.sQ(new KeyMaterial(storeType,store,password,subject,extra));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddSecondaryKeyMaterial(int storeType,string store,string password,byte[] encoded) {
			try {
				this.atom.sQ(new KeyMaterial(storeType,store,password,encoded!=null?(byte[])encoded.Clone():null));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddSecondaryKeyMaterial(int storeType,byte[] store,string password,string subject) {
			try {
				this.atom.sQ(new KeyMaterial(storeType,(store!=null?(byte[])store.Clone():null),password,subject));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddSecondaryKeyMaterial(int storeType,byte[] store,string password,string subject,string extra) {
			try {
				this.atom.sQ(new KeyMaterial(storeType,(store!=null?(byte[])store.Clone():null),password,subject,extra));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddSecondaryKeyMaterial(int storeType,byte[] store,string password,byte[] encoded) {
			try {
				this.atom.sQ(new KeyMaterial(storeType,(store!=null?(byte[])store.Clone():null),password,(encoded!=null?(byte[])encoded.Clone():null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The secondary-key getters dereference UJ() without checking for null.
		/// </summary>
		public virtual bool IsSecondaryKeyNull() {
			try {
				return this.atom.UJ()==null;
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetSecondaryKeyName() {
			return this.atom.UJ().dWW();
		}
		
		public virtual byte[] GetSecondaryKeyData() {
			return this.atom.UJ().ddu();
		}
		
		public virtual void SetSecondaryKeyData(byte[] value) {
			try {
				this.atom.UJ().K(value!=null?(byte[])value.Clone():null);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetSecondaryKeyDataRange(byte[] data,int offset,int length) {
			try {
				this.atom.UJ().K(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetSecondaryKeyData(string value) {
			try {
				this.atom.UJ().K(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetSecondaryKeyPath() {
			return this.atom.UJ().dWi();
		}
		
		public virtual string GetSecondaryKeyFile() {
			return this.atom.UJ().dWm();
		}
		
		public virtual void SetSecondaryKeyFile(string value) {
			try {
				this.atom.UJ().y(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetSecondaryKeyPassword() {
			return this.atom.UJ().dih();
		}
		
		public virtual string GetSecondaryKeyAlias() {
			return this.atom.UJ().dik();
		}
		
		public virtual string GetSecondaryKeyLabel() {
			return this.atom.UJ().diR();
		}
		
		public virtual string GetSecondaryKeyTag() {
			return this.atom.UJ().dWR();
		}
		
		public virtual string GetSecondaryKeyNote() {
			return this.atom.UJ().dWB();
		}
		
		public virtual bool IsSecondaryKeyFlag() {
			return this.atom.UJ().dWS();
		}
		
		public virtual string GetSecondaryKeyScope() {
			return this.atom.UJ().dWl();
		}
		
		public virtual string GetSecondaryKeyOwner() {
			return this.atom.UJ().dWN();
		}
		
		public virtual string GetSecondaryKeyRealm() {
			return this.atom.UJ().dWx();
		}
		
		public virtual void SetSecondaryKeyRealm(string value) {
			try {
				this.atom.UJ().j(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetSecondaryKeyLength() {
			return this.atom.UJ().dWY();
		}
		
		public virtual string GetSecondaryKeyFormat() {
			return this.atom.UJ().dWa();
		}
		
		public virtual string GetSecondaryKeyEncoding() {
			return this.atom.UJ().dWF();
		}
		
		public virtual byte[] GetSecondaryKeyBytes() {
			return this.atom.UJ().ddS();
		}
		
		public virtual void SetSecondaryKeyBytes(byte[] value) {
			try {
				this.atom.UJ().H(value!=null?(byte[])value.Clone():null);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetSecondaryKeyBytesRange(byte[] data,int offset,int length) {
			try {
				this.atom.UJ().H(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetSecondaryKeyBytes(string value) {
			try {
				this.atom.UJ().H(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetSecondaryKeyHash() {
			return this.atom.UJ().ddB();
		}
		
		public virtual void SetSecondaryKeyHash(string value) {
			try {
				this.atom.UJ().X(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetSecondaryKeyStoreCode() {
			return this.atom.UJ().ddN();
		}
		
		public virtual string GetSecondaryKeyStore() {
			try {
				int value=this.GetSecondaryKeyStoreCode();
				
				switch(value) {
					case 0:
					return "USER";
					case 1:
					return "MACHINE";
					case 2:
					return "PFXFILE";
					case 3:
					return "PFXBLOB";
					case 4:
					return "JKSFILE";
					case 5:
					return "JKSBLOB";
					case 6:
					return "PEMKEY_FILE";
					case 7:
					return "PEMKEY_BLOB";
					case 8:
					return "PUBLIC_KEY_FILE";
					case 9:
					return "PUBLIC_KEY_BLOB";
					case 10:
					return "SSHPUBLIC_KEY_BLOB";
					case 11:
					return "P7BFILE";
					case 12:
					return "P7BBLOB";
					case 13:
					return "SSHPUBLIC_KEY_FILE";
					case 14:
					return "PPKFILE";
					case 15:
					return "PPKBLOB";
					case 16:
					return "XMLFILE";
					case 17:
					return "XMLBLOB";
					case 18:
					return "JWKFILE";
					case 19:
					return "JWKBLOB";
					case 20:
					return "SECURITY_KEY";
					case 21:
					return "BCFKSFILE";
					case 22:
					return "BCFKSBLOB";
					case 23:
					return "PKCS11";
					case 99:
					return "AUTO";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetSecondaryKeyStore(int value) {
			try {
				this.atom.UJ().n(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetSecondaryKeyStore(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "USER":
					this.SetSecondaryKeyStore(0);
					break;
					case "MACHINE":
					this.SetSecondaryKeyStore(1);
					break;
					case "PFXFILE":
					this.SetSecondaryKeyStore(2);
					break;
					case "PFXBLOB":
					this.SetSecondaryKeyStore(3);
					break;
					case "JKSFILE":
					this.SetSecondaryKeyStore(4);
					break;
					case "JKSBLOB":
					this.SetSecondaryKeyStore(5);
					break;
					case "PEMKEY_FILE":
					this.SetSecondaryKeyStore(6);
					break;
					case "PEMKEY_BLOB":
					this.SetSecondaryKeyStore(7);
					break;
					case "PUBLIC_KEY_FILE":
					this.SetSecondaryKeyStore(8);
					break;
					case "PUBLIC_KEY_BLOB":
					this.SetSecondaryKeyStore(9);
					break;
					case "SSHPUBLIC_KEY_BLOB":
					this.SetSecondaryKeyStore(10);
					break;
					case "P7BFILE":
					this.SetSecondaryKeyStore(11);
					break;
					case "P7BBLOB":
					this.SetSecondaryKeyStore(12);
					break;
					case "SSHPUBLIC_KEY_FILE":
					this.SetSecondaryKeyStore(13);
					break;
					case "PPKFILE":
					this.SetSecondaryKeyStore(14);
					break;
					case "PPKBLOB":
					this.SetSecondaryKeyStore(15);
					break;
					case "XMLFILE":
					this.SetSecondaryKeyStore(16);
					break;
					case "XMLBLOB":
					this.SetSecondaryKeyStore(17);
					break;
					case "JWKFILE":
					this.SetSecondaryKeyStore(18);
					break;
					case "JWKBLOB":
					this.SetSecondaryKeyStore(19);
					break;
					case "SECURITY_KEY":
					this.SetSecondaryKeyStore(20);
					break;
					case "BCFKSFILE":
					this.SetSecondaryKeyStore(21);
					break;
					case "BCFKSBLOB":
					this.SetSecondaryKeyStore(22);
					break;
					case "PKCS11":
					this.SetSecondaryKeyStore(23);
					break;
					case "AUTO":
					this.SetSecondaryKeyStore(99);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetSecondaryKeyIssuer() {
			return this.atom.UJ().dWh();
		}
		
		public virtual void SetSecondaryKeyIssuer(string value) {
			try {
				this.atom.UJ().U(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetSecondaryKeySubject() {
			return this.atom.UJ().dda();
		}
		
		public virtual string GetSecondaryKeyThumbprint() {
			return this.atom.UJ().dWo();
		}
		
		public virtual string GetSecondaryKeySerial() {
			return this.atom.UJ().dWp();
		}
		
		public virtual string GetSecondaryKeyDigest() {
			return this.atom.UJ().dWv();
		}
		
		public virtual string GetSecondaryKeyUri() {
			return this.atom.UJ().dWz();
		}
		
		public virtual void SetSecondaryKeyUri(string value) {
			try {
				this.atom.UJ().b(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetSecondaryKeyVersion() {
			return this.atom.UJ().dim();
		}
		
		public virtual void SetSecondaryKeyVersion(int value) {
			try {
				this.atom.UJ().nV(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetSecondaryKeyUsage() {
			return this.atom.UJ().did();
		}
		
		public virtual int GetDefaultModeCode() {
			return this.atom.Uw();
		}
		
		/// <summary>
		/// Codes 0 to 2 map to AUTOMATIC, PLATFORM and INTERNAL, and any other code throws.
		/// </summary>
		public virtual string GetDefaultMode() {
			try {
				int value=this.GetDefaultModeCode();
				
				switch(value) {
					case 0:
					return "AUTOMATIC";
					case 1:
					return "PLATFORM";
					case 2:
					return "INTERNAL";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetDefaultMode(int value) {
			try {
				this.atom.su(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetDefaultMode(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "AUTOMATIC":
					this.SetDefaultMode(0);
					break;
					case "PLATFORM":
					this.SetDefaultMode(1);
					break;
					case "INTERNAL":
					this.SetDefaultMode(2);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The tertiary-key getters dereference UM() without checking for null. No Add method in
		/// this class sets UM directly.
		/// </summary>
		public virtual bool IsTertiaryKeyNull() {
			try {
				return this.atom.UM()==null;
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetTertiaryKeyName() {
			return this.atom.UM().dWW();
		}
		
		public virtual byte[] GetTertiaryKeyData() {
			return this.atom.UM().ddu();
		}
		
		public virtual void SetTertiaryKeyData(byte[] value) {
			try {
				this.atom.UM().K(value!=null?(byte[])value.Clone():null);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetTertiaryKeyDataRange(byte[] data,int offset,int length) {
			try {
				this.atom.UM().K(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetTertiaryKeyData(string value) {
			try {
				this.atom.UM().K(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetTertiaryKeyPath() {
			return this.atom.UM().dWi();
		}
		
		public virtual string GetTertiaryKeyFile() {
			return this.atom.UM().dWm();
		}
		
		public virtual void SetTertiaryKeyFile(string value) {
			try {
				this.atom.UM().y(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetTertiaryKeyPassword() {
			return this.atom.UM().dih();
		}
		
		public virtual string GetTertiaryKeyAlias() {
			return this.atom.UM().dik();
		}
		
		public virtual string GetTertiaryKeyLabel() {
			return this.atom.UM().diR();
		}
		
		public virtual string GetTertiaryKeyTag() {
			return this.atom.UM().dWR();
		}
		
		public virtual string GetTertiaryKeyNote() {
			return this.atom.UM().dWB();
		}
		
		public virtual bool IsTertiaryKeyFlag() {
			return this.atom.UM().dWS();
		}
		
		public virtual string GetTertiaryKeyScope() {
			return this.atom.UM().dWl();
		}
		
		public virtual string GetTertiaryKeyOwner() {
			return this.atom.UM().dWN();
		}
		
		public virtual string GetTertiaryKeyRealm() {
			return this.atom.UM().dWx();
		}
		
		public virtual void SetTertiaryKeyRealm(string value) {
			try {
				this.atom.UM().j(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetTertiaryKeyLength() {
			return this.atom.UM().dWY();
		}
		
		public virtual string GetTertiaryKeyFormat() {
			return this.atom.UM().dWa();
		}
		
		public virtual string GetTertiaryKeyEncoding() {
			return this.atom.UM().dWF();
		}
		
		public virtual byte[] GetTertiaryKeyBytes() {
			return this.atom.UM().ddS();
		}
		
		public virtual void SetTertiaryKeyBytes(byte[] value) {
			try {
				this.atom.UM().H(value!=null?(byte[])value.Clone():null);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetTertiaryKeyBytesRange(byte[] data,int offset,int length) {
			try {
				this.atom.UM().H(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetTertiaryKeyBytes(string value) {
			try {
				this.atom.UM().H(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetTertiaryKeyHash() {
			return this.atom.UM().ddB();
		}
		
		public virtual void SetTertiaryKeyHash(string value) {
			try {
				this.atom.UM().X(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetTertiaryKeyStoreCode() {
			return this.atom.UM().ddN();
		}
		
		public virtual string GetTertiaryKeyStore() {
			try {
				int value=this.GetTertiaryKeyStoreCode();
				
				switch(value) {
					case 0:
					return "USER";
					case 1:
					return "MACHINE";
					case 2:
					return "PFXFILE";
					case 3:
					return "PFXBLOB";
					case 4:
					return "JKSFILE";
					case 5:
					return "JKSBLOB";
					case 6:
					return "PEMKEY_FILE";
					case 7:
					return "PEMKEY_BLOB";
					case 8:
					return "PUBLIC_KEY_FILE";
					case 9:
					return "PUBLIC_KEY_BLOB";
					case 10:
					return "SSHPUBLIC_KEY_BLOB";
					case 11:
					return "P7BFILE";
					case 12:
					return "P7BBLOB";
					case 13:
					return "SSHPUBLIC_KEY_FILE";
					case 14:
					return "PPKFILE";
					case 15:
					return "PPKBLOB";
					case 16:
					return "XMLFILE";
					case 17:
					return "XMLBLOB";
					case 18:
					return "JWKFILE";
					case 19:
					return "JWKBLOB";
					case 20:
					return "SECURITY_KEY";
					case 21:
					return "BCFKSFILE";
					case 22:
					return "BCFKSBLOB";
					case 23:
					return "PKCS11";
					case 99:
					return "AUTO";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetTertiaryKeyStore(int value) {
			try {
				this.atom.UM().n(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetTertiaryKeyStore(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "USER":
					this.SetTertiaryKeyStore(0);
					break;
					case "MACHINE":
					this.SetTertiaryKeyStore(1);
					break;
					case "PFXFILE":
					this.SetTertiaryKeyStore(2);
					break;
					case "PFXBLOB":
					this.SetTertiaryKeyStore(3);
					break;
					case "JKSFILE":
					this.SetTertiaryKeyStore(4);
					break;
					case "JKSBLOB":
					this.SetTertiaryKeyStore(5);
					break;
					case "PEMKEY_FILE":
					this.SetTertiaryKeyStore(6);
					break;
					case "PEMKEY_BLOB":
					this.SetTertiaryKeyStore(7);
					break;
					case "PUBLIC_KEY_FILE":
					this.SetTertiaryKeyStore(8);
					break;
					case "PUBLIC_KEY_BLOB":
					this.SetTertiaryKeyStore(9);
					break;
					case "SSHPUBLIC_KEY_BLOB":
					this.SetTertiaryKeyStore(10);
					break;
					case "P7BFILE":
					this.SetTertiaryKeyStore(11);
					break;
					case "P7BBLOB":
					this.SetTertiaryKeyStore(12);
					break;
					case "SSHPUBLIC_KEY_FILE":
					this.SetTertiaryKeyStore(13);
					break;
					case "PPKFILE":
					this.SetTertiaryKeyStore(14);
					break;
					case "PPKBLOB":
					this.SetTertiaryKeyStore(15);
					break;
					case "XMLFILE":
					this.SetTertiaryKeyStore(16);
					break;
					case "XMLBLOB":
					this.SetTertiaryKeyStore(17);
					break;
					case "JWKFILE":
					this.SetTertiaryKeyStore(18);
					break;
					case "JWKBLOB":
					this.SetTertiaryKeyStore(19);
					break;
					case "SECURITY_KEY":
					this.SetTertiaryKeyStore(20);
					break;
					case "BCFKSFILE":
					this.SetTertiaryKeyStore(21);
					break;
					case "BCFKSBLOB":
					this.SetTertiaryKeyStore(22);
					break;
					case "PKCS11":
					this.SetTertiaryKeyStore(23);
					break;
					case "AUTO":
					this.SetTertiaryKeyStore(99);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetTertiaryKeyIssuer() {
			return this.atom.UM().dWh();
		}
		
		public virtual void SetTertiaryKeyIssuer(string value) {
			try {
				this.atom.UM().U(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetTertiaryKeySubject() {
			return this.atom.UM().dda();
		}
		
		public virtual string GetTertiaryKeyThumbprint() {
			return this.atom.UM().dWo();
		}
		
		public virtual string GetTertiaryKeySerial() {
			return this.atom.UM().dWp();
		}
		
		public virtual string GetTertiaryKeyDigest() {
			return this.atom.UM().dWv();
		}
		
		public virtual string GetTertiaryKeyUri() {
			return this.atom.UM().dWz();
		}
		
		public virtual void SetTertiaryKeyUri(string value) {
			try {
				this.atom.UM().b(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetTertiaryKeyVersion() {
			return this.atom.UM().dim();
		}
		
		public virtual void SetTertiaryKeyVersion(int value) {
			try {
				this.atom.UM().nV(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetTertiaryKeyUsage() {
			return this.atom.UM().did();
		}
		
		public virtual int GetIntervalSeconds() {
			return this.atom.pd();
		}
		
		public virtual void SetIntervalSeconds(int value) {
			try {
				this.atom.ddE(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual byte[] GetRawBytes() {
			return this.atom.RU();
		}
		
		/// <summary>
		/// Uses long, so the length is not limited to the int range.
		/// </summary>
		public virtual long GetRawLength() {
			return this.atom.RP();
		}
		
		public virtual void SetRawLength(long value) {
			try {
				this.atom.OB(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		
		public virtual string GetRawTag() {
			return this.atom.Rs();
		}
		
		/// <summary>
		/// Each overload installs a new EntryDocument as the current entry and replaces the
		/// previous one.
		/// </summary>
		public virtual void AddFieldItem() {
			try {
				this.atom.SetCurrentEntry(new EntryDocument());
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddFieldItemName(string name) {
			try {
				this.atom.SetCurrentEntry(new EntryDocument(name));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddFieldItemPair(string name,string value) {
			try {
				this.atom.SetCurrentEntry(new EntryDocument(name,value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddFieldItemFull(string name,string value,string type) {
			try {
				this.atom.SetCurrentEntry(new EntryDocument(name,value,type));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual bool IsFieldItemNull() {
			try {
				return this.atom.GetCurrentEntry()==null;
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads from the current entry without a null check, so IsFieldItemNull should be checked
		/// first.
		/// </summary>
		public virtual string GetFieldItemName() {
			return this.atom.GetCurrentEntry().AuthorEmail();
		}
		
		public virtual void SetFieldItemName(string value) {
			try {
				this.atom.GetCurrentEntry().SetAuthorEmail(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemValue() {
			return this.atom.GetCurrentEntry().AuthorName();
		}
		
		public virtual void SetFieldItemValue(string value) {
			try {
				this.atom.GetCurrentEntry().SetAuthorName(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemType() {
			return this.atom.GetCurrentEntry().AuthorUri();
		}
		
		public virtual void SetFieldItemType(string value) {
			try {
				this.atom.GetCurrentEntry().SetAuthorUri(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemLabel() {
			return this.atom.GetCurrentEntry().CategoryLabel();
		}
		
		public virtual void SetFieldItemLabel(string value) {
			try {
				this.atom.GetCurrentEntry().SetCategoryLabel(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemHint() {
			return this.atom.GetCurrentEntry().CategoryScheme();
		}
		
		public virtual void SetFieldItemHint(string value) {
			try {
				this.atom.GetCurrentEntry().SetCategoryScheme(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemNote() {
			return this.atom.GetCurrentEntry().CategoryTerm();
		}
		
		public virtual void SetFieldItemNote(string value) {
			try {
				this.atom.GetCurrentEntry().SetCategoryTerm(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemTag() {
			return this.atom.GetCurrentEntry().Content();
		}
		
		public virtual void SetFieldItemTag(string value) {
			try {
				this.atom.GetCurrentEntry().SetContent(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The name says length, but the value is the entry's content-type code, with 0 for TEXT, 1
		/// for HTML and 2 for XHTML.
		/// </summary>
		public virtual int GetFieldItemLengthCode() {
			return this.atom.GetCurrentEntry().ContentType();
		}
		
		public virtual string GetFieldItemLength() {
			try {
				int value=this.GetFieldItemLengthCode();
				
				switch(value) {
					case 0:
					return "TEXT";
					case 1:
					return "HTML";
					case 2:
					return "XHTML";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetFieldItemLength(int value) {
			try {
				this.atom.GetCurrentEntry().SetContentType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetFieldItemLength(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "TEXT":
					this.SetFieldItemLength(0);
					break;
					case "HTML":
					this.SetFieldItemLength(1);
					break;
					case "XHTML":
					this.SetFieldItemLength(2);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemCaption() {
			return this.atom.GetCurrentEntry().ContributorEmail();
		}
		
		public virtual void SetFieldItemCaption(string value) {
			try {
				this.atom.GetCurrentEntry().SetContributorEmail(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemPrefix() {
			return this.atom.GetCurrentEntry().ContributorName();
		}
		
		public virtual void SetFieldItemPrefix(string value) {
			try {
				this.atom.GetCurrentEntry().SetContributorName(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemSuffix() {
			return this.atom.GetCurrentEntry().ContributorUri();
		}
		
		public virtual void SetFieldItemSuffix(string value) {
			try {
				this.atom.GetCurrentEntry().SetContributorUri(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemUnit() {
			return this.atom.GetCurrentEntry().Copyright();
		}
		
		public virtual void SetFieldItemUnit(string value) {
			try {
				this.atom.GetCurrentEntry().SetCopyright(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemCode() {
			return this.atom.GetCurrentEntry().Created();
		}
		
		public virtual void SetFieldItemCode(string value) {
			try {
				this.atom.GetCurrentEntry().SetCreated(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemRemark() {
			return this.atom.GetCurrentEntry().GetXml();
		}
		
		public virtual void SetFieldItemRemark(string value) {
			try {
				this.atom.GetCurrentEntry().Load(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemKey() {
			return this.atom.GetCurrentEntry().Id();
		}
		
		public virtual void SetFieldItemKey(string value) {
			try {
				this.atom.GetCurrentEntry().SetId(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemAlias() {
			return this.atom.GetCurrentEntry().Issued();
		}
		
		public virtual void SetFieldItemAlias(string value) {
			try {
				this.atom.GetCurrentEntry().SetIssued(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemSeparator() {
			return this.atom.GetCurrentEntry().LinkHref();
		}
		
		public virtual void SetFieldItemSeparator(string value) {
			try {
				this.atom.GetCurrentEntry().SetLinkHref(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemDelimiter() {
			return this.atom.GetCurrentEntry().LinkHreflang();
		}
		
		public virtual void SetFieldItemDelimiter(string value) {
			try {
				this.atom.GetCurrentEntry().SetLinkHreflang(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemQuote() {
			return this.atom.GetCurrentEntry().LinkLength();
		}
		
		public virtual void SetFieldItemQuote(string value) {
			try {
				this.atom.GetCurrentEntry().SetLinkLength(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemEscape() {
			return this.atom.GetCurrentEntry().LinkRel();
		}
		
		public virtual void SetFieldItemEscape(string value) {
			try {
				this.atom.GetCurrentEntry().SetLinkRel(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemPattern() {
			return this.atom.GetCurrentEntry().LinkTitle();
		}
		
		public virtual void SetFieldItemPattern(string value) {
			try {
				this.atom.GetCurrentEntry().SetLinkTitle(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemMask() {
			return this.atom.GetCurrentEntry().LinkType();
		}
		
		public virtual void SetFieldItemMask(string value) {
			try {
				this.atom.GetCurrentEntry().SetLinkType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemRange() {
			return this.atom.GetCurrentEntry().Modified();
		}
		
		public virtual void SetFieldItemRange(string value) {
			try {
				this.atom.GetCurrentEntry().SetModified(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemDefault() {
			return this.atom.GetCurrentEntry().Published();
		}
		
		public virtual void SetFieldItemDefault(string value) {
			try {
				this.atom.GetCurrentEntry().SetPublished(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemOption() {
			return this.atom.GetCurrentEntry().Rights();
		}
		
		public virtual void SetFieldItemOption(string value) {
			try {
				this.atom.GetCurrentEntry().SetRights(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The value is the rights-type code, with the same TEXT, HTML and XHTML codes.
		/// </summary>
		public virtual int GetFieldItemWidthCode() {
			return this.atom.GetCurrentEntry().RightsType();
		}
		
		public virtual string GetFieldItemWidth() {
			try {
				int value=this.GetFieldItemWidthCode();
				
				switch(value) {
					case 0:
					return "TEXT";
					case 1:
					return "HTML";
					case 2:
					return "XHTML";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetFieldItemWidth(int value) {
			try {
				this.atom.GetCurrentEntry().SetRightsType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetFieldItemWidth(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "TEXT":
					this.SetFieldItemWidth(0);
					break;
					case "HTML":
					this.SetFieldItemWidth(1);
					break;
					case "XHTML":
					this.SetFieldItemWidth(2);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemHeight() {
			return this.atom.GetCurrentEntry().Source();
		}
		
		public virtual void SetFieldItemHeight(string value) {
			try {
				this.atom.GetCurrentEntry().SetSource(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemDepth() {
			return this.atom.GetCurrentEntry().Summary();
		}
		
		public virtual void SetFieldItemDepth(string value) {
			try {
				this.atom.GetCurrentEntry().SetSummary(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The value is the summary-type code.
		/// </summary>
		public virtual int GetFieldItemStyleCode() {
			return this.atom.GetCurrentEntry().SummaryType();
		}
		
		public virtual string GetFieldItemStyle() {
			try {
				int value=this.GetFieldItemStyleCode();
				
				switch(value) {
					case 0:
					return "TEXT";
					case 1:
					return "HTML";
					case 2:
					return "XHTML";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetFieldItemStyle(int value) {
			try {
				this.atom.GetCurrentEntry().SetSummaryType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetFieldItemStyle(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "TEXT":
					this.SetFieldItemStyle(0);
					break;
					case "HTML":
					this.SetFieldItemStyle(1);
					break;
					case "XHTML":
					this.SetFieldItemStyle(2);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemWeight() {
			return this.atom.GetCurrentEntry().Title();
		}
		
		public virtual void SetFieldItemWeight(string value) {
			try {
				this.atom.GetCurrentEntry().SetTitle(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The value is the title-type code.
		/// </summary>
		public virtual int GetFieldItemColorCode() {
			return this.atom.GetCurrentEntry().TitleType();
		}
		
		public virtual string GetFieldItemColor() {
			try {
				int value=this.GetFieldItemColorCode();
				
				switch(value) {
					case 0:
					return "TEXT";
					case 1:
					return "HTML";
					case 2:
					return "XHTML";
					default:
					throw new EdiException("The Enum value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetFieldItemColor(int value) {
			try {
				this.atom.GetCurrentEntry().SetTitleType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetFieldItemColor(string value) {
			try {
				if(value==null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				
				switch(value.ToUpper()) {
					case "TEXT":
					this.SetFieldItemColor(0);
					break;
					case "HTML":
					this.SetFieldItemColor(1);
					break;
					case "XHTML":
					this.SetFieldItemColor(2);
					break;
					default:
					throw new EdiException("The Enum string value '"+value+"' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetFieldItemText() {
			return this.atom.GetCurrentEntry().Updated();
		}
		
		public virtual void SetFieldItemText(string value) {
			try {
				this.atom.GetCurrentEntry().SetUpdated(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads and writes the same path that the constructor sets with SetFilePath("").
		/// </summary>
		public virtual string GetCoreValue() {
			return this.atom.GetFilePath();
		}
		
		public virtual void SetCoreValue(string value) {
			try {
				this.atom.SetFilePath(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetCoreNote() {
			return this.atom.vE();
		}
		
		public virtual void SetCoreNote(string value) {
			try {
				this.atom.dWp(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Passes the name and value on to atom.Ba unchanged.
		/// </summary>
		public virtual void SetCorePair(string name,string value) {
			try {
				this.atom.Ba(name,value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Adds a namespace. It then becomes readable by index through GetHeaderName and
		/// GetHeaderValue.
		/// </summary>
		public virtual void SetCoreNamedPair(string prefix,string uri) {
			try {
				this.atom.AddNamespace(prefix,uri);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetCoreLookup(string name) {
			try {
				return this.atom.ddB(name);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Posts the given entry through atom.PostEntry.
		/// </summary>
		public virtual void SetCoreItem(string value) {
			try {
				this.atom.PostEntry(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls atom.ph(). That is separate from ResetCoreState, which calls atom.Reset().
		/// </summary>
		public virtual void ResetCore() {
			try {
				this.atom.ph();
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCoreSetting(string value) {
			try {
				this.atom.LoadEntry(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual string GetCoreSetting(string name) {
			try {
				return this.atom.GetPropertyValue(name);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCoreFlag(string value) {
			try {
				this.atom.ParseMultipart(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void ClearCore() {
			try {
				this.atom.pi();
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCoreKey(string value) {
			try {
				this.atom.UpdateEntry(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCoreName(string value) {
			try {
				this.atom.dWC(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCoreTag(string value) {
			try {
				this.atom.UpdateMedia(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCoreTitle(string value) {
			try {
				this.atom.LoadFeed(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Resets the whole document state through atom.Reset().
		/// </summary>
		public virtual void ResetCoreState() {
			try {
				this.atom.Reset();
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCoreNamedValue(string name,string value) {
			try {
				this.atom.SetProperty(name,value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCoreLabel(string value) {
			try {
				this.atom.WriteToFile(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Each NotifyListener* method forwards its arguments unchanged to the matching listener
		/// call, and only when a listener was supplied.
		/// </summary>
		public virtual void NotifyListenerInt(int code,string text) {
			if(this.listener!=null) {
				this.listener.e(code,text);
			}
		}
		
		public virtual void NotifyListenerIntTriple(string name,int code,string text) {
			if(this.listener!=null) {
				this.listener.e(name,code,text);
			}
		}
		
		public virtual void NotifyListenerPair(int code,string text) {
			if(this.listener!=null) {
				this.listener.a(code,text);
			}
		}
		
		public virtual void NotifyListenerCode(int code) {
			if(this.listener!=null) {
				this.listener.C(code);
			}
		}
		
		public virtual void NotifyListenerValue(int code,string text) {
			if(this.listener!=null) {
				this.listener.p(code,text);
			}
		}
		
		public virtual void NotifyListenerText(string name,string text) {
			if(this.listener!=null) {
				this.listener.n(name,text);
			}
		}
		
		public virtual void NotifyListenerTriple(int code,string first,string second) {
			if(this.listener!=null) {
				this.listener.b(code,first,second);
			}
		}
		
		/// <summary>
		/// The flags array is passed by reference, so any change the listener makes to it is
		/// visible to the caller.
		/// </summary>
		public virtual void NotifyListenerFlags(string text,bool[] flags) {
			if(this.listener!=null) {
				this.listener.Q(text,flags);
			}
		}
		
		public virtual void NotifyListenerFull(string first,string second,string third,string fourth,string fifth,bool flag) {
			if(this.listener!=null) {
				this.listener.V(first,second,third,fourth,fifth,flag);
			}
		}
		
		public virtual void NotifyListenerBytes(byte[] data,string first,string second,string third,bool[] flags) {
			if(this.listener!=null) {
				this.listener.k(data,first,second,third,flags);
			}
		}
		
		public virtual void NotifyListenerSingle(string text) {
			if(this.listener!=null) {
				this.listener.e(text);
			}
		}
		
		public virtual void NotifyListenerIndex(int index) {
			if(this.listener!=null) {
				this.listener.b(index);
			}
		}
		
		public virtual void NotifyListenerNamed(string name,int code,string text) {
			if(this.listener!=null) {
				this.listener.k(name,code,text);
			}
		}
		
		/// <summary>
		/// The data array is handed over without a copy.
		/// </summary>
		public virtual void NotifyListenerBlob(int code,long position,int length,byte[] data) {
			if(this.listener!=null) {
				this.listener.m(code,position,length,data);
			}
		}
	}
}
