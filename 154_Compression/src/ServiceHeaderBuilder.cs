/*
 * Builds and reads a header XML document in two layouts chosen by the result of base.c(): 1
 * selects the service-level layout and 0 the partner-level one. Callers fill the fields through
 * the Set methods, and the string setters pass their buffers to N. BuildXml writes those fields
 * with nesting depths that follow the element structure. ParseDocument goes the other way: it
 * walks an existing document through relative paths and fills the same fields, attachment list and
 * quality list. attachmentCount links the two directions, since both building and parsing record
 * it and MarkDirtyIfAttachmentsChanged compares the list size against it.
 */
using System;

namespace Compression {
	/// <summary>
	///  Generates service header XML, validates existing service header XML and parses its values.
	/// </summary>
	internal sealed class ServiceHeaderBuilder : ServiceBase {
		private TextBuffer actionInstanceId = new TextBuffer();
		private TextBuffer businessActivityId = new TextBuffer();
		private TextBuffer messageStandard = new TextBuffer();
		private TextBuffer fromRoleCode = new TextBuffer();
		private TextBuffer fromServiceCode = new TextBuffer();
		/// <summary>
		/// Decides whether the build writes the inReplyTo or inResponseTo block. In the partner
		/// layout it also picks "Response" or "Request" as the document function code.
		/// </summary>
		private bool isResponse = false;
		private TextBuffer responseActionCode = new TextBuffer();
		private TextBuffer responseMessageStandard = new TextBuffer();
		private TextBuffer responseStandardVersion = new TextBuffer();
		private TextBuffer responseTrackingId = new TextBuffer();
		private TextBuffer toRoleCode = new TextBuffer();
		private TextBuffer toServiceCode = new TextBuffer();
		private HeaderCollection attachments = new HeaderCollection();
		/// <summary>
		/// Attachment total recorded by the last build or parse. MarkDirtyIfAttachmentsChanged uses
		/// it as its baseline.
		/// </summary>
		private int attachmentCount = 0;
		/// <summary>
		/// The setters keep actionMode and signalMode as opposites. Parsing sets each one from the
		/// document and throws if both come out true.
		/// </summary>
		private bool actionMode = false;
		private TextBuffer actionCode = new TextBuffer();
		private TextBuffer actionMessageStandard = new TextBuffer();
		private TextBuffer actionStandardVersion = new TextBuffer();
		private bool signalMode = false;
		private TextBuffer signalCode = new TextBuffer();
		private TextBuffer signalVersion = new TextBuffer();
		/// <summary>
		/// 0 writes GlobalUsageCode as Test and 1 as Production. Any other value leaves the element
		/// out of the built XML.
		/// </summary>
		private int usageCode = 0;
		private TextBuffer partnerPipBindingId = new TextBuffer();
		private TextBuffer pipCode = new TextBuffer();
		private TextBuffer pipInstanceId = new TextBuffer();
		private TextBuffer pipVersion = new TextBuffer();
		private TextBuffer processCode = new TextBuffer();
		private HeaderCollection qualityElements = new HeaderCollection();
		private TextBuffer domain = new TextBuffer();
		private TextBuffer initiatingPartnerId = new TextBuffer();
		private TextBuffer locationId = new TextBuffer();
		/// <summary>
		/// Chooses between the KnownInitiatingPartner and UnknownInitiatingPartner element names,
		/// and decides whether UniformResourceLocator is written or read.
		/// </summary>
		private bool knownInitiatingPartner = true;
		/// <summary>
		/// When non-null, parsed manifest entries are matched against this source's list instead of
		/// being created new. Each search starts at attachmentStartIndex, and attachmentTag is
		/// passed to every matched attachment.
		/// </summary>
		private AttachmentSource attachmentSource = null;
		private int attachmentStartIndex = 0;
		private string attachmentTag = "";
		/// <summary>
		/// When false, BuildXml leaves out the XML declaration and DOCTYPE lines and starts
		/// directly with ServiceHeader.
		/// </summary>
		private bool includeXmlHeader = true;
		private TextBuffer uniformResourceLocator = new TextBuffer();
		private TextBuffer fromPartnerId = new TextBuffer();
		private TextBuffer fromPartnerClassification = new TextBuffer();
		private TextBuffer toPartnerId = new TextBuffer();
		private TextBuffer toPartnerClassification = new TextBuffer();
		private TextBuffer transactionCode = new TextBuffer();
		private TextBuffer transactionInstanceId = new TextBuffer();
		private TextBuffer acknowledgeAcceptanceTime = new TextBuffer();
		private TextBuffer acknowledgeReceiptTime = new TextBuffer();
		private TextBuffer performTime = new TextBuffer();

		/// <summary>
		/// constructor.
		/// </summary>
		/// <param name="parent">Parent object.</param>
		public ServiceHeaderBuilder(object parent) : base(parent, "Service") {
			// Running ResetDefaults here gives every field its start value before any build or
			// parse.
			ResetDefaults();
		} // constructor

