/*
 * Holds the fields of an RNIF service header, writes them out as XML and reads them back from a
 * header. Both directions use one of two layouts chosen by GetVersion(): version 1 uses
 * ActivityControl and MessageControl, and version 0 uses ProcessIdentity, ServiceRoute and
 * TransactionControl. Callers fill the fields through the setters, and BuildHeaderXml then writes
 * the tree with the base class tag helpers. ValidateHeader walks a header with relative paths,
 * loads the same fields back and throws EdiException on conflicting or inconsistent content. The
 * constructor and Reset set the defaults. attachmentCount stores the attachment list size from the
 * last build or read so that OnReset can tell whether the list has changed since.
 */
using System;

namespace ConnectionProperties {
		internal sealed class ServiceHeaderBuilder : RnifSegmentBase {

			/// <summary>
			/// Each TextBuilder field holds one header value. The setters fill these fields through
			/// the base WriteText, and the getters return their w() text.
			/// </summary>
			private TextBuilder actionInstanceId = new TextBuilder();
			private TextBuilder businessActivityId = new TextBuilder();
			private TextBuilder messageStandard = new TextBuilder();
			private TextBuilder fromRoleCode = new TextBuilder();
			private TextBuilder fromServiceCode = new TextBuilder();
			/// <summary>
			/// Marks a reply to an earlier action. It adds inReplyTo in the version 1 layout and
			/// inResponseTo in the version 0 layout, and it makes the version 0 document function
			/// code Response.
			/// </summary>
			private bool isResponse = false;
			private TextBuilder replyActionCode = new TextBuilder();
			private TextBuilder replyStandardText = new TextBuilder();
			private TextBuilder replyStandardVersion = new TextBuilder();
			private TextBuilder trackingId = new TextBuilder();
			private TextBuilder toRoleCode = new TextBuilder();
			private TextBuilder toServiceCode = new TextBuilder();
			/// <summary>
			/// WriteServiceHeader casts every item to MimeAttachment, so any other type added
			/// through GetAttachments makes the build throw InvalidCastException.
			/// </summary>
			private NodeList attachments = new NodeList();
			/// <summary>
			/// Attachment list size stored by the last WriteServiceHeader or ReadServiceHeader.
			/// OnReset compares it with the current list.
			/// </summary>
			private int attachmentCount = 0;
			/// <summary>
			/// SetHasAction and SetSignalMode always set hasAction and signalMode to opposite
			/// values. The readers instead set each flag from its own probe and reject the case
			/// where both are true.
			/// </summary>
			private bool hasAction = false;
			private TextBuilder requestActionCode = new TextBuilder();
			private TextBuilder requestStandardText = new TextBuilder();
			private TextBuilder requestStandardVersion = new TextBuilder();
			private bool signalMode = false;
			private TextBuilder signalCode = new TextBuilder();
			private TextBuilder signalVersion = new TextBuilder();
			/// <summary>
			/// 0 is written as Test and 1 as Production. Any other value leaves out
			/// GlobalUsageCode.
			/// </summary>
			private int usageCode = 0;
			private TextBuilder payloadBindingId = new TextBuilder();
			private TextBuilder processIndicatorCode = new TextBuilder();
			private TextBuilder pipInstanceId = new TextBuilder();
			private TextBuilder pipVersion = new TextBuilder();
			private TextBuilder processCode = new TextBuilder();
			private NodeList qualityOfService = new NodeList();
			private TextBuilder domainName = new TextBuilder();
			private TextBuilder initiatingPartnerId = new TextBuilder();
			private TextBuilder locationId = new TextBuilder();
			/// <summary>
			/// Chooses between KnownInitiatingPartner, written with domain, identifier and
			/// location, and UnknownInitiatingPartner, which also carries resourceLocator.
			/// </summary>
			private bool knownPartner = true;
			/// <summary>
			/// attachmentBody, attachmentStartIndex and attachmentFolder are read only by
			/// ReadServiceHeader. With a body set, each manifest entry is matched to one of its
			/// parts and given this folder; with null, a new MimeAttachment is created instead.
			/// </summary>
			private AttachmentBodyPart attachmentBody = null;
			private int attachmentStartIndex = 0;
			private string attachmentFolder = "";
			/// <summary>
			/// When true, BuildHeaderXml writes the XML declaration first, plus a DOCTYPE line for
			/// versions 0 and 1. Reset leaves this flag unchanged.
			/// </summary>
			private bool writeDeclaration = true;
			private TextBuilder resourceLocator = new TextBuilder();
			private TextBuilder fromPartnerId = new TextBuilder();
			private TextBuilder fromPartnerClassCode = new TextBuilder();
			private TextBuilder toPartnerId = new TextBuilder();
			private TextBuilder toPartnerClassCode = new TextBuilder();
			private TextBuilder transactionCode = new TextBuilder();
			private TextBuilder transactionInstanceId = new TextBuilder();
			private TextBuilder acceptanceTimeout = new TextBuilder();
			private TextBuilder receiptTimeout = new TextBuilder();
			private TextBuilder performTimeout = new TextBuilder();

			/// <summary>
			/// Reset runs here, so a new builder starts with the same defaults as after any later
			/// Reset, including domain DUNS.
			/// </summary>
			public ServiceHeaderBuilder( object owner ) : base(owner, "Service") {
				Reset();
			}

