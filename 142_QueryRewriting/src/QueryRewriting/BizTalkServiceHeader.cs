/*
 * Holds the fields of a service header and converts them to and from XML in one of two layouts,
 * chosen by GetVersion(). BuildXml writes an optional declaration and doctype, then a
 * ServiceHeader/ProcessControl wrapper whose body comes from WriteContentV0 or WriteContentV1.
 * ParseXml sends reading to ReadContentV0 or ReadContentV1, which walk the tree with MoveTo and
 * ReadElement and fill the same fields. The action and signal modes are kept opposite by their
 * setters and are checked for conflict when reading. ServiceMessageContext keeps per-message
 * settings and parts, and forwards attachment and entry calls to a sink when its first constructor
 * argument is one.
 */
using System;

namespace QueryRewriting {
  /// <summary>
  /// Represents a service header document.
  /// </summary>
  /// <remarks>
  /// Two header layouts are supported; the document version selects the one
  /// that is written and read.
  /// </remarks>
  internal sealed class ServiceHeaderDocument :  HeaderDocumentBase {
    private TextBuffer m_ActionInstanceId = new TextBuffer();  // ActionControl/ActionIdentity/InstanceIdentifier
    private TextBuffer m_ActivityIdentifier = new TextBuffer();  // ActivityControl/BusinessActivityIdentifier
    /// <summary>
    /// Text passed as an extra argument to every WriteFreeFormElement call; it is never filled from
    /// parsed XML.
    /// </summary>
    private TextBuffer m_FreeFormText = new TextBuffer();
    private TextBuffer m_FromPartnerRole = new TextBuffer();  // fromRole/GlobalPartnerRoleClassificationCode
    private TextBuffer m_FromService = new TextBuffer();  // fromService/GlobalBusinessServiceCode
    /// <summary>
    /// Decides whether the inResponseTo (first layout) or inReplyTo (second layout) block is
    /// written; readers set it from whether that block is present.
    /// </summary>
    private bool m_IsResponse = false; // signal or document response?
    private TextBuffer m_ResponseActionCode = new TextBuffer();  // inReplyTo/ActionControl/ActionIdentity/GlobalBusinessActionCode
    private TextBuffer m_ReplyMessageStandard = new TextBuffer();  // inReplyTo/ActionControl/ActionIdentity/messageStandard
    private TextBuffer m_ResponseVersion = new TextBuffer();  // inReplyTo/ActionControl/ActionIdentity/standardVersion
    private TextBuffer m_MessageTrackingId = new TextBuffer();  // inReplyTo/ActionControl/messageTrackingID/InstanceIdentifier
    private TextBuffer m_ToPartnerRole = new TextBuffer();  // toRole/GlobalPartnerRoleClassificationCode
    private TextBuffer m_ToService = new TextBuffer();  // toService/GlobalBusinessServiceCode
    /// <summary>
    /// Holds HeaderAttachment objects; only the second layout writes or reads them.
    /// </summary>
    private ObjectList m_Attachments = new ObjectList();
    /// <summary>
    /// Attachment count recorded at the last second-layout write or read; UpdateDirtyState compares
    /// the live list against it.
    /// </summary>
    private int m_AttachmentCount = 0;
    /// <summary>
    /// Kept opposite to m_SignalMode by SetActionMode and SetSignalMode; a reader can set both, and
    /// then throws.
    /// </summary>
    private bool m_ActionMode = false; // ActionControl?
    private TextBuffer m_ActionCode = new TextBuffer();  // ActionIdentity/GlobalBusinessActionCode
    private TextBuffer m_MessageStandard = new TextBuffer();  // ActionIdentity/messageStandard
    private TextBuffer m_ActionVersion = new TextBuffer();  // ActionIdentity/VersionIdentifier
    private bool m_SignalMode = false; // SignalControl?
    private TextBuffer m_SignalCode = new TextBuffer();  // SignalIdentity/GlobalBusinessSignalCode
    private TextBuffer m_SignalVersion = new TextBuffer();  // SignalIdentity/VersionIdentifier
    /// <summary>
    /// Any value other than 0 or 1 writes no GlobalUsageCode element at all.
    /// </summary>
    private int m_UsageCode = 0;          // 0 test, 1 production
    private TextBuffer m_PayloadBindingId = new TextBuffer();  // partnerDefinedPIPPayloadBindingId/ProprietaryReferenceIdentifier
    private TextBuffer m_PipCode = new TextBuffer();  // GlobalProcessIndicatorCode
    private TextBuffer m_PipInstanceId = new TextBuffer();  // InstanceIdentifier
    private TextBuffer m_PipVersion = new TextBuffer();  // VersionIdentifier
    private TextBuffer m_ProcessCode = new TextBuffer();  // GlobalProcessCode
    /// <summary>
    /// QosElement entries; the QualityOfServiceSpecification block is written only when the list is
    /// nonempty.
    /// </summary>
    private ObjectList m_QosElements = new ObjectList();
    private TextBuffer m_Domain = new TextBuffer();  // PartnerIdentification/domain
    private TextBuffer m_BusinessIdentifier = new TextBuffer();  // initiating partner GlobalBusinessIdentifier
    private TextBuffer m_LocationId = new TextBuffer();  // PartnerIdentification/locationID
    /// <summary>
    /// Chooses between the KnownInitiatingPartner and UnknownInitiatingPartner elements and decides
    /// which PartnerIdentification children are written and read.
    /// </summary>
    private bool m_KnownPartner = true;
    /// <summary>
    /// When non-null, each attachment read from the manifest must match one of this store's
    /// attachments by content id, and the stored object is reused.
    /// </summary>
    private AttachmentStore m_AttachmentStore = null;
    /// <summary>
    /// Index in the store's attachment list where the content-id search begins.
    /// </summary>
    private int m_AttachmentStart = 0;
    /// <summary>
    /// Passed to SetSource on every attachment matched in the store.
    /// </summary>
    private string m_AttachmentSource = "";
    private bool m_WriteXmlDeclaration = true;
    private TextBuffer m_ResourceLocator = new TextBuffer();  // PartnerIdentification/UniformResourceLocator
    private TextBuffer m_FromPartnerIdentifier = new TextBuffer();  // fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier
    private TextBuffer m_FromPartnerClassification = new TextBuffer();  // fromPartner/PartnerDescription/GlobalPartnerClassificationCode
    private TextBuffer m_ToPartnerIdentifier = new TextBuffer();  // toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier
    private TextBuffer m_ToPartnerClassification = new TextBuffer();  // toPartner/PartnerDescription/GlobalPartnerClassificationCode
    private TextBuffer m_TransactionCode = new TextBuffer();  // TransactionIdentity/GlobalTransactionCode
    private TextBuffer m_TransactionInstanceId = new TextBuffer();  // TransactionIdentity/InstanceIdentifier
    private TextBuffer m_AcceptanceTimeout = new TextBuffer();  // timeToAcknowledgeAcceptance/TimeDuration
    private TextBuffer m_ReceiptTimeout = new TextBuffer();  // timeToAcknowledgeReceipt/TimeDuration
    private TextBuffer m_PerformTimeout = new TextBuffer();  // timeToPerform/TimeDuration

