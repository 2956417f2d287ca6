/*
 * Holds the fields of a ServiceHeader XML part. It can turn them into XML text or fill them back
 * from a parsed document, in one of two layouts picked by base.r(): 1 selects the
 * ActivityControl/Manifest layout and 0 the ProcessIdentity/ServiceRoute/TransactionControl
 * layout. faR writes and faQ reads, each walking nested elements through base helpers, while b
 * restores every field to its default through the setters. The attachment and quality-of-service
 * lists are shared by writing and reading. attachmentCount remembers the attachment list size last
 * written or read, so that faE can tell when the list was edited in between.
 */
using System;

using belmelia;

namespace belmelia
{
internal sealed class dJO : dKK {

	# region Property Data
	private dOA actionInstanceId = new dOA();
	private dOA businessActivityId = new dOA();
	private dOA textLanguage = new dOA();
	private dOA fromRoleCode = new dOA();
	private dOA fromServiceCode = new dOA();
	/// <summary>
	/// When set, either layout writes a reply block (inReplyTo or inResponseTo) from the reply*
	/// fields; reading sets it from whether that block is present.
	/// </summary>
	private bool isReply=false;
	private dOA replyActionCode = new dOA();
	private dOA replyMessageStandard = new dOA();
	private dOA replyStandardVersion = new dOA();
	private dOA replyInstanceId = new dOA();
	private dOA toRoleCode = new dOA();
	private dOA toServiceCode = new dOA();
	/// <summary>
	/// Holds dJH items; the first layout writes one Manifest/Attachment per item, and reading
	/// appends one item per Attachment element found.
	/// </summary>
	private AFx attachments = new AFx();
	/// <summary>
	/// Attachment list size as of the last write or read; faE compares the live count against it.
	/// </summary>
	private int attachmentCount=0;
	/// <summary>
	/// isAction and isSignal are set opposite to each other by Cs and CW, and reading rejects a
	/// header that carries both.
	/// </summary>
	private bool isAction=false;
	private dOA actionCode = new dOA();
	private dOA messageStandard = new dOA();
	private dOA standardVersion = new dOA();
	private bool isSignal=false;
	private dOA signalCode = new dOA();
	private dOA signalVersion = new dOA();
	/// <summary>
	/// 0 writes GlobalUsageCode Test and 1 writes Production; any other value leaves the element
	/// out.
	/// </summary>
	private int usageCode=0;
	private dOA payloadBindingId = new dOA();
	private dOA pipCode = new dOA();
	private dOA pipInstanceId = new dOA();
	private dOA pipVersion = new dOA();
	private dOA processCode = new dOA();
	private AFx qualityOfService = new AFx();
	private dOA partnerDomain = new dOA();
	private dOA partnerBusinessId = new dOA();
	private dOA partnerLocationId = new dOA();
	/// <summary>
	/// Chooses KnownInitiatingPartner or UnknownInitiatingPartner in the first layout; only the
	/// unknown form writes partnerUrl.
	/// </summary>
	private bool isKnownPartner=true;
	/// <summary>
	/// When non-null, reading matches each Attachment URI against the parts returned by its vr()
	/// instead of creating new dJH objects.
	/// </summary>
	private dJQ sourceMessage = null;
	/// <summary>
	/// Index in sourceMessage's part list at which every attachment match search starts.
	/// </summary>
	private int attachmentStartIndex=0;
	/// <summary>
	/// Given to L on each attachment matched from sourceMessage.
	/// </summary>
	private string attachmentTag="";
	/// <summary>
	/// When true, faR starts with the XML declaration and, for r() values 1 and 0, a DOCTYPE line;
	/// CC sets it.
	/// </summary>
	private bool writeDeclaration=true;
	private dOA partnerUrl = new dOA();
	private dOA fromPartnerId = new dOA();
	private dOA fromPartnerClass = new dOA();
	private dOA toPartnerId = new dOA();
	private dOA toPartnerClass = new dOA();
	private dOA transactionCode = new dOA();
	private dOA transactionInstanceId = new dOA();
	/// <summary>
	/// The three time* values fill PerformanceControlRequest in the second layout, which is written
	/// only if at least one of them is non-empty.
	/// </summary>
	private dOA timeToAcceptance = new dOA();
	private dOA timeToReceipt = new dOA();
	private dOA timeToPerform = new dOA();
	#endregion
	#region Generated Methods

