/*
 * Defines the per-version factory that supplies connector operations, the base session-expiry
 * check, and the mapping from a version string to a concrete factory. Each subclass returns its
 * own operation objects from the Create methods. Callers obtain a factory through
 * ForConnectionType and then ask it for the operations they need, for example the result writer
 * that the request handlers execute.
 */
using System;
using System.Data.Common;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Net.Security;
using System.Xml.Serialization;
using System.Reflection.Emit;

namespace  CrmConnector {

  internal abstract class ConnectionType {

    public abstract IConnectorOperation CreateEntityReader();

    public abstract IConnectorOperation CreateStringReader();

    public abstract IConnectorOperation CreateLookupReader();

    public abstract IConnectorOperation CreateDateReader();

    public abstract IConnectorOperation CreateOptionReader();

    public abstract IConnectorOperation CreateGuidReader();

    public abstract IConnectorOperation CreateNullableReader();

    public abstract IConnectorOperation CreateFileReader();

    public abstract IConnectorOperation CreateSetReader();

    public abstract IConnectorOperation CreateMoneyReader();

    public abstract IConnectorOperation CreateBoolReader();

    public abstract IConnectorOperation CreateIntReader();

    public abstract IConnectorOperation CreateDecimalReader();

    public abstract IConnectorOperation CreateOwnerReader();

    public abstract IConnectorOperation CreateStateReader();

    public abstract IConnectorOperation CreateRelationReader();

    public abstract IConnectorOperation CreateCollectionReader();

    public abstract IConnectorOperation CreateRawReader();

    public abstract IConnectorOperation CreateResultWriter();

    /// <summary>
    /// A session counts as valid only while its _expiredtime is at or after the current time. The
    /// current time is formatted as yyyy-MM-ddTHH:mm:ss plus Z and compared as text, which orders
    /// correctly only when _expiredtime uses the same fixed-width layout. A missing or empty expiry
    /// makes the session invalid.
    /// </summary>
    public virtual bool IsSessionValid(AttributeContainer session) {
      bool valid = true;
      string expiredTime = session.GetAttr("_expiredtime");
      string now = DateFormatter.Now().Format("yyyy-MM-dd'T'HH:mm:ss") + "Z";
      if (AttributeHelper.IsNullOrEmpty(expiredTime) || now.CompareTo(expiredTime) > 0) {
        valid = false;
      }
      return valid;
    }

    /// <summary>
    /// Matching ignores case. CRM2013 shares the 2011 factory, CRM2013IFD shares the 2011 IFD one,
    /// and CRMOnlineOffice365 shares the online one. Any unlisted value returns null.
    /// </summary>
    public static ConnectionType ForConnectionType(string version) {
      ConnectionType connectionType = null;
      if (TextHelper.EqualsIgnoreCase(version, "CRM4.0IFD")) {
        connectionType = new Crm40IfdConnectionType();
      } else if (TextHelper.EqualsIgnoreCase(version, "CRM4.0")) {
        connectionType = new Crm40ConnectionType();
      } else if (TextHelper.EqualsIgnoreCase(version, "CRM2013")) {
        connectionType = new Crm2011ConnectionType();
      } else if (TextHelper.EqualsIgnoreCase(version, "CRM2011")) {
        connectionType = new Crm2011ConnectionType();
      } else if (TextHelper.EqualsIgnoreCase(version, "CRM2011IFD")) {
        connectionType = new Crm2011IfdConnectionType();
      } else if (TextHelper.EqualsIgnoreCase(version, "CRM2013IFD")) {
        connectionType = new Crm2011IfdConnectionType();
      } else if (TextHelper.EqualsIgnoreCase(version, "CRMOnlineOffice365")) {
        connectionType = new CrmOnlineConnectionType();
      } else if (TextHelper.EqualsIgnoreCase(version, "CRMOnline")) {
        connectionType = new CrmOnlineConnectionType();
      } else if (TextHelper.EqualsIgnoreCase(version, "CRMOnlineWLID")) {
        connectionType = new CrmOnlineWlidConnectionType();
      }
      return connectionType;
    }
  }
}