    /// <summary>
    /// Passes "Service" to the base and then resets all header fields through Initialize.
    /// </summary>
    public ServiceHeaderDocument(object x) : base (x, "Service") { Initialize(); }

    protected internal void Initialize() {
      // The finally block makes EndInitialize run however the setters end, and the inner catch
      // swallows InteropException. A setter that throws therefore leaves the later fields unreset,
      // but initialization still completes.
      try {
        try {
          SetActivityIdentifier("");
          SetFromPartnerRole("");
          SetFromService("");
          SetIsResponse(false);
          SetResponseActionCode("");
          SetReplyMessageStandard("");
          SetResponseVersion("");
          SetMessageTrackingId("");
          SetToPartnerRole("");
          SetToService("");
          m_Attachments.Clear();
          SetActionMode(false);
          SetActionCode("");
          SetMessageStandard("");
          SetActionVersion("");
          // The two mode calls together leave action mode on. SetActionMode(false) gives
          // signal=true and action=false, then SetSignalMode(false) gives action=true and
          // signal=false.
          SetSignalMode(false);
          SetSignalCode("");
          SetSignalVersion("");
          SetProcessCode("");
          SetUsageCode(0);	// TEST
          SetPayloadBindingId("");
          SetPipCode("");
          SetPipInstanceId("");
          SetPipVersion("");
          m_QosElements.Clear();
          // "DUNS" is also the value ReadContentV1 falls back to when a known partner has no
          // domain element.
          SetDomain("DUNS");
          SetBusinessIdentifier("");
          SetLocationId("");
          SetResourceLocator("");
          SetKnownPartner(true);
          SetActionInstanceId("");
          SetFromPartnerIdentifier("");
          SetFromPartnerClassification("");
          SetToPartnerIdentifier("");
          SetToPartnerClassification("");
          SetTransactionInstanceId("");
          SetTransactionCode("");
          SetFreeFormText("");
          SetAcceptanceTimeout("");
          SetReceiptTimeout("");
          SetPerformTimeout("");
        }
        catch (InteropException) {
        }
      }
      finally 
      {
        base.EndInitialize ();
      }
    }

    /// <summary>
    /// Only ever sets the flag, never clears it. For example, reading two attachments records 2, so
    /// adding a third to the list returned by GetAttachments makes 3 != 2 and marks the document
    /// dirty.
    /// </summary>
    protected internal override void UpdateDirtyState() {
      bool x = m_Attachments.Count == m_AttachmentCount;
      if (!x) isDirty = true;
    }

