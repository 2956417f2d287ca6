/*
 * Exec reads the operation's inputs from the RSBContext, builds path-to-name maps and paging
 * options, hands them to a GZ object E, calls H, and then checks the parsed result-code and
 * error-message fields, throwing RSBException on failure. When parsedata is false it skips all
 * configuration and only calls H. jx takes batches of RSBItems. For each record it counts against
 * the Limit input, copies the record into the context's output item, adds requested response
 * headers, joins and splits aggregate values, and pushes one output item. F, dtj, dtk, dti, t and
 * C carry state from Exec into jx, so Exec must run first.
 */
using MelmeTro;

using System;

namespace dwo230R {
  internal class QTR : QTI, RSBOperation, Qp {
    internal RSBContext F = null; // Current context
    internal Nmy<string, string> C = null;
    internal jNy P = null;
    /// <summary>
    /// When true, jx appends a rows@next attribute carrying the running record counter to each
    /// incoming item before copying it.
    /// </summary>
    internal bool dti = false;
    internal bool t = false;
    internal int dtj = 0;      // "Record count" Limit
    internal int dtk = 0;      // "Record counter"

    public string Info() {
      string sInf = "";

      return sInf;
    }

    public void Exec(RSBContext C) {
      F = C;

      if (!KK.Rk(C.GetInput("parsedata"), true)) {
        H(C);
        return;
      }

      t = C.GetInputCount("pushresponseheader") > 0;
      dti = KK.Rk(C.GetInput("pushrowsnext"), false);
      dtj = KK.Rs(C.GetInput("Limit"), 0);     // "Record count"
      int Nt = KK.Rs(C.GetInput("PageSize"), 1000);
      // A positive Limit caps the page size: Limit 200 with PageSize 1000 gives 200, while Limit 0
      // or Limit 5000 leaves 1000.
      if (dtj > 0 && dtj < Nt)  Nt = dtj;
      dth = KK.Rx(C.GetInput("decoding"), "NONE").ToUpper();
      if (jNR.J(dth, "NONE"))  dtg = true; else dtg = false;
      E = new GZ(C);
      E.hb(this);
      E.hV(Nt);
      E.L(KK.Rk(C.GetInput("usevectoritems"), false));
      E.E(KK.Rx(C.GetInput("pushprefix"), ""));
      E.N(KK.Rk(C.GetInput("outputprefix"), false));
      E.ht(KK.Rk(C.GetInput("pushrepeatelementorder"), false));
      E.hP(KK.Rk(C.GetInput("pushrowifmissingsubrepeat"), true));

      jNy EMap = new jNy();
      // Paths and names pair up by index, so unequal counts are rejected before any pair is
      // stored.
      if (C.GetInputCount("elementmappath") != C.GetInputCount("elementmapname"))
        throw new RSBException("XMLGetOps",
            "You must specify an elementmappath for each elementmapname, and vice versa.");
      for (int i = 0, imax = C.GetInputItem().GetAttrCount("elementmappath"); i < imax; i++)
        EMap.W(C.GetInput("elementmappath", i), C.GetInput("elementmapname", i));

      jNy EArrayMap = new jNy();
      if (C.GetInputCount("elementarraymappath") != C.GetInputCount("elementarraymapname"))
        throw new RSBException("XMLGetOps",
            "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
      for (int i = 0, imax = C.GetInputCount("elementarraymappath"); i < imax; i++)
        EArrayMap.W(C.GetInput("elementarraymappath", i), C.GetInput("elementarraymapname", i));
      E.J(EArrayMap);

      P = new jNy();
      if (C.GetInputCount("aggregatepath") != C.GetInputCount("aggregatename"))
        throw new RSBException("XMLGetOps",
            "You must specify an aggregatepath for each aggregatename, and vice versa.");
      for (int i = 0, imax = C.GetInputCount("aggregatepath"); i < imax; i++)
        P.W(C.GetInput("aggregatepath", i), C.GetInput("aggregatename", i));
      E.hG(P);
      E.hY(KK.Rx(C.GetInput("aggregateformat"), GZ.y));

      jNy DelMap = new jNy();
      if (C.GetInputCount("delimitedpath") != C.GetInputCount("delimitedname"))
        throw new RSBException("XMLGetOps",
            "You must specify a delimitedpath for each delimitedname, and vice versa.");
      for (int i = 0, imax = C.GetInputCount("delimitedpath"); i < imax; i++)
        DelMap.W(C.GetInput("delimitedpath", i), C.GetInput("delimitedname", i));
      E.hh(DelMap);
      E.hL(KK.Rx(C.GetInput("fielddelimiter"), ","));

      // The parameter C shadows the field, so this.C is needed to reach the split-aggregate map.
      this.C = new Nmy<string, string>();
      if (C.GetInputCount("splitaggregatepath") != C.GetInputCount("splitaggregatename"))
        throw new RSBException("XMLGetOps", "You must specify a splitaggregatepath for each splitaggregatename, and vice versa.");
      // When a split path repeats, the first occurrence keeps its name and later ones are skipped.
      // Keys are stored as given, but jx looks them up in lower case, so only lower-case paths can
      // match.
      for (int i = 0, imax = C.GetInputCount("splitaggregatepath"); i < imax; i++)
        if (!this.C.ContainsKey(C.GetInput("splitaggregatepath", i)))
          this.C.rB(C.GetInput("splitaggregatepath", i), C.GetInput("splitaggregatename", i));

      // Add the result fields to the element map to make sure they will be parsed
      if (!KK.aG(C.GetInput("resultcodexpath")))
        EMap.W(C.GetInput("resultcodexpath"), "resultcodexpath");
      if (!KK.aG(C.GetInput("resultsuccesscode")))
        EMap.W(C.GetInput("resultsuccesscode"), "resultsuccesscode");
      if (!KK.aG(C.GetInput("errormsgxpath")))
        EMap.W(C.GetInput("errormsgxpath"), "errormsgxpath");

      BmU<string> RE = new BmU<string>();
      for (int i = 0, imax = C.GetInputItem().GetAttrCount("repeatelement"); i < imax; i++)
        RE.Add(C.GetInput("repeatelement", i));
      E.Q(KK.Rk(C.GetInput("indexparentnodes"), true));

      BmU<string> SRE = new BmU<string>();
      for (int i = 0, imax = C.GetInputItem().GetAttrCount("subrepeatelement"); i < imax; i++)
        SRE.Add(C.GetInput("subrepeatelement", i));
      E.S(SRE);

      E.Q(EMap, RE, KK.Rk(C.GetInput("getallrepeatelementtags"), true));

      H(C);
      if (null != h)  throw h;

      Nmy<string, jNB<string>> ResCont = E.R();
      // The result code is compared without regard to case, and any other code throws. With no
      // result code but an error-message field present, the operation fails whatever that field
      // holds.
      if (ResCont.ContainsKey("resultcodexpath")) {
        if (!ResCont.b("resultcodexpath").D(0).ToLower().Equals(C.GetInput("resultsuccesscode").ToLower()))
          throw new RSBException("XMLGetOps", ResCont.b("").D(0));
      } else if (ResCont.ContainsKey("errormsgxpath")) {
        throw new RSBException("XMLGetOps", ResCont.b("").D(0));
      }
    }

    public void jt(RSBContext C) { }

    public void jx(BmU<RSBItem> J) {
      foreach (RSBItem RItem in J) {
        // Exec does not reset dtk, so it counts across every batch passed to jx on this instance.
        dtk++;

        // "Record count"
        if (dtj > 0 && dtk > dtj) {
          // Once the counter passes a positive Limit, the method pushes, closes the context and
          // returns, so the rest of this batch is dropped; with Limit 3 the fourth record triggers
          // it.
          F.PushItem();
          F.Close();
          return;
        }

        // The same flag drives the output item's UseVectorItem setting and the aggregate lookup
        // mode below, so the two agree.
        bool FlattenOutputItem = KK.Rk(F.GetInput("usevectoritems"), false);
        if (dti)  RItem.AppendAttr("rows@next", KK.aM(dtk));
        RSBItem Ri = F.GetOutputItem();
        Ri.UseVectorItem(FlattenOutputItem);
        Ri.ClearAttrs("*");
        Ri.CopyFrom(RItem);
        if (null != dte && t) {
          Nmy<string, string> ResponseHeaders = dte.T();
          // Each requested header name is lower-cased and stored as header:<name>; for example,
          // Content-Type becomes header:content-type.
          for (int i = 0, imax = F.GetInputCount("pushresponseheader"); i < imax; i++) {
            string func = F.GetInput("pushresponseheader", i).ToLower();
            Ri.SetAttr("header:" + func, ResponseHeaders.b(func));
          }
        }
        // Arrange the aggregate
        int Ni = F.GetInputCount("aggregatename");
        for (int i = 0; i < Ni; i++) {
          string aggregateName = KK.Rx(F.GetInput("aggregatename", i), "").ToLower();
          bool HasData = false;
          int n = -1;
          // In flattened mode the aggregate is found by attribute index n and its values are read
          // by position; otherwise they are read by name, and HasData needs at least one value.
          if (FlattenOutputItem) {
            n = Ri.GetAttrIndex(aggregateName);
            if (n >= 0)  HasData = true;
          } else if (0<Ri.GetAttrCount(aggregateName)) {
            HasData = true;
          }
          if (HasData) {
            string aggregateParentName = F.GetInput("aggregatename", i).ToLower();
            jNx AggregateContainer = new jNx();

            // Join the aggregate column values
            int AggregateColumnValueIteratormax = FlattenOutputItem ? Ri.GetAttrCount(n) : Ri.GetAttrCount(aggregateName);
            for (int j = 0; j < AggregateColumnValueIteratormax; j++) {
              // Multiple values of one aggregate are joined with CRLF separators into a single
              // string.
              if (AggregateContainer.U() > 0) { AggregateContainer.Kw("\r\n"); }

              if (FlattenOutputItem) {
                AggregateContainer.Kw(Ri.GetAttr(n, j));
              } else {
                AggregateContainer.Kw(Ri.GetAttr(aggregateName, j));
              }

              // Each value is also offered under a zero-based index key: aggregate name Items with
              // j 2 gives items[2], and if that key was a splitaggregatepath, its mapped name
              // receives that single value.
              string splitaggregrateColumnXpath = aggregateParentName + "[" + j + "]";
              if (C.ContainsKey(splitaggregrateColumnXpath)) {
                Ri.SetAttr(C.b(splitaggregrateColumnXpath), FlattenOutputItem ? Ri.GetAttr(n, j) : Ri.GetAttr(aggregateName, j));
              }
            }
            // Update the parent in the output item
            if (C.ContainsKey(aggregateParentName)) {
              Ri.SetAttr(C.b(aggregateParentName), AggregateContainer.ToString());
            }
          }
        }

        F.PushItem();
      }
    }

  }
}