		protected internal void ResetDefaults() {
			try {
				SetBusinessActivityId("");
				SetFromRoleCode("");
				SetFromServiceCode("");
				SetIsResponse(false);
				SetResponseActionCode("");
				SetResponseMessageStandard("");
				SetResponseStandardVersion("");
				SetResponseTrackingId("");
				SetToRoleCode("");
				SetToServiceCode("");
				attachments.Clear();
				// The order of these two calls fixes the default mode. SetActionMode(false) gives
				// signal on, then SetSignalMode(false) gives action true and signal false.
				// Swapping the two calls would leave signal mode on instead.
				SetActionMode(false);
				SetActionCode("");
				SetActionMessageStandard("");
				SetActionStandardVersion("");
				SetSignalMode(false);
				SetSignalCode("");
				SetSignalVersion("");
				SetProcessCode("");
				SetUsageCode(0);
				SetPartnerPipBindingId("");
				SetPipCode("");
				SetPipInstanceId("");
				SetPipVersion("");
				qualityElements.Clear();
				// "DUNS" is also the value validateService gives domain when a known partner has
				// no domain element.
				SetDomain("DUNS");
				SetInitiatingPartnerId("");
				SetLocationId("");
				SetUniformResourceLocator("");
				SetKnownInitiatingPartner(true);
				SetActionInstanceId("");
				SetFromPartnerId("");
				SetFromPartnerClassification("");
				SetToPartnerId("");
				SetToPartnerClassification("");
				SetTransactionInstanceId("");
				SetTransactionCode("");
				SetMessageStandard("");
				SetAcknowledgeAcceptanceTime("");
				SetAcknowledgeReceiptTime("");
				SetPerformTime("");
			} catch (PgpException) {    // Resetting should be clean
			} finally {
				// base.qKK() runs in every case: when the setters finish, when one throws a
				// PgpException that the catch swallows, and when another exception propagates.
				base.qKK();
			}
		}  //ResetDefaults


		/// <summary>
		/// Marks the header dirty when the number of attachments changed.
		/// </summary>
		protected internal override void MarkDirtyIfAttachmentsChanged() {
			// If we have as many attachments as we started with, we do not need to set dirty
			if (attachments.Count != attachmentCount) {
				// Only counts are compared. For example, if the last build wrote 2 attachments and
				// a caller then adds one, 3 != 2 and base.F is set. Replacing one attachment with
				// another leaves the count equal and base.F untouched.
				base.F = true;
			}
		} //MarkDirtyIfAttachmentsChanged

