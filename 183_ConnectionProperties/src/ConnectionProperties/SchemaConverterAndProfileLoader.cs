/*
 * Turns an XML Schema for an EDI transaction set into a tree of loop, segment and element objects,
 * and loads self or partner settings from files in a data directory. SchemaConverter loads the
 * schema into a DOM and finds the root element, either by a configured name or through an EDI
 * schemaInfo annotation. It then walks the nested sequences, resolving ref and type attributes by
 * selecting global declarations in the same document. ProfileLoader reads a MyInfo or PartnerInfo
 * file into a settings table keyed by child element name, and its getters read values from that
 * table. Each class keeps one document whose selection cursor every path lookup moves, so the
 * selected element is read right after selecting it.
 */
using System.Collections;using System.Globalization;using System.Resources;using System.Reflection;using System.Runtime.InteropServices;using System.ComponentModel;using System.Diagnostics;using System.Data;using System;using System.Net;using System.Net.Sockets;
namespace ConnectionProperties{
/// <summary>
/// The document is replaced on each conversion and shared by all read methods; SelectPath moves its
/// current element, so recursive reads must capture CurrentElement before descending further.
/// </summary>
internal sealed class SchemaConverter:AuthenticationBase2{private SoapDocument document;
public void SetLoopMarker(string a){loopMarker=a;}
public void SetRootElementName(string a){rootElementName=a;}
/// <summary>
/// Finding the root runs first because, in auto-detect mode, it also fills the schema's version and
/// document type before the tag and children are read.
/// </summary>
public TransactionSchema ConvertByName(string a){TransactionSchema h=new TransactionSchema();document=new SoapDocument(null,new object());document.SetBuildDom(true);document.LoadFile(a);XmlElement o=FindRootElement(h);h.SetTag(GetAttribute(o,"name"));ReadChildren(h,o);TransactionSchema p=h;return p;}
public TransactionSchema ConvertFromSource(BodyStream a){document=new SoapDocument(null,new object());document.SetBuildDom(true);document.LoadStream(a);TransactionSchema h=new TransactionSchema();XmlElement o=FindRootElement(h);h.SetTag(GetAttribute(o,"name"));ReadChildren(h,o);TransactionSchema p=h;return p;}
/// <summary>
/// A child of type element is first narrowed to its complexType/sequence; a null sequence stops the
/// walk with error 1099. Only direct element children are read, and ref children go through the
/// global declaration.
/// </summary>
private void ReadChildren(Hl7Node a,XmlElement h){XmlElement o=h;if(o.GetLocalName().Equals("element")){h=o.SelectElement("complexType/sequence");}if(h==null){throw new PgpException(1099,"Complex Types with xs:all or xs:choice are not supported at this time.");}for(XmlElement p=h.GetFirstChild();p!=null;p=p.GetNextSibling()){if(p.GetLocalName().Equals("element")){if(GetAttribute(p,"ref")!=null){ReadReference(a,p);}else{ReadNode(a,p);}}}}
/// <summary>
/// The referenced declaration builds the node and adds it to the parent; the occurrence limits then
/// come from the referencing element, and its notes replace the declaration's only when non-empty.
/// </summary>
private void ReadReference(Hl7Node a,XmlElement h){string o=GetAttribute(h,"ref");string p="/schema/element[@name='"+o+"']";document.SelectPath(p);XmlElement q=document.CurrentElement;Hl7Node r=ReadNode(a,q);r.SetMinOccurs(GetMinOccurs(h));r.SetMaxOccurs(GetMaxOccurs(h));string t=GetNotes(h);if(!StringUtil.IsNullOrEmpty(t)){r.SetText(t);}}
/// <summary>
/// A name containing the loop marker becomes a group; anything else is a segment whose segment tag
/// is the name cut at the first underscore, e.g. "N1_1" gives "N1".
/// </summary>
private Hl7Node ReadNode(Hl7Node a,XmlElement h){string o=GetAttribute(h,"name");Hl7Node q;if(IsLoop(o)){q=ReadLoop(a,h);}else{ComplexElement p=ReadSegment(a,h);p.SetSegmentTag(TrimSuffix(p.GetTag()));q=p;}return q;}
/// <summary>
/// Children are read into the group before it is attached to the parent, so nested loops and
/// segments land under this group.
/// </summary>
private Hl7Node ReadLoop(Hl7Node a,XmlElement h){Hl7Group o=new Hl7Group();o.SetTag(GetAttribute(h,"name"));o.SetMinOccurs(GetMinOccurs(h));o.SetMaxOccurs(GetMaxOccurs(h));o.SetText(GetNotes(h));ReadChildren(o,h);a.AddChild(o);Hl7Node p=o;return p;}
/// <summary>
/// The segment's fields come from its complexType/sequence, and the segment is attached to the
/// parent only after its fields and rules are read.
/// </summary>
private ComplexElement ReadSegment(Hl7Node a,XmlElement h){ComplexElement o=new ComplexElement();o.SetTag(GetAttribute(h,"name"));o.SetMinOccurs(GetMinOccurs(h));o.SetMaxOccurs(GetMaxOccurs(h));o.SetText(GetNotes(h));XmlElement p=h.SelectElement("complexType/sequence");for(XmlElement q=p.GetFirstChild();q!=null;q=q.GetNextSibling()){if(q.GetLocalName().Equals("element")){o.AddElement(ReadElement(q));}}ReadSegmentRules(o,h);a.AddChild(o);return o;}
private void ReadSegmentRules(ComplexElement a,XmlElement h){XmlElement o=GetRecordInfo(h);if(o==null){return;}for(XmlElement p=o.GetFirstChild();p!=null;p=p.GetNextSibling()){if(p.GetLocalName().Equals("Rule")){a.AddRule(ReadRule(p));}}}
/// <summary>
/// Rules and notes both sit under annotation/appinfo/recordInfo; a null result means the element
/// carries no rules.
/// </summary>
private XmlElement GetRecordInfo(XmlElement a){HeaderParser h=new HeaderParser("annotation/appinfo/recordInfo","/");XmlElement o=a.SelectElement(h);return o;}
/// <summary>
/// The qualifier attribute is added as the first subject, ahead of the names of each Subject child
/// in document order.
/// </summary>
private RecordRule ReadRule(XmlElement a){RecordRule h=new RecordRule();string o=GetAttribute(a,"subjects");h.SetConditionType(GetConditionType(o));h.AddSubject(GetAttribute(a,"qualifier"));for(XmlElement p=a.GetFirstChild();p!=null;p=p.GetNextSibling()){if(p.GetLocalName().Equals("Subject")){h.AddSubject(GetAttribute(p,"name"));}}return h;}
/// <summary>
/// Maps a rule designator to a numeric condition code. X12 names must match exactly, while EDIFACT
/// notes match by prefix, e.g. "EFACT_DependencyNote_D3..." gives 3; unknown names give 0.
/// </summary>
private int GetConditionType(string a){int h;if(("X12ConditionDesignatorX_Paired").Equals(a)){h=2;}else if(("X12ConditionDesignatorX_Required").Equals(a)){h=3;}else if(("X12ConditionDesignatorX_Exclusion").Equals(a)){h=1;}else if(("X12ConditionDesignatorX_Conditional").Equals(a)){h=5;}else if(("X12ConditionDesignatorX_ListConditional").Equals(a)){h=6;}else if(a.StartsWith("EFACT_DependencyNote_D1",System.StringComparison.Ordinal)){h=1;}else if(a.StartsWith("EFACT_DependencyNote_D2",System.StringComparison.Ordinal)){h=2;}else if(a.StartsWith("EFACT_DependencyNote_D3",System.StringComparison.Ordinal)){h=3;}else if(a.StartsWith("EFACT_DependencyNote_D4",System.StringComparison.Ordinal)){h=4;}else if(a.StartsWith("EFACT_DependencyNote_D5",System.StringComparison.Ordinal)){h=5;}else if(a.StartsWith("EFACT_DependencyNote_D6",System.StringComparison.Ordinal)){h=6;}else if(a.StartsWith("EFACT_DependencyNote_D7",System.StringComparison.Ordinal)){h=7;}else{h=0;}return h;}
/// <summary>
/// A ref attribute takes priority over type; an element with neither is read as an inline complex
/// or simple type.
/// </summary>
private ElementSchema ReadElement(XmlElement a){ElementSchema h;if(GetAttribute(a,"ref")!=null){h=ReadElementReference(a);}else if(GetAttribute(a,"type")!=null){h=ReadTypedElement(a);}else{h=ReadInlineElement(a);}return h;}
/// <summary>
/// A named complexType is tried first; if none exists, a simpleType of that name is selected and
/// its data type is taken from the type name rather than from its restriction base. Rules come from
/// the using element's annotation.
/// </summary>
private ElementSchema ReadTypedElement(XmlElement a){string h=GetAttribute(a,"type");ElementSchema o=null;string p="/schema/complexType[@name='"+h+"']";if(document.TrySelectPath(p)){ComplexType complexType=ReadComplexType(document.CurrentElement);ReadComplexTypeRules(complexType,a);o=complexType;}else{p="/schema/simpleType[@name='"+h+"']";document.SelectPath(p);SimpleType q=ReadSimpleType(document.CurrentElement,null);q.SetDataType(GetDataType(h));o=q;}o.SetName(GetAttribute(a,"name"));o.SetMinOccurs(GetMinOccurs(a));o.SetMaxOccurs(GetMaxOccurs(a));string r=GetNotes(a);if(!StringUtil.IsNullOrEmpty(r)){o.SetNotes(r);}return o;}
/// <summary>
/// When there is no inline complexType, the element's own annotation is passed so that STD_Info can
/// supply a data type the restriction base does not give. Notes are set even when empty.
/// </summary>
private ElementSchema ReadInlineElement(XmlElement a){ElementSchema h=null;XmlElement o=a.SelectElement("complexType");if(o!=null){ComplexType complexType=ReadComplexType(o);ReadComplexTypeRules(complexType,a);h=complexType;}else{SimpleType p=ReadSimpleType(a.SelectElement("simpleType"),a.SelectElement("annotation"));h=p;}h.SetName(GetAttribute(a,"name"));h.SetMinOccurs(GetMinOccurs(a));h.SetMaxOccurs(GetMaxOccurs(a));h.SetNotes(GetNotes(a));return h;}
/// <summary>
/// The global declaration is read recursively, so chains of refs resolve; the referencing element's
/// occurrence limits then override it, and its notes do too when non-empty.
/// </summary>
private ElementSchema ReadElementReference(XmlElement a){string h=GetAttribute(a,"ref");string o="/schema/element[@name='"+h+"']";document.SelectPath(o);XmlElement p=document.CurrentElement;ElementSchema q=ReadElement(p);q.SetMinOccurs(GetMinOccurs(a));q.SetMaxOccurs(GetMaxOccurs(a));string r=GetNotes(a);if(!StringUtil.IsNullOrEmpty(r)){q.SetNotes(r);}return q;}
/// <summary>
/// A complex type without a sequence yields an empty element list; nested elements recurse through
/// ReadElement.
/// </summary>
private ComplexType ReadComplexType(XmlElement a){ComplexType h=new ComplexType();h.SetName(GetAttribute(a,"name"));h.SetMinOccurs(GetMinOccurs(a));h.SetMaxOccurs(GetMaxOccurs(a));XmlElement o=a.SelectElement("sequence");if(o!=null){for(XmlElement p=o.GetFirstChild();p!=null;p=p.GetNextSibling()){if(p.GetLocalName().Equals("element")){h.AddElement(ReadElement(p));}}}return h;}
private void ReadComplexTypeRules(ComplexType a,XmlElement h){XmlElement o=GetRecordInfo(h);if(o==null){return;}for(XmlElement p=o.GetFirstChild();p!=null;p=p.GetNextSibling()){if(p.GetLocalName().Equals("Rule")){a.AddRule(ReadRule(p));}}}
/// <summary>
/// The restriction base gives the data type; only when that yields 0 and an annotation is present
/// does STD_Info's DataType attribute get tried.
/// </summary>
private SimpleType ReadSimpleType(XmlElement a,XmlElement h){SimpleType o=new SimpleType();XmlElement p=a.SelectElement("restriction");ReadRestrictions(o,p);string q=GetAttribute(p,"base");int r=GetDataType(q);if(h!=null&&r==0){XmlElement t=h.SelectElement("appinfo/STD_Info");if(t!=null){q=GetAttribute(t,"DataType");r=GetDataType(q);}}o.SetDataType(r);o.SetMinOccurs(GetMinOccurs(a));o.SetMaxOccurs(GetMaxOccurs(a));return o;}
/// <summary>
/// recordInfo notes win over fieldInfo notes; a missing element or annotation yields "", but a
/// present info element without a notes attribute yields null.
/// </summary>
private string GetNotes(XmlElement a){if(a!=null){XmlElement h=a.SelectElement("annotation/appinfo/recordInfo");if(h!=null){return GetAttribute(h,"notes");}XmlElement o=a.SelectElement("annotation/appinfo/fieldInfo");if(o!=null){return GetAttribute(o,"notes");}}return "";}
/// <summary>
/// Only enumeration, minLength and maxLength facets are kept; the length values go through
/// int.Parse and throw on non-numeric text.
/// </summary>
private void ReadRestrictions(SimpleType a,XmlElement h){for(XmlElement o=h.GetFirstChild();o!=null;o=o.GetNextSibling()){string p=o.GetLocalName();if(p.Equals("enumeration")){a.AddEnumeration(GetAttribute(o,"value"));}else if(p.Equals("minLength")){a.SetMinLength(int.Parse(GetAttribute(o,"value")));}else if(p.Equals("maxLength")){a.SetMaxLength(int.Parse(GetAttribute(o,"value")));}}}
private bool IsLoop(string a){return a.IndexOf(loopMarker,System.StringComparison.Ordinal)>=0;}
/// <summary>
/// An underscore at index 0 leaves the name unchanged because only positions above zero are cut.
/// </summary>
private string TrimSuffix(string a){int h=a.IndexOf('_');string o;if(h>0){o=StringUtil.Substring(a,0,h);}else{o=a;}return o;}
/// <summary>
/// An absent or empty minOccurs means 1, matching the XML Schema default.
/// </summary>
private int GetMinOccurs(XmlElement a){string h=GetAttribute(a,"minOccurs");int o;if(h==null||h.Length==0){o=1;}else{o=int.Parse(h);}return o;}
/// <summary>
/// "unbounded" is stored as -1; absent or empty means 1.
/// </summary>
private int GetMaxOccurs(XmlElement a){string h=GetAttribute(a,"maxOccurs");int o;if(h==null||h.Length==0){o=1;}else if(h.Equals("unbounded")){o=-1;}else{o=int.Parse(h);}return o;}
/// <summary>
/// With a configured root name the element is selected directly. Otherwise version, type and
/// root_reference come from the schemaInfo annotation; with no document type, the text after the
/// version and one separator is used up to the next underscore, e.g. "X12_00401_850" with version
/// "00401" gives "850". Failed selections become error 207.
/// </summary>
private XmlElement FindRootElement(TransactionSchema a){string h="";XmlElement u;if(!StringUtil.IsEqual(rootElementName,"")){try{h="/schema/element[@name='"+rootElementName+"']";document.SelectPath(h);}catch(System.Exception){throw new PgpException(207,"Invalid XPath: "+h+". Failed to find transaction set root element, try config 'XsdRootElement'");}u=document.CurrentElement;}else{h="/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";try{document.SelectPath(h);}catch(System.Exception){throw new PgpException(207,"Invalid XPath: "+h+". Failed to find transaction set root element, try config 'XsdRootElement'");}a.SetVersion(document.GetAttribute("standards_version"));a.SetDocumentType(document.GetAttribute("document_type"));string p=document.GetAttribute("root_reference");if(!(a.GetDocumentType()!=null&&a.GetDocumentType().Length!=0)){string q=a.GetVersion();int r=p.IndexOf(q,System.StringComparison.Ordinal);string t=StringUtil.Substring(p,r+q.Length+1);r=t.IndexOf('_');if(r>0){t=StringUtil.Substring(t,0,r);}a.SetDocumentType(t);}h="/schema/element[@name='"+p+"']";document.SelectPath(h);u=document.CurrentElement;}return u;}
/// <summary>
/// Matches by local name only, so a namespace prefix is ignored; the first match wins, and null
/// means the attribute is absent.
/// </summary>
private string GetAttribute(XmlElement a,string h){ObjectList o=a.Attributes;for(int p=0;p<o.Count;p++){XmlAttribute2 q=(XmlAttribute2)o[p];if(q.GetLocalName().Equals(h)){return q.GetValue();}}return null;}
/// <summary>
/// Checks are substring tests in a fixed order, so "AN" is tested before "A" and "ID" before both.
/// For example "X12_AN" gives 3, not 2; no match gives 0.
/// </summary>
private int GetDataType(string a){int h;if(a.IndexOf("ID",System.StringComparison.Ordinal)>=0){h=1;}else if(a.IndexOf("AN",System.StringComparison.Ordinal)>=0){h=3;}else if(a.IndexOf("A",System.StringComparison.Ordinal)>=0){h=2;}else if(a.IndexOf("DT",System.StringComparison.Ordinal)>=0){h=5;}else if(a.IndexOf("TM",System.StringComparison.Ordinal)>=0){h=6;}else if(a.IndexOf("N",System.StringComparison.Ordinal)>=0){h=4;}else if(a.IndexOf("R",System.StringComparison.Ordinal)>=0){h=7;}else{h=0;}return h;}
/// <summary>
/// An empty root element name switches FindRootElement to the schemaInfo lookup.
/// </summary>
private string loopMarker="Loop";private string rootElementName="";public SchemaConverter(){}}
internal sealed class ProfileLoader:ConfigurableBase,IDocumentWriter{private string dataDirectory="";private string partnerName="";private bool initialized=true;private System.Collections.Hashtable settings=new System.Collections.Hashtable();private SoapDocument document=null;private IProfileObserver observer=null;
/// <summary>
/// The observer is kept only when the first argument implements IProfileObserver; the document is
/// given this loader as its writer.
/// </summary>
public ProfileLoader(object b,object h):base(h){if(b is IProfileObserver){observer=(IProfileObserver)b;}document=new SoapDocument(this,h);Reset();}
/// <summary>
/// The name goes through AsnReader, then the output is adjusted: each '*' becomes "%2a", "%20"
/// becomes a space when it is not in the last three characters, and a final '.' becomes "%2E".
/// </summary>
public static string EncodeFileName(string b){AsnReader h=new AsnReader(null,new object());h.SetInput(StringUtil.ToBytes(b));h.SetFormat(3);h.SetMode(2);string p=StringUtil.FromBytes(h.GetOutput());TextBuilder q=new TextBuilder();for(int z=0;z<p.Length;z++){char ah=p[z];if(ah=='*'){q.Append("%2a");}else if(z<p.Length-3&&ah=='%'&&p[z+1]=='2'&&p[z+2]=='0'){q.Append(' ');z+=2;}else if(z==p.Length-1&&ah=='.'){q.Append("%2E");}else{q.Append(ah);}}string ao=q.Build();return ao;}
/// <summary>
/// With no store type, a relative path missing from the working location is retried under the data
/// directory. The type is then chosen from whether a password is given and whether the file exists
/// (2/3 or 8/9). A null subject becomes "*".
/// </summary>
private Certificate CreateCertificate(string b,string h,string p,string q){if(h==null){return null;}int z=0;if(b==null){FilePath ah=new FilePath(h);if(!(ah.Exists()||ah.IsAbsolute())){ah=new FilePath(dataDirectory+FilePath.GetSeparatorChar()+h);if(ah.Exists()){h=ah.GetFullPath();}}if(p!=null){z=ah.Exists()?2:3;}else{z=ah.Exists()?8:9;}}else{z=int.Parse(b);}if(q==null){q="*";}return new Certificate(z,h,p,q);}
/// <summary>
/// Without a root name, the first element decides: MyInfo sets partner name "self", PartnerInfo
/// takes it from Organization, and anything else is error 607. A DataDir child changes the data
/// directory; every other child is stored by name.
/// </summary>
private void LoadProfile(string b,string h,bool p){document.Reset();document.SetBuildDom(true);if(p){document.LoadFile(b);}else{document.LoadText(b);}if(h==null){document.SelectPath("/[1]");string z=document.GetElementName();if(z.Equals("MyInfo")){h="MyInfo";partnerName="self";}else if(z.Equals("PartnerInfo")){h="PartnerInfo";document.SelectPath("/PartnerInfo/Organization");partnerName=document.GetElementText();}else{string ah="Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";throw new PgpException(607,ah);}}document.SelectPath("/"+h);ObjectList ao=document.GetChildElements();int q=ao.Count;for(int aq=0;aq<q;aq++){XmlElement at=(XmlElement)ao[aq];string az=at.GetName();string ba=at.GetText();if(az.Equals("DataDir")){ParseInt(ba);}else{SystemUtil.SyncSet(settings,az,ba);}}}
/// <summary>
/// A missing me.cfg loads nothing and raises no error; any failure while loading becomes error 604.
/// </summary>
private void LoadSelfProfile(){FilePath b;string p;try{b=new FilePath(dataDirectory+FilePath.GetSeparator()+"me.cfg");if(b.Exists()){LoadProfile(b.GetFullPath(),"MyInfo",true);}}catch(System.Exception h){p="Cannot load self profile: "+PgpException.GetMessage(h);throw new PgpException(604,p);}}
/// <summary>
/// A fresh settings table is created here, so settings from an earlier partner are dropped before
/// loading; "self" reads me.cfg instead of a partner directory.
/// </summary>
private void LoadPartner(string b,bool h){if(!(dataDirectory!=null&&dataDirectory.Length>0)){throw new PgpException(602,"This operation requires data directory to be set.");}if(!(b!=null&&!(b.Equals("")))){throw new PgpException(606,"Partner name not specified.");}settings=new System.Collections.Hashtable();partnerName=b;if(StringUtil.IsEqual(b,"self")){LoadSelfProfile();}else{LoadPartnerProfile(b,h);}}
/// <summary>
/// The observer gets a one-element array and p[0] is read after the call, so a path it writes there
/// changes where partner.cfg is looked up. The no-such-partner error is raised inside the try, so
/// it is rewrapped as another 606.
/// </summary>
private void LoadPartnerProfile(string b,bool h){string[] p;FilePath q;string z;try{p=new string[1];p[0]=dataDirectory+FilePath.GetSeparator()+EncodeFileName(b);if(h&&observer!=null){observer.OnPartnerDirectory(b,p);}q=new FilePath(p[0]+FilePath.GetSeparator()+"partner.cfg");if(q.Exists()){LoadProfile(q.GetFullPath(),"PartnerInfo",true);}else{z="No such partner. ["+b+"] Directory expected ["+EncodeFileName(b)+"]";throw new PgpException(606,z);}}catch(System.Exception ah){z="Cannot load partner profile. "+PgpException.GetMessage(ah);throw new PgpException(606,z);}}
/// <summary>
/// A null or empty value is stored as is; otherwise the path must be an existing directory, and any
/// failure during the check becomes error 601.
/// </summary>
public void ParseInt(string b){FilePath h;if(!(b!=null&&!(b.Equals("")))){dataDirectory=b;}else{try{h=new FilePath(b);if(!h.IsDirectory()){throw new PgpException(601,"Cannot access data directory.");}dataDirectory=b;}catch(System.Exception){throw new PgpException(601,"Cannot access data directory.");}}}
public string GetAsyncMdnUrl(){string b=(string)SystemUtil.SyncGet(settings,"AsyncMDNUrl");return b;}
public string GetOrganization(){string b=(string)SystemUtil.SyncGet(settings,"Organization");return b;}
/// <summary>
/// Returns null when no EncryptionCert setting exists; the setting values are passed to
/// CreateCertificate as store type, path, password and subject.
/// </summary>
public Certificate GetEncryptionCertificate(){string b=(string)SystemUtil.SyncGet(settings,"EncryptionCertStoreType");string h=(string)SystemUtil.SyncGet(settings,"EncryptionCertSubject");string p=(string)SystemUtil.SyncGet(settings,"EncryptionCert");string q;Certificate z;if(p==null){z=null;}else{q=(string)SystemUtil.SyncGet(settings,"EncryptionCertPassword");z=CreateCertificate(b,p,q,h);}return z;}
/// <summary>
/// Passing true lets the observer adjust the partner directory.
/// </summary>
public void LoadPartnerByName(string b){LoadPartner(b,true);}
public string GetSetting(string b){string h=(string)SystemUtil.SyncGet(settings,b);return h;}
/// <summary>
/// Clears the data directory, partner name and settings in place and prepares the document to build
/// a DOM again.
/// </summary>
public void Reset(){document.Reset();document.SetBuildDom(true);dataDirectory="";partnerName="";initialized=true;settings.Clear();}
/// <summary>
/// Writer callbacks are ignored; profiles are read from the built DOM through path selection
/// instead.
/// </summary>
public void OnPartnerStart(string b){}public void OnPartnerEnd(string b){}public void OnFileStart(string b,string h,string p,bool q){}public void OnFileEnd(string b){}
/// <summary>
/// Status messages go to the observer only when one was supplied to the constructor.
/// </summary>
public override void NotifyStatus(int b,string h){if(observer!=null){observer.OnStatus(b,h);}}
public void OnSection(string b,string[] h){}public void OnTokenStart(string b){}public void OnTokenEnd(string b){}public void OnGroupStart(string b){}public void OnValue(string b,string h){}public void OnValueEnd(string b,string h,string p,bool q){}public void OnAttribute(string b,string h){}}}
