/*
 * Holds the fields of a service header and either turns them into XML or fills them from a parsed
 * header. BuildHeaderXml writes an ActivityControl layout or a ProcessIdentity layout depending on
 * whether base.M() is 1 or 0, and ReadHeader uses the same test to pick the matching reader.
 * Reading and writing share the same fields, plus attachmentCount, which both set so
 * UpdateAttachmentState can tell when the attachment list changed afterwards. The constructor
 * calls Reset, so defaults such as the DUNS partner domain, action mode and a known initiating
 * partner are in place before any setter runs. The setters keep action and signal modes mutually
 * exclusive, and reading a header that has both throws.
 */
using System;
using System.Data;
#pragma warning disable 0618
#pragma warning disable 0168
namespace ConnectionProperties
{
   internal sealed class ServiceHeaderMessage : ServiceBase
    {
       private ByteBuffer2 actionInstanceId = new ByteBuffer2();
        private ByteBuffer2 activityIdentifier = new ByteBuffer2();
        private ByteBuffer2 messageStandard = new ByteBuffer2();
        private ByteBuffer2 fromRoleCode = new ByteBuffer2();
        private ByteBuffer2 fromServiceCode = new ByteBuffer2();
        private bool isResponse = false;
        private ByteBuffer2 responseActionCode = new ByteBuffer2();
        private ByteBuffer2 responseMessageStandard = new ByteBuffer2();
        private ByteBuffer2 responseVersion = new ByteBuffer2();
        private ByteBuffer2 responseInstanceId = new ByteBuffer2();
        private ByteBuffer2 toRoleCode = new ByteBuffer2();
        private ByteBuffer2 toServiceCode = new ByteBuffer2();
        private ObjectList attachments = new ObjectList();
        /// <summary>
        /// Number of attachments as of the last ActivityControl build or ReadActivityControl;
        /// UpdateAttachmentState compares it with attachments.Count.
        /// </summary>
        private int attachmentCount = 0;
        /// <summary>
        /// isAction and isSignal are set together by SetActionMode and SetSignalMode, so exactly
        /// one is true; the Read methods assign them from what they find and throw when both end up
        /// true.
        /// </summary>
        private bool isAction = false;
        private ByteBuffer2 actionCode = new ByteBuffer2();
        private ByteBuffer2 actionMessageStandard = new ByteBuffer2();
        private ByteBuffer2 actionVersion = new ByteBuffer2();
        private bool isSignal = false;
        private ByteBuffer2 signalCode = new ByteBuffer2();
        private ByteBuffer2 signalVersion = new ByteBuffer2();
        /// <summary>
        /// 0 writes GlobalUsageCode Test and 1 writes Production; any other value writes no
        /// GlobalUsageCode element.
        /// </summary>
        private int usageMode = 0;
        private ByteBuffer2 payloadBindingId = new ByteBuffer2();
        private ByteBuffer2 pipCode = new ByteBuffer2();
        private ByteBuffer2 pipInstanceId = new ByteBuffer2();
        private ByteBuffer2 pipVersion = new ByteBuffer2();
        private ByteBuffer2 processCode = new ByteBuffer2();
        private ObjectList qualityOfService = new ObjectList();
        private ByteBuffer2 partnerDomain = new ByteBuffer2();
        private ByteBuffer2 initiatingPartnerId = new ByteBuffer2();
        private ByteBuffer2 locationId = new ByteBuffer2();
        /// <summary>
        /// Chooses between the KnownInitiatingPartner and UnknownInitiatingPartner wrappers; only
        /// the unknown form writes a UniformResourceLocator.
        /// </summary>
        private bool knownInitiatingPartner = true;
        /// <summary>
        /// When set, ReadActivityControl takes attachments from the parts list returned by fw() and
        /// matches them by content id, instead of creating new MimeAttachment objects.
        /// </summary>
        private SignedMimePart signedPart = null;
        /// <summary>
        /// First index searched in that parts list, so parts before it are never matched to an
        /// Attachment element.
        /// </summary>
        private int firstPartIndex = 0;
        private string outputDirectory = "";
        /// <summary>
        /// When false, BuildHeaderXml omits both the XML declaration and the DOCTYPE line.
        /// </summary>
        private bool includeDeclaration = true;
        private ByteBuffer2 locatorCode = new ByteBuffer2();
        private ByteBuffer2 fromPartnerId = new ByteBuffer2();
        private ByteBuffer2 fromPartnerClassification = new ByteBuffer2();
        private ByteBuffer2 toPartnerId = new ByteBuffer2();
        private ByteBuffer2 toPartnerClassification = new ByteBuffer2();
        private ByteBuffer2 transactionCode = new ByteBuffer2();
        private ByteBuffer2 transactionInstanceId = new ByteBuffer2();
        private ByteBuffer2 acknowledgeAcceptanceTime = new ByteBuffer2();
        private ByteBuffer2 acknowledgeReceiptTime = new ByteBuffer2();
        private ByteBuffer2 performTime = new ByteBuffer2();
       public ServiceHeaderMessage(object owner) : 
           base(owner, "Service")
       {
           Reset();
       }

