/*
 * Forwards both calls to one FetchXmlQueryConverter: GetValues returns its required markers and
 * FormatText returns its converted query.
 */
using System.Data.Common;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Net.Security;
using System.Xml.Serialization;
using System.Reflection.Emit;

namespace  CrmConnector {

  internal class DelegatingTextProvider : IExecutor {

    public override ItemList<string> GetValues() {
      ItemList<string> values = converter.GetRequiredMarkers();
      return values;
    }


    public override string FormatText(string query, FormatOptions options) {
      string converted = converter.ConvertQuery(query, options);
      return converted;
    }


    /// <summary>
    /// Created with each instance and used by both methods, so any state it keeps is shared between
    /// them.
    /// </summary>
    private FetchXmlQueryConverter converter = new FetchXmlQueryConverter();
  }

}