		/// <summary>
		/// override BuildXml()
		/// </summary>
		/// <returns></returns>
		protected internal override string BuildXml() {
			TextBuffer sw = new TextBuffer();

			// The DOCTYPE line depends on base.c(). Values other than 0 and 1 get the declaration
			// with no DOCTYPE.
			if (includeXmlHeader) {
				sw.w("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				if (base.c() == 1)
					sw.w("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n");
				else if (base.c() == 0)
					sw.w("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
			}
			// The two outer names take depths 0 and 1, and layout content starts at depth 2. For a
			// base.c() value other than 0 or 1, nothing is written between them.
			P(sw, "ServiceHeader", 0, true);
			P(sw, "ProcessControl", 1, true);
			if (base.c() == 1)
				buildServiceXml(sw);   // Services Level Specific
			else if (base.c() == 0)
				buildPartnerXml(sw);   // Partner Level Specific
			c(sw, "ProcessControl", 1);
			c(sw, "ServiceHeader", 0);

			string rtnValue = sw.e();
			return rtnValue;
		}  //BuildXml



		// Generate Partner Level XML
		private void buildPartnerXml(TextBuffer sw) {
			// dpth starts at 2 because the outer pair sits at 0 and 1. Each P call passes dpth and
			// then raises it, and each c call lowers it first, so both calls for one name get the
			// same depth. For example, ProcessIdentity is written at 2, its five children at 3,
			// and its close at 2.
			int dpth = 2;

			P(sw, "ProcessIdentity", dpth++, true);
			i(sw, "GlobalProcessCode", processCode, dpth);
			i(sw, "GlobalProcessIndicatorCode", pipCode, dpth);
			k(sw, "initiatingPartner", "GlobalBusinessIdentifier", initiatingPartnerId, dpth);
			i(sw, "InstanceIdentifier", pipInstanceId, dpth);
			i(sw, "VersionIdentifier", pipVersion, dpth);
			c(sw, "ProcessIdentity", --dpth);

			P(sw, "ServiceRoute", dpth++, true);
			P(sw, "fromService", dpth++, true);
			k(sw, "BusinessServiceDescription", "GlobalBusinessServiceCode", fromServiceCode, dpth);
			c(sw, "fromService", --dpth);
			P(sw, "toService", dpth++, true);
			k(sw, "BusinessServiceDescription", "GlobalBusinessServiceCode", toServiceCode, dpth);
			c(sw, "toService", --dpth);
			c(sw, "ServiceRoute", --dpth);

			P(sw, "TransactionControl", dpth++, true);
			// AttemptCount is always the literal "1"; no field feeds it.
			u(sw, "AttemptCount", "1", dpth);
			P(sw, "PartnerRoleRoute", dpth++, true);
			P(sw, "fromRole", dpth++, true);
			k(sw, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", fromRoleCode, dpth);
			c(sw, "fromRole", --dpth);
			P(sw, "toRole", dpth++, true);
			k(sw, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", toRoleCode, dpth);
			c(sw, "toRole", --dpth);
			c(sw, "PartnerRoleRoute", --dpth);
			P(sw, "TransactionIdentity", dpth++, true);
			i(sw, "GlobalTransactionCode", transactionCode, dpth);
			i(sw, "InstanceIdentifier", transactionInstanceId, dpth);
			c(sw, "TransactionIdentity", --dpth);

			// ActionControl is opened here but closed at the end of the method. As a result,
			// inResponseTo, PartnerRoute and PerformanceControlRequest go inside it, one level
			// deeper: TransactionControl at 2, ActionControl at 3, contents at 4. SignalControl
			// stays open in the same way until its SignalIdentity is written.
			if (actionMode) {
				P(sw, "ActionControl", dpth++, true);
				P(sw, "ActionIdentity", dpth++, true);
				i(sw, "GlobalBusinessActionCode", actionCode, dpth);
				i(sw, "InstanceIdentifier", actionInstanceId, dpth);
				// VersionIdentifier is written only when actionStandardVersion.a() is positive.
				// The response block below applies the same test to responseStandardVersion.
				if (actionStandardVersion.a() > 0) {
					i(sw, "VersionIdentifier", actionStandardVersion, dpth);
				}
				c(sw, "ActionIdentity", --dpth);
				// This value comes only from isResponse: true gives "Response" and false gives
				// "Request".
				u(sw, "GlobalDocumentFunctionCode", isResponse ? "Response" : "Request", dpth);
			} else if (signalMode) {
				P(sw, "SignalControl", dpth++, true);
			}

			if (isResponse) {
				P(sw, "inResponseTo", dpth++, true);
				P(sw, "ActionIdentity", dpth++, true);
				i(sw, "GlobalBusinessActionCode", responseActionCode, dpth);
				i(sw, "InstanceIdentifier", responseTrackingId, dpth);
				if (responseStandardVersion.a() > 0) {
					i(sw, "VersionIdentifier", responseStandardVersion, dpth);
				}
				c(sw, "ActionIdentity", --dpth);
				c(sw, "inResponseTo", --dpth);
			}

			// In signal mode, actionInstanceId is written as a bare InstanceIdentifier inside
			// SignalControl. validatePartner reads that element back into actionInstanceId, so one
			// field serves both modes.
			if (signalMode) {
				i(sw, "InstanceIdentifier", actionInstanceId, dpth);
			}

			P(sw, "PartnerRoute", dpth++, true);
			P(sw, "fromPartner", dpth++, true);
			P(sw, "PartnerDescription", dpth++, true);
			k(sw, "BusinessDescription", "GlobalBusinessIdentifier", fromPartnerId, dpth);
			i(sw, "GlobalPartnerClassificationCode", fromPartnerClassification, dpth);
			c(sw, "PartnerDescription", --dpth);
			c(sw, "fromPartner", --dpth);
			P(sw, "toPartner", dpth++, true);
			P(sw, "PartnerDescription", dpth++, true);
			k(sw, "BusinessDescription", "GlobalBusinessIdentifier", toPartnerId, dpth);
			i(sw, "GlobalPartnerClassificationCode", toPartnerClassification, dpth);
			c(sw, "PartnerDescription", --dpth);
			c(sw, "toPartner", --dpth);
			c(sw, "PartnerRoute", --dpth);

			// The wrapper is written only when at least one of the three times passes the a() > 0
			// test. Each child is then written under the same test, so empty times produce no
			// element.
			if (acknowledgeAcceptanceTime.a() > 0 || acknowledgeReceiptTime.a() > 0 || performTime.a() > 0) {
				P(sw, "PerformanceControlRequest", dpth++, true);
				if (acknowledgeAcceptanceTime.a() > 0) {
					k(sw, "timeToAcknowledgeAcceptance", "TimeDuration", acknowledgeAcceptanceTime, dpth);
				}
				if (acknowledgeReceiptTime.a() > 0) {
					k(sw, "timeToAcknowledgeReceipt", "TimeDuration", acknowledgeReceiptTime, dpth);
				}
				if (performTime.a() > 0) {
					k(sw, "timeToPerform", "TimeDuration", performTime, dpth);
				}
				c(sw, "PerformanceControlRequest", --dpth);
			}

			// With neither mode set, nothing was opened at 377. dpth is then still 3, and the
			// TransactionControl close below brings it back to 2.
			if (actionMode) {
				c(sw, "ActionControl", --dpth);
			} else if (signalMode) {
				P(sw, "SignalIdentity", dpth++, true);
				i(sw, "GlobalBusinessSignalCode", signalCode, dpth);
				i(sw, "VersionIdentifier", signalVersion, dpth);
				c(sw, "SignalIdentity", --dpth);
				c(sw, "SignalControl", --dpth);
			}
			c(sw, "TransactionControl", --dpth);
		}  // buildPartnerXml


		// Generate Service Level XML
		private void buildServiceXml(TextBuffer sw) {
			TextBuffer sw1 = new TextBuffer();

			// This layout uses fixed depths instead of a counter: ActivityControl at 2,
			// MessageControl at 3, its children at 4, Manifest children at 5, and identity
			// contents at 7.
			P(sw, "ActivityControl", 2, true);
			i(sw, "BusinessActivityIdentifier", businessActivityId, 3);

			// ....MessageControl
			P(sw, "MessageControl", 3, true);
			k(sw, "fromRole", "GlobalPartnerRoleClassificationCode", fromRoleCode, 4);
			k(sw, "fromService", "GlobalBusinessServiceCode", fromServiceCode, 4);
			// The reply block is written only for responses. Its messageStandard and
			// standardVersion children depend on their buffers passing a() > 0. messageTrackingID
			// is written at 6, after ActionIdentity closes.
			if (isResponse) {
				P(sw, "inReplyTo", 4, true);
				P(sw, "ActionControl", 5, true);
				P(sw, "ActionIdentity", 6, true);
				i(sw, "GlobalBusinessActionCode", responseActionCode, 7);
				if (responseMessageStandard.a() > 0) {
					j(sw, "messageStandard", "FreeFormText", messageStandard.e(), responseMessageStandard, 7);
				}
				if (responseStandardVersion.a() > 0) {
					k(sw, "standardVersion", "VersionIdentifier", responseStandardVersion, 7);
				}
				c(sw, "ActionIdentity", 6);
				k(sw, "messageTrackingID", "InstanceIdentifier", responseTrackingId, 6);
				c(sw, "ActionControl", 5);
				c(sw, "inReplyTo", 4);
			}

			P(sw, "Manifest", 4, true);
			// Each Attachment gets an optional description, then the MIME type code, then a URI,
			// all at depth 6.
			for (int idx = 0; idx < attachments.Count; idx++) {
				Attachment attachment = (Attachment)attachments[idx];
				P(sw, "Attachment", 5, true);

				sw1.o(attachment.D());
				if (sw1.a() > 0) {
					j(sw, "description", "FreeFormText", messageStandard.e(), sw1, 6);
				}

				sw1.o(attachment.y());
				i(sw, "GlobalMimeTypeQualifierCode", sw1, 6);

				sw1.o(attachment.P());
				// When sw1.X("cid:") is false, the URI text is rebuilt from the literal "cid:"
				// followed by a second attachment.P() call.
				if (!sw1.X("cid:")) {
					sw1.o("cid:");
					sw1.w(attachment.P());
				}
				i(sw, "UniversalResourceIdentifier", sw1, 6);
				c(sw, "Attachment", 5);
			}
			// Recording the count during the build means MarkDirtyIfAttachmentsChanged compares
			// against what was just written. numberOfAttachments carries the same number, for
			// example three Attachment blocks followed by 3.
			attachmentCount = attachments.Count;
			sw1.o("");
			sw1.B(attachmentCount);
			k(sw, "numberOfAttachments", "CountableAmount", sw1, 5);
			P(sw, "ServiceContentControl", 5, true);
			// ServiceContentControl receives ActionIdentity in action mode, SignalIdentity in
			// signal mode, or stays empty if neither flag is set.
			if (actionMode) {
				P(sw, "ActionIdentity", 6, true);
				i(sw, "GlobalBusinessActionCode", actionCode, 7);
				if (actionMessageStandard.a() > 0) {
					j(sw, "messageStandard", "FreeFormText", messageStandard.e(), actionMessageStandard, 7);
				}
				if (actionStandardVersion.a() > 0) {
					k(sw, "standardVersion", "VersionIdentifier", actionStandardVersion, 7);
				}
				c(sw, "ActionIdentity", 6);
			} else if (signalMode) {
				P(sw, "SignalIdentity", 6, true);
				i(sw, "GlobalBusinessSignalCode", signalCode, 7);
				i(sw, "VersionIdentifier", signalVersion, 7);
				c(sw, "SignalIdentity", 6);
			}
			c(sw, "ServiceContentControl", 5);
			c(sw, "Manifest", 4);

			k(sw, "toRole", "GlobalPartnerRoleClassificationCode", toRoleCode, 4);
			k(sw, "toService", "GlobalBusinessServiceCode", toServiceCode, 4);
			c(sw, "MessageControl", 3);
			c(sw, "ActivityControl", 2);

			// usageCode values other than 0 and 1 write no GlobalUsageCode. validateService then
			// rejects such a document, because there the element is read with a true flag and its
			// text must match test or production.
			if (usageCode == 0) {
				u(sw, "GlobalUsageCode", "Test", 2);
			} else if (usageCode == 1) {
				u(sw, "GlobalUsageCode", "Production", 2);
			}

			if (partnerPipBindingId.a() > 0) {
				k(sw, "partnerDefinedPIPPayloadBindingId", "ProprietaryReferenceIdentifier", partnerPipBindingId, 2);
			}
			k(sw, "pipCode", "GlobalProcessIndicatorCode", pipCode, 2);
			k(sw, "pipInstanceId", "InstanceIdentifier", pipInstanceId, 2);
			k(sw, "pipVersion", "VersionIdentifier", pipVersion, 2);

			// The specification is written only when the list holds at least one element. Each
			// entry writes its m() result as the classification code and its e() result as the
			// value.
			if (qualityElements.Count > 0) {
				P(sw, "QualityOfServiceSpecification", 2, true);
				for (int idx = 0; idx < qualityElements.Count; idx++) {
					QualityElement kvp = (QualityElement)qualityElements[idx];
					P(sw, "QualityOfServiceElement", 3, true);
					u(sw, "QualityOfServiceClassificationCode", kvp.m(), 4);
					u(sw, "Value", kvp.e(), 4);
					c(sw, "QualityOfServiceElement", 3);
				}
				c(sw, "QualityOfServiceSpecification", 2);
			}

			// The same conditional expression supplies the name to both the P call and the closing
			// c call, so the pair always agrees.
			P(sw, knownInitiatingPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2, true);
			P(sw, "PartnerIdentification", 3, true);
			if (domain.a() > 0) {
				j(sw, "domain", "FreeFormText", messageStandard.e(), domain, 4);
			}
			i(sw, "GlobalBusinessIdentifier", initiatingPartnerId, 4);
			if (locationId.a() > 0) {
				k(sw, "locationID", "Value", locationId, 4);
			}
			// The URL is written only for an unknown partner, matching validateService, which
			// reads it only in that case.
			if (!knownInitiatingPartner) {
				i(sw, "UniformResourceLocator", uniformResourceLocator, 4);
			}
			c(sw, "PartnerIdentification", 3);
			c(sw, knownInitiatingPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2);
		} // buildServiceXml


		// Validate inbound or outbound
		protected internal override void ParseDocument() {
			// This branch on base.c() mirrors BuildXml. Values other than 0 and 1 read nothing.
			if (base.c() == 1)
				this.validateService();
			else if (base.c() == 0)
				this.validatePartner();
		}  //ParseDocument

		private void validatePartner() {
			// In most X calls here, the third argument carries one ".." per step of the second.
			// For example, the four-step fromPartner path pairs with "../../../..".
			i("/ServiceHeader/ProcessControl/ProcessIdentity", true);
			X(processCode, "GlobalProcessCode", "..", true);
			X(pipCode, "GlobalProcessIndicatorCode", "..", true);
			X(pipInstanceId, "InstanceIdentifier", "..", true);
			X(pipVersion, "VersionIdentifier", "..", true);
			X(initiatingPartnerId, "initiatingPartner/GlobalBusinessIdentifier", "../..", true);

			i("../ServiceRoute", true);
			X(fromServiceCode, "fromService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
			X(toServiceCode, "toService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);

			i("../TransactionControl/PartnerRoleRoute", true);
			X(fromRoleCode, "fromRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
			X(toRoleCode, "toRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);

			i("../TransactionIdentity", true);
			X(transactionCode, "GlobalTransactionCode", "..", true);
			X(transactionInstanceId, "InstanceIdentifier", "..", true);
			i("..", true);

			// The flag passed for SignalControl is !actionMode, so it is true exactly when
			// ActionControl was not found.
			actionMode = i("ActionControl", false);
			if (actionMode) {
				i("ActionIdentity", true);
				X(actionCode, "GlobalBusinessActionCode", "..", true);
				X(actionInstanceId, "InstanceIdentifier", "..", true);
				if (lm("VersionIdentifier")) {
					X(actionStandardVersion, "VersionIdentifier", "..", false);
				}
				i("../..", true);
			}

			signalMode = i("SignalControl", !actionMode);
			if (signalMode) {
				i("SignalIdentity", true);
				X(signalCode, "GlobalBusinessSignalCode", "..", true);
				X(signalVersion, "VersionIdentifier", "..", true);
				// The signal's InstanceIdentifier lands in actionInstanceId, matching where
				// buildPartnerXml takes it from.
				X(actionInstanceId, "../InstanceIdentifier", "..", true);
				i("..", true);
			}
			// Finding both ActionControl and SignalControl throws a PgpException with code 3008.
			if (actionMode && signalMode)
				throw new PgpException(3008, "Cannot specify both a signal and an action.");

			if (actionMode) {
				i("ActionControl", true);
			} else if (signalMode) {
				i("SignalControl", true);
			}

			i("PartnerRoute", true);
			X(fromPartnerId, "fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
			X(fromPartnerClassification, "fromPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
			X(toPartnerId, "toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
			X(toPartnerClassification, "toPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);

			// Check inResponseTo
			isResponse = i("../inResponseTo/ActionIdentity", signalMode);
			if (isResponse) {
				X(responseActionCode, "GlobalBusinessActionCode", "..", true);
				X(responseTrackingId, "InstanceIdentifier", "..", true);
			}
		}  // validatePartner

		private void validateService() {
			i("/ServiceHeader/ProcessControl/ActivityControl", true);
			X(businessActivityId, "BusinessActivityIdentifier", "..", true);
			i("MessageControl", true);
			X(fromRoleCode, "fromRole/GlobalPartnerRoleClassificationCode", "../..", true);
			X(fromServiceCode, "fromService/GlobalBusinessServiceCode", "../..", true);

			// Check inReplyTo
			isResponse = i("inReplyTo/ActionControl", false);
			if (isResponse) {
				if (i("ActionIdentity", false)) {
					X(responseActionCode, "GlobalBusinessActionCode", "..", true);
					if (i("messageStandard", false)) {
						X(responseMessageStandard, "FreeFormText", "../..", true);
					}
					if (i("standardVersion", false)) {
						X(responseStandardVersion, "VersionIdentifier", "../..", true);
					}
					lt("..");
				}
				X(responseTrackingId, "messageTrackingID/InstanceIdentifier", "../../../..", true);
			}

			// Check Manifest
			i("Manifest", true);

			// Positions in these paths start at 1, so the probe asks for count + 1. With no
			// attachments it requests Attachment[1], and after two it requests Attachment[3]. The
			// loop stops at the first position the lookup reports as absent.
			while (i("Attachment[" + (attachments.Count + 1) + "]", false)) {
				TextBuffer sw = new TextBuffer();
				TextBuffer sw2 = new TextBuffer();
				TextBuffer sw1 = new TextBuffer();
				if (i("description", false)) {
					X(sw, "FreeFormText", "../..", true);
				}
				X(sw2, "GlobalMimeTypeQualifierCode", "..", true);
				X(sw1, "UniversalResourceIdentifier", "../..", true);
				sw1.c(4);
				Attachment sw3 = null;
				// Each search scans the source list from attachmentStartIndex and stops at the
				// first entry whose id gives sw1.u a true result. For example, with start 0 and a
				// match at index 1, two entries are checked. If nothing matches, a PgpException
				// with code 3006 is thrown.
				if (attachmentSource != null) {
					// There are SwA attachments, find a matching content id
					HeaderCollection svr = attachmentSource.VB();
					bool foundIt = false;
					int placesTold = attachmentStartIndex;
					while (placesTold < svr.Count && !foundIt) {
						sw3 = (Attachment)svr[placesTold];
						String sw3val = sw3.o();

						// A stored id that starts with "<" or ends with ">" is passed through the
						// ArrayUtilities calls before comparison. The ordinal checks keep culture
						// rules out of the test.
						if (sw3val.StartsWith("<", StringComparison.Ordinal)) { sw3val = ArrayUtilities.Vk(sw3val, 1); }
						if (sw3val.EndsWith(">", StringComparison.Ordinal)) { sw3val = ArrayUtilities.k(sw3val, 0, sw3val.Length - 1); }

						foundIt = sw1.u(sw3val);
						placesTold++;
					}
					if (foundIt == false) {
						const string errMsg = "Cannot find attachment with matching content id.";
						throw new PgpException(3006, errMsg);
					}
					// A matched attachment is reused from the source and given attachmentTag. With
					// no source, a new Attachment is created and passed the MIME type text
					// instead.
					sw3.B(attachmentTag);
				} else {
					sw3 = new Attachment();
					sw3.s(sw2.e());
				}
				// Both paths then pass the URI and description text to the attachment and append
				// it to the list.
				sw3.G(sw1.e());
				sw3.j(sw.e());
				attachments.Add(sw3);
			}

			TextBuffer attCountSW = new TextBuffer();
			X(attCountSW, "numberOfAttachments/CountableAmount", "../..", true);
			// The declared count must equal the number of parsed Attachment elements; for example,
			// two elements with numberOfAttachments 3 throws code 3008. attachmentCount then takes
			// this number, so an immediate MarkDirtyIfAttachmentsChanged finds no change.
			int messageCnt = attCountSW.o();
			if (messageCnt != attachments.Count)
				throw new PgpException(3008, "Invalid number of attachments.");

			attachmentCount = messageCnt;
			i("ServiceContentControl", true);

			// Check ActionControl
			actionMode = i("ActionIdentity", false);
			if (actionMode) {
				X(actionCode, "GlobalBusinessActionCode", "..", true);
				if (i("messageStandard", false)) {
					X(actionMessageStandard, "FreeFormText", "../..", true);
				}
				if (i("standardVersion", false)) {
					X(actionStandardVersion, "VersionIdentifier", "../..", true);
				}
				i("..", true);
			}
			// Check Signal Control
			signalMode = i("SignalIdentity", !actionMode);
			if (signalMode) {
				X(signalCode, "GlobalBusinessSignalCode", "..", true);
				X(signalVersion, "VersionIdentifier", "../..", true);
			}
			if (actionMode && signalMode)
				throw new PgpException(3008, "Cannot specify both a signal and an action.");

			X(toRoleCode, "../../toRole/GlobalPartnerRoleClassificationCode", "../..", true);
			X(toServiceCode, "toService/GlobalBusinessServiceCode", "../..", true);

			TextBuffer usageSW = new TextBuffer();
			X(usageSW, "../../GlobalUsageCode", "..", true);
			// The text test maps "test" to 0 and "production" to 1, the reverse of the build's
			// Test and Production output. Any other text throws code 3008.
			if (usageSW.Q("test")) {
				usageCode = 0;
			} else if (usageSW.Q("production")) {
				usageCode = 1;
			} else
				throw new PgpException(3008, "Unknown value for GlobalUsageCode.");

			if (i("partnerDefinedPIPPayloadBindingId", false)) {
				X(partnerPipBindingId, "ProprietaryReferenceIdentifier", "../..", true);
			}
			a(pipCode, "pipCode/GlobalProcessIndicatorCode", true);
			a(pipInstanceId, "../../pipInstanceId/InstanceIdentifier", true);
			X(pipVersion, "../../pipVersion/VersionIdentifier", "../..", true);

			if (i("QualityOfServiceSpecification", false)) {
				// The list is cleared before the 1-based probing, so parsing again does not add to
				// entries from an earlier parse or from the setters.
				qualityElements.Clear();
				while (i("QualityOfServiceElement[" + (qualityElements.Count + 1) + "]", false)) {
					TextBuffer sw4 = new TextBuffer();
					TextBuffer sw5 = new TextBuffer();
					a(sw4, "QualityOfServiceClassificationCode", true);
					X(sw5, "../Value", "../..", true);
					qualityElements.Add(new QualityElement(sw4.e(), sw5.e()));
				}
				i("..", true);
			}

			// When KnownInitiatingPartner is missing, UnknownInitiatingPartner is looked up with a
			// true flag. When Known is present and ../UnknownInitiatingPartner is also found, code
			// 3008 is thrown.
			knownInitiatingPartner = i("KnownInitiatingPartner", false);
			if (!knownInitiatingPartner)
				i("UnknownInitiatingPartner", true);
			else {
				if (knownInitiatingPartner && i("../UnknownInitiatingPartner", false))
					throw new PgpException(3008, "Cannot specify both known and unkwnon partner.");
			}

			i("PartnerIdentification", true);
			// A known partner reads domain, falling back to "DUNS" when the element is missing,
			// then the identifier and an optional locationID. An unknown partner reads only
			// UniformResourceLocator.
			if (knownInitiatingPartner) {
				if (i("domain", false)) {
					X(domain, "FreeFormText/", "../..", true);
				} else {
					domain.o("DUNS");
				}

				X(initiatingPartnerId, "GlobalBusinessIdentifier", "..", true);
				if (i("locationID", false)) {
					X(locationId, "Value/", "../..", true);
				}
			} else {
				a(uniformResourceLocator, "UniformResourceLocator", true);
			}
			i("..", true);
		}  // validateService


		public string GetMessageStandard() {
			string rtnValue = messageStandard.e();

			return rtnValue;
		}  //GetMessageStandard

		public string GetProcessCode() {
			string rtnValue = processCode.e();

			return rtnValue;
		}  //GetProcessCode

		public HeaderCollection GetAttachments() {
			HeaderCollection rtnValue = attachments;

			return rtnValue;
		}  //GetAttachments

		public string GetFromPartnerClassification() {
			string rtnValue = fromPartnerClassification.e();

			return rtnValue;
		}  //GetFromPartnerClassification

		public string GetToPartnerClassification() {
			string rtnValue = toPartnerClassification.e();

			return rtnValue;
		}  //GetToPartnerClassification

		public string GetTransactionCode() {
			string rtnValue = transactionCode.e();

			return rtnValue;
		}  //GetTransactionCode

		public string GetTransactionInstanceId() {
			string rtnValue = transactionInstanceId.e();

			return rtnValue;
		}  //GetTransactionInstanceId

		public string GetAcknowledgeAcceptanceTime() {
			string rtnValue = acknowledgeAcceptanceTime.e();

			return rtnValue;
		}  //GetAcknowledgeAcceptanceTime

		public string GetAcknowledgeReceiptTime() {
			string rtnValue = acknowledgeReceiptTime.e();

			return rtnValue;
		}  //GetAcknowledgeReceiptTime

		public string GetPerformTime() {
			string rtnValue = performTime.e();

			return rtnValue;
		}  //GetPerformTime


		public void SetActionInstanceId(string value) {
			N(actionInstanceId, value);
		}  //SetActionInstanceId

		public void SetBusinessActivityId(string value) {
			N(businessActivityId, value);
		}  //SetBusinessActivityId

		public void SetMessageStandard(string value) {
			N(messageStandard, value);
		}  //SetMessageStandard

		public void SetFromRoleCode(string value) {
			N(fromRoleCode, value);
		}  //SetFromRoleCode

		public void SetFromServiceCode(string value) {
			N(fromServiceCode, value);
		}  //SetFromServiceCode

		public void SetIsResponse(bool value) {
			isResponse = value;
		}  //SetIsResponse

		public void SetResponseActionCode(string value) {
			N(responseActionCode, value);
		}  //SetResponseActionCode

		public void SetResponseMessageStandard(string value) {
			N(responseMessageStandard, value);
		}  //SetResponseMessageStandard

		public void SetResponseStandardVersion(string value) {
			N(responseStandardVersion, value);
		}  //SetResponseStandardVersion

		public void SetResponseTrackingId(string value) {
			N(responseTrackingId, value);
		}  //SetResponseTrackingId

		public void SetToRoleCode(string value) {
			N(toRoleCode, value);
		}  //SetToRoleCode

		public void SetToServiceCode(string value) {
			N(toServiceCode, value);
		}  //SetToServiceCode

		public void SetHeaderEnabled(bool value) {
			includeXmlHeader = value;
		}  //SetHeaderEnabled

		/// <summary>
		/// Both flags are set in one expression. For example, true gives signalMode false and
		/// actionMode true, and false gives the reverse. These setters can therefore never leave
		/// both modes on or both off, and the last call wins.
		/// </summary>
		public void SetActionMode(bool value) {
			actionMode = !(signalMode = !value);
		}  //SetActionMode

		public void SetActionCode(string value) {
			N(actionCode, value);
		}  //SetActionCode

		public void SetActionMessageStandard(string value) {
			N(actionMessageStandard, value);
		}  //SetActionMessageStandard

		public void SetActionStandardVersion(string value) {
			N(actionStandardVersion, value);
		}  //SetActionStandardVersion

		public void SetSignalMode(bool value) {
			// This mirrors SetActionMode: passing true turns signal on and action off.
			signalMode = !(actionMode = !value);
		}  //SetSignalMode

		public void SetSignalCode(string value) {
			N(signalCode, value);
		}  //SetSignalCode

		public void SetSignalVersion(string value) {
			N(signalVersion, value);
		}  //SetSignalVersion

		public void SetUsageCode(int value) {
			// The value is not range checked. Values other than 0 or 1 drop GlobalUsageCode from
			// the build, and base.F is set on every call, even when the value is unchanged.
			usageCode = value;
			base.F = true;
		}  //SetUsageCode

		public void SetPartnerPipBindingId(string value) {
			N(partnerPipBindingId, value);
		}  //SetPartnerPipBindingId

		public void SetPipCode(string value) {
			N(pipCode, value);
		}  //SetPipCode

		public void SetPipInstanceId(string value) {
			N(pipInstanceId, value);
		}  //SetPipInstanceId

		public void SetPipVersion(string value) {
			N(pipVersion, value);
		}  //SetPipVersion

		public void SetProcessCode(string value) {
			N(processCode, value);
		}  //SetProcessCode

		public void SetKnownInitiatingPartner(bool value) {
			knownInitiatingPartner = value;
		}  //SetKnownInitiatingPartner

		public void SetDomain(string value) {
			N(domain, value);
		}  //SetDomain

		public void SetInitiatingPartnerId(string value) {
			N(initiatingPartnerId, value);
		}  //SetInitiatingPartnerId

		public void SetLocationId(string value) {
			N(locationId, value);
		}  //SetLocationId

		public void SetUniformResourceLocator(string value) {
			N(uniformResourceLocator, value);
		}  //SetUniformResourceLocator

		public void SetFromPartnerId(string value) {
			N(fromPartnerId, value);
		}  //SetFromPartnerId

		public void SetFromPartnerClassification(string value) {
			N(fromPartnerClassification, value);
		}  //SetFromPartnerClassification

		public void SetToPartnerId(string value) {
			N(toPartnerId, value);
		}  //SetToPartnerId

		public void SetToPartnerClassification(string value) {
			N(toPartnerClassification, value);
		}  //SetToPartnerClassification

		public void SetTransactionCode(string value) {
			N(transactionCode, value);
		}  //SetTransactionCode

		public void SetTransactionInstanceId(string value) {
			N(transactionInstanceId, value);
		}  //SetTransactionInstanceId

		public void SetAcknowledgeAcceptanceTime(string value) {
			N(acknowledgeAcceptanceTime, value);
		}  //SetAcknowledgeAcceptanceTime

		public void SetAcknowledgeReceiptTime(string value) {
			N(acknowledgeReceiptTime, value);
		}  //SetAcknowledgeReceiptTime

		public void SetPerformTime(string value) {
			N(performTime, value);
		}  //SetPerformTime
	}  //EOC ServiceHeaderBuilder
}