			/// <summary>
			/// Sets the header fields to defaults: empty strings, usage code 0 (Test), a known
			/// partner, domain DUNS and two cleared lists. Order matters: SetHasAction(false) gives
			/// hasAction false and signalMode true, then SetSignalMode(false) leaves hasAction true
			/// and signalMode false. writeDeclaration, attachmentCount and the three attachment
			/// source fields keep their values.
			/// </summary>
			protected internal void Reset() {
				try {
					try {
						SetBusinessActivityId("");
						SetFromRoleCode("");
						SetFromServiceCode("");
						SetIsResponse(false);
						SetActionCode("");
						SetReplyStandardText("");
						SetReplyStandardVersion("");
						SetTrackingId("");
						SetToRoleCode("");
						SetToServiceCode("");
						attachments.Clear();
						SetHasAction(false);
						SetRequestActionCode("");
						SetRequestStandardText("");
						SetRequestStandardVersion("");
						SetSignalMode(false);
						SetSignalCode("");
						SetSignalVersion("");
						SetProcessCode("");
						SetUsageCode(0);
						SetPayloadBindingId("");
						SetProcessIndicatorCode("");
						SetPipInstanceId("");
						SetPipVersion("");
						qualityOfService.Clear();
						SetDomainName("DUNS");
						SetInitiatingPartnerId("");
						SetLocationId("");
						SetResourceLocator("");
						SetKnownPartner(true);
						SetActionInstanceId("");
						SetFromPartnerId("");
						SetFromPartnerClassCode("");
						SetToPartnerId("");
						SetToPartnerClassCode("");
						SetTransactionInstanceId("");
						SetTransactionCode("");
						SetMessageStandard("");
						SetAcceptanceTimeout("");
						SetReceiptTimeout("");
						SetPerformTimeout("");
					}
					catch (EdiException) {
					}
				}
				finally {
					// Placed in finally so the base hook runs even when a setter throws something
					// other than EdiException.
					base.YYW();
				}
			}

			/// <summary>
			/// Sets isWritten when the attachment list size differs from the size at the last build
			/// or read. A list with the same count but different items does not trigger it.
			/// </summary>
			protected internal override void OnReset() {
				if (attachments.Count != attachmentCount) {
					isWritten = true;
				}
			}

