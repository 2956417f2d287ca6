/*
 * Lists schemas as one row per catalog name. GetCatalogs decides the names. With no configured
 * service, it queries the gateway catalog service and uses each entry's Title. With exactly one
 * configured service, it returns the single name "SAPGateway". With more than one, it returns the
 * configured names themselves. Execute skips null names and writes each remaining one as
 * BaseSchemaName, under the same BaseCatalogName.
 */
using System;
using System.Xml.XPath;
using System.Web;
using System.Xml.Serialization;

namespace App.ConnectionMetadata
{
  class ListSchemas : AuthCommandBase,ISapCommand
  {

      public void Execute(RequestContext __cmd)
      {
          base.CD(__cmd);

          String[] catalogs;
          catalogs = this.GetCatalogs();

          foreach (String catalog in catalogs)
          {
           
            // Skips null names, which GetCatalogServices can produce when an entry has no Title.
            if(null==catalog) 
              continue;

            __cmd.ni("BaseCatalogName", djq.UZ());
            __cmd.ni("BaseSchemaName", catalog);
            __cmd.CA();
          }
      }


      string[] GetCatalogs()
      {
          string[] services = this.GetConfiguredServices();
          
          string[] ret;

          // Empty: asks the catalog service. Exactly one: a fixed single schema. Otherwise: the
          // configured list is returned unchanged.
          if (0 == services.Length)
          {
              services = this.GetCatalogServices();
          }
          else if (1 == services.Length)
          {
              ret = new string[] {
                      "SAPGateway"
                    };
              return ret;
          }

          return services;

      }

      /// <summary>
      /// Returns an empty array when TextUtil.Wv rejects the service value; otherwise returns the
      /// pieces TextUtil.JT yields for a comma.
      /// </summary>
      string[] GetConfiguredServices()
      {
          String service = this.djq.EU("service");
          string[] ret;
          
          if (TextUtil.Wv(service))
          {
              ret = new string[] { };
          }
          else
          {
              ret = TextUtil.JT(service, ',');
          }

          return ret;
      }

      /// <summary>
      /// Sends one request to the catalog service's ServiceCollection and returns the Title of each
      /// result row. The array is exactly as long as the result, so it is empty when the result is.
      /// </summary>
      String[] GetCatalogServices()
      {
          String url = this.GetCatalogServiceUrl();

 
            IRow req = CreateRequest(url, "ServiceCollection");


          IRow[] resultSet = djh.nU(new xMO(), req);

          String[] ret = new String[resultSet.Length];

          for (int i = 0; i < resultSet.Length; i++)
          {

            String title = resultSet[i].DU("Title");

              ret[i] = title;

          }

          return ret;
      }

      /// <summary>
      /// Adds a "/" when TextUtil.t(url, "/", false) is false, so the catalog path is never glued
      /// directly onto the last segment.
      /// </summary>
      String GetCatalogServiceUrl()
      {
          String url = this.djq.EU("url");

          if (!TextUtil.t(url, "/", false))
          {
              url = url + "/";
          }

          url = url + "sap/opu/odata/IWFND/CatalogService;v=2";
          return url;
      }

      /// <summary>
      /// Builds a GET search request row. TextUtil.ss first fills the row from the connection
      /// values, and then URL, UrlType, HttpMethod, EntitySet and RepeatPath are set. Because they
      /// come after that step, these five fields take the values given here.
      /// </summary>
      IRow CreateRequest(String url, String entity)
      {

          IRow table = djh.CG();

          TextUtil.ss(dji,table,false);            

          table.nY("URL", url);
          table.nY("UrlType", "search");
          table.nY("HttpMethod", "GET");
          table.nY("EntitySet", entity);
          table.nY("RepeatPath", "/feed/entry/content/properties");

         
          return table;
      }


     public string AU()
            {
                string msg = "";

                return msg;
            }



     }
}
