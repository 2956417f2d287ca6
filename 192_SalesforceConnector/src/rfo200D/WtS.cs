/*
 * Reads an order and its items through REST calls for the OrderItemsRest table. The first call
 * loads the order at a URL built from ServerUrl, ApiVersion and the OrderId filter. While
 * loadingOrder is true, Na collects each item's "url" instead of emitting it. Once loadingOrder is
 * false, each collected URL is requested in turn, and Na passes the records on through dk().
 */
using System.Security.Cryptography;
using rfo200D;
using EvdeFen.Sdk;

namespace rfo200D{
   internal class WtS : WAg, jM, WS {
      public void HM(fRY request)
      {
         this.L(request);
         string orderId=vR.SK(this.u.s().kP(),"OrderId");
         // OrderId comes only from the statement's filter, and without it nothing is requested.
         if (Dz.CT(orderId))
         {
            throw WSj.X("","OrderId is required when executing SELECT statements against the OrderItemsRest table.");
         }

         string apiVersion=Dz.lq(this.e.qH("ApiVersion"),"50.0");
         // The part of ServerUrl from "/services/" onward is replaced by the order endpoint path,
         // using ApiVersion or "50.0" when unset, and then the order id is appended.
         string orderUrl=Dz.gW(this.crh.eu("ServerUrl"),"/services/.*","/services/data/v" + apiVersion + "/commerce/sale/order/") + orderId;
         this.ExecuteRequest(request,orderUrl);
         // Must be switched before the loop, both so Na emits item records and so ExecuteRequest
         // reads records from "/json".
         this.loadingOrder=false;
         foreach (string itemPath in this.itemUrls.Y())
         {
            string itemUrl=Dz.gW(this.crh.eu("ServerUrl"),"/services/.*",itemPath);
            this.ExecuteRequest(request,itemUrl);
         }
      }


      public void Na(fRY record)
      {
         if (this.loadingOrder)
         {
            this.itemUrls.Add(record.dM().eu("url"));
         }
         else
         {
            record.dk();
         }
      }


      public string HP()
      {
         string result=null;
         return result;
      }


      private void ExecuteRequest(fRY request,string url)
      {
         WX httpRequest=new WX(this.crh);
         httpRequest.iB(url);
         httpRequest.aa("Bearer " + this.crh.eu("SessionId"));
         httpRequest.aK("application/json");
         httpRequest.m("application/json");
         ffW<string,string[]> errorPaths=new ffW<string,string[]>();
         errorPaths.K("errorcodepath",new string[1] {  "/json/errorCode"});
         errorPaths.K("errormessagepath",new string[1] {  "/json/message"});
         WU errorHandler=new WU(errorPaths);
         Wz parser=new Wz(request);
         Xki<string> recordPaths=new Xki<string>();
         if (this.loadingOrder)
         {
            recordPaths.Add("/json/records/OrderItems/records/attributes");
         }
         else
         {
            recordPaths.Add("/json");
         }

         parser.E(recordPaths);
         parser.R(this);
         parser.A(errorHandler);
         try
         {
            WSS client=new WSS(httpRequest,parser);
            client.U();
         }
         catch (gS ex)
         {
            // An error captured by WU from the response's errorCode and message paths is preferred
            // over the exception from the client.
            if (errorHandler.v() != null)
            {
               throw errorHandler.v();
            }

            throw ex;
         }
      }


      private bool loadingOrder=true;
      /// <summary>
      /// Filled by Na during the first request and read afterwards in HM.
      /// </summary>
      private readonly Xki<string> itemUrls=new Xki<string>();
   }
}