			/// <summary>
			/// Builds the header as one string: an optional declaration, then ServiceHeader and
			/// ProcessControl at depths 0 and 1 with the version-specific body between them. Any
			/// version other than 0 or 1 gives an empty ProcessControl and no DOCTYPE.
			/// </summary>
			protected internal override string BuildHeaderXml() {
				TextBuilder doc = new TextBuilder();
				if (writeDeclaration) {
					doc.G("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
					if (GetVersion() == 1) {
						doc.G("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n");
					}
					else if (GetVersion() == 0) {
						doc.G("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
					}
				}
				WriteOpenTag(doc, "ServiceHeader", 0, true);
				WriteOpenTag(doc, "ProcessControl", 1, true);
				if (GetVersion() == 1) {
					WriteServiceHeader(doc);
				}
				else if (GetVersion() == 0) {
					WriteServiceHeaderExact(doc);
				}
				WriteCloseTag(doc, "ProcessControl", 1);
				WriteCloseTag(doc, "ServiceHeader", 0);
				return doc.w();
			}

			/// <summary>
			/// Writes the version 0 body, with cur as the nesting depth. Each open tag uses cur and
			/// then raises it, and each close tag lowers it first. Any new block must pair its
			/// opens and closes, or every later element lands at the wrong depth and cur does not
			/// end at 2.
			/// </summary>
			private void WriteServiceHeaderExact( TextBuilder doc ) {
				int cur = 2;
				WriteOpenTag(doc, "ProcessIdentity", cur++, true);
				WriteNestedElement(doc, "GlobalProcessCode", processCode, cur);
				WriteNestedElement(doc, "GlobalProcessIndicatorCode", processIndicatorCode, cur);
				WriteWrappedElement(doc, "initiatingPartner", "GlobalBusinessIdentifier", initiatingPartnerId, cur);
				WriteNestedElement(doc, "InstanceIdentifier", pipInstanceId, cur);
				WriteNestedElement(doc, "VersionIdentifier", pipVersion, cur);
				WriteCloseTag(doc, "ProcessIdentity", --cur);

				WriteOpenTag(doc, "ServiceRoute", cur++, true);
				WriteOpenTag(doc, "fromService", cur++, true);

				WriteWrappedElement(doc, "BusinessServiceDescription", "GlobalBusinessServiceCode", fromServiceCode, cur);
				WriteCloseTag(doc, "fromService", --cur);

				WriteOpenTag(doc, "toService", cur++, true);
				WriteWrappedElement(doc, "BusinessServiceDescription", "GlobalBusinessServiceCode", toServiceCode, cur);
				WriteCloseTag(doc, "toService", --cur);

				WriteCloseTag(doc, "ServiceRoute", --cur);

				WriteOpenTag(doc, "TransactionControl", cur++, true);
				// AttemptCount is written as the constant 1.
				WriteTextElement(doc, "AttemptCount", "1", cur);
				WriteOpenTag(doc, "PartnerRoleRoute", cur++, true);
				WriteOpenTag(doc, "fromRole", cur++, true);
				WriteWrappedElement(doc, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", fromRoleCode, cur);
				WriteCloseTag(doc, "fromRole", --cur);
				WriteOpenTag(doc, "toRole", cur++, true);
				WriteWrappedElement(doc, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", toRoleCode, cur);
				WriteCloseTag(doc, "toRole", --cur);
				WriteCloseTag(doc, "PartnerRoleRoute", --cur);

				WriteOpenTag(doc, "TransactionIdentity", cur++, true);
				WriteNestedElement(doc, "GlobalTransactionCode", transactionCode, cur);
				WriteNestedElement(doc, "InstanceIdentifier", transactionInstanceId, cur);
				WriteCloseTag(doc, "TransactionIdentity", --cur);

				// ActionControl or SignalControl is opened here and closed only near the end. That
				// places inResponseTo, PartnerRoute and PerformanceControlRequest inside it; with
				// neither flag set they sit directly in TransactionControl. When hasAction is set,
				// SignalControl is not opened.
				if (hasAction) {
					WriteOpenTag(doc, "ActionControl", cur++, true);
					WriteOpenTag(doc, "ActionIdentity", cur++, true);
					WriteNestedElement(doc, "GlobalBusinessActionCode", requestActionCode, cur);
					WriteNestedElement(doc, "InstanceIdentifier", actionInstanceId, cur);
					if (requestStandardVersion.H() > 0)
						WriteNestedElement(doc, "VersionIdentifier", requestStandardVersion, cur);
					WriteCloseTag(doc, "ActionIdentity", --cur);
					// Response when isResponse is set, Request otherwise.
					WriteTextElement(doc, "GlobalDocumentFunctionCode", isResponse ? "Response" : "Request", cur);
				}
				else if (signalMode) {
					WriteOpenTag(doc, "SignalControl", cur++, true);
				}

				// inResponseTo carries the code of the action being answered, with trackingId as
				// its InstanceIdentifier.
				if (isResponse) {
					WriteOpenTag(doc, "inResponseTo", cur++, true);
					WriteOpenTag(doc, "ActionIdentity", cur++, true);
					WriteNestedElement(doc, "GlobalBusinessActionCode", replyActionCode, cur);
					WriteNestedElement(doc, "InstanceIdentifier", trackingId, cur);
					if (replyStandardVersion.H() > 0)
						WriteNestedElement(doc, "VersionIdentifier", replyStandardVersion, cur);
					WriteCloseTag(doc, "ActionIdentity", --cur);
					WriteCloseTag(doc, "inResponseTo", --cur);
				}
				// In signal mode, actionInstanceId is written as a bare InstanceIdentifier after
				// the optional inResponseTo, not inside an ActionIdentity.
				if (signalMode) {
					WriteNestedElement(doc, "InstanceIdentifier", actionInstanceId, cur);
				}

				WriteOpenTag(doc, "PartnerRoute", cur++, true);
				WriteOpenTag(doc, "fromPartner", cur++, true);
				WriteOpenTag(doc, "PartnerDescription", cur++, true);
				WriteWrappedElement(doc, "BusinessDescription", "GlobalBusinessIdentifier", fromPartnerId, cur);
				WriteNestedElement(doc, "GlobalPartnerClassificationCode", fromPartnerClassCode, cur);
				WriteCloseTag(doc, "PartnerDescription", --cur);
				WriteCloseTag(doc, "fromPartner", --cur);
				WriteOpenTag(doc, "toPartner", cur++, true);
				WriteOpenTag(doc, "PartnerDescription", cur++, true);
				WriteWrappedElement(doc, "BusinessDescription", "GlobalBusinessIdentifier", toPartnerId, cur);
				WriteNestedElement(doc, "GlobalPartnerClassificationCode", toPartnerClassCode, cur);
				WriteCloseTag(doc, "PartnerDescription", --cur);
				WriteCloseTag(doc, "toPartner", --cur);
				WriteCloseTag(doc, "PartnerRoute", --cur);

				// The wrapper is written only when at least one of the three timeouts passes the
				// H() check. Each child has its own check, so zero to three TimeDuration entries
				// can appear.
				if (acceptanceTimeout.H() > 0 || receiptTimeout.H() > 0 || performTimeout.H() > 0) {
					WriteOpenTag(doc, "PerformanceControlRequest", cur++, true);
					if (acceptanceTimeout.H() > 0)
						WriteWrappedElement(doc, "timeToAcknowledgeAcceptance", "TimeDuration", acceptanceTimeout, cur);
					if (receiptTimeout.H() > 0)
						WriteWrappedElement(doc, "timeToAcknowledgeReceipt", "TimeDuration", receiptTimeout, cur);
					if (performTimeout.H() > 0)
						WriteWrappedElement(doc, "timeToPerform", "TimeDuration", performTimeout, cur);
					WriteCloseTag(doc, "PerformanceControlRequest", --cur);
				}

				// Closes the control element opened above. For signals, SignalIdentity is written
				// last, after PartnerRoute and before SignalControl closes.
				if (hasAction) {
					WriteCloseTag(doc, "ActionControl", --cur);
				}
				else if (signalMode) {
					WriteOpenTag(doc, "SignalIdentity", cur++, true);
					WriteNestedElement(doc, "GlobalBusinessSignalCode", signalCode, cur);
					WriteNestedElement(doc, "VersionIdentifier", signalVersion, cur);
					WriteCloseTag(doc, "SignalIdentity", --cur);
					WriteCloseTag(doc, "SignalControl", --cur);
				}

				WriteCloseTag(doc, "TransactionControl", --cur);
			}

			/// <summary>
			/// Writes the version 1 body at fixed depths 2 to 7, so moving an element means
			/// changing its depth numbers by hand. The manifest lists the attachments list, and
			/// attachmentCount is set to its size.
			/// </summary>
			private void WriteServiceHeader( TextBuilder doc ) {
				// One scratch builder is reused for every attachment field and for the count, and
				// each use starts with a B call on it.
				TextBuilder sXML = new TextBuilder();
				WriteOpenTag(doc, "ActivityControl", 2, true);
				WriteNestedElement(doc, "BusinessActivityIdentifier", businessActivityId, 3);
				WriteOpenTag(doc, "MessageControl", 3, true);
				WriteWrappedElement(doc, "fromRole", "GlobalPartnerRoleClassificationCode", fromRoleCode, 4);
				WriteWrappedElement(doc, "fromService", "GlobalBusinessServiceCode", fromServiceCode, 4);
				if (isResponse) {
					WriteOpenTag(doc, "inReplyTo", 4, true);
					WriteOpenTag(doc, "ActionControl", 5, true);
					WriteOpenTag(doc, "ActionIdentity", 6, true);
					WriteNestedElement(doc, "GlobalBusinessActionCode", replyActionCode, 7);
					// messageStandard and standardVersion are skipped when they fail the H()
					// check. ReadServiceHeader also treats both as optional.
					if (replyStandardText.H() > 0)
						WriteWrappedElementWithContent(doc, "messageStandard", "FreeFormText", messageStandard.w(), replyStandardText, 7);
					if (replyStandardVersion.H() > 0)
						WriteWrappedElement(doc, "standardVersion", "VersionIdentifier", replyStandardVersion, 7);
					WriteCloseTag(doc, "ActionIdentity", 6);
					WriteWrappedElement(doc, "messageTrackingID", "InstanceIdentifier", trackingId, 6);
					WriteCloseTag(doc, "ActionControl", 5);
					WriteCloseTag(doc, "inReplyTo", 4);
				}
				WriteOpenTag(doc, "Manifest", 4, true);
				for (int i = 0; i < attachments.Count; i++) {
					// Content id goes to description, MIME type to GlobalMimeTypeQualifierCode and
					// disposition to UniversalResourceIdentifier. ReadServiceHeader turns
					// description and URI back into content id and disposition.
					MimeAttachment att = (MimeAttachment)attachments[i];
					WriteOpenTag(doc, "Attachment", 5, true);
					sXML.B(att.GetContentId());
					if (sXML.H() > 0) {
						WriteWrappedElementWithContent(doc, "description", "FreeFormText", messageStandard.w(), sXML, 6);
					}
					sXML.B(att.GetMimeType());
					WriteNestedElement(doc, "GlobalMimeTypeQualifierCode", sXML, 6);
					sXML.B(att.GetDisposition());
					// When the Gl("cid:") check is false, the URI builder is loaded with cid: and
					// then the disposition before it is written.
					if (!sXML.Gl("cid:")) {
						sXML.B("cid:");
						sXML.G(att.GetDisposition());
					}
					WriteNestedElement(doc, "UniversalResourceIdentifier", sXML, 6);
					WriteCloseTag(doc, "Attachment", 5);
				}
				// Stored before the count element is written, so OnReset compares against the
				// number of Attachment elements just emitted.
				attachmentCount = attachments.Count;
				sXML.B("");
				sXML.l(attachmentCount);
				WriteWrappedElement(doc, "numberOfAttachments", "CountableAmount", sXML, 5);
				WriteOpenTag(doc, "ServiceContentControl", 5, true);
				// ServiceContentControl holds ActionIdentity when hasAction is set, otherwise
				// SignalIdentity in signal mode, and otherwise nothing.
				if (hasAction) {
					WriteOpenTag(doc, "ActionIdentity", 6, true);
					WriteNestedElement(doc, "GlobalBusinessActionCode", requestActionCode, 7);
					if (requestStandardText.H() > 0)
						WriteWrappedElementWithContent(doc, "messageStandard", "FreeFormText", messageStandard.w(), requestStandardText, 7);
					if (requestStandardVersion.H() > 0)
						WriteWrappedElement(doc, "standardVersion", "VersionIdentifier", requestStandardVersion, 7);
					WriteCloseTag(doc, "ActionIdentity", 6);
				}
				else if (signalMode) {
					WriteOpenTag(doc, "SignalIdentity", 6, true);
					WriteNestedElement(doc, "GlobalBusinessSignalCode", signalCode, 7);
					WriteNestedElement(doc, "VersionIdentifier", signalVersion, 7);
					WriteCloseTag(doc, "SignalIdentity", 6);
				}
				WriteCloseTag(doc, "ServiceContentControl", 5);
				WriteCloseTag(doc, "Manifest", 4);
				WriteWrappedElement(doc, "toRole", "GlobalPartnerRoleClassificationCode", toRoleCode, 4);
				WriteWrappedElement(doc, "toService", "GlobalBusinessServiceCode", toServiceCode, 4);
				WriteCloseTag(doc, "MessageControl", 3);
				WriteCloseTag(doc, "ActivityControl", 2);
				// ReadServiceHeader throws 3008 unless this value matches test or production, so
				// only usage codes 0 and 1 produce a header that reads back.
				switch( usageCode ) {
				case 0:
					WriteTextElement(doc, "GlobalUsageCode", "Test", 2);
					break;
				case 1:
					WriteTextElement(doc, "GlobalUsageCode", "Production", 2);
					break;
				}
				if (payloadBindingId.H() > 0) {
					WriteWrappedElement(doc, "partnerDefinedPIPPayloadBindingId", "ProprietaryReferenceIdentifier", payloadBindingId, 2);
				}
				WriteWrappedElement(doc, "pipCode", "GlobalProcessIndicatorCode", processIndicatorCode, 2);
				WriteWrappedElement(doc, "pipInstanceId", "InstanceIdentifier", pipInstanceId, 2);
				WriteWrappedElement(doc, "pipVersion", "VersionIdentifier", pipVersion, 2);
				// Left out when the list is empty. Each item must be a NameValuePair, whose name
				// becomes the classification code and whose value becomes Value.
				if (qualityOfService.Count > 0) {
					WriteOpenTag(doc, "QualityOfServiceSpecification", 2, true);
					for (int i = 0; i < qualityOfService.Count; i++) {
						NameValuePair q = (NameValuePair)qualityOfService[i];
						WriteOpenTag(doc, "QualityOfServiceElement", 3, true);
						WriteTextElement(doc, "QualityOfServiceClassificationCode", q.GetName(), 4);
						WriteTextElement(doc, "Value", q.GetValue(), 4);
						WriteCloseTag(doc, "QualityOfServiceElement", 3);
					}
					WriteCloseTag(doc, "QualityOfServiceSpecification", 2);
				}

				// The open and close tags take their name from the same flag, so they match.
				WriteOpenTag(doc, knownPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2, true);
				WriteOpenTag(doc, "PartnerIdentification", 3, true);
				if (domainName.H() > 0) {
					WriteWrappedElementWithContent(doc, "domain", "FreeFormText", messageStandard.w(), domainName, 4);
				}
				WriteNestedElement(doc, "GlobalBusinessIdentifier", initiatingPartnerId, 4);
				if (locationId.H() > 0) {
					WriteWrappedElement(doc, "locationID", "Value", locationId, 4);
				}
				// Only an unknown initiating partner carries a UniformResourceLocator.
				if (!knownPartner) {
					WriteNestedElement(doc, "UniformResourceLocator", resourceLocator, 4);
				}
				WriteCloseTag(doc, "PartnerIdentification", 3);
				WriteCloseTag(doc, knownPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2);
			}

			/// <summary>
			/// Loads the fields using the layout picked by GetVersion(), the same choice
			/// BuildHeaderXml makes. Any other version reads nothing.
			/// </summary>
			protected internal override void ValidateHeader() {
				if (GetVersion() == 1) {
					ReadServiceHeader();
				}
				else if (GetVersion() == 0) {
					ReadServiceHeaderExact();
				}
			}

			/// <summary>
			/// Reads the version 0 layout by moving a cursor. The absolute path first positions it
			/// at ProcessIdentity, and each WriteFieldWithPath then applies its third argument as a
			/// relative path after the read, so every later relative path depends on where the
			/// previous step stopped. Calls given false as second argument are the presence probes
			/// that set hasAction, signalMode and isResponse.
			/// </summary>
			private void ReadServiceHeaderExact() {
				TryReadField("/ServiceHeader/ProcessControl/ProcessIdentity", true);
				WriteFieldWithPath(processCode, "GlobalProcessCode", "..", true);
				WriteFieldWithPath(processIndicatorCode, "GlobalProcessIndicatorCode", "..", true);
				WriteFieldWithPath(pipInstanceId, "InstanceIdentifier", "..", true);
				WriteFieldWithPath(pipVersion, "VersionIdentifier", "..", true);
				WriteFieldWithPath(initiatingPartnerId, "initiatingPartner/GlobalBusinessIdentifier", "../..", true);
				TryReadField("../ServiceRoute", true);
				WriteFieldWithPath(fromServiceCode, "fromService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
				WriteFieldWithPath(toServiceCode, "toService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
				TryReadField("../TransactionControl/PartnerRoleRoute", true);
				WriteFieldWithPath(fromRoleCode, "fromRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
				WriteFieldWithPath(toRoleCode, "toRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
				TryReadField("../TransactionIdentity", true);
				WriteFieldWithPath(transactionCode, "GlobalTransactionCode", "..", true);
				WriteFieldWithPath(transactionInstanceId, "InstanceIdentifier", "..", true);
				TryReadField("..", true);
				// When ActionControl is present, its ActionIdentity supplies the request action
				// code, the instance id and, if present, the version.
				hasAction = TryReadField("ActionControl", false);
				if (hasAction) {
					TryReadField("ActionIdentity", true);
					WriteFieldWithPath(requestActionCode, "GlobalBusinessActionCode", "..", true);
					WriteFieldWithPath(actionInstanceId, "InstanceIdentifier", "..", true);
					if (Hv("VersionIdentifier")) {
						WriteFieldWithPath(requestStandardVersion, "VersionIdentifier", "..", false);
					}
					TryReadField("../..", true);
				}
				// The SignalControl probe gets !hasAction as its second argument. A header
				// containing both controls is rejected with 3008 right after.
				signalMode = TryReadField("SignalControl", !hasAction);
				if (signalMode) {
					TryReadField("SignalIdentity", true);
					WriteFieldWithPath(signalCode, "GlobalBusinessSignalCode", "..", true);
					WriteFieldWithPath(signalVersion, "VersionIdentifier", "..", true);
					WriteFieldWithPath(actionInstanceId, "../InstanceIdentifier", "..", true);
					TryReadField("..", true);
				}
				if (hasAction && signalMode) {
					throw new EdiException(3008, "Cannot specify both a signal and an action.");
				}
				// Steps back into whichever control was found, because the writer nests
				// PartnerRoute and inResponseTo inside it.
				if (hasAction) {
					TryReadField("ActionControl", true);
				}
				else if (signalMode) {
					TryReadField("SignalControl", true);
				}
				TryReadField("PartnerRoute", true);
				WriteFieldWithPath(fromPartnerId, "fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
				WriteFieldWithPath(fromPartnerClassCode, "fromPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
				WriteFieldWithPath(toPartnerId, "toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
				WriteFieldWithPath(toPartnerClassCode, "toPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
				// inResponseTo is looked up beside PartnerRoute, with signalMode as the probe's
				// second argument. Its presence sets isResponse, and its InstanceIdentifier fills
				// trackingId, matching WriteServiceHeaderExact.
				isResponse = TryReadField("../inResponseTo/ActionIdentity", signalMode);
				if (isResponse) {
					WriteFieldWithPath(replyActionCode, "GlobalBusinessActionCode", "..", true);
					WriteFieldWithPath(trackingId, "InstanceIdentifier", "..", true);
				}
			}

			/// <summary>
			/// Reads the version 1 layout in document order: activity and message control, manifest
			/// and attachments, content control, roles and services, usage, PIP fields, quality of
			/// service and initiating partner. Optional elements that are absent leave their fields
			/// unchanged, so a Reset before reading is what gives them defaults.
			/// </summary>
			private void ReadServiceHeader() {
				TryReadField("/ServiceHeader/ProcessControl/ActivityControl", true);
				WriteFieldWithPath(businessActivityId, "BusinessActivityIdentifier", "..", true);
				TryReadField("MessageControl", true);
				WriteFieldWithPath(fromRoleCode, "fromRole/GlobalPartnerRoleClassificationCode", "../..", true);
				WriteFieldWithPath(fromServiceCode, "fromService/GlobalBusinessServiceCode", "../..", true);
				// inReplyTo/ActionControl marks a response. The ActionIdentity inside it is
				// optional, but messageTrackingID is read whenever the response branch is taken.
				isResponse = TryReadField("inReplyTo/ActionControl", false);
				if (isResponse) {
					if (TryReadField("ActionIdentity", false)) {
						WriteFieldWithPath(replyActionCode, "GlobalBusinessActionCode", "..", true);
						if (TryReadField("messageStandard", false)) {
							WriteFieldWithPath(replyStandardText, "FreeFormText", "../..", true);
						}
						if (TryReadField("standardVersion", false)) {
							WriteFieldWithPath(replyStandardVersion, "VersionIdentifier", "../..", true);
						}
						HU("..");
					}
					WriteFieldWithPath(trackingId, "messageTrackingID/InstanceIdentifier", "../../../..", true);
				}
				TryReadField("Manifest", true);
				// attachments is not cleared here, so numbering continues after any entries
				// already in the list. After a Reset the first probe is Attachment[1], and the
				// loop ends at the first index with no element.
				while (TryReadField("Attachment[" + (attachments.Count + 1) + "]", false)) {
					TextBuilder description = new TextBuilder();
					TextBuilder mimeType = new TextBuilder();
					TextBuilder contentUri = new TextBuilder();
					if (TryReadField("description", false)) {
						WriteFieldWithPath(description, "FreeFormText", "../..", true);
					}
					WriteFieldWithPath(mimeType, "GlobalMimeTypeQualifierCode", "..", true);
					WriteFieldWithPath(contentUri, "UniversalResourceIdentifier", "../..", true);
					contentUri.z(4);
					MimeAttachment att = null;
					// Searches the body parts from attachmentStartIndex for one whose id, after
					// the StringUtil calls for a leading < or trailing >, passes contentUri.GJ.
					// The start index is never advanced, so every entry searches from the same
					// place. If no part matches, or no part lies at or past the start index,
					// EdiException 3006 is thrown.
					if (attachmentBody != null) {
						NodeList parts = attachmentBody.Dl();
						bool found = false;
						int index = attachmentStartIndex;
						while (index < parts.Count && !found) {
							att = (MimeAttachment)parts[index];
							string id = att.j();
							if (id.StartsWith("<", StringComparison.Ordinal)) {
								id = StringUtil.AF(id, 1);
							}
							if (id.EndsWith(">", StringComparison.Ordinal)) {
								id = StringUtil.k(id, 0, id.Length - 1);
							}
							found = contentUri.GJ(id);
							index++;
						}
						if (!found) {
							throw new EdiException(3006, "Cannot find attachment with matching content id.");
						}
						att.SetFolder(attachmentFolder);
					}
					else {
						// With no body, a new MimeAttachment is created and the MIME type element
						// becomes its display name.
						att = new MimeAttachment();
						att.SetDisplayName(mimeType.w());
					}
					// URI becomes the disposition and description becomes the content id, the
					// reverse of WriteServiceHeader.
					att.SetDisposition(contentUri.w());
					att.SetContentId(description.w());
					attachments.Add(att);
				}
				TextBuilder countText = new TextBuilder();
				WriteFieldWithPath(countText, "numberOfAttachments/CountableAmount", "../..", true);
				// The declared count must equal the whole list size, including entries present
				// before the read. For example, two Attachment elements with numberOfAttachments 3
				// throw 3008.
				int count = countText.V();
				if (count != attachments.Count) {
					throw new EdiException(3008, "Invalid number of attachments.");
				}
				// Storing the count here keeps OnReset from reporting a change right after a read.
				attachmentCount = count;
				TryReadField("ServiceContentControl", true);
				hasAction = TryReadField("ActionIdentity", false);
				if (hasAction) {
					WriteFieldWithPath(requestActionCode, "GlobalBusinessActionCode", "..", true);
					if (TryReadField("messageStandard", false)) {
						WriteFieldWithPath(requestStandardText, "FreeFormText", "../..", true);
					}
					if (TryReadField("standardVersion", false)) {
						WriteFieldWithPath(requestStandardVersion, "VersionIdentifier", "../..", true);
					}
					TryReadField("..", true);
				}
				// When no ActionIdentity was found, the SignalIdentity probe gets true. If both
				// are present, 3008 is thrown.
				signalMode = TryReadField("SignalIdentity", !hasAction);
				if (signalMode) {
					WriteFieldWithPath(signalCode, "GlobalBusinessSignalCode", "..", true);
					WriteFieldWithPath(signalVersion, "VersionIdentifier", "../..", true);
				}
				if (hasAction && signalMode) {
					throw new EdiException(3008, "Cannot specify both a signal and an action.");
				}
				// The leading .. steps in these reads depend on where the previous read left the
				// cursor, so reordering them breaks the paths.
				WriteFieldWithPath(toRoleCode, "../../toRole/GlobalPartnerRoleClassificationCode", "../..", true);
				WriteFieldWithPath(toServiceCode, "toService/GlobalBusinessServiceCode", "../..", true);
				TextBuilder usage = new TextBuilder();
				WriteFieldWithPath(usage, "../../GlobalUsageCode", "..", true);
				// The GG checks for test and production set usageCode to 0 or 1, the codes
				// WriteServiceHeader writes as Test and Production. Anything else throws 3008.
				if (usage.GG("test")) {
					usageCode = 0;
				}
				else if (usage.GG("production")) {
					usageCode = 1;
				}
				else {
					throw new EdiException(3008, "Unknown value for GlobalUsageCode.");
				}
				if (TryReadField("partnerDefinedPIPPayloadBindingId", false)) {
					WriteFieldWithPath(payloadBindingId, "ProprietaryReferenceIdentifier", "../..", true);
				}
				WriteFieldValue(processIndicatorCode, "pipCode/GlobalProcessIndicatorCode", true);
				WriteFieldValue(pipInstanceId, "../../pipInstanceId/InstanceIdentifier", true);
				WriteFieldWithPath(pipVersion, "../../pipVersion/VersionIdentifier", "../..", true);
				if (TryReadField("QualityOfServiceSpecification", false)) {
					// Cleared first, so earlier pairs are replaced rather than appended to, unlike
					// the attachment list above.
					qualityOfService.Clear();
					// Indexes start at 1; elements are read until the first missing index.
					while (TryReadField("QualityOfServiceElement[" + (qualityOfService.Count + 1) + "]", false)) {
						TextBuilder qosClass = new TextBuilder();
						TextBuilder qosValue = new TextBuilder();
						WriteFieldValue(qosClass, "QualityOfServiceClassificationCode", true);
						WriteFieldWithPath(qosValue, "../Value", "../..", true);
						qualityOfService.Add(new NameValuePair(qosClass.w(), qosValue.w()));
					}
					TryReadField("..", true);
				}
				// Only one partner element is accepted. Without Known, Unknown is read with true
				// as its second argument; with Known present, a sibling Unknown throws 3008.
				knownPartner = TryReadField("KnownInitiatingPartner", false);
				if (!knownPartner) {
					TryReadField("UnknownInitiatingPartner", true);
				}
				else if (TryReadField("../UnknownInitiatingPartner", false)) {
					throw new EdiException(3008, "Cannot specify both known and unkwnon partner.");
				}
				TryReadField("PartnerIdentification", true);
				// A known partner without a domain element gets DUNS, the same default Reset sets.
				// An unknown partner reads only the URL and leaves domain, identifier and location
				// as they were.
				if (knownPartner) {
					if (TryReadField("domain", false)) {
						WriteFieldWithPath(domainName, "FreeFormText/", "../..", true);
					}
					else {
						domainName.B("DUNS");
					}
					WriteFieldWithPath(initiatingPartnerId, "GlobalBusinessIdentifier", "..", true);
					if (TryReadField("locationID", false)) {
						WriteFieldWithPath(locationId, "Value/", "../..", true);
					}
				}
				else {
					WriteFieldValue(resourceLocator, "UniformResourceLocator", true);
				}
				TryReadField("..", true);
			}

			public string GetMessageStandard() {
				return messageStandard.w();
			}
			public string GetProcessCode() {
				return processCode.w();
			}
			/// <summary>
			/// Returns the list object itself, so MimeAttachment items added by a caller are
			/// written by the next build, and the size change makes OnReset set isWritten.
			/// </summary>
			public NodeList GetAttachments() {
				return attachments;
			}
			public string GetFromPartnerClassCode() {
				return fromPartnerClassCode.w();
			}
			public string GetToPartnerClassCode() {
				return toPartnerClassCode.w();
			}
			public string GetTransactionCode() {
				return transactionCode.w();
			}
			public string GetTransactionInstanceId() {
				return transactionInstanceId.w();
			}
			public string GetAcceptanceTimeout() {
				return acceptanceTimeout.w();
			}
			public string GetReceiptTimeout() {
				return receiptTimeout.w();
			}
			public string GetPerformTimeout() {
				return performTimeout.w();
			}

			public void SetActionInstanceId( string s ) {
				WriteText(actionInstanceId, s);
			}
			public void SetBusinessActivityId( string s ) {
				WriteText(businessActivityId, s);
			}
			public void SetMessageStandard( string s ) {
				WriteText(messageStandard, s);
			}
			public void SetFromRoleCode( string s ) {
				WriteText(fromRoleCode, s);
			}
			public void SetFromServiceCode( string s ) {
				WriteText(fromServiceCode, s);
			}
			/// <summary>
			/// The boolean setters assign their fields directly instead of going through WriteText.
			/// </summary>
			public void SetIsResponse( bool bYN ) {
				isResponse = bYN;
			}
			/// <summary>
			/// Fills replyActionCode, the code of the action being answered. The outgoing action
			/// code is set by SetRequestActionCode.
			/// </summary>
			public void SetActionCode( string s ) {
				WriteText(replyActionCode, s);
			}
			public void SetReplyStandardText( string s ) {
				WriteText(replyStandardText, s);
			}
			public void SetReplyStandardVersion( string s ) {
				WriteText(replyStandardVersion, s);
			}
			public void SetTrackingId( string s ) {
				WriteText(trackingId, s);
			}
			public void SetToRoleCode( string s ) {
				WriteText(toRoleCode, s);
			}
			public void SetToServiceCode( string s ) {
				WriteText(toServiceCode, s);
			}
			public void SetWriteDeclaration( bool bYN ) {
				writeDeclaration = bYN;
			}
			/// <summary>
			/// hasAction becomes bYN and signalMode its opposite; for example, SetHasAction(true)
			/// gives action mode with signalMode false.
			/// </summary>
			public void SetHasAction( bool bYN ) {
				hasAction = !(signalMode = !bYN);
			}
			public void SetRequestActionCode( string s ) {
				WriteText(requestActionCode, s);
			}
			public void SetRequestStandardText( string s ) {
				WriteText(requestStandardText, s);
			}
			public void SetRequestStandardVersion( string s ) {
				WriteText(requestStandardVersion, s);
			}
			/// <summary>
			/// Mirror of SetHasAction: signalMode becomes bYN and hasAction its opposite, so
			/// whichever of the two setters runs last decides the mode.
			/// </summary>
			public void SetSignalMode( bool bYN ) {
				signalMode = !(hasAction = !bYN);
			}
			public void SetSignalCode( string s ) {
				WriteText(signalCode, s);
			}
			public void SetSignalVersion( string s ) {
				WriteText(signalVersion, s);
			}
			/// <summary>
			/// Unlike the string setters, this also sets isWritten. Only 0 and 1 produce a
			/// GlobalUsageCode element.
			/// </summary>
			public void SetUsageCode( int i ) {
				usageCode = i;
				isWritten = true;
			}
			public void SetPayloadBindingId( string s ) {
				WriteText(payloadBindingId, s);
			}
			public void SetProcessIndicatorCode( string s ) {
				WriteText(processIndicatorCode, s);
			}
			public void SetPipInstanceId( string s ) {
				WriteText(pipInstanceId, s);
			}
			public void SetPipVersion( string s ) {
				WriteText(pipVersion, s);
			}
			public void SetProcessCode( string s ) {
				WriteText(processCode, s);
			}
			public void SetKnownPartner( bool bYN ) {
				knownPartner = bYN;
			}
			public void SetDomainName( string s ) {
				WriteText(domainName, s);
			}
			public void SetInitiatingPartnerId( string s ) {
				WriteText(initiatingPartnerId, s);
			}
			public void SetLocationId( string s ) {
				WriteText(locationId, s);
			}
			public void SetResourceLocator( string s ) {
				WriteText(resourceLocator, s);
			}
			public void SetFromPartnerId( string s ) {
				WriteText(fromPartnerId, s);
			}
			public void SetFromPartnerClassCode( string s ) {
				WriteText(fromPartnerClassCode, s);
			}
			public void SetToPartnerId( string s ) {
				WriteText(toPartnerId, s);
			}
			public void SetToPartnerClassCode( string s ) {
				WriteText(toPartnerClassCode, s);
			}
			public void SetTransactionCode( string s ) {
				WriteText(transactionCode, s);
			}
			public void SetTransactionInstanceId( string s ) {
				WriteText(transactionInstanceId, s);
			}
			public void SetAcceptanceTimeout( string s ) {
				WriteText(acceptanceTimeout, s);
			}
			public void SetReceiptTimeout( string s ) {
				WriteText(receiptTimeout, s);
			}
			public void SetPerformTimeout( string s ) {
				WriteText(performTimeout, s);
			}
		}
}
