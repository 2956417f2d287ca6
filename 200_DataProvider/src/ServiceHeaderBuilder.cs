using System;

namespace DataProvider {

    /// <summary>
    /// Builds and parses the service header of a business message.
    /// </summary>
    internal sealed class ServiceHeaderBuilder: RnifDocumentBase
    {
        private TextBuilder actionInstanceId = new TextBuilder();
        private TextBuilder businessActivityId = new TextBuilder();
        private TextBuilder freeFormText = new TextBuilder();
        private TextBuilder fromRole = new TextBuilder();
        private TextBuilder fromService = new TextBuilder();
        private bool isResponse = false;
        private TextBuilder replyActionCode = new TextBuilder();
        private TextBuilder replyMessageStandard = new TextBuilder();
        private TextBuilder replyVersion = new TextBuilder();
        private TextBuilder trackingId = new TextBuilder();
        private TextBuilder toRole = new TextBuilder();
        private TextBuilder toService = new TextBuilder();
        private ItemList attachments = new ItemList();
        private int attachmentCount = 0;
        private bool hasAction = false;
        private TextBuilder actionCode = new TextBuilder();
        private TextBuilder requestMessageStandard = new TextBuilder();
        private TextBuilder requestVersion = new TextBuilder();
        private bool hasSignal = false;
        private TextBuilder signalCode = new TextBuilder();
        private TextBuilder signalVersion = new TextBuilder();
        private int usageCode = 0;
        private TextBuilder pipPayloadBindingId = new TextBuilder();
        private TextBuilder pipCode = new TextBuilder();
        private TextBuilder pipInstanceId = new TextBuilder();
        private TextBuilder pipVersion = new TextBuilder();
        private TextBuilder globalProcessCode = new TextBuilder();
        private ItemList qualityOfService = new ItemList();
        private TextBuilder partnerDomain = new TextBuilder();
        private TextBuilder initiatingPartnerId = new TextBuilder();
        private TextBuilder locationId = new TextBuilder();
        private bool knownPartner = true;
        private PartFactory partFactory = null;
        private int partIndex = 0;
        private string attachmentDirectory = "";
        private bool includeXmlDeclaration = true;
        private TextBuilder uniformResourceLocator = new TextBuilder();
        private TextBuilder fromPartnerId = new TextBuilder();
        private TextBuilder fromPartnerClassification = new TextBuilder();
        private TextBuilder toPartnerId = new TextBuilder();
        private TextBuilder toPartnerClassification = new TextBuilder();
        private TextBuilder transactionCode = new TextBuilder();
        private TextBuilder transactionInstanceId = new TextBuilder();
        private TextBuilder acknowledgeAcceptanceTime = new TextBuilder();
        private TextBuilder acknowledgeReceiptTime = new TextBuilder();
        private TextBuilder performTime = new TextBuilder();

        /// <summary>
        /// Construct new builder.
        /// </summary>
        /// <param name="parent">Parent message for new builder instance.</param>
        public ServiceHeaderBuilder(object parent): base(parent, @"Service")
        {
            // Every field starts from its reset value, and the base state is reset even if one of
            // the setters throws.
            this.GetPreserveWhitespace();
        }

        /// <summary>
        /// Clears all member values.
        /// </summary>
        protected internal void GetPreserveWhitespace()
        {
            try
            {
                // An ArchiveException from any setter is swallowed, so the fields after the
                // failing setter keep the values they had before.
                try
                {
                    this.SetBusinessActivityId((@""));
                    this.SetFromRole((@""));
                    this.SetFromService((@""));
                    this.SetResponse((false));
                    this.SetActionCode((@""));
                    this.SetMessageStandard((@""));
                    this.SetActionVersion((@""));
                    this.SetTrackingId((@""));
                    this.SetToRole((@""));
                    this.SetToService((@""));
                    this.attachments.Clear();
                    this.SetHasAction((false));
                    this.SetRequestActionCode((@""));
                    this.SetRequestMessageStandard((@""));
                    this.SetRequestVersion((@""));
                    this.SetHasSignal((false));
                    this.SetSignalCode((@""));
                    this.SetSignalVersion((@""));
                    this.SetGlobalProcessCode((@""));
                    this.SetUsageCode((0));
                    this.SetPipPayloadBindingId((@""));
                    this.SetPipCode((@""));
                    this.SetPipInstanceId((@""));
                    this.SetPipVersion((@""));
                    this.qualityOfService.Clear();
                    // The partner domain is the only text field that does not reset to empty; it
                    // defaults to "DUNS", matching the default that readMSV10Body applies when no
                    // domain element is present.
                    this.SetPartnerDomain((@"DUNS"));
                    this.SetInitiatingPartnerId((@""));
                    this.SetLocationId((@""));
                    this.SetUniformResourceLocator((@""));
                    // The initiating partner defaults to known, so BuildDocument writes
                    // KnownInitiatingPartner unless told otherwise.
                    this.SetKnownPartner((true));
                    this.SetActionInstanceId((@""));
                    this.SetFromPartnerId((@""));
                    this.SetFromPartnerClassification((@""));
                    this.SetToPartnerId((@""));
                    this.SetToPartnerClassification((@""));
                    this.SetTransactionInstanceId((@""));
                    this.SetTransactionCode((@""));
                    this.SetFreeFormText((@""));
                    this.SetAcknowledgeAcceptanceTime((@""));
                    this.SetAcknowledgeReceiptTime((@""));
                    this.SetPerformTime((@""));
                }
                catch (ArchiveException)
                {
                }
            }
            finally
            {
                // This runs in the finally block, so the base state is reset even when clearing
                // the fields fails.
                base.ResetState();
            }
        }

