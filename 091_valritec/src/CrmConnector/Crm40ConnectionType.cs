/*
 * Supplies the operation objects for the "CRM4.0" version, with DirectCrmLogin as the entity
 * reader and a set of operation classes distinct from those of the 2011 and online types. Three
 * slots (the nullable, owner and state readers) return null, so a caller must check before using
 * them. Session validity is exactly the base expiry check, and each non-null Create call returns a
 * new instance.
 */
using System.Data.Common;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Net.Security;
using System.Xml.Serialization;
using System.Reflection.Emit;

namespace  CrmConnector {

  internal sealed class Crm40ConnectionType : ConnectionType {

    /// <summary>
    /// No requirement of its own is added; only _expiredtime decides validity.
    /// </summary>
    public override bool IsSessionValid(AttributeContainer session) {
      bool valid = base.IsSessionValid(session);
      return valid;
    }


    /// <summary>
    /// DirectCrmLogin is the entity reader; Crm40IfdConnectionType uses CrmTicketLogin instead.
    /// </summary>
    public override IConnectorOperation CreateEntityReader() {
      IConnectorOperation operation = new DirectCrmLogin();
      return operation;
    }


    public override IConnectorOperation CreateStringReader() {
      IConnectorOperation operation = new ListEntitiesWebOperation();
      return operation;
    }


    public override IConnectorOperation CreateLookupReader() {
      IConnectorOperation operation = new DescribeEntityOperation();
      return operation;
    }


    public override IConnectorOperation CreateDateReader() {
      IConnectorOperation operation = new DateOperation();
      return operation;
    }


    public override IConnectorOperation CreateOptionReader() {
      IConnectorOperation operation = new RetrieveMultipleConnector();
      return operation;
    }


    public override IConnectorOperation CreateGuidReader() {
      IConnectorOperation operation = new GuidOperation();
      return operation;
    }


    /// <summary>
    /// Returns null, so a caller asking for this reader must handle its absence.
    /// </summary>
    public override IConnectorOperation CreateNullableReader() {
      IConnectorOperation operation = null;
      return operation;
    }


    public override IConnectorOperation CreateFileReader() {
      IConnectorOperation operation = new FileOperation();
      return operation;
    }


    public override IConnectorOperation CreateSetReader() {
      IConnectorOperation operation = new SetOperation();
      return operation;
    }


    /// <summary>
    /// The prefixed delete handler, shared with Crm40IfdConnectionType.
    /// </summary>
    public override IConnectorOperation CreateMoneyReader() {
      IConnectorOperation operation = new DeleteEntityPrefixedHandler();
      return operation;
    }


    public override IConnectorOperation CreateBoolReader() {
      IConnectorOperation operation = new RemoveMemberListLegacyHandler();
      return operation;
    }


    public override IConnectorOperation CreateIntReader() {
      IConnectorOperation operation = new RemoveCampaignItemLegacyHandler();
      return operation;
    }


    public override IConnectorOperation CreateDecimalReader() {
      IConnectorOperation operation = new UpdateByKeyConnector();
      return operation;
    }


    /// <summary>
    /// Null, as are the nullable and state readers of this type.
    /// </summary>
    public override IConnectorOperation CreateOwnerReader() {
      IConnectorOperation operation = null;
      return operation;
    }


    public override IConnectorOperation CreateStateReader() {
      IConnectorOperation operation = null;
      return operation;
    }


    /// <summary>
    /// SetStateConnector2 here, not the SetStateConnector returned by the newer types.
    /// </summary>
    public override IConnectorOperation CreateRelationReader() {
      IConnectorOperation operation = new SetStateConnector2();
      return operation;
    }


    public override IConnectorOperation CreateCollectionReader() {
      IConnectorOperation operation = new CollectionOperation();
      return operation;
    }


    public override IConnectorOperation CreateRawReader() {
      IConnectorOperation operation = new RawOperation();
      return operation;
    }


    /// <summary>
    /// ResultWriterOperation is the writer the associate and disassociate handlers execute when
    /// this type is chosen.
    /// </summary>
    public override IConnectorOperation CreateResultWriter() {
      IConnectorOperation operation = new ResultWriterOperation();
      return operation;
    }
  }
}
