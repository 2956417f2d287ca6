/*
 * Keeps the most recent result given to StoreResult; each call replaces the previous one, and
 * Response is null before the first.
 */
using System.Data.Common;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Net.Security;
using System.Xml.Serialization;
using System.Reflection.Emit;

namespace  CrmConnector {

  internal sealed class ResponseSink : IResponseSink {

    public void StoreResult(AttributeContainer result) {
      Response = result;
    }

    public AttributeContainer Response;
  }
}
