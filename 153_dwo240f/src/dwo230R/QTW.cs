/*
 * Exec runs an XPath search and pushes one result item per matching node, with its xpath and
 * xname. The source is the uri input, else the text input, else the XML object already stored in
 * the context under _xml. When the stored object does not already hold the given uri or text, a
 * simple absolute path is searched by streaming with QTZ. Any other path loads a temporary
 * document through QdN, which is released in the outer finally.
 */
using MelmeTro;

using System;

namespace dwo230R {
  internal class QTW : RSBOperation {
    public string Info() {
      string sInf = "";

      return sInf;
    }

    public void Exec(RSBContext C) {
      string Sxpath = C.GetInput("xpath");
      if (KK.aG(Sxpath)) throw new RSBException("DOMSearch", "XPath required by DOMSearch operation");
      string schemaFile = null;
      bool Jr = KK.Rn(C.GetInput("recursenodes"), false);
      object xmlObject = C.GetObject("_xml");
      QTp Ll = (QTp) xmlObject;

      string Sr = C.GetInput("uri");
      string Sw = C.GetInput("text");

      if (!KK.aG(Sr)) {
        // Read path was passed in. Either search it linearly, or load it.
        if (null == Ll || !Ll.cj(Sr)) {
          QTZ DB1 = CreateLinearSearch(C, Sr);
          if (null != DB1) {
            DB1.k(C, xmlObject, Jr, true);
            return;
          }
          schemaFile = QdN.H(1, Sr, C.GetInput("schemafile"), C);
          Ll = QdN.I(C, schemaFile);
        }
      } else if (!KK.aG(Sw)) {
        // Read xml text was passed in. Either search it linearly, or load it.
        if (null == Ll || !Ll.cj(Sw)) {
          QTZ DB1 = CreateLinearSearch(C, Sw);
          if (null != DB1) {
            DB1.k(C, xmlObject, Jr, false);
            return;
          }
          schemaFile = QdN.H(3, Sw, C.GetInput("schemafile"), C);
          Ll = QdN.I(C, schemaFile);
        }
      } else {
        // Continue searching on existing xml object.
        if (null == Ll)
          throw new RSBException("DOMSearch", "Unable to find XML object, make sure the file has been loaded.");
      }

      // if we get here we have an xml object; run the search
      try {
        // A freshly loaded document restores to the root; an existing object restores to its
        // current position, so the caller's cursor is unchanged after the search.
        string curpath = schemaFile == null ? Ll.s() : "/";
        jNB<string> SDirected = QKl.M(Ll, Sxpath, Jr);
        C.SetObject("_xml", Ll);
        try {
          for (int i = 0; i < SDirected.F(); i++) {
            Ll.s(SDirected.D(i));
            C.SetOutput("xpath", SDirected.D(i));
            C.SetOutput("xname", Ll.u());
            C.PushItem();
            if (null != curpath)
              Ll.s(curpath);
          }
        } finally {
          if (null != curpath)
            Ll.s(curpath);
          // The caller's original _xml object is put back even when a pushed item throws.
          C.SetObject("_xml", xmlObject);
        }
      } finally {
        if (null != schemaFile)
          QdN.T(schemaFile);
      }
    }

    private static QTZ CreateLinearSearch(RSBContext externalContext, string source) {
      string XPath = externalContext.GetInput("xpath");
      // Streaming is used only for absolute paths with at least two steps and no predicates or
      // attributes: /a/b qualifies, while /a, /a/b[1] and /a/@id do not.
      if (!KK.aG(XPath) && '/' == XPath[0] && XPath.LastIndexOf('/') > 1
          && XPath.IndexOf('[') < 0 && XPath.IndexOf('@') < 0) {
        string[] Xpath = KK.mj(jNR.C(XPath, 1), true, '/');
        if (null != Xpath && Xpath.Length > 1)
          return new QTZ(source, KK.Rn(externalContext.GetInput("preservewhitespace"), false), Xpath);
      }
      return null;
    }
  }
}
