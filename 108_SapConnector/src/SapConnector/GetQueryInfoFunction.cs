/*
 * Describes the fields of a named query by merging two lists exposed by Builder. Invoke applies
 * the connection settings, chooses the workspace argument, passes Query and UserGroup to Builder
 * and calls Builder.ll() before reading either list. The first loop makes an output field for each
 * Builder.B() position. The second loop, over Builder.V() positions, either annotates the output
 * field with the same trimmed name or appends a new input field. Each field with a name then
 * yields one set of Field* values passed to context.au, followed by context.HS(). Exceptions are
 * mapped to an ErrorCode/ErrorText exception or a TestFailureException, and Builder.z() runs in
 * finally.
 */
using System;

namespace SapConnector 
{ 
    internal class GetQueryInfoFunction : RfcConnectionSettings, IOperation
    {
        public string GetQueryInfoDescription()
        {
            string info = "<rsb:info desc='Get columns and data from a table.'>" + ConnectorBase.M 
             + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='UserGroup' desc='The user group to return queries for.' required='true' /><input name='Query' desc='The name of the query.' required='true'/><input name='Workspace' desc='The workspace to use when executing the query.' values='Global,Local' default='Global'/><output name='FieldClass' desc='The class of the query field.'/><output name='FieldName' desc='The name of the query field.'/><output name='FieldApiName' desc='The api name of the query field.'/><output name='FieldDescription' desc='The description of the query field.'/><output name='FieldType' desc='The type of the query field.'/><output name='FieldInputIndex' desc='The index of the input for the query. When executing a query, the field index, not name, is used to specify an input.'/><output name='FieldDecimals' desc='The decimals response value of the query field.'/><output name='FieldLength' desc='The length of the query field.'/></rsb:info>";
            return info;
        } // public string GetQueryInfoDescription()
        
         /// <summary>
         /// Holds one merged field. Strings start empty and numbers start at 0, so an input-only
         /// field reports Decimals 0 and an output field reports an empty ApiName unless it is set
         /// later.
         /// </summary>
         internal sealed class QueryField
        {
            public String FieldType = "", Description="", ApiName="", Name="", ClassName = "";
	        public string InputIndex = "";
            public int Length = 0, Decimals = 0;
        }
        public void Invoke(ActionContext context)
        {
            try
            {
		        this.ApplyConnectionSettings(context);
		        string userGroup = context.Sr("UserGroup");
		        // Workspace decides the argument to Builder.nF. It is 1 when HttpUtil.AK holds or
		        // the value is "global" in any case, and 0 for "local". Any other text leaves nF
		        // uncalled.
		        if (HttpUtil.AK(context.Sr("Workspace")))
		        {
		            Builder.nF(1);
		        } 
		        else if (context.Sr("Workspace").ToLower().Equals("global"))
		        {
		            Builder.nF(1);
		        } 
		        else if (context.Sr("Workspace").ToLower().Equals("local"))
		        {
		            Builder.nF(0);
		        }

		        Builder.nL(context.Sr("Query"));
		        Builder.ny(userGroup);
		        Builder.ll();
		        // fieldIndexes maps a trimmed output name to its position in fields. The two agree
		        // because fields starts empty and the first loop adds exactly one field per
		        // iteration.
		        ItemList<QueryField> fields = new ItemList<QueryField>();
                NameValueStore fieldIndexes = new NameValueStore(); 
                for (int i = 0; i < Builder.B(); i++)
                {
		          String typeName = GetFieldTypeName(Builder.B(i));
		          QueryField field = new QueryField();
		          field.Name = Builder.F(i).Trim();
		          field.FieldType = typeName;
		          field.Description = Builder.U(i).Trim();
		          field.Decimals = Builder.R(i);
		          field.InputIndex = "";
		          field.Length = Builder.P(i);  
		          field.ClassName = "output";
                  fieldIndexes.J(field.Name, i);
		          fields.Add(field);
		        }
		        for (int i = 0; i < Builder.V(); i++)
		        {
		          QueryField field = new QueryField();
		          Builder.nX(i);
		          // Both sides are trimmed, so an input named "NAME " matches an output named
		          // "NAME".
		          if (fieldIndexes.ContainsKey(Builder.J().Trim()))
                  {
		            // This gets back the QueryField object that the first loop created, so the
		            // assignments below change the entry already held in fields.
		            int index = HttpUtil.Av("" + fieldIndexes.w(Builder.J().Trim()));
                    field = (QueryField)fields.T(index);
		            field.InputIndex = "" + Builder.P();
		            
                    // An existing output description is kept. Builder.A() is copied, untrimmed,
                    // only when it is non-empty and the output's own description is empty per
                    // HttpUtil.AK.
                    if (!(HttpUtil.AK(Builder.A()))) 
                    {
		               if (HttpUtil.AK(field.Description)) 
                       {
		                 field.Description = Builder.A();
		               }
		            }                  
		          } 
                  else 
                  {
		            // Unmatched inputs get their own ApiName and length and are appended after
		            // every output field, so the list order is outputs first, then unmatched
		            // inputs.
		            String inputTypeName = GetFieldTypeName(Builder.i());
		            field.Name = Builder.J().Trim();
                    field.ApiName = Builder.T().Trim();
		            field.Description = Builder.A().Trim();
		            field.FieldType = inputTypeName;
		            field.InputIndex = ""+Builder.P();
		            field.Length = Builder.m();
		            field.ClassName = "input";
		            fields.Add(field);
		          }
		        }
		
		        for (int i = 0; i < fields.B(); i++)
		        {
		          QueryField field = (QueryField)fields.T(i);
		          // Fields whose Name satisfies HttpUtil.AK produce no row.
		          if (HttpUtil.AK(field.Name))
                 { 
                  continue;
                 }
                 context.au("FieldClass", field.ClassName);
		         context.au("FieldName", field.Name);
		         context.au("FieldApiName", field.ApiName);
		         context.au("FieldDescription", field.Description);
		         context.au("FieldType", field.FieldType);
		         context.au("FieldInputIndex", field.InputIndex);
		         context.au("FieldDecimals", "" + field.Decimals);
		         context.au("FieldLength", "" + field.Length);
                 context.HS();  
	            }

	        }
	        catch (System.Exception ex)
	        {
                        // The ErrorCode/ErrorText form needs both HasErrorDetails and an RFCUrl
                        // for which HttpUtil.AK is false. Otherwise the original message is
                        // wrapped in a TestFailureException.
                        String message = ex.Message;

                        if ((HasErrorDetails) && !(HttpUtil.AK(context.Sr("RFCUrl"))) )
                        {
                            throw MessageCatalog.CreateException("Get Query Info", "ERROR: {0}. Message: {1}", new object[] { ErrorCode, ErrorText });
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
