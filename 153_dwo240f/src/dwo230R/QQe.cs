/*
 * Sends one HTTP request built from the input item and reports the outcome on the output item.
 * OnCreate does all the preparation and stores the body object, accessor, URI and protocol in the
 * four fields that Exec then uses. The preparation applies defaults and format settings, appends
 * header and parameter pairs, resolves the target and chooses the body. Exec sends the request,
 * emits FileData only for the in-memory jOe body, sets Success and pushes the item.
 */
using MelmeTro;
using System.IO;

namespace dwo230R {
  /**
   * This operation sends the HTTP request described by the input item.
   */
  class QQe : RSBOperation {
    private jOa dw;
    private jOR httpAccessor;
    private string setUri;
    private jve targetProtocolType;

    public void Exec(RSBContext context) {
      // Preparation runs outside the try, so if it throws, the finally block is never entered and
      // dw may still be null.
      OnCreate(context);

      try {
        jvR r = new jvR(targetProtocolType, setUri);

        httpAccessor.sB(r);
        if (dw is jOe) {
          context.SetOutput("FileData", KK.Ch(dw.ToString()));
        }
        context.SetOutput("Success", "True");
        context.PushItem();
      } finally {
        // ci and rx run on the body object whether or not the send succeeded; an IOException from
        // them is dropped, so it never replaces an exception thrown by the send.
        try {
          dw.ci();
          dw.rx();
        } catch (IOException) {
        }
      }
    }

    public void OnCreate(RSBContext context) {
      RSBItem requestItem = context.CreateItem();
      KK.BU(context.GetInputItem(), requestItem, false);

      this.setRequest(context, requestItem);
    }

    public void setRequest(RSBContext context,
    RSBItem requestItem) {
      setBasicRequest(context, requestItem);

      // Headers are appended before Parameters, and both are added before the body step reads the
      // request.
      addMultiKVPairs(context, requestItem, requestItem.GetAttr("Headers"));
      addMultiKVPairs(context, requestItem, requestItem.GetAttr("Parameters"));

      setRequestBody(context, requestItem);
    }

    private void setBasicRequest(RSBContext context,
    RSBItem requestItem) {
      QQI.o(context, requestItem);

      // Only JSON and XML are accepted here, with JSON as the KK.Rx fallback; CSV, which QQm
      // subclasses accept, throws in this operation.
      string format = KK.Rx(requestItem.GetAttr("Format"), "JSON");
      if (KK.Rd(format, "JSON")) {
        QQv.U(context, requestItem);
      } else if (KK.Rd(format, "XML")) {
        QGh.S(context, requestItem);
      } else {
        throw new RSBException("REST", "Only JSON or XML supported as valid formats");
      }
    }

    /// <summary>
    /// this function builds the target uri, checks the protocol and adds the body to the request.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="requestItem"></param>

    private void setRequestBody(RSBContext context, RSBItem requestItem) {
      sG sPa = (sG)context.GetObject("connection");

      BmU<string> targetUriParams = jZa.H(context, requestItem, ",", '*');
      setUri = targetUriParams.iu(0);
      // Only the first entry from jZa.H is used as the target, and a URI whose detected type is
      // neither jve.p nor jve.q stops preparation here, before any body stream is opened.
      targetProtocolType = checkTargetProtocol(setUri, sPa);
      // the default operation which sets the request body
      dw = setFilePutOperation(context, requestItem, sPa);
      jvx request = new jvx(context, requestItem, setUri);
      request.U(dw);
      httpAccessor = jvO.b().N(request);
    }


    private void addMultiKVPairs(RSBContext context, RSBItem tO, string cC) {
      if (KK.aG(cC)) {
        return;
      }
      QQR p = new QQR(context);
      p.setNamedKVPair(cC);

      using (jNh<RSBItem> items = p.getItem().M()) {
        while (items.MoveNext()) {
          RSBItem item = items.Current;
          string[] atns = item.ListAttrs();
          foreach (string atn in atns) {
            // GetAttrCount gives the next free index, so a repeated name such as a second header
            // is stored beside the first instead of overwriting it.
            int i = tO.GetAttrCount(atn);
            tO.SetAttr(atn, item.GetAttr(atn), i);
          }
        }
      }
    }

    // only http and https targets are supported.
    private jve checkTargetProtocol(string uri2, sG connection) {
      jve dType = jvv.C(uri2, (cN)connection);

      if (dType != jve.p && dType != jve.q) {
        throw new RSBException("REST", "Only http or https URIs are supported as sources");
      }

      return dType;
    }

    private jOa setFilePutOperation(RSBContext context, RSBItem requestItem, sG connection) {
      string filePath = requestItem.GetAttr("FilePath");
      // accept an optional stream at runtime..
      NxO streamFromCPlus = (NxO)context.GetObject("stream:FileStream");

      jOa dw = null;

      // The body source is chosen in priority order: a stream object placed in the context, then
      // the FilePath attribute, then an in-memory jOe, which is the only case Exec reports as
      // FileData.
      if (streamFromCPlus != null) {
        dw = new jOm(streamFromCPlus);
      } else if (!KK.aG(filePath)) {
        try {
          connection.J(ve.p, "GetResource");
          dw = new jOm(filePath, false);
        } catch (FileNotFoundException foe) {
          throw new RSBException("ERROR", "Unable to stream resource to path" + filePath, foe);
        }
      } else {
        dw = new jOe();
      }

      return dw;

    }

    public string Info() {
      string ret = "";
      return ret;
    }
  }
}