        /// <summary>
        /// Marks the content changed when the attachment count differs from the last written one.
        /// </summary>
        protected internal override void OnBeforeWrite()
        {
            // A changed attachment count marks the header as having content, so a header whose
            // only change was an added or removed attachment is still written. addMSV10Body and
            // readMSV10Body bring attachmentCount back in line with the list.
            bool isTrue = (this.attachments.Count != this.attachmentCount);
            if (isTrue)
            {
                base.hasContent = true;
            }
        }

        /// <summary>
        /// Builds the service header document.
        /// </summary>
        /// <returns>The service header text.</returns>
        protected internal override string BuildDocument()
        {
            TextBuilder to = new TextBuilder();
            string temp;
            // The XML declaration and DOCTYPE are written only together. The DOCTYPE is chosen by
            // the header standard: 1 selects the V02.00 DTD and 0 the part message guideline DTD.
            // Any other value writes no DOCTYPE.
            bool Test0 = (this.includeXmlDeclaration);
            if (Test0)
            {
                to.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
                bool Test1 = (base.GetDisableEntityEvent() == 1);
                if (Test1)
                {
                    to.Append("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n");
                }

                else
                {
                    bool Test2 = (base.GetDisableEntityEvent() == 0);
                    if (Test2)
                    {
                        to.Append("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
                    }
                }
            }

            this.WriteStartElement(to, @"ServiceHeader", 0, true);
            this.WriteStartElement(to, @"ProcessControl", 1, true);
            // The same standard value chooses the body layout. Any value other than 0 or 1
            // produces an empty ProcessControl element.
            bool Test3 = (base.GetDisableEntityEvent() == 1);
            if (Test3)
            {
                addMSV10Body(to);
            }

            else
            {
                bool Test4 = (base.GetDisableEntityEvent() == 0);
                if (Test4)
                {
                    addHmshPipBody(to);
                }
            }

            this.WriteEndElement(to, @"ProcessControl", 1);
            this.WriteEndElement(to, @"ServiceHeader", 0);
            temp = to.GetText();
            return temp;
        }

        private void addHmshPipBody(TextBuilder to)
        {
            // rc is the current nesting depth. Each start increments it after use and each end
            // decrements it before use, so every start and end pair is written at the same
            // indentation. For example, ProcessIdentity opens at 2, its children sit at 3, and it
            // closes back at 2.
            int rc = 2;
            this.WriteStartElement(to, @"ProcessIdentity", rc++, true);
            this.WriteChildElement(to, @"GlobalProcessCode", this.globalProcessCode, rc);
            this.WriteChildElement(to, @"GlobalProcessIndicatorCode", this.pipCode, rc);
            this.WriteNestedElement(to, @"initiatingPartner", @"GlobalBusinessIdentifier", this.initiatingPartnerId, rc);
            this.WriteChildElement(to, @"InstanceIdentifier", this.pipInstanceId, rc);
            this.WriteChildElement(to, @"VersionIdentifier", this.pipVersion, rc);
            this.WriteEndElement(to, @"ProcessIdentity", --rc);
            this.WriteStartElement(to, @"ServiceRoute", rc++, true);
            this.WriteStartElement(to, @"fromService", rc++, true);
            this.WriteNestedElement(to, @"BusinessServiceDescription", @"GlobalBusinessServiceCode", this.fromService, rc);
            this.WriteEndElement(to, @"fromService", --rc);
            this.WriteStartElement(to, @"toService", rc++, true);
            this.WriteNestedElement(to, @"BusinessServiceDescription", @"GlobalBusinessServiceCode", this.toService, rc);
            this.WriteEndElement(to, @"toService", --rc);
            this.WriteEndElement(to, @"ServiceRoute", --rc);
            this.WriteStartElement(to, @"TransactionControl", rc++, true);
            this.WriteElement(to, @"AttemptCount", @"1", rc);
            this.WriteStartElement(to, @"PartnerRoleRoute", rc++, true);
            this.WriteStartElement(to, @"fromRole", rc++, true);
            this.WriteNestedElement(to, @"PartnerRoleDescription", @"GlobalPartnerRoleClassificationCode", this.fromRole, rc);
            this.WriteEndElement(to, @"fromRole", --rc);
            this.WriteStartElement(to, @"toRole", rc++, true);
            this.WriteNestedElement(to, @"PartnerRoleDescription", @"GlobalPartnerRoleClassificationCode", this.toRole, rc);
            this.WriteEndElement(to, @"toRole", --rc);
            this.WriteEndElement(to, @"PartnerRoleRoute", --rc);
            this.WriteStartElement(to, @"TransactionIdentity", rc++, true);
            this.WriteChildElement(to, @"GlobalTransactionCode", this.transactionCode, rc);
            this.WriteChildElement(to, @"InstanceIdentifier", this.transactionInstanceId, rc);
            this.WriteEndElement(to, @"TransactionIdentity", --rc);
            // ActionControl or SignalControl stays open across inResponseTo, PartnerRoute and
            // PerformanceControlRequest and is closed near the end. Both the open and the close
            // must test hasAction before hasSignal, or the tags will not match.
            if (this.hasAction)
            {
                this.WriteStartElement(to, @"ActionControl", rc++, true);
                this.WriteStartElement(to, @"ActionIdentity", rc++, true);
                this.WriteChildElement(to, @"GlobalBusinessActionCode", this.actionCode, rc);
                this.WriteChildElement(to, @"InstanceIdentifier", this.actionInstanceId, rc);
                if (this.requestVersion.GetLength() > 0)
                {
                    this.WriteChildElement(to, @"VersionIdentifier", this.requestVersion, rc);
                }
                this.WriteEndElement(to, @"ActionIdentity", --rc);
                this.WriteElement(to, @"GlobalDocumentFunctionCode", this.isResponse ? @"Response" : @"Request", rc);
            }
            else if (this.hasSignal)
            {
                // Only the SignalControl start tag is written here. Its SignalIdentity child is
                // written just before the element is closed further down.
                this.WriteStartElement(to, @"SignalControl", rc++, true);
            }

            if (this.isResponse)
            {
                this.WriteStartElement(to, @"inResponseTo", rc++, true);
                this.WriteStartElement(to, @"ActionIdentity", rc++, true);
                this.WriteChildElement(to, @"GlobalBusinessActionCode", this.replyActionCode, rc);
                this.WriteChildElement(to, @"InstanceIdentifier", this.trackingId, rc);
                if (this.replyVersion.GetLength() > 0)
                {
                    this.WriteChildElement(to, @"VersionIdentifier", this.replyVersion, rc);
                }
                this.WriteEndElement(to, @"ActionIdentity", --rc);
                this.WriteEndElement(to, @"inResponseTo", --rc);
            }

            // A signal reuses actionInstanceId as its own InstanceIdentifier.
            if (this.hasSignal)
            {
                this.WriteChildElement(to, @"InstanceIdentifier", this.actionInstanceId, rc);
            }

            this.WriteStartElement(to, @"PartnerRoute", rc++, true);
            this.WriteStartElement(to, @"fromPartner", rc++, true);
            this.WriteStartElement(to, @"PartnerDescription", rc++, true);
            this.WriteNestedElement(to, @"BusinessDescription", @"GlobalBusinessIdentifier", this.fromPartnerId, rc);
            this.WriteChildElement(to, @"GlobalPartnerClassificationCode", this.fromPartnerClassification, rc);
            this.WriteEndElement(to, @"PartnerDescription", --rc);
            this.WriteEndElement(to, @"fromPartner", --rc);
            this.WriteStartElement(to, @"toPartner", rc++, true);
            this.WriteStartElement(to, @"PartnerDescription", rc++, true);
            this.WriteNestedElement(to, @"BusinessDescription", @"GlobalBusinessIdentifier", this.toPartnerId, rc);
            this.WriteChildElement(to, @"GlobalPartnerClassificationCode", this.toPartnerClassification, rc);
            this.WriteEndElement(to, @"PartnerDescription", --rc);
            this.WriteEndElement(to, @"toPartner", --rc);
            this.WriteEndElement(to, @"PartnerRoute", --rc);

            // PerformanceControlRequest is written only when at least one time limit is set, and
            // each limit is written only if it is non-empty.
            if (this.acknowledgeAcceptanceTime.GetLength() > 0 || this.acknowledgeReceiptTime.GetLength() > 0 || this.performTime.GetLength() > 0)
            {
                this.WriteStartElement(to, @"PerformanceControlRequest", rc++, true);
                if (this.acknowledgeAcceptanceTime.GetLength() > 0)
                {
                    this.WriteNestedElement(to, @"timeToAcknowledgeAcceptance", @"TimeDuration", this.acknowledgeAcceptanceTime, rc);
                }
                if (this.acknowledgeReceiptTime.GetLength() > 0)
                {
                    this.WriteNestedElement(to, @"timeToAcknowledgeReceipt", @"TimeDuration", this.acknowledgeReceiptTime, rc);
                }
                if (this.performTime.GetLength() > 0)
                {
                    this.WriteNestedElement(to, @"timeToPerform", @"TimeDuration", this.performTime, rc);
                }
                this.WriteEndElement(to, @"PerformanceControlRequest", --rc);
            }

            if (this.hasAction)
            {
                this.WriteEndElement(to, @"ActionControl", --rc);
            }
            else if (this.hasSignal)
            {
                this.WriteStartElement(to, @"SignalIdentity", rc++, true);
                this.WriteChildElement(to, @"GlobalBusinessSignalCode", this.signalCode, rc);
                this.WriteChildElement(to, @"VersionIdentifier", this.signalVersion, rc);
                this.WriteEndElement(to, @"SignalIdentity", --rc);
                this.WriteEndElement(to, @"SignalControl", --rc);
            }

            this.WriteEndElement(to, @"TransactionControl", --rc);
        }

        /// <summary>
        /// This is the fixed-depth layout for header standard 1. Depths 2 to 7 are literal numbers
        /// rather than a running counter.
        /// </summary>
        private void addMSV10Body(TextBuilder to)
        {
            TextBuilder temp = new TextBuilder();
            this.WriteStartElement(to, @"ActivityControl", 2, true);
            this.WriteChildElement(to, @"BusinessActivityIdentifier", this.businessActivityId, 3);
            this.WriteStartElement(to, @"MessageControl", 3, true);
            this.WriteNestedElement(to, @"fromRole", @"GlobalPartnerRoleClassificationCode", this.fromRole, 4);
            this.WriteNestedElement(to, @"fromService", @"GlobalBusinessServiceCode", this.fromService, 4);
            if (this.isResponse)
            {
                this.WriteStartElement(to, @"inReplyTo", 4, true);
                this.WriteStartElement(to, @"ActionControl", 5, true);
                this.WriteStartElement(to, @"ActionIdentity", 6, true);
                this.WriteChildElement(to, @"GlobalBusinessActionCode", this.replyActionCode, 7);
                if (this.replyMessageStandard.GetLength() > 0)
                {
                    this.WriteComplexElement(to, @"messageStandard", @"FreeFormText", this.freeFormText.GetText(), this.replyMessageStandard, 7);
                }
                if (this.replyVersion.GetLength() > 0)
                {
                    this.WriteNestedElement(to, @"standardVersion", @"VersionIdentifier", this.replyVersion, 7);
                }
                this.WriteEndElement(to, @"ActionIdentity", 6);
                this.WriteNestedElement(to, @"messageTrackingID", @"InstanceIdentifier", this.trackingId, 6);
                this.WriteEndElement(to, @"ActionControl", 5);
                this.WriteEndElement(to, @"inReplyTo", 4);
            }

            this.WriteStartElement(to, @"Manifest", 4, true);
            for (int i = 0; i < this.attachments.Count; i++)
            {
                AttachmentPart part = (AttachmentPart)this.attachments[i];
                this.WriteStartElement(to, @"Attachment", 5, true);
                temp.SetText(part.GetContentType());
                if (temp.GetLength() > 0)
                {
                    this.WriteComplexElement(to, @"description", @"FreeFormText", this.freeFormText.GetText(), temp, 6);
                }
                temp.SetText(part.GetDisposition());
                this.WriteChildElement(to, @"GlobalMimeTypeQualifierCode", temp, 6);
                temp.SetText(part.GetContentLocation());
                // Every attachment URI is written with a "cid:" prefix, and the prefix is added
                // only when it is missing. For example, location "part1" is written as
                // "cid:part1". readMSV10Body strips exactly these 4 characters again.
                if (!temp.StartsWith(@"cid:"))
                {
                    temp.SetText(@"cid:");
                    temp.Append(part.GetContentLocation());
                }
                this.WriteChildElement(to, @"UniversalResourceIdentifier", temp, 6);
                this.WriteEndElement(to, @"Attachment", 5);
            }

            // The written count is recorded so that OnBeforeWrite can detect later additions to or
            // removals from the attachment list.
            this.attachmentCount = this.attachments.Count;
            temp.SetText(@"");
            temp.AppendNumber(this.attachmentCount);
            this.WriteNestedElement(to, @"numberOfAttachments", @"CountableAmount", temp, 5);
            this.WriteStartElement(to, @"ServiceContentControl", 5, true);
            if (this.hasAction)
            {
                this.WriteStartElement(to, @"ActionIdentity", 6, true);
                this.WriteChildElement(to, @"GlobalBusinessActionCode", this.actionCode, 7);
                if (this.requestMessageStandard.GetLength() > 0)
                {
                    this.WriteComplexElement(to, @"messageStandard", @"FreeFormText", this.freeFormText.GetText(), this.requestMessageStandard, 7);
                }
                if (this.requestVersion.GetLength() > 0)
                {
                    this.WriteNestedElement(to, @"standardVersion", @"VersionIdentifier", this.requestVersion, 7);
                }
                this.WriteEndElement(to, @"ActionIdentity", 6);
            }
            else if (this.hasSignal)
            {
                this.WriteStartElement(to, @"SignalIdentity", 6, true);
                this.WriteChildElement(to, @"GlobalBusinessSignalCode", this.signalCode, 7);
                this.WriteChildElement(to, @"VersionIdentifier", this.signalVersion, 7);
                this.WriteEndElement(to, @"SignalIdentity", 6);
            }
            this.WriteEndElement(to, @"ServiceContentControl", 5);
            this.WriteEndElement(to, @"Manifest", 4);
            this.WriteNestedElement(to, @"toRole", @"GlobalPartnerRoleClassificationCode", this.toRole, 4);
            this.WriteNestedElement(to, @"toService", @"GlobalBusinessServiceCode", this.toService, 4);
            this.WriteEndElement(to, @"MessageControl", 3);
            this.WriteEndElement(to, @"ActivityControl", 2);

            // Usage code 0 writes Test and 1 writes Production. Any other value omits
            // GlobalUsageCode entirely, and readMSV10Body rejects a header without it.
            switch (this.usageCode)
            {
                case 0:
                    this.WriteElement(to, @"GlobalUsageCode", @"Test", 2);
                    break;
                case 1:
                    this.WriteElement(to, @"GlobalUsageCode", @"Production", 2);
                    break;
            }

            if (this.pipPayloadBindingId.GetLength() > 0)
            {
                this.WriteNestedElement(to, @"partnerDefinedPIPPayloadBindingId", @"ProprietaryReferenceIdentifier", this.pipPayloadBindingId, 2);
            }
            this.WriteNestedElement(to, @"pipCode", @"GlobalProcessIndicatorCode", this.pipCode, 2);
            this.WriteNestedElement(to, @"pipInstanceId", @"InstanceIdentifier", this.pipInstanceId, 2);
            this.WriteNestedElement(to, @"pipVersion", @"VersionIdentifier", this.pipVersion, 2);

            if (this.qualityOfService.Count > 0)
            {
                this.WriteStartElement(to, @"QualityOfServiceSpecification", 2, true);
                for (int i = 0; i < this.qualityOfService.Count; i++)
                {
                    NameValuePair item = (NameValuePair)this.qualityOfService[i];
                    this.WriteStartElement(to, @"QualityOfServiceElement", 3, true);
                    this.WriteElement(to, @"QualityOfServiceClassificationCode", item.GetName(), 4);
                    this.WriteElement(to, @"Value", item.GetPath(), 4);
                    this.WriteEndElement(to, @"QualityOfServiceElement", 3);
                }
                this.WriteEndElement(to, @"QualityOfServiceSpecification", 2);
            }

            // The wrapper element name depends on knownPartner, and the same expression is used
            // for the closing tag so the pair always matches.
            this.WriteStartElement(to, this.knownPartner ? @"KnownInitiatingPartner" : @"UnknownInitiatingPartner", 2, true);
            this.WriteStartElement(to, @"PartnerIdentification", 3, true);
            if (this.partnerDomain.GetLength() > 0)
            {
                this.WriteComplexElement(to, @"domain", @"FreeFormText", this.freeFormText.GetText(), this.partnerDomain, 4);
            }
            this.WriteChildElement(to, @"GlobalBusinessIdentifier", this.initiatingPartnerId, 4);
            if (this.locationId.GetLength() > 0)
            {
                this.WriteNestedElement(to, @"locationID", @"Value", this.locationId, 4);
            }
            // The URL is written only for an unknown partner. The reader likewise reads it only in
            // that case.
            if (!this.knownPartner)
            {
                this.WriteChildElement(to, @"UniformResourceLocator", this.uniformResourceLocator, 4);
            }
            this.WriteEndElement(to, @"PartnerIdentification", 3);
            this.WriteEndElement(to, this.knownPartner ? @"KnownInitiatingPartner" : @"UnknownInitiatingPartner", 2);
        }

        /// <summary>
        /// Reads the service header content according to the header standard.
        /// </summary>
        protected internal override void ValidateContent()
        {
            // Reading uses the same standard selector as BuildDocument. Any value other than 0 or
            // 1 reads nothing.
            bool Test0 = (base.GetDisableEntityEvent() == 1);
            if (Test0)
            {
                readMSV10Body();
            }

            else
            {
                bool Test1 = (base.GetDisableEntityEvent() == 0);
                if (Test1)
                {
                    readHmshPipBody();
                }
            }
        }

        private void readHmshPipBody()
        {
            // TryReadField with true requires the node and moves the cursor to it. The third
            // argument of WriteFieldWithCheck is the relative path back to the current element
            // after the field is read, so it has one ".." for each step in the field path.
            this.TryReadField(@"/ServiceHeader/ProcessControl/ProcessIdentity", true);
            this.WriteFieldWithCheck(this.globalProcessCode, @"GlobalProcessCode", @"..", true);
            this.WriteFieldWithCheck(this.pipCode, @"GlobalProcessIndicatorCode", @"..", true);
            this.WriteFieldWithCheck(this.pipInstanceId, @"InstanceIdentifier", @"..", true);
            this.WriteFieldWithCheck(this.pipVersion, @"VersionIdentifier", @"..", true);
            this.WriteFieldWithCheck(this.initiatingPartnerId, @"initiatingPartner/GlobalBusinessIdentifier", @"../..", true);
            this.TryReadField(@"../ServiceRoute", true);
            this.WriteFieldWithCheck(this.fromService, @"fromService/BusinessServiceDescription/GlobalBusinessServiceCode", @"../../..", true);
            this.WriteFieldWithCheck(this.toService, @"toService/BusinessServiceDescription/GlobalBusinessServiceCode", @"../../..", true);
            this.TryReadField(@"../TransactionControl/PartnerRoleRoute", true);
            this.WriteFieldWithCheck(this.fromRole, @"fromRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", @"../../..", true);
            this.WriteFieldWithCheck(this.toRole, @"toRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", @"../../..", true);
            this.TryReadField(@"../TransactionIdentity", true);
            this.WriteFieldWithCheck(this.transactionCode, @"GlobalTransactionCode", @"..", true);
            this.WriteFieldWithCheck(this.transactionInstanceId, @"InstanceIdentifier", @"..", true);
            this.TryReadField(@"..", true);

            bool found;
            this.hasAction = found = this.TryReadField(@"ActionControl", false);
            if (found)
            {
                this.TryReadField(@"ActionIdentity", true);
                this.WriteFieldWithCheck(this.actionCode, @"GlobalBusinessActionCode", @"..", true);
                this.WriteFieldWithCheck(this.actionInstanceId, @"InstanceIdentifier", @"..", true);
                if (this.IsNodeAvailable(@"VersionIdentifier"))
                {
                    this.WriteFieldWithCheck(this.requestVersion, @"VersionIdentifier", @"..", false);
                }
                this.TryReadField(@"../..", true);
            }

            // A SignalControl is required only when no ActionControl was found, so one of the two
            // must be present. The check below then rejects a header that has both.
            this.hasSignal = found = this.TryReadField(@"SignalControl", !this.hasAction);
            if (found)
            {
                this.TryReadField(@"SignalIdentity", true);
                this.WriteFieldWithCheck(this.signalCode, @"GlobalBusinessSignalCode", @"..", true);
                this.WriteFieldWithCheck(this.signalVersion, @"VersionIdentifier", @"..", true);
                this.WriteFieldWithCheck(this.actionInstanceId, @"../InstanceIdentifier", @"..", true);
                this.TryReadField(@"..", true);
            }

            if (this.hasAction && this.hasSignal)
            {
                throw new ArchiveException(3008, @"Cannot specify both a signal and an action.");
            }

            // The cursor is moved back into the control element because PartnerRoute is read
            // relative to it.
            if (this.hasAction)
            {
                this.TryReadField(@"ActionControl", true);
            }
            else if (this.hasSignal)
            {
                this.TryReadField(@"SignalControl", true);
            }

            this.TryReadField(@"PartnerRoute", true);
            this.WriteFieldWithCheck(this.fromPartnerId, @"fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", @"../../../..", true);
            this.WriteFieldWithCheck(this.fromPartnerClassification, @"fromPartner/PartnerDescription/GlobalPartnerClassificationCode", @"../../..", true);
            this.WriteFieldWithCheck(this.toPartnerId, @"toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", @"../../../..", true);
            this.WriteFieldWithCheck(this.toPartnerClassification, @"toPartner/PartnerDescription/GlobalPartnerClassificationCode", @"../../..", true);

            // inResponseTo is required for a signal and optional for an action. Finding it is what
            // marks the header as a response.
            this.isResponse = found = this.TryReadField(@"../inResponseTo/ActionIdentity", this.hasSignal);
            if (found)
            {
                this.WriteFieldWithCheck(this.replyActionCode, @"GlobalBusinessActionCode", @"..", true);
                this.WriteFieldWithCheck(this.trackingId, @"InstanceIdentifier", @"..", true);
            }
        }

        private void readMSV10Body()
        {
            this.TryReadField(@"/ServiceHeader/ProcessControl/ActivityControl", true);
            this.WriteFieldWithCheck(this.businessActivityId, @"BusinessActivityIdentifier", @"..", true);
            this.TryReadField(@"MessageControl", true);
            this.WriteFieldWithCheck(this.fromRole, @"fromRole/GlobalPartnerRoleClassificationCode", @"../..", true);
            this.WriteFieldWithCheck(this.fromService, @"fromService/GlobalBusinessServiceCode", @"../..", true);

            bool found;
            this.isResponse = found = this.TryReadField(@"inReplyTo/ActionControl", false);
            if (found)
            {
                if (this.TryReadField(@"ActionIdentity", false))
                {
                    this.WriteFieldWithCheck(this.replyActionCode, @"GlobalBusinessActionCode", @"..", true);
                    if (this.TryReadField(@"messageStandard", false))
                    {
                        this.WriteFieldWithCheck(this.replyMessageStandard, @"FreeFormText", @"../..", true);
                    }
                    if (this.TryReadField(@"standardVersion", false))
                    {
                        this.WriteFieldWithCheck(this.replyVersion, @"VersionIdentifier", @"../..", true);
                    }
                    // This moves the cursor from ActionIdentity back up to ActionControl before
                    // messageTrackingID is read.
                    this.ValidateXPath(@"..");
                }
                this.WriteFieldWithCheck(this.trackingId, @"messageTrackingID/InstanceIdentifier", @"../../../..", true);
            }

            this.TryReadField(@"Manifest", true);
            // Attachments are read by their position in the list, starting at 1. The loop stops at
            // the first index that is missing, so the element count must match what the loop has
            // already collected.
            while (this.TryReadField(@"Attachment[" + (this.attachments.Count + 1) + @"]", false))
            {
                TextBuilder description = new TextBuilder();
                TextBuilder mimeType = new TextBuilder();
                TextBuilder location = new TextBuilder();
                if (this.TryReadField(@"description", false))
                {
                    this.WriteFieldWithCheck(description, @"FreeFormText", @"../..", true);
                }
                this.WriteFieldWithCheck(mimeType, @"GlobalMimeTypeQualifierCode", @"..", true);
                this.WriteFieldWithCheck(location, @"UniversalResourceIdentifier", @"../..", true);
                // This drops the 4-character "cid:" prefix that the writer adds. The location is
                // assumed to carry that prefix and is not checked for it.
                location.RemoveStart(4);

                AttachmentPart part = null;
                if (this.partFactory != null)
                {
                    ItemList parts = this.partFactory.GetPartList();
                    bool matched = false;
                    // The search starts at partIndex, and partIndex is never advanced in this
                    // method, so each attachment searches the whole part list from there. If two
                    // parts share the same content ID, the first one always wins.
                    int index = this.partIndex;
                    while (index < parts.Count && !matched)
                    {
                        part = (AttachmentPart)parts[index];
                        string id = part.GetContentId();
                        // Angle brackets around the content ID are removed before comparing. For
                        // example, "<a1>" becomes "a1" and then matches the location "cid:a1".
                        if (id.StartsWith(@"<", StringComparison.Ordinal))
                        {
                            id = StringHelper.Substring(id, 1);
                        }
                        if (id.EndsWith(@">", StringComparison.Ordinal))
                        {
                            id = StringHelper.Substring(id, 0, id.Length - 1);
                        }
                        matched = location.EqualsText(id);
                        index++;
                    }
                    // When a part factory is present, every listed attachment must match one of
                    // its parts, or reading fails.
                    if (!matched)
                    {
                        string message = @"Cannot find attachment with matching content id.";
                        throw new ArchiveException(3006, message);
                    }
                    part.SetDirectory(this.attachmentDirectory);
                }
                else
                {
                    // Without a factory a new part is created. The MIME qualifier is then kept as
                    // the disposition, which is where BuildDocument reads it from.
                    part = new AttachmentPart();
                    part.SetDisposition(mimeType.GetText());
                }
                part.SetContentLocation(location.GetText());
                part.SetContentType(description.GetText());
                this.attachments.Add((object)part);
            }

            TextBuilder countText = new TextBuilder();
            this.WriteFieldWithCheck(countText, @"numberOfAttachments/CountableAmount", @"../..", true);
            int count = countText.ToInt();
            // The declared numberOfAttachments must equal the number of Attachment elements found,
            // otherwise reading fails.
            if (count != this.attachments.Count)
            {
                throw new ArchiveException(3008, @"Invalid number of attachments.");
            }
            this.attachmentCount = count;

            this.TryReadField(@"ServiceContentControl", true);
            this.hasAction = found = this.TryReadField(@"ActionIdentity", false);
            if (found)
            {
                this.WriteFieldWithCheck(this.actionCode, @"GlobalBusinessActionCode", @"..", true);
                if (this.TryReadField(@"messageStandard", false))
                {
                    this.WriteFieldWithCheck(this.requestMessageStandard, @"FreeFormText", @"../..", true);
                }
                if (this.TryReadField(@"standardVersion", false))
                {
                    this.WriteFieldWithCheck(this.requestVersion, @"VersionIdentifier", @"../..", true);
                }
                this.TryReadField(@"..", true);
            }

            this.hasSignal = found = this.TryReadField(@"SignalIdentity", !this.hasAction);
            if (found)
            {
                this.WriteFieldWithCheck(this.signalCode, @"GlobalBusinessSignalCode", @"..", true);
                this.WriteFieldWithCheck(this.signalVersion, @"VersionIdentifier", @"../..", true);
            }

            if (this.hasAction && this.hasSignal)
            {
                throw new ArchiveException(3008, @"Cannot specify both a signal and an action.");
            }

            this.WriteFieldWithCheck(this.toRole, @"../../toRole/GlobalPartnerRoleClassificationCode", @"../..", true);
            this.WriteFieldWithCheck(this.toService, @"toService/GlobalBusinessServiceCode", @"../..", true);

            TextBuilder usage = new TextBuilder();
            this.WriteFieldWithCheck(usage, @"../../GlobalUsageCode", @"..", true);
            // The usage code is compared without regard to case, so "TEST" maps to 0 and
            // "Production" maps to 1. Any other text is an error.
            if (usage.EqualsIgnoreCase(@"test"))
            {
                this.usageCode = 0;
            }
            else if (usage.EqualsIgnoreCase(@"production"))
            {
                this.usageCode = 1;
            }
            else
            {
                throw new ArchiveException(3008, @"Unknown value for GlobalUsageCode.");
            }

            if (this.TryReadField(@"partnerDefinedPIPPayloadBindingId", false))
            {
                this.WriteFieldWithCheck(this.pipPayloadBindingId, @"ProprietaryReferenceIdentifier", @"../..", true);
            }
            this.WriteField(this.pipCode, @"pipCode/GlobalProcessIndicatorCode", true);
            this.WriteField(this.pipInstanceId, @"../../pipInstanceId/InstanceIdentifier", true);
            this.WriteFieldWithCheck(this.pipVersion, @"../../pipVersion/VersionIdentifier", @"../..", true);

            if (this.TryReadField(@"QualityOfServiceSpecification", false))
            {
                this.qualityOfService.Clear();
                // Indexes start at 1; elements are read until the first missing index.
                while (this.TryReadField(@"QualityOfServiceElement[" + (this.qualityOfService.Count + 1) + @"]", false))
                {
                    TextBuilder code = new TextBuilder();
                    TextBuilder value = new TextBuilder();
                    this.WriteField(code, @"QualityOfServiceClassificationCode", true);
                    this.WriteFieldWithCheck(value, @"../Value", @"../..", true);
                    this.qualityOfService.Add((object)new NameValuePair(code.GetText(), value.GetText()));
                }
                this.TryReadField(@"..", true);
            }

            // Exactly one of KnownInitiatingPartner or UnknownInitiatingPartner must be present. A
            // missing known partner makes the unknown one required, and having both is an error.
            this.knownPartner = this.TryReadField(@"KnownInitiatingPartner", false);
            if (!this.knownPartner)
            {
                this.TryReadField(@"UnknownInitiatingPartner", true);
            }
            else if (this.TryReadField(@"../UnknownInitiatingPartner", false))
            {
                throw new ArchiveException(3008, @"Cannot specify both known and unkwnon partner.");
            }

            this.TryReadField(@"PartnerIdentification", true);
            if (this.knownPartner)
            {
                if (this.TryReadField(@"domain", false))
                {
                    this.WriteFieldWithCheck(this.partnerDomain, @"FreeFormText/", @"../..", true);
                }
                else
                {
                    // When the domain element is absent, the domain falls back to "DUNS", the same
                    // value the constructor sets.
                    this.partnerDomain.SetText(@"DUNS");
                }
                this.WriteFieldWithCheck(this.initiatingPartnerId, @"GlobalBusinessIdentifier", @"..", true);
                if (this.TryReadField(@"locationID", false))
                {
                    this.WriteFieldWithCheck(this.locationId, @"Value/", @"../..", true);
                }
            }
            else
            {
                this.WriteField(this.uniformResourceLocator, @"UniformResourceLocator", true);
            }
            this.TryReadField(@"..", true);
        }

        public string GetFreeFormText()
        {
            string to = freeFormText.GetText();
            return to;
        }

        public string GetValueText()
        {
            string to = globalProcessCode.GetText();
            return to;
        }

        public ItemList GetAttachments()
        {
            ItemList to = attachments;
            return to;
        }

        public string GetNameText()
        {
            string to = fromPartnerClassification.GetText();
            return to;
        }

        public string GetTokenText()
        {
            string to = this.toPartnerClassification.GetText();
            return to;
        }

        public string GetResolveXPathOnSet()
        {
            string to = this.transactionCode.GetText();
            return to;
        }

        public string GetTextMode()
        {
            string to = this.transactionInstanceId.GetText();
            return to;
        }

        public string GetDisableEntityEvent()
        {
            string to = this.acknowledgeAcceptanceTime.GetText();
            return to;
        }

        public string GetIgnoreBadAttributePrefixes()
        {
            string to = this.acknowledgeReceiptTime.GetText();
            return to;
        }

        public string GetPerformTime()
        {
            string to = performTime.GetText();
            return to;
        }

        public void SetActionInstanceId(string p_InstanceId)
        {
            this.WriteText(actionInstanceId, p_InstanceId);
        }

        public void SetBusinessActivityId(string p_ActivityId)
        {
            this.WriteText(this.businessActivityId, p_ActivityId);
        }

        public void SetFreeFormText(string p_Content)
        {
            this.WriteText(freeFormText, p_Content);
        }

        public void SetFromRole(string p_FromRoleId)
        {
            this.WriteText(this.fromRole, p_FromRoleId);
        }

        public void SetFromService(string p_FromServiceId)
        {
            this.WriteText(this.fromService, p_FromServiceId);
        }

        public void SetResponse(bool p_IsResponseRequested)
        {
            isResponse = p_IsResponseRequested;
        }

        public void SetActionCode(string p_InReplyToInstanceId)
        {
            this.WriteText(replyActionCode, p_InReplyToInstanceId);
        }

        public void SetMessageStandard(string p_InReplyToContent)
        {
            this.WriteText(this.replyMessageStandard, p_InReplyToContent);
        }

        public void SetActionVersion(string p_InReplyToVersion)
        {
            this.WriteText(replyVersion, p_InReplyToVersion);
        }

        public void SetTrackingId(string p_MessageId)
        {
            this.WriteText(trackingId, p_MessageId);
        }

        public void SetToRole(string p_ToRoleId)
        {
            this.WriteText(toRole, p_ToRoleId);
        }

        public void SetToService(string p_ToServiceId)
        {
            this.WriteText(toService, p_ToServiceId);
        }

        public void SetIncludeXmlDeclaration(bool p_IncludeXmlDeclaration)
        {
            includeXmlDeclaration = p_IncludeXmlDeclaration;
        }

        public void SetHasAction(bool p_HasAction)
        {
            // This setter and SetHasSignal keep hasAction and hasSignal as opposites of each
            // other. Setting either one always assigns both fields.
            this.hasAction = !(hasSignal = !p_HasAction);
        }

        public void SetRequestActionCode(string p_InvocationId)
        {
            this.WriteText(actionCode, p_InvocationId);
        }

        public void SetRequestMessageStandard(string p_MessageStandard)
        {
            this.WriteText(requestMessageStandard, p_MessageStandard);
        }

        public void SetRequestVersion(string p_InvocationVersion)
        {
            this.WriteText(requestVersion, p_InvocationVersion);
        }

        public void SetHasSignal(bool p_HasSignal)
        {
            hasSignal = !(this.hasAction = !p_HasSignal);
        }

        public void SetSignalCode(string p_SignalId)
        {
            this.WriteText(signalCode, p_SignalId);
        }

        public void SetSignalVersion(string p_SignalIdVersion)
        {
            this.WriteText(signalVersion, p_SignalIdVersion);
        }

        public void SetUsageCode(int p_GlobalUsageCode)
        {
            usageCode = p_GlobalUsageCode;
            // Setting the usage code always marks the header as having content, even when the
            // value has not changed. This includes the reset call that happens during
            // construction.
            base.hasContent = true;
        }

        public void SetPipPayloadBindingId(string p_PIPVariation)
        {
            this.WriteText(this.pipPayloadBindingId, p_PIPVariation);
        }

        public void SetPipCode(string p_PIPCode)
        {
            this.WriteText(pipCode, p_PIPCode);
        }

        public void SetPipInstanceId(string p_PIPInstanceId)
        {
            this.WriteText(pipInstanceId, p_PIPInstanceId);
        }

        public void SetPipVersion(string p_PIPVersion)
        {
            this.WriteText(pipVersion, p_PIPVersion);
        }

        public void SetGlobalProcessCode(string p_GlobalProcessCode)
        {
            this.WriteText(globalProcessCode, p_GlobalProcessCode);
        }

        public void SetKnownPartner(bool p_IsKnownPartner)
        {
            knownPartner = p_IsKnownPartner;
        }

        public void SetPartnerDomain(string p_GlobalBusinessIdentifierDomainCode)
        {
            this.WriteText(this.partnerDomain, p_GlobalBusinessIdentifierDomainCode);
        }

        public void SetInitiatingPartnerId(string p_GlobalBusinessIdentifier)
        {
            this.WriteText(initiatingPartnerId, p_GlobalBusinessIdentifier);
        }

        public void SetLocationId(string p_LocationId)
        {
            this.WriteText(locationId, p_LocationId);
        }

        public void SetUniformResourceLocator(string p_UniformLocatorResource)
        {
            this.WriteText(uniformResourceLocator, p_UniformLocatorResource);
        }

        public void SetFromPartnerId(string p_BusDescIdentifier)
        {
            this.WriteText(fromPartnerId, p_BusDescIdentifier);
        }

        public void SetFromPartnerClassification(string p_FromPartnerIdentifier)
        {
            this.WriteText(fromPartnerClassification, p_FromPartnerIdentifier);
        }

        public void SetToPartnerId(string p_ToPartnerIdentifierDomain)
        {
            this.WriteText(this.toPartnerId, p_ToPartnerIdentifierDomain);
        }

        public void SetToPartnerClassification(string p_ToPartnerIdentifier)
        {
            this.WriteText(this.toPartnerClassification, p_ToPartnerIdentifier);
        }

        public void SetTransactionCode(string p_GlobalTransactionCode)
        {
            this.WriteText(this.transactionCode, p_GlobalTransactionCode);
        }

        public void SetTransactionInstanceId(string p_TransactionInstanceIdentifier)
        {
            this.WriteText(this.transactionInstanceId, p_TransactionInstanceIdentifier);
        }

        public void SetAcknowledgeAcceptanceTime(string p_TimeToAcknowledgeAcceptance)
        {
            this.WriteText(this.acknowledgeAcceptanceTime, p_TimeToAcknowledgeAcceptance);
        }

        public void SetAcknowledgeReceiptTime(string p_TimeToAcknowledgeReceipt)
        {
            this.WriteText(this.acknowledgeReceiptTime, p_TimeToAcknowledgeReceipt);
        }

        public void SetPerformTime(string p_TimeToPerform)
        {
            this.WriteText(performTime, p_TimeToPerform);
        }
    }
}
