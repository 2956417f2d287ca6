/*
 * Lists stored procedures for each gateway service the connection resolves. It runs one inherited
 * listing pass per service, with the connection's url and service values rewritten for that
 * service first. The gwService field holds the current service so the CT override can stamp it on
 * each row as BaseSchemaName. Errors while fetching the service list, or while listing any single
 * service, are swallowed.
 */
using System;
using System.Xml.XPath;
using System.Web;
using System.Xml.Serialization;

namespace App.ConnectionMetadata
{
  class ListProcedures : xdx, ISapCommand
  {

      /// <summary>
      /// Set before each DoListProcedures call and read back by CT while that pass writes rows.
      /// </summary>
      private String gwService;



      public void Execute(RequestContext __cmd)
      {
          base.CD(__cmd);

          SapConnectionHelper.PrepareConnection(__cmd, djq, dji);
 
          ColumnInfo2[] gwServices;

          try
          {
              // A failure here yields an empty array, so nothing is listed.
              gwServices = djq.EE(djq.UZ());
          }
          catch (System.Exception )
          {
              gwServices = new ColumnInfo2[] { };
          }

          foreach (ColumnInfo2 g in gwServices)
          {
              this.gwService = g.v();

              // With several services, each one's own name is used; with exactly one, the
              // configured "service" value is used.
              String realService = gwServices.Length > 1 ? this.gwService : this.djq.EU("service");
 
              DoListProcedures(__cmd, realService);
          }
      }

      void DoListProcedures(RequestContext cmd, String service)
      {
          dji.nY("url", djq.EU("url"));
          dji.nY("service", service);
          // Drops reserved OData query options from the custom URL parameters before the metadata
          // call.
          dji.nY("CustomUrlParams",ODataHelpers.StripReservedParams(dji.DU("CustomUrlParams")));

          SapConnectionHelper.ResolveServiceUrl(djq, dji);

 
            try
            {
                // Errors are ignored so the remaining services are still listed.
                this.w(cmd);
            }
            catch (System.Exception )
            {

            }



        }

      protected internal override void CT(RequestContext cmd)
      {
        cmd.ni("BaseSchemaName", this.gwService);
      }

     /// <summary>
     /// Always returns an empty string.
     /// </summary>
     public string AU()
            {
                string msg = "";

                return msg;
            }



     }
}
