/*
 * Fetches the next page of a SOAP query with queryMore, continuing from a query locator. Pc checks
 * its inputs and sets up the shared dkz call with endpoint, session and optional headers. It then
 * picks a reader for the response and runs the call, keeping the result in f and S. Join state
 * saved earlier under keys built from rows@next is restored into the reader and always removed
 * afterwards.
 */
using System;


namespace rfo230H {
internal class xVs : xJP, VI {
   public string gy() {
      string result = null;
      return result;
   }
   public void Pc(AVM context) {
      string headers, joinStateKey, joinMapKey;
      bool useDefaultReader;
      xLH reader;
      xVk recordReader;
      bool isJoin;
      object joinState, joinMap;
      bool check;
      check = !Ec.DA(context.yE("querylocator"));
      if (!check) {
         throw xVn.Y("QueryException", "The 'querylocator' input attribute must be specified.", new object[0]);
      }
      check = !Ec.DA(context.yE("query"));
      if (!check) {
         throw xVn.Y("QueryException", "The 'query' input attribute must be specified.", new object[0]);
      }
      agw = context;
      headers = null;
      h(context);
      dkz.j(xJP.O(context));
      dkz.u("");
      dkz.z(y);
      dkz.MY(dla);
      dkz.L("queryMore");
      // batchsize, when given, becomes a QueryOptions header appended to the existing headers.
      check = Ec.DA(context.yE("batchsize"));
      if (!check) {
         headers = dkz.k();
         headers = headers + "<QueryOptions><batchSize>" + context.yE("batchsize") + "</batchSize></QueryOptions>";
         dkz.k(headers);
      }
      this.L(context, dkz, context.yE("calloptionsclient"));
      dkz.B("queryLocator", context.yE("querylocator"));
      dkz.O(xJP.O(context));
      headers = dkz.k();
      headers += xJP.p(context);
      // The AllOrNone header is added only when the input is present and parses as true.
      check = Ec.DA(context.yE("AllOrNone")) || !Ec.IA(context.yE("AllOrNone"), false);
      if (!check) {
         object current = headers;
         object[] parts = new object[4];
         parts[0] = current;
         parts[1] = "<AllOrNoneHeader><allOrNone>";
         parts[2] = Ec.IA(context.yE("AllOrNone"), false);
         parts[3] = "</allOrNone></AllOrNoneHeader>";
         headers = String.Concat(parts);
      }
      dkz.k(headers);
      // Keys for join state saved by an earlier page. The finally block removes the same keys, so
      // the saved state is used at most once.
      joinStateKey = Ec.fW(xVk.dnn, context.yE("rows@next"));
      joinMapKey = Ec.fW(xVk.A, context.yE("rows@next"));
      useDefaultReader = Ec.IA(context.yE(""), false);
      check = !useDefaultReader;
      if (!check) {
         reader = V();
      } else {
         recordReader = new xVk(context);
         recordReader.k(context.yE("aliasmapping"));
         recordReader.L("/Envelope/Body/queryMoreResponse/result/records");
         recordReader.G(xJP.I(context));
         recordReader.V(Ec.IA(context.yE("pushRowsNextInItem"), false));
         // For joins, the reader also gets the join tables, the inner-join flag, and any saved
         // join state and map.
         isJoin = xZH.q(context.yE("IsJoin"));
         check = !isJoin;
         if (!check) {
            recordReader.n(true);
            recordReader.D(context.yE("JoinTables"));
            recordReader.R(xZH.q(context.yE("isC2pInnerJoin")));
            joinState = gI.Uq(gI.dm(context), joinStateKey);
            check = joinState == null;
            if (!check) {
               recordReader.I((xxR)joinState);
            }
            joinMap = gI.Uq(gI.dm(context), joinMapKey);
            check = joinMap == null;
            if (!check) {
               recordReader.W((xxu)joinMap);
            }
         }
         reader = recordReader;
      }
      try {
         dkz.Y(reader);
         dkz.M(Ec.IA(context.yE(""), false));
         reader.Jf();
         f = dkz.C();
         ((yu)this).S = dkz.Y();
      } finally {
         // Cleanup runs whether or not the call succeeds, and dkz.x() follows it.
         gI.dm(context).lN(joinStateKey);
         gI.dm(context).lN(joinMapKey);
         dkz.x();
      }
   }
}
}
