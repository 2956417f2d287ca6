/*
 * Supplies the operation objects for the "CRMOnlineWLID" version, with
 * CrmOnlineWlidEntityOperation as the entity reader. Its session check needs a non-empty
 * _securitydata plus the base expiry test. Apart from the entity reader and a null nullable
 * reader, each slot returns the same operation class as CrmOnlineConnectionType, built new on
 * every call.
 */
using System.Data.Common;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Net.Security;
using System.Xml.Serialization;
using System.Reflection.Emit;

namespace  CrmConnector {

  internal sealed class CrmOnlineWlidConnectionType : ConnectionType {

    /// <summary>
    /// Security data must be present and the session unexpired. The base check is always evaluated
    /// first.
    /// </summary>
    public override bool IsSessionValid(AttributeContainer session) {
      bool valid = true;
      string securityData = session.GetAttr("_securitydata");
      if (AttributeHelper.IsNullOrEmpty(securityData)) {
        valid = false;
      }
      return base.IsSessionValid(session) && valid;
    }


    /// <summary>
    /// CrmOnlineWlidEntityOperation is the entity reader only for this type.
    /// </summary>
    public override IConnectorOperation CreateEntityReader() {
      IConnectorOperation operation = new CrmOnlineWlidEntityOperation();
      return operation;
    }


    public override IConnectorOperation CreateStringReader() {
      IConnectorOperation operation = new RetrieveAllEntitiesOperation();
      return operation;
    }


    public override IConnectorOperation CreateLookupReader() {
      IConnectorOperation operation = new RetrieveEntityOperation();
      return operation;
    }


    /// <summary>
    /// The date and option readers both return SecureOptionOperation.
    /// </summary>
    public override IConnectorOperation CreateDateReader() {
      IConnectorOperation operation = new SecureOptionOperation();
      return operation;
    }


    public override IConnectorOperation CreateOptionReader() {
      IConnectorOperation operation = new SecureOptionOperation();
      return operation;
    }


    public override IConnectorOperation CreateGuidReader() {
      IConnectorOperation operation = new SecureGuidOperation();
      return operation;
    }


    /// <summary>
    /// Returns null, unlike CrmOnlineConnectionType, so callers must handle a missing nullable
    /// reader for this version.
    /// </summary>
    public override IConnectorOperation CreateNullableReader() {
      IConnectorOperation operation = null;
      return operation;
    }


    /// <summary>
    /// SecureFileOperation, as in the other non-4.0 types.
    /// </summary>
    public override IConnectorOperation CreateFileReader() {
      IConnectorOperation operation = new SecureFileOperation();
      return operation;
    }


    public override IConnectorOperation CreateSetReader() {
      IConnectorOperation operation = new SecureSetOperation();
      return operation;
    }


    public override IConnectorOperation CreateMoneyReader() {
      IConnectorOperation operation = new DeleteEntityDefaultNsHandler();
      return operation;
    }


    public override IConnectorOperation CreateBoolReader() {
      IConnectorOperation operation = new RemoveMemberListHandler();
      return operation;
    }


    public override IConnectorOperation CreateIntReader() {
      IConnectorOperation operation = new RemoveCampaignItemHandler();
      return operation;
    }


    public override IConnectorOperation CreateDecimalReader() {
      IConnectorOperation operation = new UpdateEntityConnector();
      return operation;
    }


    public override IConnectorOperation CreateOwnerReader() {
      IConnectorOperation operation = new UpdateEntitiesHandler();
      return operation;
    }


    /// <summary>
    /// SecureStateOperation; the 4.0 types return null here.
    /// </summary>
    public override IConnectorOperation CreateStateReader() {
      IConnectorOperation operation = new SecureStateOperation();
      return operation;
    }


    public override IConnectorOperation CreateRelationReader() {
      IConnectorOperation operation = new SetStateConnector();
      return operation;
    }


    public override IConnectorOperation CreateCollectionReader() {
      IConnectorOperation operation = new SecureCollectionOperation();
      return operation;
    }


    public override IConnectorOperation CreateRawReader() {
      IConnectorOperation operation = new SecureRawOperation();
      return operation;
    }


    /// <summary>
    /// The writer the request handlers execute for this version.
    /// </summary>
    public override IConnectorOperation CreateResultWriter() {
      IConnectorOperation operation = new SecureResultWriterOperation();
      return operation;
    }
  }
}
