/*
 * Lists views for each gateway service, but only when MetadataHelper.LL accepts the request. Each
 * service gets one inherited listing pass, with the url, service and cleaned custom parameters set
 * first. Cq stamps every row with the current service and marks it not creatable, not updatable
 * and not deletable. When more than one service is listed, the stored _DetectedODataVersion value
 * is cleared after each pass.
 */
using System;
using System.Xml.XPath;
using System.Web;
using System.Xml.Serialization;

namespace App.ConnectionMetadata
{
  class ListViews : xdO,ISapCommand
  {

      private string serviceName;

      private bool hasMultipleServices;

      public void Execute(RequestContext __cmd)
      {
            bool isschema = MetadataHelper.LL(__cmd);
            // Returns without writing any rows when LL is false.
            if (!isschema)
                return;

          base.CD(__cmd);

          SapConnectionHelper.PrepareConnection(__cmd, djq, dji);

          S = true;

          ColumnInfo2[] gwServices;

          try
          {
              gwServices = djq.EE(djq.UZ());

              // Only assigned when the service list loads; on failure the loop runs zero times, so
              // the stale value is never read.
              hasMultipleServices = gwServices.Length > 1;
          }
          catch (System.Exception )
          {
              gwServices = new ColumnInfo2[] { };
          }

          foreach (ColumnInfo2 gwService in gwServices)
          {
              this.serviceName = gwService.v();

              String realService = gwServices.Length > 1 ? this.serviceName : this.djq.EU("service");

              DoListTables(__cmd, realService);
          }
      }

      void DoListTables(RequestContext cmd, String service)
      {

          dji.nY("url", djq.EU("url"));
          dji.nY("service", service);


          SapConnectionHelper.ResolveServiceUrl(djq, dji);

          // Stores the resolved URL of this service.
          this.djj = dji.DU("url");

          
         try
         {
                 dji.nY("CustomUrlParams",ODataHelpers.StripReservedParams(dji.DU("CustomUrlParams")));

                this.w(cmd);


              bool multiple = this.hasMultipleServices;

              // Resets _DetectedODataVersion to null after each pass, so the value from one
              // service is not reused for the next. With a single service it is left in place.
              if (multiple)
              {
                  this.djq.MZ("_DetectedODataVersion", null);
              }

          }
          catch (System.Exception )
          {

          }


      }

      public string AU()
            {
                string msg = "";

                return msg;
            }


      /// <summary>
      /// Every view row is read-only: all three operation flags are written as "false", whatever
      /// the metadata says.
      /// </summary>
      protected internal override void Cq(RequestContext cmd)
      {
        cmd.ni("BaseSchemaName", this.serviceName);
        cmd.ni("other:isCreatable", "false");
        cmd.ni("IsUpdateable", "false");
        cmd.ni("other:isDeletable", "false");
      }

        
     }
}
