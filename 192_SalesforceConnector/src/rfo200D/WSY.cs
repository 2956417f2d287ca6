namespace rfo200D {
  using tem030c;
  using tem001E;
  using tem026D;
  using tem0018;

  class WSY : WtN, jM {
    public string HP() {
                 string result = null;
                 return result;
    }

    public void HM(fRY FR) {
      // RowGet request contains 'querylocator' input attribute as a
      // signal that we are retrieving the next page of a query result.
      if (Dz.CT(FR.eq("querylocator"))) {
        throw WSj.X("QueryException",
          "The 'querylocator' input attribute must be specified.");
      }
      if (Dz.CT(FR.eq("query"))) {
        throw WSj.X("QueryException",
          "The 'query' input attribute must be specified.");
      }

      agn = FR;

      string requestBody = null;
      Q(FR);
      v.E("urn:enterprise.soap.sforce.com");
      v.m("");
      v.L(csn);
      v.X("queryMore");

      if (!Dz.CT(FR.eq("batchsize"))) {
        requestBody = v.h();
        requestBody = requestBody +
          "<QueryOptions><batchSize>" + FR.eq("batchsize") +
          "</batchSize></QueryOptions>";
        v.s(requestBody);
      }

      // point to the query cursor to get the next batch of records
      v.I("queryLocator", FR.eq("querylocator"));

      // It is critical that the envelope and the body are in the same
      // namespace; otherwise, leaving off the namespace prefix in
      // the child element will make that element fall under the
      // namespace declared in the element 'queryMore'. This relationship
      // causes the API to reject the query options maintained in SSC
      // (e.g. QueryOptions.batchSize gets rejected due to this).
      v.o("urn:enterprise.soap.sforce.com");

      // SessionHeader, AllOrNoneHeader and QueryOptions are to be
      // contained in the 'soapenv:Header' element. Although the schema
      // says otherwise, leaving off the prefix form these
      // subelements cause the API to cancel the effect of the given
      // QueryOptions.batchSize.
      requestBody = v.h();
      requestBody = requestBody +
        "<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\">" +
        "<sessionId>" + h + "</sessionId></SessionHeader>";
      if (!(Dz.CT(FR.eq("AllOrNone")) ||
          !Dz.lh(FR.eq("AllOrNone"), false))) {
        requestBody = requestBody +
        "<AllOrNoneHeader><allOrNone>" +
        Dz.lh(FR.eq("AllOrNone"), false) +
          "</allOrNone></AllOrNoneHeader>";
      }
      v.s(requestBody);

      v.J(FR.eq("aliasmapping"));
      v.U("/Envelope/Body/queryMoreResponse/result/records");
      bool isJoin = WYk.K(FR.eq("IsJoin"));
      if (isJoin) {
        v.JR(isJoin);
        v.Jc(FR.eq("JoinTables"));
        v.Jb(WYk.K(FR.eq("isP2cInnerJoin")));
        v.JT(WYk.K(FR.eq("isC2pInnerJoin")));
      }
      v.Q(true);
      v.D(Dz.lh(FR.eq(""), false));
      v.R(FR);

      P = v.L();
      this.C = v.o();
      v.Q();
    }
  }
}
