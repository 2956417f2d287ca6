/*
 * Receives the callbacks of one HTTP exchange and feeds XML body segments to an XmlStreamParser,
 * which calls back into this same object. Text the parser reports is forwarded to the
 * SearchResultHandler. Failures are stored in Fault rather than thrown. OnError, OnStatus and
 * OnSegment act only while Fault is null, while a fault from CompleteSearch in OnPhase replaces
 * any stored one. Callers rethrow Fault after the exchange.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class SoapResponseHandler : IResponseSink, IXmlSink, IXmlParserHandler {
    /// <summary>
    /// Starts as "xml", so a reply without a content-type header is still parsed.
    /// </summary>
    private string contentType = "xml";
    private XmlStreamParser parser = null;
    private SearchResultHandler resultHandler = null;
    public ConnectorException2 Fault = null;

    public SoapResponseHandler(SearchResultHandler handler) {
      resultHandler = handler;
      // The parser is given this instance as its handler, so its callbacks, including OnText, come
      // back here.
      parser = new XmlStreamParser("utf-8", this);
    }

    public void OnPhase(int phase) {
      if (phase == 1) {
        try {
          resultHandler.CompleteSearch();
        } catch (ConnectorException2 ex) {
          this.Fault = ex;
        }
      }
    }

    public void OnPrefixMapping(int code, String text) {
    }

    public void OnError(int code, String message) {
      // Code 0 is ignored, and only the first error is kept.
      if (Fault == null && code != 0) {
        Fault = new ConnectorException2(code.ToString(), message);
      }
    }

    public void OnAttribute(int code, String name, String value) {
    }

    public void OnEntityRef(String name, Boolean[] flags) {
    }

    public void OnDocType(string name, string publicId, string systemId, string internalSubset, string baseUri, bool standalone) {
    }

    public void OnStatus(String protocol, int status, String description) {
      // Status 206 is stored as a fault, because a partial reply cannot be read.
      if (Fault == null && status == 206) {
        Fault = ErrorMessages2.CreateException("206", "NetSuite has returned with partial data. Unable to read the response.",  new object[] { });
      }
    }

    public void OnSegment(int code, long position, int length, byte[] data) {
      // Only segments with code 1 are parsed, and none once a fault is stored. Each segment's
      // whole data array is parsed from offset 0.
      if (code == 1 && Fault == null) {
        if (!contentType.Equals("xml")) {
          this.Fault = FaultFactory.O("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { contentType });
        } else {
          try {
            parser.Q(data, 0, data.Length);
          } catch (ConnectorException2 ex) {
            Fault = ex;
          } catch (Exception ex) {
            Fault = new ConnectorException(ex);
          }
        }
      }
    }

    public void OnHeader(string name, int code, string value) {
    }

    public void OnNotation(int code, String value) {
    }

    public void OnContentType(String name, String value) {
      if (StringUtil.yW(name, "content-type")) {
        // Any content type containing "xml", such as "text/xml; charset=utf-8", counts as XML.
        // Other values are kept so OnSegment can name them in its fault.
        if (value.Contains("xml")) {
          contentType = "xml";
        } else {
          contentType = value;
        }
      }
    }

    public void OnAttachment(byte[] data, String name, String type, String encoding, Boolean[] flags) {
    }

    public void OnBegin(string name) {
    }

    public void OnFinish(int code) {
    }

    public void OnText(char[] buffer, int offset, int count) {
      // Text is passed straight through as buffer, offset and count.
      resultHandler.WriteChunk(buffer, offset, count);
    }
  }
}