    protected internal override string BuildXml() {
      // The whole document is built in this buffer and returned as one string.
      TextBuffer ak = new TextBuffer();

      // Header
      if (m_WriteXmlDeclaration) {
        ak.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
        // The doctype depends on the version; a version other than 0 or 1 gets the declaration
        // only.
        if (GetVersion() == 1) ak.Append("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n");
        else if (GetVersion() == 0) ak.Append("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
      }

      // Content
			OpenElement(ak, "ServiceHeader", 0, true);
      // ServiceHeader and ProcessControl take indent levels 0 and 1, so both content writers start
      // at level 2; any other version writes just these two empty wrappers.
      OpenElement(ak, "ProcessControl", 1, true);
      if (GetVersion() == 1) WriteContentV1(ak);
      else if (GetVersion() == 0) WriteContentV0(ak);
			CloseElement(ak, "ProcessControl", 1);
			CloseElement(ak, "ServiceHeader", 0);
      string bo = ak.GetText();
      return bo;
    }

    /// <summary>
    /// y is the current indent depth. Each open passes y++ and each close passes y = y-1, so a
    /// close uses the same depth as its open. For example, ProcessIdentity opens at 2, its children
    /// write at 3, and the close drops y back to 2.
    /// </summary>
    private void WriteContentV0(TextBuffer ak) {
      int y = 2;
      OpenElement(ak, "ProcessIdentity", y++, true);
      WriteElement(ak, "GlobalProcessCode", this.m_ProcessCode, y);
      WriteElement(ak, "GlobalProcessIndicatorCode", this.m_PipCode, y);
      WriteWrappedElement(ak, "initiatingPartner", "GlobalBusinessIdentifier", this.m_BusinessIdentifier, y);
      WriteElement(ak, "InstanceIdentifier", this.m_PipInstanceId, y);
      WriteElement(ak, "VersionIdentifier", this.m_PipVersion, y);
      CloseElement(ak, "ProcessIdentity", y = y-1);

      OpenElement(ak, "ServiceRoute", y++, true);
      OpenElement(ak, "fromService", y++, true);
      WriteWrappedElement(ak, "BusinessServiceDescription", "GlobalBusinessServiceCode", this.m_FromService, y);
      CloseElement(ak, "fromService", y = y-1);
      OpenElement(ak, "toService", y++, true);
      WriteWrappedElement(ak, "BusinessServiceDescription", "GlobalBusinessServiceCode", this.m_ToService, y);
      CloseElement(ak, "toService", y = y-1);
      CloseElement(ak, "ServiceRoute", y = y-1);

      // TransactionControl stays open to the end of the method, so everything after this nests
      // inside it.
      OpenElement(ak, "TransactionControl", y++, true);
        // The attempt count is always written as "1"; no field feeds it.
        WriteTextElement(ak, "AttemptCount", "1", y);
      OpenElement(ak, "PartnerRoleRoute", y++, true);
      OpenElement(ak, "fromRole", y++, true);
      WriteWrappedElement(ak, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", this.m_FromPartnerRole, y);
      CloseElement(ak, "fromRole", y = y-1);
      OpenElement(ak, "toRole", y++, true);
      WriteWrappedElement(ak, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", this.m_ToPartnerRole, y);
      CloseElement(ak, "toRole", y = y-1);
      CloseElement(ak, "PartnerRoleRoute", y = y-1);
      OpenElement(ak, "TransactionIdentity", y++, true);
      WriteElement(ak, "GlobalTransactionCode", this.m_TransactionCode, y); 
      WriteElement(ak, "InstanceIdentifier", this.m_TransactionInstanceId, y); 
      CloseElement(ak, "TransactionIdentity", y = y-1);

      // ActionControl is opened here but closed only after PartnerRoute and the performance block,
      // which therefore nest inside it; SignalControl is handled the same way.
      if (m_ActionMode) {
        OpenElement(ak, "ActionControl", y++, true);
          OpenElement(ak, "ActionIdentity", y++, true);
            WriteElement(ak, "GlobalBusinessActionCode", this.m_ActionCode, y);
            WriteElement(ak, "InstanceIdentifier", this.m_ActionInstanceId, y);
            if (this.m_ActionVersion.GetLength() > 0) WriteElement(ak, "VersionIdentifier", this.m_ActionVersion, y);
          CloseElement(ak, "ActionIdentity", y = y-1);
          // The document function code follows m_IsResponse: "Response" when true, otherwise
          // "Request".
          WriteTextElement(ak, "GlobalDocumentFunctionCode", this.m_IsResponse ? "Response" : "Request", y);
      }
      else if (m_SignalMode) {
        // Signal mode opens only the container here; its SignalIdentity is written at the end,
        // just before the container is closed.
        OpenElement(ak, "SignalControl", y++, true);
      }

      // inResponseTo goes inside whichever control element is open; with neither mode set it sits
      // directly in TransactionControl.
      if (m_IsResponse) {
        OpenElement(ak, "inResponseTo", y++, true);
        OpenElement(ak, "ActionIdentity", y++, true); 
          WriteElement(ak, "GlobalBusinessActionCode", this.m_ResponseActionCode, y);
          WriteElement(ak, "InstanceIdentifier", this.m_MessageTrackingId, y);
          if (this.m_ResponseVersion.GetLength() > 0) WriteElement(ak, "VersionIdentifier", this.m_ResponseVersion, y);
        CloseElement(ak, "ActionIdentity", y = y-1);
        CloseElement(ak, "inResponseTo", y = y-1);
      }
      
      if (m_SignalMode) {
        // In signal mode the action instance id field supplies the InstanceIdentifier directly
        // under SignalControl; ReadContentV0 reads it back into the same field.
        WriteElement(ak, "InstanceIdentifier", this.m_ActionInstanceId, y);
      }

      OpenElement(ak, "PartnerRoute", y++, true);
      OpenElement(ak, "fromPartner", y++, true);
      OpenElement(ak, "PartnerDescription", y++, true);
      WriteWrappedElement(ak, "BusinessDescription", "GlobalBusinessIdentifier", this.m_FromPartnerIdentifier, y);
      WriteElement(ak, "GlobalPartnerClassificationCode", this.m_FromPartnerClassification, y);
      CloseElement(ak, "PartnerDescription", y = y-1);
      CloseElement(ak, "fromPartner", y = y-1); 
      OpenElement(ak, "toPartner", y++, true);
      OpenElement(ak, "PartnerDescription", y++, true);
      WriteWrappedElement(ak, "BusinessDescription", "GlobalBusinessIdentifier", this.m_ToPartnerIdentifier, y);
      WriteElement(ak, "GlobalPartnerClassificationCode", this.m_ToPartnerClassification, y);
      CloseElement(ak, "PartnerDescription", y = y-1);
      CloseElement(ak, "toPartner", y = y-1);
      CloseElement(ak, "PartnerRoute", y = y-1);

      // Performance control.
      if (m_AcceptanceTimeout.GetLength() > 0 || m_ReceiptTimeout.GetLength() > 0 || m_PerformTimeout.GetLength() > 0) {
        OpenElement(ak, "PerformanceControlRequest", y++, true);
          if (m_AcceptanceTimeout.GetLength() > 0) WriteWrappedElement(ak, "timeToAcknowledgeAcceptance", "TimeDuration", this.m_AcceptanceTimeout, y);
          if (m_ReceiptTimeout.GetLength() > 0) WriteWrappedElement(ak, "timeToAcknowledgeReceipt", "TimeDuration", this.m_ReceiptTimeout, y);
          if (m_PerformTimeout.GetLength() > 0) WriteWrappedElement(ak, "timeToPerform", "TimeDuration", this.m_PerformTimeout, y);
        CloseElement(ak, "PerformanceControlRequest", y = y-1);
      }

      if (m_ActionMode) {
        CloseElement(ak, "ActionControl", y = y-1);
      }
      else if (m_SignalMode) {
        // SignalIdentity comes after PartnerRoute and any performance block, which matches the
        // order ReadContentV0 expects.
        OpenElement(ak, "SignalIdentity", y++, true);
          WriteElement(ak, "GlobalBusinessSignalCode", this.m_SignalCode, y);
          WriteElement(ak, "VersionIdentifier", this.m_SignalVersion, y);
        CloseElement(ak, "SignalIdentity", y = y-1);
        CloseElement(ak, "SignalControl", y = y-1);
      }

      CloseElement(ak, "TransactionControl", y = y-1);
    }
    /// <summary>
    /// Uses fixed indent levels instead of a running counter; ay is a scratch buffer reused for the
    /// per-attachment values and the count.
    /// </summary>
    private void WriteContentV1(TextBuffer ak) {
      TextBuffer ay = new TextBuffer();

      OpenElement(ak, "ActivityControl", 2, true);
        WriteElement(ak, "BusinessActivityIdentifier", m_ActivityIdentifier, 3);
      OpenElement(ak, "MessageControl", 3, true);
      WriteWrappedElement(ak, "fromRole", "GlobalPartnerRoleClassificationCode", m_FromPartnerRole, 4);
      WriteWrappedElement(ak, "fromService", "GlobalBusinessServiceCode", m_FromService, 4);

      // The reply block is written only for responses; messageStandard and standardVersion are
      // left out when their buffers are empty.
      if (m_IsResponse) {
        OpenElement(ak, "inReplyTo", 4, true);
        OpenElement(ak, "ActionControl", 5, true);
        OpenElement(ak, "ActionIdentity", 6, true);
        WriteElement(ak, "GlobalBusinessActionCode", this.m_ResponseActionCode, 7);
        if (this.m_ReplyMessageStandard.GetLength() > 0) WriteFreeFormElement(ak, "messageStandard", "FreeFormText", this.m_FreeFormText.GetText(), this.m_ReplyMessageStandard, 7);
        if (this.m_ResponseVersion.GetLength() > 0) WriteWrappedElement(ak, "standardVersion", "VersionIdentifier", m_ResponseVersion, 7);
        CloseElement(ak, "ActionIdentity", 6);
        WriteWrappedElement(ak, "messageTrackingID", "InstanceIdentifier", this.m_MessageTrackingId, 6);
        CloseElement(ak, "ActionControl", 5);
        CloseElement(ak, "inReplyTo", 4);
      }

      OpenElement(ak, "Manifest", 4, true);
      // Each HeaderAttachment becomes one Attachment element in list order, which is the order the
      // reader's positional Attachment[n] lookups rely on.
      for (int y = 0; y < m_Attachments.Count; y++) {
        HeaderAttachment az = (HeaderAttachment)this.m_Attachments[y];
        OpenElement(ak, "Attachment", 5, true);
          ay.SetText(az.GetDescription());
          if (ay.GetLength() > 0) WriteFreeFormElement(ak, "description", "FreeFormText", this.m_FreeFormText.GetText(), ay, 6);

          ay.SetText(az.GetMimeType());
          WriteElement(ak, "GlobalMimeTypeQualifierCode", ay, 6);

          ay.SetText(az.GetUri());
          // A URI without the prefix gets one, so "part1" is written as "cid:part1" and
          // "cid:part1" is left as it is. The reader drops the first four characters to get the
          // bare id back.
          if (!ay.StartsWith("cid:")) {
            ay.SetText("cid:");
            ay.Append(az.GetUri());
          }
          WriteElement(ak, "UniversalResourceIdentifier", ay, 6);
        CloseElement(ak, "Attachment", 5);
      }
      // Recording the count here makes building the XML reset the attachment part of
      // UpdateDirtyState.
      m_AttachmentCount = this.m_Attachments.Count;
      // The count is written as decimal text, so three attachments give "3"; the reader compares
      // it with the number of Attachment elements found.
      ay.SetText(""); ay.AppendInt(m_AttachmentCount);
      WriteWrappedElement(ak, "numberOfAttachments", "CountableAmount", ay, 5);

      // ServiceContentControl is nested inside Manifest, after the attachments and their count.
      OpenElement(ak, "ServiceContentControl", 5, true);
      if (this.m_ActionMode) {
        OpenElement(ak, "ActionIdentity", 6, true);
        WriteElement(ak, "GlobalBusinessActionCode", this.m_ActionCode, 7);
        if (this.m_MessageStandard.GetLength() > 0) WriteFreeFormElement(ak, "messageStandard", "FreeFormText", this.m_FreeFormText.GetText(), this.m_MessageStandard, 7);
        if (this.m_ActionVersion.GetLength() > 0) WriteWrappedElement(ak, "standardVersion", "VersionIdentifier", m_ActionVersion, 7);
        CloseElement(ak, "ActionIdentity", 6);

      }
      else if (this.m_SignalMode) {
        OpenElement(ak, "SignalIdentity", 6, true);
        WriteElement(ak, "GlobalBusinessSignalCode", this.m_SignalCode, 7);
        WriteElement(ak, "VersionIdentifier", this.m_SignalVersion, 7);
        CloseElement(ak, "SignalIdentity", 6);
      }
      CloseElement(ak, "ServiceContentControl", 5);
      CloseElement(ak, "Manifest", 4);

      WriteWrappedElement(ak, "toRole", "GlobalPartnerRoleClassificationCode", m_ToPartnerRole, 4);
      WriteWrappedElement(ak, "toService", "GlobalBusinessServiceCode", m_ToService, 4);
      CloseElement(ak, "MessageControl", 3);
      CloseElement(ak, "ActivityControl", 2);

      // Only 0 and 1 are mapped; the reader accepts just these two words, ignoring case.
      switch (m_UsageCode) {
        case 0: WriteTextElement(ak, "GlobalUsageCode", "Test", 2); break;
        case 1: WriteTextElement(ak, "GlobalUsageCode", "Production", 2); break;
      }

      if (this.m_PayloadBindingId.GetLength() > 0) WriteWrappedElement(ak, "partnerDefinedPIPPayloadBindingId", "ProprietaryReferenceIdentifier", m_PayloadBindingId, 2);
      WriteWrappedElement(ak, "pipCode", "GlobalProcessIndicatorCode", this.m_PipCode, 2);
      WriteWrappedElement(ak, "pipInstanceId", "InstanceIdentifier", this.m_PipInstanceId, 2);
      WriteWrappedElement(ak, "pipVersion", "VersionIdentifier", this.m_PipVersion, 2);

      // Quality of services.
      if (m_QosElements.Count > 0) {
        OpenElement(ak, "QualityOfServiceSpecification", 2, true);
        for (int y = 0; y < m_QosElements.Count; y++) {
          QosElement aa = (QosElement)m_QosElements[y];
          OpenElement(ak, "QualityOfServiceElement", 3, true);
            WriteTextElement(ak, "QualityOfServiceClassificationCode", aa.GetCode(), 4);
            WriteTextElement(ak, "Value", aa.GetValue(), 4);
          CloseElement(ak, "QualityOfServiceElement", 3);
        }
        CloseElement(ak, "QualityOfServiceSpecification", 2);
      }

      // The same condition picks the closing tag name, so the open and close always match.
      OpenElement(ak, m_KnownPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2, true);
      OpenElement(ak, "PartnerIdentification", 3, true);
      if (this.m_Domain.GetLength() > 0) WriteFreeFormElement(ak, "domain", "FreeFormText", this.m_FreeFormText.GetText(), this.m_Domain, 4);
      WriteElement(ak, "GlobalBusinessIdentifier", this.m_BusinessIdentifier, 4);
      if (this.m_LocationId.GetLength() > 0) WriteWrappedElement(ak, "locationID", "Value", this.m_LocationId, 4);
      // The URL is written only for an unknown partner; domain and location are written only when
      // nonempty.
      if (!m_KnownPartner) {
        WriteElement(ak, "UniformResourceLocator", this.m_ResourceLocator, 4);
      }
      CloseElement(ak, "PartnerIdentification", 3);
      CloseElement(ak, m_KnownPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2);

    }
    protected internal override void ParseXml() {
      // Versions other than 0 or 1 read nothing and leave all fields as they were.
      bool x = GetVersion() == 1;
      if (x) ReadContentV1();
      else if (GetVersion() == 0) {
        ReadContentV0();
      }
    }
    /// <summary>
    /// In each ReadElement call the first path leads to the element to read, and the second path is
    /// applied from that element to decide where the cursor ends. For example,
    /// "initiatingPartner/GlobalBusinessIdentifier" with "../.." returns to ProcessIdentity.
    /// </summary>
    private void ReadContentV0() {
      // ServiceHeader/ProcessControl
      MoveTo("/ServiceHeader/ProcessControl/ProcessIdentity", true);
      ReadElement(this.m_ProcessCode, "GlobalProcessCode", "..", true);
      ReadElement(this.m_PipCode, "GlobalProcessIndicatorCode", "..", true);
      ReadElement(this.m_PipInstanceId, "InstanceIdentifier", "..", true);
      ReadElement(this.m_PipVersion, "VersionIdentifier", "..", true);
      ReadElement(this.m_BusinessIdentifier, "initiatingPartner/GlobalBusinessIdentifier", "../..", true);
      // Relative moves from ProcessIdentity reach its siblings under ProcessControl.
      MoveTo("../ServiceRoute", true);
      ReadElement(this.m_FromService, "fromService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
      ReadElement(this.m_ToService, "toService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
      MoveTo("../TransactionControl/PartnerRoleRoute", true);
      ReadElement(this.m_FromPartnerRole, "fromRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
      ReadElement(this.m_ToPartnerRole, "toRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
      MoveTo("../TransactionIdentity", true);
      ReadElement(this.m_TransactionCode, "GlobalTransactionCode", "..", true);
      ReadElement(this.m_TransactionInstanceId, "InstanceIdentifier", "..", true);
      // Goes back up to TransactionControl, where the action and signal containers are looked for.
      MoveTo("..", true);
      bool x;
      // ActionControl is optional; after reading ActionIdentity the cursor returns to
      // TransactionControl.
      m_ActionMode = x = MoveTo("ActionControl", false);
      bool y = !x;
      if (!y) {
        MoveTo("ActionIdentity", true);
        ReadElement(this.m_ActionCode, "GlobalBusinessActionCode", "..", true);
        ReadElement(this.m_ActionInstanceId, "InstanceIdentifier", "..", true);
        y = !HasChild("VersionIdentifier");
        if (!y) ReadElement(this.m_ActionVersion, "VersionIdentifier", "..", false);
        MoveTo("../..", true);
      }
      // SignalControl is required only when no ActionControl was found, so a header with neither
      // fails here.
      m_SignalMode = x = MoveTo("SignalControl", !m_ActionMode);
      y = !x;
      if (!y) {
        MoveTo("SignalIdentity", true);
        ReadElement(this.m_SignalCode, "GlobalBusinessSignalCode", "..", true);
        ReadElement(this.m_SignalVersion, "VersionIdentifier", "..", true);
        // The signal's instance id sits beside SignalIdentity, and the ".." return leaves the
        // cursor on SignalControl before the next move goes up one more level.
        ReadElement(this.m_ActionInstanceId, "../InstanceIdentifier", "..", true);
        MoveTo("..", true);
      }
      // A header holding both containers is rejected with code 3008.
      y = !(m_ActionMode && m_SignalMode);
      if (!y) throw new InteropException(3008, "Cannot specify both a signal and an action.");
      y = !m_ActionMode;
      // Moves back into whichever container was found, because PartnerRoute is read from inside
      // it.
      if (!y) MoveTo("ActionControl", true);
      else {
        y = !m_SignalMode;
        if (!y) MoveTo("SignalControl", true);
      }
      MoveTo("PartnerRoute", true);
      // Every partner read goes back to PartnerRoute, so the next path starts from the same place.
      ReadElement(this.m_FromPartnerIdentifier, "fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
      ReadElement(this.m_FromPartnerClassification, "fromPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
      ReadElement(this.m_ToPartnerIdentifier, "toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
      ReadElement(this.m_ToPartnerClassification, "toPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
      // inResponseTo is looked for as a sibling of PartnerRoute; it is required in signal mode and
      // optional otherwise, and whether it is found sets m_IsResponse.
      m_IsResponse = x = MoveTo("../inResponseTo/ActionIdentity", m_SignalMode);
      y = !x;
      if (!y) {
        ReadElement(this.m_ResponseActionCode, "GlobalBusinessActionCode", "..", true);
        ReadElement(this.m_MessageTrackingId, "InstanceIdentifier", "..", true);
      }
    }
    /// <summary>
    /// Walks the second layout in document order and keeps the cursor at a known element between
    /// steps; reading messageTrackingID ends back on MessageControl.
    /// </summary>
    private void ReadContentV1() {
      // ServiceHeader/ProcessControl
      MoveTo("/ServiceHeader/ProcessControl/ActivityControl", true);
        ReadElement(this.m_ActivityIdentifier, "BusinessActivityIdentifier", "..", true);
      MoveTo("MessageControl", true);
        ReadElement(this.m_FromPartnerRole, "fromRole/GlobalPartnerRoleClassificationCode", "../..", true);
        ReadElement(this.m_FromService, "fromService/GlobalBusinessServiceCode", "../..", true);
      
      TextBuffer aa, ab, ac;
      HeaderAttachment ad;
      ObjectList ae;
      bool ah;
      int ai;
      string aj;
      string ak;
      TextBuffer al;
      int am;
      bool aq;
      // An inReplyTo/ActionControl block marks the header as a response; inside it,
      // ActionIdentity, messageStandard and standardVersion are each optional.
      m_IsResponse = aq = MoveTo("inReplyTo/ActionControl", false);
      bool ar = !aq;
      if (!ar) {
        ar = !MoveTo("ActionIdentity", false);
        if (!ar) {
          ReadElement(this.m_ResponseActionCode, "GlobalBusinessActionCode", "..", true);
          ar = !MoveTo("messageStandard", false);
          if (!ar) ReadElement(this.m_ReplyMessageStandard, "FreeFormText", "../..", true);
          ar = !MoveTo("standardVersion", false);
          if (!ar) ReadElement(this.m_ResponseVersion, "VersionIdentifier", "../..", true);
          // Steps back from ActionIdentity to ActionControl so that the tracking-id path and its
          // four-level return end on MessageControl.
          Navigate("..");
        }
        ReadElement(this.m_MessageTrackingId, "messageTrackingID/InstanceIdentifier", "../../../..", true);
      }

      MoveTo("Manifest", true);

      // Attachments are found by a 1-based position built from the list size; with an empty list
      // the first lookup is "Attachment[1]", and the loop ends at the first position that is
      // missing.
      while (MoveTo("Attachment[" + (m_Attachments.Count + 1) + "]", false)) {
        aa = new TextBuffer();
        ab = new TextBuffer();
        ac = new TextBuffer();
        ar = !MoveTo("description", false);
        if (!ar) ReadElement(aa, "FreeFormText", "../..", true);
        ReadElement(ab, "GlobalMimeTypeQualifierCode", "..", true);
        ReadElement(ac, "UniversalResourceIdentifier", "../..", true);
        // Drops the first four characters of the URI, so "cid:part1" becomes "part1", the form
        // compared with the store's content ids.
        ac.RemoveStart(4);

        ad = null;
        if (this.m_AttachmentStore != null) {
          ae = this.m_AttachmentStore.GetAttachments();
          // Searches the store from m_AttachmentStart and stops at the first match; ad is left
          // holding the matching attachment.
          for (ah = false, ai = this.m_AttachmentStart; ai < ae.Count && !ah; ++ai) {
            ad = (HeaderAttachment)ae[ai];
            aj = ad.GetContentId();
            // Angle brackets around a stored content id are removed before comparing, so "<part1>"
            // is compared as "part1".
            ar = !aj.StartsWith("<", System.StringComparison.Ordinal);
            if (!ar) aj = StringHelper2.Substring(aj, 1);
            ar = !aj.EndsWith(">", System.StringComparison.Ordinal);
            if (!ar) aj = StringHelper2.Substring(aj, 0, aj.Length - 1);
            ah = ac.TextEquals(aj);
          }
          ar = ah;
          if (!ar) {
            ak = "Cannot find attachment with matching content id.";
            // With a store present, every manifest entry must match a stored attachment; otherwise
            // reading fails with code 3006.
            throw new InteropException(3006, ak);
          }
          ad.SetSource(m_AttachmentSource);
        }
        else {
          // Without a store, a new attachment is built and takes its MIME type from the header; a
          // matched stored attachment keeps its own.
          ad = new HeaderAttachment();
          ad.SetMimeType(ab.GetText());
        }
        ad.SetUri(ac.GetText());
        ad.SetDescription(aa.GetText());
        m_Attachments.Add(ad);
      }
      al = new TextBuffer();
      ReadElement(al, "numberOfAttachments/CountableAmount", "../..", true);
      am = al.ToInt();
      // The declared count must equal the number of Attachment elements read; for example, two
      // elements with a CountableAmount of 3 throws code 3008.
      if (am != this.m_Attachments.Count) throw new InteropException(3008, "Invalid number of attachments.");
      m_AttachmentCount = am;

      MoveTo("ServiceContentControl", true);
      // ActionIdentity is optional and SignalIdentity is required only without it; both branches
      // end with the cursor back on ServiceContentControl.
      m_ActionMode = aq = MoveTo("ActionIdentity", false);
      ar = !aq;
      if (!ar) {
        ReadElement(this.m_ActionCode, "GlobalBusinessActionCode", "..", true);
        ar = !MoveTo("messageStandard", false);
        if (!ar) ReadElement(this.m_MessageStandard, "FreeFormText", "../..", true);
        ar = !MoveTo("standardVersion", false);
        if (!ar) ReadElement(this.m_ActionVersion, "VersionIdentifier", "../..", true);
        MoveTo("..", true);
      }
      m_SignalMode = aq = MoveTo("SignalIdentity", !m_ActionMode);
      ar = !aq;
      if (!ar) {
        ReadElement(this.m_SignalCode, "GlobalBusinessSignalCode", "..", true);
        ReadElement(this.m_SignalVersion, "VersionIdentifier", "../..", true);
      }
      ar = !(m_ActionMode && m_SignalMode);
      if (!ar) throw new InteropException(3008, "Cannot specify both a signal and an action.");

      // Goes up through Manifest to MessageControl to reach toRole, which comes after Manifest in
      // the layout.
      ReadElement(this.m_ToPartnerRole, "../../toRole/GlobalPartnerRoleClassificationCode", "../..", true);
      ReadElement(this.m_ToService, "toService/GlobalBusinessServiceCode", "../..", true);

      TextBuffer am2 = new TextBuffer();
      // GlobalUsageCode is a child of ProcessControl, and the cursor ends there for the remaining
      // reads.
      ReadElement(am2, "../../GlobalUsageCode", "..", true);
      // Only "test" and "production", ignoring case, are accepted; they map to 0 and 1, and any
      // other text throws code 3008.
      ar = !am2.EqualsIgnoreCase("test");
      if (!ar) m_UsageCode = 0;
      else {
        ar = !am2.EqualsIgnoreCase("production");
        if (!ar) m_UsageCode = 1;
        else throw new InteropException(3008, "Unknown value for GlobalUsageCode.");
      }

      ar = !MoveTo("partnerDefinedPIPPayloadBindingId", false);
      if (!ar) ReadElement(this.m_PayloadBindingId, "ProprietaryReferenceIdentifier", "../..", true);
      // ReadAt has no return path and leaves the cursor on the element it read, which is why the
      // next paths begin with "../..".
      this.ReadAt(this.m_PipCode, "pipCode/GlobalProcessIndicatorCode", true);
      this.ReadAt(this.m_PipInstanceId, "../../pipInstanceId/InstanceIdentifier", true);
      ReadElement(this.m_PipVersion, "../../pipVersion/VersionIdentifier", "../..", true);

      ar = !MoveTo("QualityOfServiceSpecification",false);
      if (!ar) {
        m_QosElements.Clear();
        // Each pass reads one element by 1-based position and returns to
        // QualityOfServiceSpecification for the next lookup; the list is cleared first, so earlier
        // entries are replaced.
        while (MoveTo("QualityOfServiceElement[" + (m_QosElements.Count + 1) + "]", false)) {
          TextBuffer aw = new TextBuffer();
          TextBuffer ax = new TextBuffer();
          this.ReadAt(aw, "QualityOfServiceClassificationCode", true);
          ReadElement(ax, "../Value", "../..", true);
          m_QosElements.Add(new QosElement(aw.GetText(), ax.GetText()));
        }
        MoveTo("..", true);
      }

      // Exactly one of the two partner elements must be present: an unknown one is required when
      // no known one exists, and having both throws code 3008.
      m_KnownPartner = MoveTo("KnownInitiatingPartner", false);
      ar = m_KnownPartner;
      if (!ar) MoveTo("UnknownInitiatingPartner", true); 
      else {
        ar = !m_KnownPartner || !MoveTo("../UnknownInitiatingPartner", false);
        if (!ar) throw new InteropException(3008, "Cannot specify both known and unkwnon partner.");
      }

      MoveTo("PartnerIdentification", true);
        // A known partner reads domain (defaulting to "DUNS"), identifier and optional location;
        // an unknown partner reads only the URL.
        ar = !m_KnownPartner;
        if (!ar) {
          ar = !MoveTo("domain", false);
          if (!ar) ReadElement(this.m_Domain, "FreeFormText/", "../..", true);
          else this.m_Domain.SetText("DUNS");
          ReadElement(this.m_BusinessIdentifier, "GlobalBusinessIdentifier", "..", true);
          ar = !MoveTo("locationID", false);
          if (!ar) ReadElement(this.m_LocationId, "Value/", "../..", true);
        }
        else this.ReadAt(this.m_ResourceLocator, "UniformResourceLocator", true);
      MoveTo("..", true);

    }

    public string GetFreeFormText() {
      string y = this.m_FreeFormText.GetText();
      return y;
    }
    public string GetProcessCode() {
      string y = this.m_ProcessCode.GetText();
      return y;
    }
    /// <summary>
    /// Returns the live list, not a copy, so changes to it affect the next BuildXml and
    /// UpdateDirtyState.
    /// </summary>
    public ObjectList GetAttachments() {
      ObjectList y = this.m_Attachments;
      return y;
    }
    public string GetFromPartnerClassification() {
      string y = this.m_FromPartnerClassification.GetText();
      return y;
    }
    public string GetToPartnerClassification() {
      string y = this.m_ToPartnerClassification.GetText();
      return y;
    }
    public string GetTransactionCode() {
      string y = this.m_TransactionCode.GetText();
      return y;
    }
    public string GetTransactionInstanceId() {
      string y = this.m_TransactionInstanceId.GetText();
      return y;
    }
    public string GetAcceptanceTimeout() {
      string y = this.m_AcceptanceTimeout.GetText();
      return y;
    }
    public string GetReceiptTimeout() {
      string y = this.m_ReceiptTimeout.GetText();
      return y;
    }
    public string GetPerformTimeout() {
      string y = this.m_PerformTimeout.GetText();
      return y;
    }

    /// <summary>
    /// The string setters all go through SetField; the bool setters assign their fields directly,
    /// and among the direct setters only SetUsageCode sets isDirty itself.
    /// </summary>
    public void SetActionInstanceId(string x) { SetField(this.m_ActionInstanceId, x); }
    public void SetActivityIdentifier(string x) { SetField(this.m_ActivityIdentifier, x); }
    public void SetFreeFormText(string x) { SetField(this.m_FreeFormText, x); }
    public void SetFromPartnerRole(string x) { SetField(this.m_FromPartnerRole, x); }
    public void SetFromService(string x) { SetField(this.m_FromService, x); }
    public void SetIsResponse(bool x) { m_IsResponse = x; }
    public void SetResponseActionCode(string x) { SetField(this.m_ResponseActionCode, x); }
    public void SetReplyMessageStandard(string x) { SetField(this.m_ReplyMessageStandard, x); }
    public void SetResponseVersion(string x) { SetField(this.m_ResponseVersion, x); }
    public void SetMessageTrackingId(string x) { SetField(this.m_MessageTrackingId, x); }
    public void SetToPartnerRole(string x) { SetField(this.m_ToPartnerRole, x); }
    public void SetToService(string x) { SetField(this.m_ToService, x); }
    public void SetWriteXmlDeclaration(bool x) { m_WriteXmlDeclaration = x; }
    /// <summary>
    /// The flag passed in goes to action mode and its negation to signal mode, so
    /// SetActionMode(true) gives action=true and signal=false; after either mode setter exactly one
    /// mode is on.
    /// </summary>
    public void SetActionMode(bool x) { m_ActionMode = !(m_SignalMode = !x); }
    public void SetActionCode(string x) { SetField(this.m_ActionCode, x); }
    public void SetMessageStandard(string x) { SetField(this.m_MessageStandard, x); }
    public void SetActionVersion(string x) { SetField(this.m_ActionVersion, x); }
    public void SetSignalMode(bool x) { m_SignalMode = !(m_ActionMode = !x); }
    public void SetSignalCode(string x) { SetField(this.m_SignalCode, x); }
    public void SetSignalVersion(string x) { SetField(this.m_SignalVersion, x); }
    public void SetUsageCode(int x) { m_UsageCode = x; isDirty = true; }
    public void SetPayloadBindingId(string x) { SetField(this.m_PayloadBindingId, x); }
    public void SetPipCode(string x) { SetField(this.m_PipCode, x); }
    public void SetPipInstanceId(string x) { SetField(this.m_PipInstanceId, x); }
    public void SetPipVersion(string x) { SetField(this.m_PipVersion, x); }
    public void SetProcessCode(string x) { SetField(this.m_ProcessCode, x); }
    public void SetKnownPartner(bool x) { m_KnownPartner = x; }
    public void SetDomain(string x) { SetField(this.m_Domain, x); }
    public void SetBusinessIdentifier(string x) { SetField(this.m_BusinessIdentifier, x); }
    public void SetLocationId(string x) { SetField(this.m_LocationId, x); }
    public void SetResourceLocator(string x) { SetField(this.m_ResourceLocator, x); }
    public void SetFromPartnerIdentifier(string x) { SetField(this.m_FromPartnerIdentifier, x); }
    public void SetFromPartnerClassification(string x) { SetField(this.m_FromPartnerClassification, x); }
    public void SetToPartnerIdentifier(string x) { SetField(this.m_ToPartnerIdentifier, x); }
    public void SetToPartnerClassification(string x) { SetField(this.m_ToPartnerClassification, x); }
    public void SetTransactionCode(string x) { SetField(this.m_TransactionCode, x); }
    public void SetTransactionInstanceId(string x) { SetField(this.m_TransactionInstanceId, x); }
    public void SetAcceptanceTimeout(string x) { SetField(this.m_AcceptanceTimeout, x); }
    public void SetReceiptTimeout(string x) { SetField(this.m_ReceiptTimeout, x); }
    public void SetPerformTimeout(string x) { SetField(this.m_PerformTimeout, x); }
  }

  /// <summary>
  /// Keeps per-message request settings and a list of parts, answers two header names itself, and
  /// passes entry and attachment output on to an optional sink.
  /// </summary>
  internal sealed class ServiceMessageContext : WebSocketBase {
    /// <summary>
    /// Set only when the first constructor argument is a MessageSink; while it is null every
    /// forwarding method does nothing.
    /// </summary>
    private MessageSink m_Sink = null;  

    private ObjectList m_Entries = new ObjectList();
    private string m_SoapAction = null;
    private string m_EndpointUrl = null;
    private string m_MimeType = null;
    private ObjectList m_Parts = new ObjectList();    // message parts
    /// <summary>
    /// -1 means no part is selected; ResetFields puts it back to -1.
    /// </summary>
    private int m_PartIndex = -1;               // selected part index
    private string m_Recipient = null;
    private Certificate m_Certificate = null;
    private string m_Response = null;
    /// <summary>
    /// Built once in the constructor, and kept across ResetFields since only the fields listed
    /// there are cleared.
    /// </summary>
    private HexEscape m_Escape = null;

    public ServiceMessageContext(object x, object y) : base(x, y) { 
			m_Escape = new HexEscape(null, y);
			m_Escape.SetMode(3);
			m_Escape.SetStrict(true);
      if (x is MessageSink) this.m_Sink = (MessageSink)x;
    }

    public void SetSoapAction(string x) { this.m_SoapAction = x; }
    public void SetEndpointUrl(string x) { this.m_EndpointUrl = x; }
    public void SetMimeType(string x) { this.m_MimeType = x; }
    /// <summary>
    /// Resizes the part list to x entries; added entries are new empty parts.
    /// </summary>
    public void AddPart(int x) {
      while (this.m_Parts.Count < x) this.m_Parts.Add(new ServiceMessageContext.MessagePart());
      // The loop fills every new slot with a MessagePart before resizing, so the setters' casts
      // always find a part at any index below x.
      this.m_Parts.Resize(x);
    }
    /// <summary>
    /// No range check happens here; the part setters ignore an index outside the current list
    /// instead.
    /// </summary>
    public void SelectPart(int x) { this.m_PartIndex = x; }
    /// <summary>
    /// With no selection (-1) or an index at or past the part count, the name is silently dropped;
    /// the value and type setters follow the same rule.
    /// </summary>
    public void SetPartName(string x) { if (this.m_PartIndex < this.m_Parts.Count && this.m_PartIndex >= 0) ((ServiceMessageContext.MessagePart)this.m_Parts[this.m_PartIndex]).SetName(x); }
    public void SetPartValue(string x) { if (this.m_PartIndex < this.m_Parts.Count && this.m_PartIndex >= 0) ((ServiceMessageContext.MessagePart)this.m_Parts[this.m_PartIndex]).SetValue(x); }
    public void SetPartType(string x) { if (this.m_PartIndex < this.m_Parts.Count && this.m_PartIndex >= 0) ((ServiceMessageContext.MessagePart)this.m_Parts[this.m_PartIndex]).SetType (x); }
    public void SetRecipient(string x) { this.m_Recipient = x; }

    /// <summary>
    /// Clears state by running the same field reset used by the base class chain.
    /// </summary>
    public override void ClearState() {
      ResetFields();
    }

    /// <summary>
    /// "TransferredHeaders" is answered only on a get; a set with that name falls through to the
    /// base. "Response" returns the stored text on a get (null until set), and on a set stores the
    /// option's value and returns "".
    /// </summary>
    protected internal override string ResolveHeaderValue(OptionReader x) {
      string y; 
      if (x.IsNamed("TransferredHeaders") && x.IsGet()) y = GetTransferredHeaders(); 
      else if (x.IsNamed("Response")) {
        if (x.IsGet()) { 
          y = this.m_Response;
        }
        else {
          this.m_Response = x.GetValue();
          y = "";
        }
      }
      else y = base.ResolveHeaderValue(x);
      return y;
    }

    public void SendBinaryAttachment(string x, string y, byte[] z) {
      // Without a sink the attachment is discarded and no error is raised; the other forwarding
      // methods behave the same way.
      if (m_Sink != null) this.m_Sink.OnBinaryAttachment(x, y, z);
    }
    public void SendLinkedPart(string x, string y, string z, string aa, string ab, string ac) {
      if (m_Sink != null) m_Sink.OnLinkedPart(x, y, z, aa, ab, ac);
    }
    public void SendTextAttachment(string x, string y, string z) {
      if (m_Sink != null) m_Sink.OnTextAttachment(x, y, z);
    }

    public override void WriteIntEntry(int x, string y, string z) {
      if (m_Sink != null) m_Sink.OnIntEntry (x, y, z);
    }
    public override void WriteStringEntry(int x, string y) {
      if (m_Sink != null) m_Sink.OnStringEntry (x, y);
    }
    public override void WriteBoolEntries(string x, bool[] y) {
      if (m_Sink != null) m_Sink.OnBoolEntries(x, y);
    }

    /// <summary>
    /// Lists are replaced with new instances rather than cleared; the sink and escape helper are
    /// kept.
    /// </summary>
    protected internal override void ResetFields() {
      base.ResetFields();
      this.m_SoapAction = null;
			this.m_EndpointUrl = null;
			this.m_Entries = new ObjectList();
			this.m_MimeType = null;
      this.m_Parts = new ObjectList();
			this.m_PartIndex = -1;
      this.m_Recipient = null;
			this.m_Certificate = null;
			this.m_Response = null;

    }

    /// <summary>
    /// A part's name, value and type start as empty strings rather than null.
    /// </summary>
    private sealed class MessagePart {
			private string m_Name = null;
			private string m_Value = null;
			private string m_Type = null;
			private ObjectList m_Items = new ObjectList();

			public MessagePart() {
				m_Name = "";
				m_Value = "";
				m_Type = "";
      }
      public void SetValue (string x) {
        this.m_Value = x;
      }
      public void SetName (string x) {
        this.m_Name = x;
      }
      public void SetType (string x) {
        this.m_Type = x;
      }
    }
  }
}
