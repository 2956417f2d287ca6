/*
 * Prepares one PayPal select and hands it to PayPalRequestExecutor. The select string comes from
 * PAYPAL_SELECT on the first page, or from the rows@next value the executor wrote for later pages.
 * The request is a GET, a JSON POST for invoice searches, or a SOAP POST to the classic URL for
 * the transactions tables. The url, body, paging counts, aggregates and JSON path are then passed
 * to the executor under the names it reads.
 */
using System;

namespace App.Web
{
    internal class SelectOperation : PayPalServiceBase, IOperation
    {
          public void RunSelect(IOperationContext operationContext) {
              Initialize(operationContext);
              string table = queryObject.qH("Table");
              string restUrl = connectionParams.qH("RestUrl");
              string classicUrl = connectionParams.qH("ClassicUrl");
              string requestType;
              string url = "";
              int limit = -1; //Limit
              string postData = "{}"; //postdata
              string resultsSoFar, select;
              string[] nextParts;
              string isById;
              string[] selectParts;
              ConnectionProperties[] columns;
              string aggregate;
              string relativeXPath;
              // Limit is parsed with int.Parse, so a non-numeric value throws; otherwise limit
              // stays -1, meaning no limit.
              bool condition = StringUtility.oE(queryObject.qH("Limit"));
              if (!condition)
              {
                  limit = int.Parse(queryObject.qH("Limit"));
              }
              resultsSoFar = "0";
              select = "";
              // rows@next holds 'rowsSoFar|path', for example
              // '20|payments/payment?count=20&start_id=N', which restores the running count and
              // the next page path.
              condition = StringUtility.oE(context.LR("rows@next"));
              if (!condition)
              {
                  nextParts = StringUtility.of(context.LR("rows@next"), "|");
                  resultsSoFar = nextParts[0];
                  select = nextParts[1];
              }
              else
              {
                  select = queryObject.qH("PAYPAL_SELECT"); // if there is no next get it from the table
              }
              isById = queryObject.qH("PAYPAL_ISBYID");

              // Invoice searches without an id are POSTed to restUrl + 'invoicing/search' with a
              // JSON filter body.
              condition = StringUtility.b(table, "invoices") && StringUtility.b(isById, "false");
              if (condition)
              {
                  url = restUrl + select;
                  requestType = "POST";
                  postData = BuildJsonFilter(table);
                  // When StringUtility.oE holds for the body, it becomes '{}', or for a positive
                  // limit a body holding only page_size, for example {"page_size":"10"} for limit
                  // 10.
                  condition = StringUtility.oE(postData);
                  if (condition)
                  {
                      postData = "{}"; // ensure postdata is not null
                      condition = limit > 0;
                      if (condition)
                      {
                          postData = "{\"page_size\":\"" + limit + "\"}";
                      }
                  }
                  else
                  {
                      condition = limit > 0;
                      if (condition)
                      {
                          // Otherwise page_size is spliced in before the closing brace:
                          // {"status":"PAID"} with limit 10 becomes
                          // {"status":"PAID","page_size":"10"}.
                          postData = postData.Replace("}", "") + ",\"page_size\":\"" + limit + "\"}";
                      }
                  }
                  connectionParams.PU("postdata", postData);
              }
              else
              {
                  // The transactions tables go to ClassicUrl. Their select is the '&'-joined list
                  // from PayPalRequestBuilder, split here into name=value parts for
                  // BuildSoapRequest.
                  condition = StringUtility.b(table, "transactions") || StringUtility.b(table, "transactiondetails");
                  if (condition) { 
                        url = classicUrl;
                        selectParts = StringUtility.of(select, "&");
                        requestType = "POST";
                        postData = BuildSoapRequest(operationContext, selectParts, table);
                        connectionParams.PU("postdata", postData);
                    }
                    else
                    { 
                        // Every other table is a GET to RestUrl plus the select path.
                        requestType = "GET";
                        url = restUrl + select;
                    }
              }
              connectionParams.PU("query:table", table);
              connectionParams.PU("sysresults", "TRUE");
              connectionParams.PU("connectionobject", connectionObject.qH("connectionobject"));
              columns = context.UB(new ColumnDefinitions(), connectionParams);
              // Columns with other:aggregate are added in pairs under aggregatexpaths# and
              // aggregatenames#. The executor reads these back by index into one map, so each path
              // stays paired with its column name.
              for (int index = 0; index < columns.Length; index++)
              {
                  aggregate = columns[index].qH("other:aggregate");
                  condition = StringUtility.oE(aggregate);
                  if (!condition)
                  {
                      connectionParams.PU("aggregatexpaths#", aggregate);
                      connectionParams.PU("aggregatenames#", columns[index].qH("columnname"));
                  }
              }
              // PAYPAL_RELATIVEXPATH from the builder is used first; the relativexpath input is
              // only a fallback when StringUtility.oE holds for it.
              relativeXPath = this.queryObject.qH("PAYPAL_RELATIVEXPATH");
              condition = !StringUtility.oE(relativeXPath);
              if (!condition)
              {
                  relativeXPath = context.LR("relativexpath");
              }
              // These names match what PayPalRequestExecutor reads, so renaming one side breaks
              // the request.
              connectionParams.PU("resultsSoFar", resultsSoFar);
              connectionParams.PU("isbyid", isById);
              connectionParams.PU("elementMap", context.LR("elementmap"));
              connectionParams.PU("jsonPath", relativeXPath);
              connectionParams.PU("url", url);
              connectionParams.PU("limit", limit.ToString());
              connectionParams.PU("requesttype", requestType);
              context.Uq(new PayPalRequestExecutor(), connectionParams);
          }
        public string GetDescription()
        {
            DescriptorBuilder builder = new DescriptorBuilder();
            builder.BL("<rsb:info                     desc='Executes a request against Hubspot.'>");
            builder.BL("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.BL("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.BL("</rsb:info>");
            string description = builder.ToString();
            return description;
        }
    }
}
