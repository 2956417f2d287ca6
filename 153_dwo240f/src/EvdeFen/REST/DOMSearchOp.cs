/*
 * Runs an XPath search and pushes one output item per match, with the match in the "xpath" output.
 * When a "handle" input is given, the document comes from VBs.Lf for that handle and is searched
 * directly. Otherwise the context's "_xml" object is reused, unless it is missing or Ig rejects
 * the given uri or text, in which case a document is opened through VBs.JW and its handle is
 * passed to VBs.ID when the search ends. In this branch the relative XPath is joined onto the
 * document's current path, and each match is visited with C() before the document is moved back.
 */
using System;
using System.Data.SqlTypes;
using MelmeTro;

namespace EvdeFen.REST {
  class DOMSearchOp : RSBOperation {

    public string Info() {
      string s = "";
      return s;
    }

    public void Exec(RSBContext context) {

      string handle = context.GetInput("handle");
      string xpath = context.GetInput("xpath");

      // The XPath check runs before any document is looked up, so a missing XPath fails even when
      // a valid handle is given.
      if (LA.Gh(xpath)) {
        throw new RSBException("DOMSearch", "XPath required by DOMSearch operation");
      }

      if (!LA.Gh(handle)) {
        JAM<string> xpathResults = VBs.Lh(VBs.Lf(context, handle), xpath);

        for (int i = 0; i < xpathResults.TA(); i++) {
          context.SetOutput("xpath", xpathResults.Pk(i));
          context.PushItem();
        }
      } else {
        handle = null;
        Object cacheObj = context.GetObject("_xml");
        VuV xmlDoc = (VuV)cacheObj;
        string uri = context.GetInput("uri");
        string text = context.GetInput("text");

        if (!LA.Gh(uri)) {
          if (xmlDoc == null || !xmlDoc.Ig(uri)) { //We want a new handle, the old isn't the one
            handle = VBs.JW(1, uri, context.GetInput("schemafile"), context);
            xmlDoc = VBs.Lf(context, handle);
          }
        } else if (!LA.Gh(text)) {
          if (xmlDoc == null || !xmlDoc.Ig(text)) { //We want a new handle, the old isn't the one
            handle = VBs.JW(3, text, context.GetInput("schemafile"), context);
            xmlDoc = VBs.Lf(context, handle);
          }
        } else {
          if (xmlDoc == null) {
            throw new RSBException("DOMSearch", "Unable to find XML object, make sure the file has been loaded.");
          }
        }

        try {
          // A document opened here is searched from "/", while a reused one starts from the path
          // C() reports. Relative XPaths therefore continue from where an earlier step left the
          // cached document.
          string oldPath = handle == null ? xmlDoc.C() : "/";

          JAM<string> xpathResults = VBs.Lh(xmlDoc, merge_xpath(oldPath, xpath));
          context.SetObject("_xml", xmlDoc);

          try {
            for (int i = 0; i < xpathResults.TA(); i++) {
              xmlDoc.C(xpathResults.Pk(i));
              context.SetOutput("xpath", xpathResults.Pk(i));
              context.PushItem();
              if (oldPath != null) { //We moved from our previous node...
                xmlDoc.C(oldPath); //...move back to perform the next search
              }
            }
          } finally {
            if (oldPath != null) {
              xmlDoc.C(oldPath);
            }
            // The "_xml" entry is set back to the object found on entry, so a document opened here
            // for uri or text does not replace the cached one.
            context.SetObject("_xml", cacheObj);
          }
        } finally {
          if (handle != null) {
            VBs.ID(handle);
          }
        }
      }
    }

    /// <summary>
    /// An empty path returns relative_path, an empty relative_path returns path, and an absolute
    /// relative_path always wins. For example, "/a/b" with "c" gives "/a/b/c", "/a/" with "c" gives
    /// "/a/c", and "/a" with "/x" gives "/x".
    /// </summary>
    private string merge_xpath(string path, string relative_path) {
      string res;
      if (LA.Gh(path)) {
        res = relative_path;
      }
      else if (LA.Gh(relative_path)) {
        res = path;
      } else if(relative_path.StartsWith("/")) {
        res = relative_path;
      } else if(!path.EndsWith("/")) {
        res = path + "/" + relative_path;
      } else {
        res = path + relative_path;
      }
      return res;
    }
  }
}