       /// <summary>
       /// Restores defaults through the public setters: empty strings, non-response, usage mode 0,
       /// the DUNS domain and a known initiating partner, with both lists cleared. It does not
       /// touch messageStandard, the three performance times, includeDeclaration, outputDirectory,
       /// signedPart, firstPartIndex or attachmentCount.
       /// </summary>
       protected internal void Reset()
       {
           try
           {
               SetActivityIdentifier("");
               this.SetFromRoleCode("");
               SetFromServiceCode("");
               SetIsResponse(false);
               SetResponseActionCode("");
               this.SetResponseMessageStandard("");
               SetResponseVersion("");
               SetResponseInstanceId("");
               SetToRoleCode("");
               this.SetToServiceCode("");
               attachments.Clear();
               // SetActionMode(false) followed by SetSignalMode(false) ends with isAction true and
               // isSignal false, because the second call sets isAction to !false and isSignal to
               // !isAction.
               SetActionMode(false);
               SetActionCode("");
               SetActionMessageStandard("");
               SetActionVersion("");
               SetSignalMode(false);
               SetSignalCode("");
               SetSignalVersion("");
               SetProcessCode("");
               SetUsageMode(0);
               SetPayloadBindingId("");
               SetPipCode("");
               SetPipInstanceId("");
               SetPipVersion("");
               qualityOfService.Clear();
               SetPartnerDomain("DUNS");
               SetInitiatingPartnerId("");
               SetLocationId("");
               SetLocatorCode("");
               SetKnownInitiatingPartner(true);
               this.SetActionInstanceId("");
               SetFromPartnerId("");
               SetFromPartnerClassification("");
               SetToPartnerId("");
               SetToPartnerClassification("");
               SetTransactionInstanceId("");
               SetTransactionCode("");
           }
           catch(PgpException ex)
           {
           }
           finally
           {
               // A PgpException from a setter stops the remaining setters and is caught without
               // rethrowing; this call runs in either case.
               base.YfI();
           }
       }

       protected internal override void UpdateAttachmentState()
       {
           // Example: a header built with two attachments stores attachmentCount 2; adding a third
           // makes Count 3, so ivs is set to true. Equal counts leave ivs unchanged and never
           // clear it.
           bool unchanged = attachments.Count == attachmentCount;
           if(!unchanged)
           {
               ivs = true;
           }
       }

