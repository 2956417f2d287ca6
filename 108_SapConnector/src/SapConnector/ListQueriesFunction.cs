/*
 * Lists saved queries that match a query name and a user group. Each input defaults to the
 * wildcard "*" when HttpUtil.AK holds for it. Invoke applies the connection settings, chooses the
 * Builder.nF workspace argument, passes the user group and query name to Builder and calls
 * Builder.lD(). Then, for each of Builder.U() positions, it passes QueryName, UserGroup and
 * Variant to context.au and calls context.HS(). Exceptions become an ErrorCode/ErrorText exception
 * or a TestFailureException, and Builder.z() runs in finally.
 */
using System;

namespace SapConnector 
{ 
    internal class ListQueriesFunction : RfcConnectionSettings, IOperation
    {
        public string ListQueriesDescription()
        {
            string info = "<rsb:info desc='Get columns and data from a table.'>" + ConnectorBase.M 
             + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='Query' desc='The name of the query to return results for. The wildcard * character may be used.' default='*' /><input name='UserGroup' desc='The user group to return queries for. The wildcard * character may be used.' default='*' /><input name='Workspace' desc='The workspace to use when executing the query.' values='Global,Local' default='Global'/><output name='QueryName' desc='The name of the query.'/><output name='UserGroup' desc='The user group the query is associated with.'/><output name='Variant' desc='The variant associated with the query.'/></rsb:info>";
            return info;            
        }
        public void Invoke(ActionContext context)
        {
           try
           {
		       this.ApplyConnectionSettings(context);
		       // The wildcard defaults apply separately, so giving only Query still searches every
		       // user group.
		       String userGroup = "*";
		       String queryName = "*";
		       if (!(HttpUtil.AK(context.Sr("UserGroup"))))
		       {
		           userGroup = context.Sr("UserGroup");
		       }
		       if (!(HttpUtil.AK(context.Sr("Query"))))
		       {
		           queryName = context.Sr("Query");
		       }
		
		       // The argument is 1 when HttpUtil.AK holds for Workspace or the text is "global" in
		       // any case, and 0 for "local". Any other text leaves nF uncalled.
		       if (HttpUtil.AK(context.Sr("Workspace")))
		       {
		          Builder.nF(1);
		        }
		        else if (context.Sr("workspace").ToLower().Equals("global"))
		        {
		          Builder.nF(1);
		        }
		        else if (context.Sr("workspace").ToLower().Equals("local"))
		        {
		          Builder.nF(0);
		        }
		
		       Builder.ny(userGroup);
		       Builder.nL(queryName);
		       Builder.lD();
		       // Each position gives one set of three values, and zero positions give no rows.
		       for (int i = 0; i < Builder.U(); i++)
		       {
		         context.au("QueryName", Builder.J(i));
		         context.au("UserGroup", Builder.nI(i));
		         context.au("Variant", Builder.nn(i));
                 context.HS();
		        }                
	     }
	     catch (System.Exception ex)
	     {
                String message = ex.Message;
                // The ErrorCode/ErrorText form needs both HasErrorDetails and an RFCUrl for which
                // HttpUtil.AK is false. Otherwise the message is wrapped in a
                // TestFailureException.
                if ( HasErrorDetails && !(HttpUtil.AK(context.Sr("RFCUrl"))) )
                {
                    throw MessageCatalog.CreateException("ListQueries", "ERROR: {0}. Message: {1}", new object[] { ErrorCode, ErrorText });
                }
                else
                {
                    throw new TestFailureException(message);
                }	             
	     }
	     finally
	     {
		      // Runs whether the Builder calls succeeded or threw.
		      Builder.z();

	     }
             
    }
  }
} /// namespace SapConnector