	/// <summary>
	/// Passes "Service" to the base constructor, then b puts every field in its default state.
	/// </summary>
	public dJO(object owner) : base(owner,"Service"){
		b();

	}
	/// <summary>
	/// Resets each field through its setter: strings empty, both lists cleared, partner domain DUNS
	/// and known partner true. A dWA thrown by a setter is swallowed and skips the resets after it,
	/// and fTI runs in either case.
	/// </summary>
	protected internal void b(){
	try{
	Y("");
	e("");
	o("");
	F(false);
	i("");
	V("");
	this.p("");
	L("");
	Z("");
	Cx("");
	// attachmentCount is not reset here, so if it was non-zero, faE will see the cleared list as a
	// change.
	attachments.Clear();
	Cs(false);
	CQ("");
	Ct("");
	Ca("");
	// Cs(false) just made isSignal true and isAction false; CW(false) flips them back, so a reset
	// header ends up as an action.
	CW(false);
	Cr("");
	CY("");
	CF("");
	// Cj also sets base.t to true, so every reset leaves that flag set.
	Cj(0);
	Cm("");
	Ce("");
	CU("");
	Co("");
	qualityOfService.Clear();
	Cd("DUNS");
	CV("");
	CH("");
	Cg("");
	Ci(true);
	r("");
	Cp("");
	CB("");
	CK("");
	CL("");
	CZ("");
	CN("");
	j("");
	sx("");
	sC("");
	ss("");
	}catch(dWA){
	}finally{
	fTI();
	}
	}
	/// <summary>
	/// Sets base.t when the attachment count differs from the one recorded by the last write or
	/// read, e.g. 2 recorded and 3 now.
	/// </summary>
	protected internal override void faE(){
	bool unchanged=attachments.Count == attachmentCount;
	if (!unchanged){
		base.t=true;
	}
	}
	/// <summary>
	/// Builds the whole header as one string: the optional declaration, then ServiceHeader at level
	/// 0 and ProcessControl at level 1, with the chosen layout's body at level 2 and deeper.
	/// </summary>
	protected internal override string faR(){
	dOA sb = new dOA();
	string result;
	// Each flag holds the negation of its test, so the !flag branches run when the tested
	// condition is true.
	bool flag = !writeDeclaration;
	if ( !flag) {
	sb.h("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
	// Only r() values 1 and 0 get a DOCTYPE; any other value gets the declaration alone and an
	// empty ProcessControl.
	flag = !(base.r() == 1);
	if (!flag) {
		sb.h("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n");
	}else{
	flag = !(base.r() == 0);
	if (!flag) {
		sb.h("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
	}
	}
	}
	Y(sb,"ServiceHeader",0,true);
	Y(sb,"ProcessControl",1,true);
	flag = !(base.r() == 1);
	if (!flag) {
		WriteServiceHeaderV1(sb);
	}else{
	flag = !(base.r() == 0);
	if (!flag) {
		WriteServiceHeaderV2(sb);
	}
	}
	this.p(sb,"ProcessControl",1);
	this.p(sb,"ServiceHeader",0);
	result = sb.D();
	return result;
	}
/// <summary>
/// Uses a running level. Each open passes level++, so the element sits at the old level and its
/// children one deeper, and each close passes level = level - 1, which restores it. Every open
/// therefore needs its matching close, or later elements land at the wrong depth.
/// </summary>
private void WriteServiceHeaderV2(dOA sb){
int level=2;
Y(sb,"ProcessIdentity",level++,true);
V(sb,"GlobalProcessCode",processCode,level);
V(sb,"GlobalProcessIndicatorCode",pipCode,level);
k(sb,"initiatingPartner","GlobalBusinessIdentifier",partnerBusinessId,level);
V(sb,"InstanceIdentifier",pipInstanceId,level);
V(sb,"VersionIdentifier",pipVersion,level);
this.p(sb,"ProcessIdentity",level = level - 1);
Y(sb,"ServiceRoute",level++,true);
Y(sb,"fromService",level++,true);
k(sb,"BusinessServiceDescription","GlobalBusinessServiceCode",fromServiceCode,level);
this.p(sb,"fromService",level = level - 1);
Y(sb,"toService",level++,true);
k(sb,"BusinessServiceDescription","GlobalBusinessServiceCode",toServiceCode,level);
this.p(sb,"toService",level = level - 1);
this.p(sb,"ServiceRoute",level = level - 1);
Y(sb,"TransactionControl",level++,true);
L(sb,"AttemptCount","1",level);
Y(sb,"PartnerRoleRoute",level++,true);
Y(sb,"fromRole",level++,true);
k(sb,"PartnerRoleDescription","GlobalPartnerRoleClassificationCode",fromRoleCode,level);
this.p(sb,"fromRole",level = level - 1);
Y(sb,"toRole",level++,true);
k(sb,"PartnerRoleDescription","GlobalPartnerRoleClassificationCode",toRoleCode,level);
this.p(sb,"toRole",level = level - 1);
this.p(sb,"PartnerRoleRoute",level = level - 1);
Y(sb,"TransactionIdentity",level++,true);
V(sb,"GlobalTransactionCode",transactionCode,level);
V(sb,"InstanceIdentifier",transactionInstanceId,level);
this.p(sb,"TransactionIdentity",level = level - 1);
// An action opens ActionControl and writes its ActionIdentity here. A signal only opens
// SignalControl here; its SignalIdentity is written at the very end, just before SignalControl
// closes. Both stay open around the reply, PartnerRoute and performance blocks.
bool flag = !isAction;
if ( !flag) {
Y(sb,"ActionControl",level++,true);
Y(sb,"ActionIdentity",level++,true);
V(sb,"GlobalBusinessActionCode",actionCode,level);
V(sb,"InstanceIdentifier",actionInstanceId,level);
// VersionIdentifier is written only when standardVersion.e() is above zero.
flag = !(standardVersion.e() <= 0);
if ( flag) {
V(sb,"VersionIdentifier",standardVersion,level);
}
this.p(sb,"ActionIdentity",level = level - 1);
// The document function code is Response for a reply and Request otherwise.
L(sb,"GlobalDocumentFunctionCode",   isReply ? "Response" : "Request" ,level);
}else{
	flag = !isSignal;
	if ( !flag) {
Y(sb,"SignalControl",level++,true);
	}
}
// inResponseTo lands at the current level, so it nests inside ActionControl or SignalControl when
// one of them is open.
flag = !isReply;
if ( !flag) {
Y(sb,"inResponseTo",level++,true);
Y(sb,"ActionIdentity",level++,true);
V(sb,"GlobalBusinessActionCode",replyActionCode,level);
V(sb,"InstanceIdentifier",replyInstanceId,level);
flag = !(replyStandardVersion.e() <= 0);
if ( flag) {
V(sb,"VersionIdentifier",replyStandardVersion,level);
}
this.p(sb,"ActionIdentity",level = level - 1);
this.p(sb,"inResponseTo",level = level - 1);
}
// A signal carries actionInstanceId as an InstanceIdentifier directly under SignalControl;
// ReadServiceHeaderV2 reads it back from there.
flag = !isSignal;
if ( !flag) {
V(sb,"InstanceIdentifier",actionInstanceId,level);
}
Y(sb,"PartnerRoute",level++,true);
Y(sb,"fromPartner",level++,true);
Y(sb,"PartnerDescription",level++,true);
k(sb,"BusinessDescription","GlobalBusinessIdentifier",fromPartnerId,level);
V(sb,"GlobalPartnerClassificationCode",fromPartnerClass,level);
this.p(sb,"PartnerDescription",level = level - 1);
this.p(sb,"fromPartner",level = level - 1);
Y(sb,"toPartner",level++,true);
Y(sb,"PartnerDescription",level++,true);
k(sb,"BusinessDescription","GlobalBusinessIdentifier",toPartnerId,level);
V(sb,"GlobalPartnerClassificationCode",toPartnerClass,level);
this.p(sb,"PartnerDescription",level = level - 1);
this.p(sb,"toPartner",level = level - 1);
this.p(sb,"PartnerRoute",level = level - 1);
// True when any of the three durations is non-empty, e.g. only timeToPerform set still opens the
// block, which then holds just timeToPerform.
flag = !(timeToAcceptance.e() <= 0 && timeToReceipt.e() <= 0 && !( timeToPerform.e() > 0));
if ( flag) {
Y(sb,"PerformanceControlRequest",level++,true);
flag = !(timeToAcceptance.e() <= 0);
if ( flag) {
k(sb,"timeToAcknowledgeAcceptance","TimeDuration",timeToAcceptance,level);
}
flag = !(timeToReceipt.e() <= 0);
if ( flag) {
k(sb,"timeToAcknowledgeReceipt","TimeDuration",timeToReceipt,level);
}
flag = !(timeToPerform.e() <= 0);
if ( flag) {
k(sb,"timeToPerform","TimeDuration",timeToPerform,level);
}
this.p(sb,"PerformanceControlRequest",level = level - 1);
}
flag = !isAction;
if ( !flag) {
this.p(sb,"ActionControl",level = level - 1);
}else{
	flag = !isSignal;
	if ( !flag) {
Y(sb,"SignalIdentity",level++,true);
V(sb,"GlobalBusinessSignalCode",signalCode,level);
V(sb,"VersionIdentifier",signalVersion,level);
this.p(sb,"SignalIdentity",level = level - 1);
this.p(sb,"SignalControl",level = level - 1);
	}
}
this.p(sb,"TransactionControl",level = level - 1);
}
/// <summary>
/// Writes the first layout with fixed levels 2 to 7 instead of a running counter; text is one
/// scratch buffer reused for each computed value.
/// </summary>
private void WriteServiceHeaderV1(dOA sb){
dOA text = new dOA();
Y(sb,"ActivityControl",2,true);
V(sb,"BusinessActivityIdentifier",businessActivityId,3);
Y(sb,"MessageControl",3,true);
k(sb,"fromRole","GlobalPartnerRoleClassificationCode",fromRoleCode,4);
k(sb,"fromService","GlobalBusinessServiceCode",fromServiceCode,4);
bool flag = !isReply;
if ( !flag) {
Y(sb,"inReplyTo",4,true);
Y(sb,"ActionControl",5,true);
Y(sb,"ActionIdentity",6,true);
V(sb,"GlobalBusinessActionCode",replyActionCode,7);
flag = !(replyMessageStandard.e() <= 0);
if ( flag) {
// FreeFormText elements go through w, which also gets textLanguage's text.
w(sb,"messageStandard","FreeFormText",textLanguage.D(),replyMessageStandard,7);
}
flag = !(replyStandardVersion.e() <= 0);
if ( flag) {
k(sb,"standardVersion","VersionIdentifier",replyStandardVersion,7);
}
this.p(sb,"ActionIdentity",6);
k(sb,"messageTrackingID","InstanceIdentifier",replyInstanceId,6);
this.p(sb,"ActionControl",5);
this.p(sb,"inReplyTo",4);
}
Y(sb,"Manifest",4,true);
int index = 0;
// Each attachment gives an optional description from s(), a MIME type from Y() and a URI built
// from r().
while(index < attachments.Count){
	{
		{
			dJH attachment = (dJH) attachments[index];
			Y(sb,"Attachment",5,true);
			text.s(attachment.s());
			flag = !(text.e() <= 0);
			if ( flag) {
				w(sb,"description","FreeFormText",textLanguage.D(),text,6);
			}
			text.s(attachment.Y());
			V(sb,"GlobalMimeTypeQualifierCode",text,6);
			text.s(attachment.r());
			// When text.mn("cid:") is false, the URI is rebuilt as cid: followed by
			// attachment.r(), e.g. part1 becomes cid:part1.
			flag = !text.mn("cid:");
			if ( flag) {
				text.s("cid:");
				text.h(attachment.r());
			}
			V(sb,"UniversalResourceIdentifier",text,6);
			this.p(sb,"Attachment",5);
			index++;
		}
	}
}
// Recording the written count makes faE report no change until the list is edited; text is emptied
// and then given the count for numberOfAttachments.
attachmentCount = attachments.Count;
text.s("");
text.F(attachmentCount);
k(sb,"numberOfAttachments","CountableAmount",text,5);
Y(sb,"ServiceContentControl",5,true);
flag = !isAction;
if ( !flag) {
Y(sb,"ActionIdentity",6,true);
V(sb,"GlobalBusinessActionCode",actionCode,7);
flag = !(messageStandard.e() <= 0);
if ( flag) {
w(sb,"messageStandard","FreeFormText",textLanguage.D(),messageStandard,7);
}
flag = !(standardVersion.e() <= 0);
if ( flag) {
k(sb,"standardVersion","VersionIdentifier",standardVersion,7);
}
this.p(sb,"ActionIdentity",6);
}else{
	flag = !isSignal;
	if ( !flag) {
Y(sb,"SignalIdentity",6,true);
V(sb,"GlobalBusinessSignalCode",signalCode,7);
V(sb,"VersionIdentifier",signalVersion,7);
this.p(sb,"SignalIdentity",6);
	}
}
this.p(sb,"ServiceContentControl",5);
this.p(sb,"Manifest",4);
k(sb,"toRole","GlobalPartnerRoleClassificationCode",toRoleCode,4);
k(sb,"toService","GlobalBusinessServiceCode",toServiceCode,4);
this.p(sb,"MessageControl",3);
this.p(sb,"ActivityControl",2);
switch(usageCode) {
	case 0:
		L(sb,"GlobalUsageCode","Test",2);
		break;
	case 1:
		L(sb,"GlobalUsageCode","Production",2);
		break;
}
flag = !(payloadBindingId.e() <= 0);
if ( flag) {
k(sb,"partnerDefinedPIPPayloadBindingId","ProprietaryReferenceIdentifier",payloadBindingId,2);
}
k(sb,"pipCode","GlobalProcessIndicatorCode",pipCode,2);
k(sb,"pipInstanceId","InstanceIdentifier",pipInstanceId,2);
k(sb,"pipVersion","VersionIdentifier",pipVersion,2);
// QualityOfServiceSpecification appears only when the list has items, each giving a classification
// code from A() and a value from r().
flag = !(qualityOfService.Count <= 0);
if ( flag) {
Y(sb,"QualityOfServiceSpecification",2,true);
index = 0;
while(index < qualityOfService.Count){
	{
		{
			dSz element = (dSz) qualityOfService[index];
			Y(sb,"QualityOfServiceElement",3,true);
			L(sb,"QualityOfServiceClassificationCode",element.A(),4);
			L(sb,"Value",element.r(),4);
			this.p(sb,"QualityOfServiceElement",3);
			index++;
		}
	}
}
this.p(sb,"QualityOfServiceSpecification",2);
}
Y(sb,  isKnownPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner" ,2,true);
Y(sb,"PartnerIdentification",3,true);
flag = !(partnerDomain.e() <= 0);
if ( flag) {
w(sb,"domain","FreeFormText",textLanguage.D(),partnerDomain,4);
}
V(sb,"GlobalBusinessIdentifier",partnerBusinessId,4);
flag = !(partnerLocationId.e() <= 0);
if ( flag) {
k(sb,"locationID","Value",partnerLocationId,4);
}
// Only an unknown initiating partner carries the UniformResourceLocator.
flag =  !isKnownPartner;
if ( flag) {
V(sb,"UniformResourceLocator",partnerUrl,4);
}
this.p(sb,"PartnerIdentification",3);
this.p(sb,  isKnownPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner" ,2);
}
	/// <summary>
	/// Reads fields back with the same r() choice as faR; any other value leaves every field
	/// unchanged.
	/// </summary>
	protected internal override void faQ(){
		bool flag = !(base.r() == 1);
		if ( !flag) {
			ReadServiceHeaderV1();
		}else{
		flag = !(base.r() == 0);
		if ( !flag) {
			ReadServiceHeaderV2();
		}
		}
	}
	/// <summary>
	/// p(path, true) moves the current position to a required element; p(path, false) reports
	/// whether an optional one exists and moves there when it does. i reads text at a relative path
	/// into a field, and its third argument is the path taken back afterwards.
	/// </summary>
	private void ReadServiceHeaderV2(){
		this.p("/ServiceHeader/ProcessControl/ProcessIdentity",true);
		i(processCode,"GlobalProcessCode","..",true);
		i(pipCode,"GlobalProcessIndicatorCode","..",true);
		i(pipInstanceId,"InstanceIdentifier","..",true);
		i(pipVersion,"VersionIdentifier","..",true);
		i(partnerBusinessId,"initiatingPartner/GlobalBusinessIdentifier","../..",true);
		this.p("../ServiceRoute",true);
		i(fromServiceCode,"fromService/BusinessServiceDescription/GlobalBusinessServiceCode","../../..",true);
		i(toServiceCode,"toService/BusinessServiceDescription/GlobalBusinessServiceCode","../../..",true);
		this.p("../TransactionControl/PartnerRoleRoute",true);
		i(fromRoleCode,"fromRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode","../../..",true);
		i(toRoleCode,"toRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode","../../..",true);
		this.p("../TransactionIdentity",true);
		i(transactionCode,"GlobalTransactionCode","..",true);
		i(transactionInstanceId,"InstanceIdentifier","..",true);
		this.p("..",true);
		bool present;
		isAction = present = this.p("ActionControl",false);
		bool flag = !present;
		if ( !flag) {
			this.p("ActionIdentity",true);
			i(actionCode,"GlobalBusinessActionCode","..",true);
			i(actionInstanceId,"InstanceIdentifier","..",true);
			flag = !rb("VersionIdentifier");
			if ( !flag) {
				i(standardVersion,"VersionIdentifier","..",false);
			}
			this.p("../..",true);
		}
		// SignalControl is asked for as required only when no ActionControl was found.
		isSignal = present = this.p("SignalControl",!isAction);
		flag = !present;
		if ( !flag) {
			this.p("SignalIdentity",true);
			i(signalCode,"GlobalBusinessSignalCode","..",true);
			i(signalVersion,"VersionIdentifier","..",true);
			// The signal's InstanceIdentifier sits one step up from SignalIdentity, matching where
			// WriteServiceHeaderV2 puts actionInstanceId.
			i(actionInstanceId,"../InstanceIdentifier","..",true);
			this.p("..",true);
		}
		// Finding both ActionControl and SignalControl raises error 3008.
		flag = !isAction || !isSignal;
		if ( !flag) {
			throw new dWA(3008,"Cannot specify both a signal and an action.");
		}
		// Re-enters the open control element so that PartnerRoute and inResponseTo are looked up
		// inside it, where the writer put them.
		flag = !isAction;
		if ( !flag) {
			this.p("ActionControl",true);
		}else{
		flag = !isSignal;
		if ( !flag) {
			this.p("SignalControl",true);
		}
		}
		this.p("PartnerRoute",true);
		i(fromPartnerId,"fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier","../../../..",true);
		i(fromPartnerClass,"fromPartner/PartnerDescription/GlobalPartnerClassificationCode","../../..",true);
		i(toPartnerId,"toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier","../../../..",true);
		i(toPartnerClass,"toPartner/PartnerDescription/GlobalPartnerClassificationCode","../../..",true);
		// inResponseTo is required when the header is a signal and optional otherwise; finding it
		// sets isReply.
		isReply = present = this.p("../inResponseTo/ActionIdentity",isSignal);
		flag = !present;
		if ( !flag) {
			i(replyActionCode,"GlobalBusinessActionCode","..",true);
			i(replyInstanceId,"InstanceIdentifier","..",true);
		}
	}
	private void ReadServiceHeaderV1(){
		this.p("/ServiceHeader/ProcessControl/ActivityControl",true);
		i(businessActivityId,"BusinessActivityIdentifier","..",true);
		this.p("MessageControl",true);
		i(fromRoleCode,"fromRole/GlobalPartnerRoleClassificationCode","../..",true);
		i(fromServiceCode,"fromService/GlobalBusinessServiceCode","../..",true);
		dOA description, mimeType, uri;
		dJH attachment;
		AFx candidates;
		bool found;
		int candidateIndex;
		string contentId, message;
		dOA countText;
		int count;
		dOA usage, qosCode, qosValue;
		bool present;
		// The reply block is optional; when it is present, replyInstanceId is read from
		// messageTrackingID below it.
		isReply = present =  this.p("inReplyTo/ActionControl",false);
		bool flag = !present;
		if ( !flag) {
			flag =  this.p("ActionIdentity",false);
			if ( flag) {
				i(replyActionCode,"GlobalBusinessActionCode","..",true);
				flag =  this.p("messageStandard",false);
				if ( flag) {
					i(replyMessageStandard,"FreeFormText","../..",true);
				}
				flag = this.p("standardVersion",false);
				if ( flag) {
					i(replyStandardVersion,"VersionIdentifier","../..",true);
				}
				this.rM("..");
			}
			i(replyInstanceId,"messageTrackingID/InstanceIdentifier","../../../..",true);
		}
		this.p("Manifest",true);
		// Attachments are read by position, Attachment[1], Attachment[2] and so on, with the index
		// taken from the list size. The loop stops at the first missing index, and because the
		// list is not cleared first, items already in it shift the starting index.
		while(this.p("Attachment[" + (attachments.Count + 1) + "]",false))
		{
			{
				description = new dOA();
				mimeType = new dOA();
				uri = new dOA();
				flag = this.p("description",false);
				if ( flag) {
					i(description,"FreeFormText","../..",true);
				}
				i(mimeType,"GlobalMimeTypeQualifierCode","..",true);
				i(uri,"UniversalResourceIdentifier","../..",true);
				uri.i(4);
				attachment = null;
				// Each candidate's content id from A() is trimmed through IMF calls when it starts
				// with < or ends with >. The search stops at the first candidate for which uri.mh
				// returns true.
				flag = sourceMessage != null;
				if ( flag) {
					candidates = sourceMessage.vr();
					found = false;
					candidateIndex = attachmentStartIndex;
					while(candidateIndex<candidates.Count && !( found)) {
						{
							attachment = (dJH) candidates[candidateIndex];
							contentId = attachment.A();
							flag = contentId.StartsWith("<",System.StringComparison.Ordinal);
							if ( flag) {
								contentId = IMF.qU(contentId,1);
							}
							flag = contentId.EndsWith(">",System.StringComparison.Ordinal);
							if ( flag) {
								contentId = IMF.Uc(contentId,0,contentId.Length - 1);
							}
							found = uri.mh(contentId);
						}
						candidateIndex++;
					}
					// When no part from attachmentStartIndex onward matches, error 3006 is raised.
					flag = found;
					if ( !flag) {
						message = "Cannot find attachment with matching content id.";
						throw new dWA(3006,message);
					}
					attachment.L(attachmentTag);
				}else{
					attachment = new dJH();
					attachment.t(mimeType.D());
				}
				attachment.n(uri.D());
				attachment.e(description.D());
				attachments.Add(attachment);
			}
		}
		countText = new dOA();
		i(countText,"numberOfAttachments/CountableAmount","../..",true);
		count=countText.F();
		// numberOfAttachments must equal the list size, e.g. 2 Attachment elements with a count of
		// 3 raises 3008.
		flag = count == attachments.Count;
		if ( !flag) {
			throw new dWA(3008,"Invalid number of attachments.");
		}
		attachmentCount = count;
		this.p("ServiceContentControl",true);
		isAction = present = this.p("ActionIdentity",false);
		flag = !present;
		if ( !flag) {
			i(actionCode,"GlobalBusinessActionCode","..",true);
			flag = this.p("messageStandard",false);
			if ( flag) {
				i(messageStandard,"FreeFormText","../..",true);
			}
			flag = this.p("standardVersion",false);
			if ( flag) {
				i(standardVersion,"VersionIdentifier","../..",true);
			}
			this.p("..",true);
		}
		// SignalIdentity is required only when no ActionIdentity was found; finding both raises
		// 3008 below.
		isSignal = present = this.p("SignalIdentity",!isAction);
		flag = !present;
		if ( !flag) {
			i(signalCode,"GlobalBusinessSignalCode","..",true);
			i(signalVersion,"VersionIdentifier","../..",true);
		}
		flag = !isAction || !isSignal;
		if ( !flag) {
			throw new dWA(3008,"Cannot specify both a signal and an action.");
		}
		// These paths step back out of the content control and Manifest to reach toRole, toService
		// and then GlobalUsageCode.
		i(toRoleCode,"../../toRole/GlobalPartnerRoleClassificationCode","../..",true);
		i(toServiceCode,"toService/GlobalBusinessServiceCode","../..",true);
		usage = new dOA();
		i(usage,"../../GlobalUsageCode","..",true);
		// Usage text matching test gives 0 and production gives 1 through mp; anything else raises
		// 3008.
		flag = usage.mp("test");
		if (flag) {
			usageCode = 0;
		}else{
		flag = usage.mp("production");
		if (flag) {
			usageCode = 1;
		}else{
			throw new dWA(3008,"Unknown value for GlobalUsageCode.");
		}
		}
		flag =  this.p("partnerDefinedPIPPayloadBindingId",false);
		if ( flag) {
			i(payloadBindingId,"ProprietaryReferenceIdentifier","../..",true);
		}
		w(pipCode,"pipCode/GlobalProcessIndicatorCode",true);
		w(pipInstanceId,"../../pipInstanceId/InstanceIdentifier",true);
		i(pipVersion,"../../pipVersion/VersionIdentifier","../..",true);
		flag =  this.p("QualityOfServiceSpecification",false);
		if ( flag) {
			qualityOfService.Clear();
			// The list is cleared and then filled by position, QualityOfServiceElement[1] onward,
			// each becoming a dSz of code and value.
			while(this.p("QualityOfServiceElement[" + (qualityOfService.Count + 1) + "]",false))
			{
				{
					qosCode = new dOA();
					qosValue = new dOA();
					w(qosCode,"QualityOfServiceClassificationCode",true);
					i(qosValue,"../Value","../..",true);
					qualityOfService.Add(new dSz(qosCode.D(),qosValue.D()));
				}
			}
			this.p("..",true);
		}
		// KnownInitiatingPartner is tried first and, when absent, UnknownInitiatingPartner is
		// required. When it is present, a sibling UnknownInitiatingPartner raises 3008.
		isKnownPartner =  this.p("KnownInitiatingPartner",false);
		flag = isKnownPartner;
		if ( !flag) {
			this.p("UnknownInitiatingPartner",true);
		}else{
			flag = isKnownPartner &&  this.p("../UnknownInitiatingPartner",false);
			if ( flag) {
				throw new dWA(3008,"Cannot specify both known and unkwnon partner.");
			}
		}
		this.p("PartnerIdentification",true);
		flag = isKnownPartner;
		if ( flag) {
			flag = this.p("domain",false);
			if ( flag) {
				i(partnerDomain,"FreeFormText/","../..",true);
			}else{
				// A known partner without a domain element gets DUNS, the same default that b
				// sets.
				partnerDomain.s("DUNS");
			}
			i(partnerBusinessId,"GlobalBusinessIdentifier","..",true);
			flag = this.p("locationID",false);
			if ( flag) {
				i(partnerLocationId,"Value/","../..",true);
			}
		}else{
			// An unknown partner gives only its URL; domain, business id and location keep their
			// previous values.
			w(partnerUrl,"UniformResourceLocator",true);
		}
		this.p("..",true);
	}
	public string i(){
		string result = textLanguage.D();
		return result;
	}
	public string u(){
		string result = processCode.D();
		return result;
	}
	/// <summary>
	/// Returns the live list itself, so items added through it are written by faR and counted by
	/// faE.
	/// </summary>
	public AFx X(){
		AFx result = attachments;
		return result;
	}
	public string t(){
		string result = fromPartnerClass.D();
		return result;
	}
	public string G(){
		string result = toPartnerClass.D();
		return result;
	}
	public string Y(){
		string result = transactionCode.D();
		return result;
	}
	public string j(){
		string result = transactionInstanceId.D();
		return result;
	}
	public string r(){
		string result = timeToAcceptance.D();
		return result;
	}
	public string Z(){
		string result = timeToReceipt.D();
		return result;
	}
	public string bN(){
		string result = timeToPerform.D();
		return result;
	}
	/// <summary>
	/// String setters store their value through the base k with the target field. A setter and a
	/// getter sharing a name touch different fields, e.g. r() returns timeToAcceptance while
	/// r(string) sets actionInstanceId.
	/// </summary>
	public void r(string value){
		k(actionInstanceId,value);
	}
	public void Y(string value){
		k(businessActivityId,value);
	}
	public void j(string value){
		k(textLanguage,value);
	}
	public void e(string value){
		k(fromRoleCode,value);
	}
	public void o(string value){
		k(fromServiceCode,value);
	}
	public void F(bool value){
		isReply = value;
	}
	public void i(string value){
		k(replyActionCode,value);
	}
	public void V(string value){
		k(replyMessageStandard,value);
	}
	public void p(string value){
		k(replyStandardVersion,value);
	}
	public void L(string value){
		k(replyInstanceId,value);
	}
	public void Z(string value){
		k(toRoleCode,value);
	}
	public void Cx(string value){
		k(toServiceCode,value);
	}
	public void CC(bool value){
		writeDeclaration=value;
	}
	public void Cs(bool value){
		// Cs(true) makes the header an action and Cs(false) a signal; either way the two flags end
		// up opposite.
		isAction = !(isSignal = !value);
	}
	public void CQ(string value){
		k(actionCode,value);
	}
	public void Ct(string value){
		k(messageStandard,value);
	}
	public void Ca(string value){
		k(standardVersion,value);
	}
	public void CW(bool value){
		// CW(true) makes the header a signal and CW(false) an action.
		isSignal = !(isAction = !value);
	}
	public void Cr(string value){
		k(signalCode,value);
	}
	public void CY(string value){
		k(signalVersion,value);
	}
	public void Cj(int value){
		// Unlike the other setters here, this one also sets base.t.
		usageCode=value;
		base.t = true;
	}
	public void Cm(string value){
		k(payloadBindingId,value);
	}
	public void Ce(string value){
		k(pipCode,value);
	}
	public void CU(string value){
		k(pipInstanceId,value);
	}
	public void Co(string value){
		k(pipVersion,value);
	}
	public void CF(string value){
		k(processCode,value);
	}
	public void Ci(bool value){
		isKnownPartner=value;
	}
	public void Cd(string value){
		k(partnerDomain,value);
	}
	public void CV(string value){
		k(partnerBusinessId,value);
	}
	public void CH(string value){
		k(partnerLocationId,value);
	}
	public void Cg(string value){
		k(partnerUrl,value);
	}
	public void Cp(string value){
		k(fromPartnerId,value);
	}
	public void CB(string value){
		k(fromPartnerClass,value);
	}
	public void CK(string value){
		k(toPartnerId,value);
	}
	public void CL(string value){
		k(toPartnerClass,value);
	}
	public void CN(string value){
		k(transactionCode,value);
	}
	public void CZ(string value){
		k(transactionInstanceId,value);
	}
	public void sx(string value){
		k(timeToAcceptance,value);
	}
	public void sC(string value){
		k(timeToReceipt,value);
	}
	public void ss(string value){
		k(timeToPerform,value);
	}
	#endregion
}
}
