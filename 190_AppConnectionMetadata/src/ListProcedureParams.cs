/*
 * Lists procedure parameters for every gateway service the connection resolves. Execute prepares
 * the connection and gets the service list. It then calls DoListProcedureParams once per service,
 * which points the connection values at that service and runs the inherited listing. The
 * serviceName field carries the current service into the overridden row callback i, so each
 * parameter row is tagged with the service it came from.
 */
using System;
using System.Xml.XPath;
using System.Web;
using System.Xml.Serialization;

namespace App.ConnectionMetadata
{
  class ListProcedureParams : xdw,ISapCommand
  {

      /// <summary>
      /// Rewritten on each loop pass before DoListProcedureParams runs. The override of i reads it,
      /// so it always names the service currently being listed.
      /// </summary>
      private String serviceName;



      public void Execute(RequestContext __cmd)
      {
          base.CD(__cmd);

          SapConnectionHelper.PrepareConnection(__cmd, djq, dji);
 
          ColumnInfo2[] gwServices;

          try
          {
              // Any exception here leaves an empty array, so the loop never runs and no parameters
              // are listed.
              gwServices = djq.EE(djq.UZ());
          }
          catch (System.Exception )
          {
              gwServices = new ColumnInfo2[] { };
          }

          foreach (ColumnInfo2 gwService in gwServices)
          {
              serviceName = gwService.v();

              // With two or more services, each service's own name is used. With exactly one, the
              // "service" connection value is used instead.
              String realService = gwServices.Length > 1 ? serviceName : this.djq.EU("service");
 
            DoListProcedureParams(__cmd, realService);
          }
      }

      void DoListProcedureParams(RequestContext cmd, String gwService)
      {
          dji.nY("url", djq.EU("url"));
          dji.nY("service", gwService);
          // Removes the reserved OData query options from the custom URL parameters so they are
          // not sent with the metadata request.
          dji.nY("CustomUrlParams",ODataHelpers.StripReservedParams(dji.DU("CustomUrlParams")));
 
          SapConnectionHelper.ResolveServiceUrl(djq, dji);

 
            try
            {
                // Exceptions are swallowed so that one failing service does not stop the services
                // after it.
                this.L(cmd);
            }
            catch (System.Exception )
            {

            }
        }

      protected internal override void i(RequestContext cmd, String catalogName, String schemaName, String tableName, String sprocName, String paramName, String friendlyName, String parameterType, String dataType, bool isNullable, bool isOutParameter, bool isSearchable, String baseSchemaName, String extraInfo)
      {
          // Passes serviceName in place of the baseSchemaName it was given.
          base.i(cmd, catalogName, schemaName, tableName, sprocName, paramName, friendlyName, parameterType, dataType, isNullable, isOutParameter, isSearchable, serviceName, extraInfo);
          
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