       /// <summary>
       /// Produces the full header text: an optional declaration and DOCTYPE, then ServiceHeader at
       /// depth 0 and ProcessControl at depth 1 around the layout body. base.M() 1 names the
       /// ServiceHeader_MS DTD and writes ActivityControl, and 0 names the PartMessageGuideline DTD
       /// and writes ProcessIdentity. Any other value gets the declaration with no DOCTYPE and an
       /// empty ProcessControl.
       /// </summary>
       protected internal override string BuildHeaderXml()
       {
           ByteBuffer2 xml = new ByteBuffer2();
           string result;
           bool skip = !includeDeclaration;
           if(!skip)
           {
               xml.j("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
               skip = !(base.M() == 1);
               if(!skip)
               {
                   xml.j("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n");
               }
               else
               {
                   skip = !(base.M() == 0);
                   if(!skip)
                   {
                       xml.j("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
                   }
               }
           }
           // Each four-argument call with true pairs with a later three-argument call that has the
           // same name and depth, in reverse order around the body; keep these pairs matched when
           // adding elements.
           this.c(xml, "ServiceHeader", 0, true);
           this.c(xml, "ProcessControl", 1, true);
           skip = !(base.M() == 1);
           if(!skip)
           {
               this.WriteActivityControl(xml);
           }
           else
           {
               skip = !(base.M() == 0);
               if(!skip)
               {
                   this.WriteProcessIdentity(xml);
               }
           }
           this.c(xml, "ProcessControl", 1);
           this.c(xml, "ServiceHeader", 0);
           result = xml.a();
           return result;
       }

       /// <summary>
       /// Writes the ProcessIdentity layout while level tracks depth: each call with level++ passes
       /// the current depth and then deepens, and each level = level - 1 call passes the reduced
       /// depth. For example, ProcessIdentity is passed 2, its children get 3, and its closing call
       /// gets 2 again, so level is back to 2 before ServiceRoute.
       /// </summary>
       private void WriteProcessIdentity(ByteBuffer2 xml)
       {
           int level = 2;
           this.c(xml, "ProcessIdentity", level++, true);
           this.j(xml, "GlobalProcessCode", processCode, level);
           this.j(xml, "GlobalProcessIndicatorCode", pipCode, level);
           this.F(xml, "initiatingPartner", "GlobalBusinessIdentifier", initiatingPartnerId, level);
           this.j(xml, "InstanceIdentifier", pipInstanceId, level);
           this.j(xml, "VersionIdentifier", pipVersion, level);
           this.c(xml, "ProcessIdentity", level = level - 1);
           this.c(xml, "ServiceRoute", level++, true);
           this.c(xml, "fromService", level++, true);
           this.F(xml, "BusinessServiceDescription", "GlobalBusinessServiceCode", this.fromServiceCode, level);
           this.c(xml, "fromService", level = level - 1);
           this.c(xml, "toService", level++, true);
           this.F(xml, "BusinessServiceDescription", "GlobalBusinessServiceCode", this.toServiceCode, level);
           this.c(xml, "toService", level = level - 1);
           this.c(xml, "ServiceRoute", level = level - 1);
           this.c(xml, "TransactionControl", level++, true);
           // AttemptCount is always written as the literal 1; no field supplies it.
           this.Q(xml, "AttemptCount", "1", level);
           this.c(xml, "PartnerRoleRoute", level++, true);
           this.c(xml, "fromRole", level++, true);
           this.F(xml, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", fromRoleCode, level);
           this.c(xml, "fromRole", level = level - 1);
           this.c(xml, "toRole", level++, true);
           this.F(xml, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", toRoleCode, level);
           this.c(xml, "toRole", level = level - 1);
           this.c(xml, "PartnerRoleRoute", level = level - 1);
           this.c(xml, "TransactionIdentity", level++, true);
           this.j(xml, "GlobalTransactionCode", transactionCode, level);
           this.j(xml, "InstanceIdentifier", transactionInstanceId, level);
           this.c(xml, "TransactionIdentity", level = level - 1);
           // Action mode wraps the action fields in ActionControl and adds
           // GlobalDocumentFunctionCode based on isResponse. Signal mode only starts SignalControl
           // here; its SignalIdentity is written near the end, just before SignalControl's closing
           // call.
           bool skip = !isAction;
           if(!skip)
           {
               this.c(xml, "ActionControl", level++, true);
               this.c(xml, "ActionIdentity", level++, true);
               this.j(xml, "GlobalBusinessActionCode", actionCode, level);
               this.j(xml, "InstanceIdentifier", this.actionInstanceId, level);
               // VersionIdentifier is optional: it is written only when actionVersion's E() is
               // above zero, the same test used for the other optional fields below.
               skip = this.actionVersion.E() <= 0;
               if(!skip)
               {
                   this.j(xml, "VersionIdentifier", this.actionVersion, level);
               }
               this.c(xml, "ActionIdentity", level = level - 1);
               this.Q(xml, "GlobalDocumentFunctionCode", isResponse ? "Response" : "Request", level);
           }
           else
           {
               skip = !isSignal;
               if(!skip)
               {
                   this.c(xml, "SignalControl", level++, true);
               }
           }
           // inResponseTo is written inside whichever control element was started, at the depth
           // reached after ActionControl or SignalControl.
           skip = !isResponse;
           if(!skip)
           {
               this.c(xml, "inResponseTo", level++, true);
               this.c(xml, "ActionIdentity", level++, true);
               this.j(xml, "GlobalBusinessActionCode", this.responseActionCode, level);
               this.j(xml, "InstanceIdentifier", responseInstanceId, level);
               skip = responseVersion.E() <= 0;
               if(!skip)
               {
                   this.j(xml, "VersionIdentifier", responseVersion, level);
               }
               this.c(xml, "ActionIdentity", level = level - 1);
               this.c(xml, "inResponseTo", level = level - 1);
           }
           // In signal mode actionInstanceId is written as a bare InstanceIdentifier at this
           // depth, because the signal branch has no ActionIdentity to hold it.
           skip = !isSignal;
           if(!skip)
           {
               this.j(xml, "InstanceIdentifier", this.actionInstanceId, level);
           }
           this.c(xml, "PartnerRoute", level++, true);
           this.c(xml, "fromPartner", level++, true);
           this.c(xml, "PartnerDescription", level++, true);
           this.F(xml, "BusinessDescription", "GlobalBusinessIdentifier", fromPartnerId, level);
           this.j(xml, "GlobalPartnerClassificationCode", fromPartnerClassification, level);
           this.c(xml, "PartnerDescription", level = level - 1);
           this.c(xml, "fromPartner", level = level - 1);
           this.c(xml, "toPartner", level++, true);
           this.c(xml, "PartnerDescription", level++, true);
           this.F(xml, "BusinessDescription", "GlobalBusinessIdentifier", toPartnerId, level);
           this.j(xml, "GlobalPartnerClassificationCode", toPartnerClassification, level);
           this.c(xml, "PartnerDescription", level = level - 1);
           this.c(xml, "toPartner", level = level - 1);
           this.c(xml, "PartnerRoute", level = level - 1);
           // PerformanceControlRequest appears when at least one of the three time buffers has E()
           // above zero; inside it, each timeTo element is written only when its own time is
           // non-empty.
           skip = acknowledgeAcceptanceTime.E() <= 0 && acknowledgeReceiptTime.E() <= 0 && !(performTime.E() > 0);
           if(!skip)
           {
               this.c(xml, "PerformanceControlRequest", level++, true);
               skip = acknowledgeAcceptanceTime.E() <= 0;
               if(!skip)
               {
                   this.F(xml, "timeToAcknowledgeAcceptance", "TimeDuration", acknowledgeAcceptanceTime, level);
               }
               skip = acknowledgeReceiptTime.E() <= 0;
               if(!skip)
               {
                   this.F(xml, "timeToAcknowledgeReceipt", "TimeDuration", acknowledgeReceiptTime, level);
               }
               skip = performTime.E() <= 0;
               if(!skip)
               {
                   this.F(xml, "timeToPerform", "TimeDuration", performTime, level);
               }
               this.c(xml, "PerformanceControlRequest", level = level - 1);
           }
           // If neither mode is set, no control element was started above, so nothing is closed
           // here and level is not lowered.
           skip = !isAction;
           if(!skip)
           {
               this.c(xml, "ActionControl", level = level - 1);
           }
           else
           {
               skip = !isSignal;
               if(!skip)
               {
                   this.c(xml, "SignalIdentity", level++, true);
                   this.j(xml, "GlobalBusinessSignalCode", signalCode, level);
                   this.j(xml, "VersionIdentifier", signalVersion, level);
                   this.c(xml, "SignalIdentity", level = level - 1);
                   this.c(xml, "SignalControl", level = level - 1);
               }
           }
           // level is back to 2 here only if every step up above had its matching step down.
           this.c(xml, "TransactionControl", level = level - 1);
       }

       /// <summary>
       /// Writes the ActivityControl layout using fixed depths 2 to 7 rather than a running
       /// counter. First comes MessageControl with the roles, services, optional reply data and the
       /// Manifest of attachments. Then come the usage code, PIP data, quality-of-service elements
       /// and the initiating partner block. It also stores attachments.Count in attachmentCount,
       /// which UpdateAttachmentState later compares against.
       /// </summary>
       private void WriteActivityControl(ByteBuffer2 xml)
       {
           // One scratch buffer is reused for each attachment's file name, payload name and URI,
           // and finally for the attachment count.
           ByteBuffer2 text = new ByteBuffer2();
           this.c(xml, "ActivityControl", 2, true);
           this.j(xml, "BusinessActivityIdentifier", activityIdentifier, 3);
           this.c(xml, "MessageControl", 3, true);
           this.F(xml, "fromRole", "GlobalPartnerRoleClassificationCode", fromRoleCode, 4);
           this.F(xml, "fromService", "GlobalBusinessServiceCode", this.fromServiceCode, 4);
           int index;
           MimeAttachment attachment;
           NameValueHeader element;
           // Reply data is written under inReplyTo only in response mode; its message standard and
           // version are each optional and skipped when their E() is not above zero.
           bool skip = !isResponse;
           if(!skip)
           {
               this.c(xml, "inReplyTo", 4, true);
               this.c(xml, "ActionControl", 5, true);
               this.c(xml, "ActionIdentity", 6, true);
               this.j(xml, "GlobalBusinessActionCode", this.responseActionCode, 7);
               skip = responseMessageStandard.E() <= 0;
               if(!skip)
               {
                   // messageStandard's text is passed along with this FreeFormText element and
                   // with every other FreeFormText element below.
                   this.c(xml, "messageStandard", "FreeFormText", messageStandard.a(), responseMessageStandard, 7);
               }
               skip = responseVersion.E() <= 0;
               if(!skip)
               {
                   this.F(xml, "standardVersion", "VersionIdentifier", responseVersion, 7);
               }
               this.c(xml, "ActionIdentity", 6);
               this.F(xml, "messageTrackingID", "InstanceIdentifier", responseInstanceId, 6);
               this.c(xml, "ActionControl", 5);
               this.c(xml, "inReplyTo", 4);
           }
           this.c(xml, "Manifest", 4, true);
           // Each attachment yields an Attachment element containing an optional description from
           // its file name, its payload name as the MIME type code, and a URI built from its
           // content disposition.
           for(index = 0; index < attachments.Count; index++)
           {
               attachment = (MimeAttachment)attachments[index];
               this.c(xml, "Attachment", 5, true);
               text.O(attachment.GetFileName());
               skip = text.E() <= 0;
               if(!skip)
               {
                   this.c(xml, "description", "FreeFormText", messageStandard.a(), text, 6);
               }
               text.O(attachment.GetPayloadName());
               this.j(xml, "GlobalMimeTypeQualifierCode", text, 6);
               text.O(attachment.GetContentDisposition());
               // When Dj("cid:") is false, the buffer is rebuilt as the literal "cid:" followed by
               // the content disposition; when it is true, the text is written as it stands.
               skip = text.Dj("cid:");
               if(!skip)
               {
                   text.O("cid:");
                   text.j(attachment.GetContentDisposition());
               }
               this.j(xml, "UniversalResourceIdentifier", text, 6);
               this.c(xml, "Attachment", 5);
           }
           // Stored here, so UpdateAttachmentState sees no change until the list size differs; the
           // same count is then written as numberOfAttachments.
           this.attachmentCount = attachments.Count;
           text.O("");
           text.a(this.attachmentCount);
           this.F(xml, "numberOfAttachments", "CountableAmount", text, 5);
           this.c(xml, "ServiceContentControl", 5, true);
           // ServiceContentControl carries ActionIdentity in action mode or SignalIdentity in
           // signal mode; with neither set, it is written empty.
           skip = !isAction;
           if(!skip)
           {
               this.c(xml, "ActionIdentity", 6, true);
               this.j(xml, "GlobalBusinessActionCode", actionCode, 7);
               skip = actionMessageStandard.E() <= 0;
               if(!skip)
               {
                   this.c(xml, "messageStandard", "FreeFormText", messageStandard.a(), actionMessageStandard, 7);
               }
               skip = this.actionVersion.E() <= 0;
               if(!skip)
               {
                   this.F(xml, "standardVersion", "VersionIdentifier", this.actionVersion, 7);
               }
               this.c(xml, "ActionIdentity", 6);
           }
           else
           {
               skip = !isSignal;
               if(!skip)
               {
                   this.c(xml, "SignalIdentity", 6, true);
                   this.j(xml, "GlobalBusinessSignalCode", signalCode, 7);
                   this.j(xml, "VersionIdentifier", signalVersion, 7);
                   this.c(xml, "SignalIdentity", 6);
               }
           }
           this.c(xml, "ServiceContentControl", 5);
           this.c(xml, "Manifest", 4);
           this.F(xml, "toRole", "GlobalPartnerRoleClassificationCode", toRoleCode, 4);
           this.F(xml, "toService", "GlobalBusinessServiceCode", this.toServiceCode, 4);
           this.c(xml, "MessageControl", 3);
           this.c(xml, "ActivityControl", 2);
           switch(this.usageMode)
           {
             case 0:
               this.Q(xml, "GlobalUsageCode", "Test", 2);
               break;
             case 1:
               this.Q(xml, "GlobalUsageCode", "Production", 2);
               break;
           }
           skip = this.payloadBindingId.E() <= 0;
           if(!skip)
           {
               this.F(xml, "partnerDefinedPIPPayloadBindingId", "ProprietaryReferenceIdentifier", this.payloadBindingId, 2);
           }
           this.F(xml, "pipCode", "GlobalProcessIndicatorCode", pipCode, 2);
           this.F(xml, "pipInstanceId", "InstanceIdentifier", pipInstanceId, 2);
           this.F(xml, "pipVersion", "VersionIdentifier", pipVersion, 2);
           // QualityOfServiceSpecification is written only when the list has at least one
           // NameValueHeader; each element's name becomes the classification code and its value
           // the Value element.
           skip = qualityOfService.Count <= 0;
           if(!skip)
           {
               this.c(xml, "QualityOfServiceSpecification", 2, true);
               for(index = 0; index < qualityOfService.Count; index++)
               {
                   element = (NameValueHeader)qualityOfService[index];
                   this.c(xml, "QualityOfServiceElement", 3, true);
                   this.Q(xml, "QualityOfServiceClassificationCode", element.GetName(), 4);
                   this.Q(xml, "Value", element.GetValue(), 4);
                   this.c(xml, "QualityOfServiceElement", 3);
               }
               this.c(xml, "QualityOfServiceSpecification", 2);
           }
           // The same ternary picks the element name for both calls, so the wrapper always pairs
           // up; only the unknown form adds the UniformResourceLocator after the identifier.
           this.c(xml, this.knownInitiatingPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2, true);
           this.c(xml, "PartnerIdentification", 3, true);
           // Reset sets the domain to DUNS, so it is written unless a caller set it empty.
           skip = this.partnerDomain.E() <= 0;
           if(!skip)
           {
               this.c(xml, "domain", "FreeFormText", messageStandard.a(), this.partnerDomain, 4);
           }
           this.j(xml, "GlobalBusinessIdentifier", initiatingPartnerId, 4);
           skip = locationId.E() <= 0;
           if(!skip)
           {
               this.F(xml, "locationID", "Value", locationId, 4);
           }
           skip = this.knownInitiatingPartner;
           if(!skip)
           {
               this.j(xml, "UniformResourceLocator", locatorCode, 4);
           }
           this.c(xml, "PartnerIdentification", 3);
           this.c(xml, this.knownInitiatingPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2);
       }

       /// <summary>
       /// Uses the same base.M() test as BuildHeaderXml: 1 reads ActivityControl, 0 reads
       /// ProcessIdentity, and any other value leaves every field as it is.
       /// </summary>
       protected internal override void ReadHeader()
       {
           bool skip = !(base.M() == 1);
           if(!skip)
           {
               ReadActivityControl();
           }
           else
           {
               skip = !(base.M() == 0);
               if(!skip)
               {
                   this.ReadProcessIdentity();
               }
           }
       }

       /// <summary>
       /// Reads the ProcessIdentity layout into the same fields WriteProcessIdentity uses. Every x
       /// call here whose path has no ".." passes one ".." per path segment as its third argument;
       /// for example, "initiatingPartner/GlobalBusinessIdentifier" goes with "../..". Keep that
       /// pairing when adding reads.
       /// </summary>
       private void ReadProcessIdentity()
       {
           this.K("/ServiceHeader/ProcessControl/ProcessIdentity", true);
           this.x(processCode, "GlobalProcessCode", "..", true);
           this.x(pipCode, "GlobalProcessIndicatorCode", "..", true);
           this.x(pipInstanceId, "InstanceIdentifier", "..", true);
           this.x(pipVersion, "VersionIdentifier", "..", true);
           this.x(initiatingPartnerId, "initiatingPartner/GlobalBusinessIdentifier", "../..", true);
           this.K("../ServiceRoute", true);
           this.x(this.fromServiceCode, "fromService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
           this.x(this.toServiceCode, "toService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
           this.K("../TransactionControl/PartnerRoleRoute", true);
           this.x(fromRoleCode, "fromRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
           this.x(toRoleCode, "toRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
           this.K("../TransactionIdentity", true);
           this.x(transactionCode, "GlobalTransactionCode", "..", true);
           this.x(transactionInstanceId, "InstanceIdentifier", "..", true);
           this.K("..", true);
           bool found;
           // ActionControl is looked up with false as the second argument; the result sets
           // isAction and decides whether the action identity is read.
           this.isAction = found = this.K("ActionControl", false);
           bool skip = !found;
           if(!skip)
           {
               this.K("ActionIdentity", true);
               this.x(actionCode, "GlobalBusinessActionCode", "..", true);
               this.x(this.actionInstanceId, "InstanceIdentifier", "..", true);
               // actionVersion is read only when sm returns true for VersionIdentifier, and it is
               // the one read here that passes false as the last argument.
               skip = !this.sm("VersionIdentifier");
               if(!skip)
               {
                   this.x(this.actionVersion, "VersionIdentifier", "..", false);
               }
               this.K("../..", true);
           }
           // The second argument is !isAction: true when ActionControl was missing and false when
           // it was found.
           this.isSignal = found = this.K("SignalControl", !this.isAction);
           skip = !found;
           if(!skip)
           {
               this.K("SignalIdentity", true);
               this.x(signalCode, "GlobalBusinessSignalCode", "..", true);
               this.x(signalVersion, "VersionIdentifier", "..", true);
               // In the signal case, actionInstanceId comes from the InstanceIdentifier beside
               // SignalIdentity, which is where WriteProcessIdentity puts it for signals.
               this.x(this.actionInstanceId, "../InstanceIdentifier", "..", true);
               this.K("..", true);
           }
           // Finding both an ActionControl and a SignalControl throws PgpException 3008 before
           // PartnerRoute is read.
           skip = !this.isAction || !this.isSignal;
           if(!skip)
           {
               throw new PgpException(3008, "Cannot specify both a signal and an action.");
           }
           skip = !this.isAction;
           if(!skip)
           {
               this.K("ActionControl", true);
           }
           else
           {
               skip = !this.isSignal;
               if(!skip)
               {
                   this.K("SignalControl", true);
               }
           }
           this.K("PartnerRoute", true);
           this.x(this.fromPartnerId, "fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
           this.x(this.fromPartnerClassification, "fromPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
           this.x(this.toPartnerId, "toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
           this.x(this.toPartnerClassification, "toPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
           // inResponseTo is looked up with isSignal as the second argument, and the result alone
           // sets isResponse; responseVersion is not read in this layout.
           this.isResponse = found = this.K("../inResponseTo/ActionIdentity", this.isSignal);
           skip = !found;
           if(!skip)
           {
               this.x(this.responseActionCode, "GlobalBusinessActionCode", "..", true);
               this.x(this.responseInstanceId, "InstanceIdentifier", "..", true);
           }
       }

       /// <summary>
       /// Fills the fields from the ActivityControl layout and rebuilds the attachment list. Each
       /// Attachment element is either matched to a part of signedPart by content id or turned into
       /// a new MimeAttachment. The method checks the declared numberOfAttachments against the
       /// elements read, rejects both action and signal together, rejects usage codes other than
       /// test or production, and rejects known and unknown partners together. Each failed check
       /// throws PgpException 3006 or 3008.
       /// </summary>
       private void ReadActivityControl()
       {
           this.K("/ServiceHeader/ProcessControl/ActivityControl", true);
           this.x(this.activityIdentifier, "BusinessActivityIdentifier", "..", true);
           this.K("MessageControl", true);
           this.x(this.fromRoleCode, "fromRole/GlobalPartnerRoleClassificationCode", "../..", true);
           this.x(this.fromServiceCode, "fromService/GlobalBusinessServiceCode", "../..", true);
           bool found;
           // Reply data is optional: ActionIdentity, messageStandard and standardVersion are each
           // looked up with false, while messageTrackingID is read whenever
           // inReplyTo/ActionControl was found.
           this.isResponse = found = this.K("inReplyTo/ActionControl", false);
           bool skip = !found;
           if(!skip)
           {
               skip = !this.K("ActionIdentity", false);
               if(!skip)
               {
                   this.x(this.responseActionCode, "GlobalBusinessActionCode", "..", true);
                   skip = !this.K("messageStandard", false);
                   if(!skip)
                   {
                       this.x(this.responseMessageStandard, "FreeFormText", "../..", true);
                   }
                   skip = !this.K("standardVersion", false);
                   if(!skip)
                   {
                       this.x(this.responseVersion, "VersionIdentifier", "../..", true);
                   }
                   this.su("..");
               }
               this.x(this.responseInstanceId, "messageTrackingID/InstanceIdentifier", "../../../..", true);
           }
           this.K("Manifest", true);
           ByteBuffer2 description;
           ByteBuffer2 mimeType;
           ByteBuffer2 uri;
           MimeAttachment attachment;
           ObjectList parts;
           bool matched;
           int partIndex;
           string contentId;
           string message;
           // Attachment elements are numbered from 1, and the index comes from attachments.Count +
           // 1, so the loop expects the list to start empty (Reset clears it) and stops at the
           // first missing number.
           while(this.K("Attachment[" + (this.attachments.Count + 1) + "]", false))
           {
               description = new ByteBuffer2();
               mimeType = new ByteBuffer2();
               uri = new ByteBuffer2();
               skip = !this.K("description", false);
               if(!skip)
               {
                   this.x(description, "FreeFormText", "../..", true);
               }
               this.x(mimeType, "GlobalMimeTypeQualifierCode", "..", true);
               this.x(uri, "UniversalResourceIdentifier", "../..", true);
               uri.g(4);
               attachment = null;
               if(this.signedPart != null)
               {
                   parts = this.signedPart.fw();
                   matched = false;
                   // The search starts at firstPartIndex and stops at the first part for which R
                   // returns true. Because ++partIndex also runs after a match, attachment still
                   // holds the matched part when the loop ends.
                   for(partIndex = this.firstPartIndex; partIndex < parts.Count && !matched; ++partIndex)
                   {
                       attachment = (MimeAttachment)parts[partIndex];
                       contentId = attachment.v();
                       if(contentId.StartsWith("<", StringComparison.Ordinal))
                       {
                           contentId = StringUtil.DB(contentId, 1);
                       }
                       if(contentId.EndsWith(">", StringComparison.Ordinal))
                       {
                           contentId = StringUtil.wt(contentId, 0, contentId.Length - 1);
                       }
                       matched = uri.R(contentId);
                   }
                   // If no remaining part matches, PgpException 3006 is thrown and reading stops;
                   // attachments already added stay in the list.
                   if(!matched)
                   {
                       message = "Cannot find attachment with matching content id.";
                       throw new PgpException(3006, message);
                   }
                   // A matched part receives the output directory, while a newly created
                   // attachment takes the MIME type text as its location instead.
                   attachment.SetOutputDirectory(this.outputDirectory);
               }
               else
               {
                   attachment = new MimeAttachment();
                   attachment.SetLocation(mimeType.a());
               }
               attachment.SetContentDisposition(uri.a());
               attachment.SetFileNameParam(description.a());
               this.attachments.Add(attachment);
           }
           ByteBuffer2 countText = new ByteBuffer2();
           this.x(countText, "numberOfAttachments/CountableAmount", "../..", true);
           int count = countText.x();
           // Example: two Attachment elements with a CountableAmount of 3 throw 3008;
           // attachmentCount is updated only when the counts agree.
           skip = count == this.attachments.Count;
           if(!skip)
           {
               throw new PgpException(3008, "Invalid number of attachments.");
           }
           this.attachmentCount = count;
           this.K("ServiceContentControl", true);
           this.isAction = found = this.K("ActionIdentity", false);
           skip = !found;
           if(!skip)
           {
               this.x(actionCode, "GlobalBusinessActionCode", "..", true);
               skip = !this.K("messageStandard", false);
               if(!skip)
               {
                   this.x(actionMessageStandard, "FreeFormText", "../..", true);
               }
               skip = !this.K("standardVersion", false);
               if(!skip)
               {
                   this.x(this.actionVersion, "VersionIdentifier", "../..", true);
               }
               this.K("..", true);
           }
           // SignalIdentity is looked up with !isAction as the second argument, the same pattern
           // ReadProcessIdentity uses for SignalControl.
           this.isSignal = found = this.K("SignalIdentity", !this.isAction);
           skip = !found;
           if(!skip)
           {
               this.x(signalCode, "GlobalBusinessSignalCode", "..", true);
               this.x(signalVersion, "VersionIdentifier", "../..", true);
           }
           skip = !this.isAction || !this.isSignal;
           if(!skip)
           {
               throw new PgpException(3008, "Cannot specify both a signal and an action.");
           }
           this.x(this.toRoleCode, "../../toRole/GlobalPartnerRoleClassificationCode", "../..", true);
           this.x(this.toServiceCode, "toService/GlobalBusinessServiceCode", "../..", true);
           ByteBuffer2 usageCode = new ByteBuffer2();
           this.x(usageCode, "../../GlobalUsageCode", "..", true);
           // H("test") selects mode 0 and H("production") selects mode 1; when neither is true,
           // PgpException 3008 is thrown.
           skip = !usageCode.H("test");
           if(!skip)
           {
               this.usageMode = 0;
           }
           else
           {
               skip = !usageCode.H("production");
               if(!skip)
               {
                   this.usageMode = 1;
               }
               else
               {
                   throw new PgpException(3008, "Unknown value for GlobalUsageCode.");
               }
           }
           skip = !this.K("partnerDefinedPIPPayloadBindingId", false);
           if(!skip)
           {
               this.x(this.payloadBindingId, "ProprietaryReferenceIdentifier", "../..", true);
           }
           this.w(pipCode, "pipCode/GlobalProcessIndicatorCode", true);
           this.w(pipInstanceId, "../../pipInstanceId/InstanceIdentifier", true);
           this.x(pipVersion, "../../pipVersion/VersionIdentifier", "../..", true);
           skip = !this.K("QualityOfServiceSpecification", false);
           if(!skip)
           {
               // XPath-style indexes start at 1, so the next element read is always
               // QualityOfServiceElement[Count + 1] and the loop stops at the first gap.
               this.qualityOfService.Clear();
               while(this.K("QualityOfServiceElement[" + (this.qualityOfService.Count + 1) + "]", false))
               {
                   ByteBuffer2 name = new ByteBuffer2();
                   ByteBuffer2 value = new ByteBuffer2();
                   this.w(name, "QualityOfServiceClassificationCode", true);
                   this.x(value, "../Value", "../..", true);
                   this.qualityOfService.Add(new NameValueHeader(name.a(), value.a()));
               }
               this.K("..", true);
           }
           // KnownInitiatingPartner is tried first. If it is missing, UnknownInitiatingPartner is
           // looked up with true; if it is present, an UnknownInitiatingPartner sibling as well
           // throws 3008.
           this.knownInitiatingPartner = this.K("KnownInitiatingPartner", false);
           skip = this.knownInitiatingPartner;
           if(!skip)
           {
               this.K("UnknownInitiatingPartner", true);
           }
           else
           {
               skip = !this.knownInitiatingPartner || !this.K("../UnknownInitiatingPartner", false);
               if(!skip)
               {
                   throw new PgpException(3008, "Cannot specify both known and unkwnon partner.");
               }
           }
           this.K("PartnerIdentification", true);
           // For a known partner, the domain falls back to DUNS when no domain element exists, and
           // locationID is optional. For an unknown partner only UniformResourceLocator is read,
           // so initiatingPartnerId, partnerDomain and locationId keep their previous values.
           skip = !this.knownInitiatingPartner;
           if(!skip)
           {
               skip = !this.K("domain", false);
               if(!skip)
               {
                   this.x(this.partnerDomain, "FreeFormText/", "../..", true);
               }
               else
               {
                   this.partnerDomain.O("DUNS");
               }
               this.x(this.initiatingPartnerId, "GlobalBusinessIdentifier", "..", true);
               skip = !this.K("locationID", false);
               if(!skip)
               {
                   this.x(locationId, "Value/", "../..", true);
               }
           }
           else
           {
               this.w(locatorCode, "UniformResourceLocator", true);
           }
           this.K("..", true);
       }

       public string GetMessageStandard()
       {
           string result = messageStandard.a();
           return result;
       }

       public string GetProcessCode()
       {
           string result = processCode.a();
           return result;
       }

       /// <summary>
       /// Returns the live list rather than a copy, so adding to it changes what the next build
       /// writes and makes UpdateAttachmentState see a different count.
       /// </summary>
       public ObjectList GetAttachments()
       {
           ObjectList result = attachments;
           return result;
       }

       public string GetFromPartnerClassification()
       {
           string result = fromPartnerClassification.a();
           return result;
       }

       public string GetToPartnerClassification()
       {
           string result = toPartnerClassification.a();
           return result;
       }

       public string GetTransactionCode()
       {
           string result = transactionCode.a();
           return result;
       }

       public string GetTransactionInstanceId()
       {
           string result = transactionInstanceId.a();
           return result;
       }

       public string GetAcknowledgeAcceptanceTime()
       {
           string result = acknowledgeAcceptanceTime.a();
           return result;
       }

       public string GetAcknowledgeReceiptTime()
       {
           string result = acknowledgeReceiptTime.a();
           return result;
       }

       public string GetPerformTime()
       {
           string result = performTime.a();
           return result;
       }

       public void SetActionInstanceId(string value)
       {
           N(actionInstanceId, value);
       }

       public void SetActivityIdentifier(string value)
       {
           N(activityIdentifier, value);
       }

       public void SetMessageStandard(string value)
       {
           N(messageStandard, value);
       }

       public void SetFromRoleCode(string value)
       {
           N(fromRoleCode, value);
       }

       public void SetFromServiceCode(string value)
       {
           N(this.fromServiceCode, value);
       }

       public void SetIsResponse(bool value)
       {
           isResponse = value;
       }

       public void SetResponseActionCode(string value)
       {
           N(responseActionCode, value);
       }

       public void SetResponseMessageStandard(string value)
       {
           N(responseMessageStandard, value);
       }

       public void SetResponseVersion(string value)
       {
           N(responseVersion, value);
       }

       public void SetResponseInstanceId(string value)
       {
           N(responseInstanceId, value);
       }

       public void SetToRoleCode(string value)
       {
           N(toRoleCode, value);
       }

       public void SetToServiceCode(string value)
       {
           N(this.toServiceCode, value);
       }

       public void SetIncludeDeclaration(bool value)
       {
           includeDeclaration = value;
       }

       /// <summary>
       /// Sets both flags in one expression: true gives isAction true and isSignal false, false
       /// gives the reverse, so after this call they are never both true.
       /// </summary>
       public void SetActionMode(bool value)
       {
           isAction = !(isSignal = !value);
       }

       public void SetActionCode(string value)
       {
           N(actionCode, value);
       }

       public void SetActionMessageStandard(string value)
       {
           N(actionMessageStandard, value);
       }

       public void SetActionVersion(string value)
       {
           N(actionVersion, value);
       }

       public void SetSignalMode(bool value)
       {
           // Mirror of SetActionMode: SetSignalMode(true) leaves isSignal true and isAction false.
           isSignal = !(isAction = !value);
       }

       public void SetSignalCode(string value)
       {
           N(signalCode, value);
       }

       public void SetSignalVersion(string value)
       {
           N(signalVersion, value);
       }

       public void SetUsageMode(int value)
       {
           usageMode = value;
           // Unlike the other setters, this one also sets ivs directly; values other than 0 and 1
           // are stored but produce no GlobalUsageCode on write.
           ivs = true;
       }

       public void SetPayloadBindingId(string value)
       {
           N(payloadBindingId, value);
       }

       public void SetPipCode(string value)
       {
           N(pipCode, value);
       }

       public void SetPipInstanceId(string value)
       {
           N(pipInstanceId, value);
       }

       public void SetPipVersion(string value)
       {
           N(pipVersion, value);
       }

       public void SetProcessCode(string value)
       {
           N(processCode, value);
       }

       public void SetKnownInitiatingPartner(bool value)
       {
           knownInitiatingPartner = value;
       }

       public void SetPartnerDomain(string value)
       {
           N(partnerDomain, value);
       }

       public void SetInitiatingPartnerId(string value)
       {
           N(initiatingPartnerId, value);
       }

       public void SetLocationId(string value)
       {
           N(locationId, value);
       }

       public void SetLocatorCode(string value)
       {
           N(locatorCode, value);
       }

       public void SetFromPartnerId(string value)
       {
           N(fromPartnerId, value);
       }

       public void SetFromPartnerClassification(string value)
       {
           N(fromPartnerClassification, value);
       }

       public void SetToPartnerId(string value)
       {
           N(toPartnerId, value);
       }

       public void SetToPartnerClassification(string value)
       {
           N(toPartnerClassification, value);
       }

       public void SetTransactionCode(string value)
       {
           N(transactionCode, value);
       }

       public void SetTransactionInstanceId(string value)
       {
           N(transactionInstanceId, value);
       }

       /// <summary>
       /// The three time setters feed only the PerformanceControlRequest of the ProcessIdentity
       /// layout, and Reset does not clear them.
       /// </summary>
       public void SetAcknowledgeAcceptanceTime(string value)
       {
           N(acknowledgeAcceptanceTime, value);
       }

       public void SetAcknowledgeReceiptTime(string value)
       {
           N(acknowledgeReceiptTime, value);
       }

       public void SetPerformTime(string value)
       {
           N(performTime, value);
       }
   }
}
