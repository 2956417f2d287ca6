/*
 * Two output writers. Cox emits a small JSON object whose "EntitySets" array lists entity-set
 * names; it writes through the inherited j buffer in the order RP, then jR for each name, then bC.
 * Cor builds a Business Data Catalog model XML for one OData table in its output buffer and sends
 * it as an ".ect" attachment. Cor needs jd first, which writes the model, system and instance
 * headers and leaves an Entity element open, then Ri, which checks the key and table name, writes
 * the identifier, the five create/read/update/delete methods and all closing tags, and then sends
 * the response. On a CodedException the buffered XML is discarded and a short error line is sent
 * instead.
 */
using System;
using System.Data.Common;

namespace dlo150p
{
internal sealed class Cox : Cod
{

          /// <summary>
          /// Number of names written so far; jR uses it to put a comma before every name after the
          /// first.
          /// </summary>
          private int entitySetCount;

          public Cox()
          {
              entitySetCount = 0;
          }

          /// <summary>
          /// Opens the object and the "EntitySets" array; neither argument is written.
          /// </summary>
          override protected internal void RP(string szName, string szVersion)
          {

              j.Mj("{\r\n");
              j.Mj("");

              j.Mj("\"EntitySets\" : [\r\n");
          }


          override protected internal void jR( string szName)
          {
              // Null names are skipped and not counted, so they never produce a stray comma; for
              // the names a and b the array body becomes "a", "b", each escaped by CoG.D.
              if (szName != null)
              {
                  if (entitySetCount > 0)
                  {
                      j.Mj(", ");
                  }
                  j.Mj("\"").Mj(CoG.D(szName)).Mj("\"");
                  entitySetCount++;
              }

          }


          override protected internal void bC()
          {
              // Must run after the last jR; it writes the closing bracket and then two closing
              // braces, each on a new line.
              j.Mj("\r\n]");

              j.Mj("\r\n}");

              j.Mj("\r\n}");
          }


          override protected internal string bP()
          {
              // Same media type as CoG.M, with an explicit UTF-8 charset.
              string szContentType = "application/json;charset=utf-8";
              return szContentType;
          }


          override protected internal string ba()
          {
              string szVersion = "2.0";
              return szVersion;
          }
}


internal sealed class Cor : CoJ, Coa
{

          /// <summary>
          /// Accumulates the whole XML document across jd and Ri; WriteResponse sends it and
          /// replaces it with an empty Cue, and RW replaces it before writing an error.
          /// </summary>
          private Cue output = new Cue();


          /// <summary>
          /// Set by Ri from odata:cprimaryKey and used in the Identifier, the key parameters and
          /// the key URL templates, so Ri must set it before any write method runs.
          /// </summary>
          private string keyColumn = "";

          /// <summary>
          /// Lower-cased odata:table value set by Ri; it is part of every method name, forms the
          /// entity URLs and names the attachment file.
          /// </summary>
          private string tableName = "";


          public void jl(ChJ context)
          {

          }


          /// <summary>
          /// Discards whatever XML was buffered and sends the single line
          /// "rsb:ecode::&lt;code&gt;,rsb:emessage::&lt;message&gt;" in its place. If WriteResponse
          /// fails here, its CodedException propagates out of RW, because Ri's catch does not cover
          /// code running inside that catch.
          /// </summary>
          public void RW(ChJ context, CodedException ex)
          {
              output = new Cue();
              output.Mj("rsb:ecode::" + ex.B()).Mj(",");
              output.Mj("rsb:emessage::" + ex.m());
              WriteResponse(context);
          }


          public void jd(ChJ context)
          {
              Cat schema = context.Q(); //Get the schema row
              string szTableContainer = ""; //Table 
              // szResource becomes the service root URL. When the schema is null or Cru.qn is true
              // for the link, it stays null, and string concatenation turns that null into an
              // empty string, so the service URL is written empty and the metadata URL as just
              // "$metadata".
              string szResource = null; 
              string szApplicationName = "";
              if (schema != null)
              {
                  if (!Cru.qn(schema.m("odata:link")))
                  {
                      szResource = schema.m("odata:link");
                      // idx is the start of the last "api.rsc/". When it is found, the link is
                      // rebuilt to end with that marker, so the "$metadata" appended below follows
                      // it directly.
                      int idx = szResource.LastIndexOf("api.rsc/");
                      if (idx > -1)
                      {
                          szResource = Cuo.t(szResource, 0, idx) + "api.rsc/";
                      }
                  }
                  szApplicationName = schema.m("odata:appname");
              }

              //Output the BDC model wrapper scaffolding. 
              output.Mj("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
              // szApplicationName is inserted as it is into the Name attributes here and below; it
              // stays empty when the schema is null.
              output.Mj("<Model xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" Name=\"" + szApplicationName + " OData Schema\" xmlns=\"http://schemas.microsoft.com/windows/2007/BusinessDataCatalog\">");
              output.Mj("  <LobSystems>");
              output.Mj("    <LobSystem Name=\"" + szApplicationName + "\" Type=\"OData\">");

              output.Mj("      <Properties>");
              // The metadata URL is the service root plus "$metadata"; the instance below uses the
              // bare root as ODataServiceUrl.
              output.Mj("        <Property Name=\"ODataServiceMetadataUrl\" Type=\"System.String\">" + szResource + "$metadata" + "</Property>"); 
              output.Mj("        <Property Name=\"ODataServiceMetadataAuthenticationMode\" Type=\"System.String\">PassThrough</Property>");
              output.Mj("        <Property Name=\"ODataServicesVersion\" Type=\"System.String\">2.0</Property>");
              output.Mj("        <Property Name=\"AllowInsecureTokenExchange\" Type=\"System.Boolean\">true</Property>");
              output.Mj("      </Properties>");

              output.Mj("      <AccessControlList>");
              // Every AccessControlList in this document grants the same four rights to the same
              // isauthenticated claim principal.
              output.Mj("        <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
              output.Mj("          <Right BdcRight=\"Edit\" />");
              output.Mj("          <Right BdcRight=\"Execute\" />");
              output.Mj("          <Right BdcRight=\"SelectableInClients\" />");
              output.Mj("          <Right BdcRight=\"SetPermissions\" />");
              output.Mj("        </AccessControlEntry>");
              output.Mj("      </AccessControlList>");

              output.Mj("        <LobSystemInstances>");
              output.Mj("          <LobSystemInstance Name=\"" + szApplicationName + " account\">\n ");
              output.Mj("            <Properties>");
              output.Mj("              <Property Name=\"ODataServiceUrl\" Type=\"System.String\">" + szResource + "</Property>"); 
              output.Mj("              <Property Name=\"ODataServiceAuthenticationMode\" Type=\"System.String\">PassThrough</Property>");
              output.Mj("              <Property Name=\"ODataFormat\" Type=\"System.String\">application/atom+xml</Property>");
              output.Mj("              <Property Name=\"HttpHeaderSetAcceptLanguage\" Type=\"System.Boolean\">true</Property>");
              output.Mj("              <Property Name=\"AllowInsecureTokenExchange\" Type=\"System.Boolean\">true</Property>"); 
              output.Mj("            </Properties>");
              output.Mj("          </LobSystemInstance>");
              output.Mj("        </LobSystemInstances>");

              //Entities start 
              output.Mj("        <Entities>");

              //Entity start
              output.Mj("          <Entity Name=\"" + szTableContainer + "\" DefaultDisplayName=\"" + szTableContainer + "\" Namespace=\"" + szApplicationName + " OData Schema\" Version=\"1.0.0.0\" EstimatedInstanceCount=\"2000\">");
              output.Mj("            <Properties>");//Properties 
              output.Mj("              <Property Name=\"ExcludeFromOfflineClientForList\" Type=\"System.String\">False</Property>");
              output.Mj("            </Properties>");

              output.Mj("            <AccessControlList>");
              output.Mj("              <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
              output.Mj("                <Right BdcRight=\"Edit\"/>");
              output.Mj("                <Right BdcRight=\"Execute\"/>");
              output.Mj("                <Right BdcRight=\"SelectableInClients\"/>");
              output.Mj("                <Right BdcRight=\"SetPermissions\"/>");
              output.Mj("              </AccessControlEntry>");
              // The Entity element opened above is still open when jd returns; Ri continues inside
              // it with Identifiers and Methods, and WriteDeleteMethod closes it.
              output.Mj("            </AccessControlList>");

        }

        /// <summary>
        /// Second stage after jd. Each check throws a CodedException that the catch below turns
        /// into an error response, so nothing more is appended once a check fails. The table name
        /// is lower-cased, so a table "Orders" yields methods such as "Createorders" and the file
        /// "orders.ect". The write calls must stay in this order: WriteCreateMethod opens
        /// Identifiers and Methods, and WriteDeleteMethod closes Methods and every element up to
        /// Model. A CodedException from WriteResponse is caught here too and replaced by an error
        /// response.
        /// </summary>
        public void Ri(ChJ context, Cat schema)
        {
            try
            {
                if (Cru.qn(schema.m("odata:cprimaryKey")))
                {
                    throw new CodedException("GetSharePointSchema", "The table must have a key column.");
                }
                this.keyColumn = schema.m("odata:cprimaryKey");

                if (Cru.qn(schema.m("odata:table")))
                {
                    throw new CodedException("GetSharePointSchema", "The table must have a table name.");
                }
                this.tableName = schema.m("odata:table").ToLower();

                WriteCreateMethod(schema);
                this.WriteReadSpecificMethod(schema);
                this.WriteReadAllMethod(schema);
                this.WriteUpdateMethod(schema);
                this.WriteDeleteMethod(schema);
                this.WriteResponse(context);

            }
            catch (CodedException ex)
            {
                RW(context, ex);
            }

        }


              private void WriteReadAllMethod(Cat schema)
              {
              string tableses = tableName + "s";
              string top = "Limit" + tableses;
              // url and top are built from the same tableses value, so the $top placeholder
              // matches the In parameter name "@" + top.
              string url = tableName + "?$top=@Limit" + tableses ;

                  output.Mj("              <Method Name=\"ReadAll" + this.tableName + "\"" + "  DefaultDisplayName=\"Read All " + this.tableName + "\" IsStatic=\"false\">"); // Method
                  output.Mj("                <Properties>");
                  output.Mj("                  <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/" + url + "</Property>");
                  output.Mj("                </Properties>");
                  output.Mj("                <AccessControlList>");
                  output.Mj("                  <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
                  output.Mj("                    <Right BdcRight=\"Edit\"/>");
                  output.Mj("                    <Right BdcRight=\"Execute\"/>");
                  output.Mj("                    <Right BdcRight=\"SelectableInClients\"/>");
                  output.Mj("                    <Right BdcRight=\"SetPermissions\"/>");
                  output.Mj("                  </AccessControlEntry>");
                  output.Mj("                </AccessControlList>");
                  output.Mj("                <FilterDescriptors>"); //FilterDescriptors 
                  output.Mj("                  <FilterDescriptor Name=\"LimitFilter\" DefaultDisplayName=\"LimitFilter\" Type=\"Limit\"/>");
                  output.Mj("                </FilterDescriptors>");
                  output.Mj("                <Parameters>"); //Parameters 
                  output.Mj("                  <Parameter Name=\"@"+ top  + "\" Direction=\"In\">");
                  output.Mj("                    <TypeDescriptor Name=\""+top + "\" DefaultDisplayName=\""+top + "\" TypeName=\"System.Int32\" AssociatedFilter=\"LimitFilter\">");
                  output.Mj("                      <Properties>");
                  output.Mj("                        <Property Name=\"LogicalOperatorWithPrevious\" Type=\"System.String\">None</Property>>");
                  output.Mj("                        <Property Name=\"Order\" Type=\"System.String\">0</Property>");
                  output.Mj("                      </Properties>");
                  output.Mj("                     <DefaultValues>");
                  // 500 is the row limit used when the caller supplies none.
                  output.Mj("                       <DefaultValue MethodInstanceName=\"ReadAll"+ this.tableName + "\" Type=\"System.Int32\">500</DefaultValue>");
                  output.Mj("                     </DefaultValues>");
                  output.Mj("                    </TypeDescriptor>");
                  output.Mj("                  </Parameter>");
                  output.Mj("                  <Parameter Name=\"@" + tableses + "\" Direction=\"Return\">"); //Return Parameter start 1
                  output.Mj("                    <TypeDescriptor Name=\""+ tableses + "\" DefaultDisplayName=\""+ tableses + "\" TypeName=\"Microsoft.BusinessData.Runtime.IDynamicTypeEnumerator\"  IsCollection=\"true\">");
                  output.Mj("                      <TypeDescriptors>");
                  output.Mj("                        <TypeDescriptor Name=\"" + this.tableName + "\" DefaultDisplayName=\"" + this.tableName + "\" TypeName=\"Microsoft.BusinessData.Runtime.DynamicType\">");
                  output.Mj("                          <TypeDescriptors>");
                  // Row fields come from WriteTypeDescriptors, the same list used by the
                  // ReadSpecific and Create return types.
                  this.WriteTypeDescriptors(schema);
                  output.Mj("                          </TypeDescriptors>");
                  output.Mj("                       </TypeDescriptor>"); //first 
                  output.Mj("                          </TypeDescriptors>");
                  output.Mj("                        </TypeDescriptor>"); //second
                  output.Mj("                  </Parameter>"); //Retrun Parameter end 1
                  output.Mj("                </Parameters>"); //Parameters end
                  output.Mj("                <MethodInstances>");
                  output.Mj("                  <MethodInstance Name=\"ReadAll" + this.tableName + "\" Type=\"Finder\" Default=\"true\" ReturnParameterName=\"@" + tableses + "\" ReturnTypeDescriptorPath=\"" + this.tableName + "\">");
                  output.Mj("                  <AccessControlList>");
                  output.Mj("                    <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
                  output.Mj("                      <Right BdcRight=\"Edit\"/>");
                  output.Mj("                      <Right BdcRight=\"Execute\"/>");
                  output.Mj("                      <Right BdcRight=\"SelectableInClients\"/>");
                  output.Mj("                      <Right BdcRight=\"SetPermissions\"/>");
                  output.Mj("                     </AccessControlEntry>");
                  output.Mj("                   </AccessControlList>");
                  output.Mj("                 </MethodInstance>");
                  output.Mj("                </MethodInstances>");
                  output.Mj("               </Method>");//ReadAll

              }


              private void WriteDeleteMethod(Cat schema)
              {
                    output.Mj("              <Method Name=\"Delete" + this.tableName + "\"" + "  DefaultDisplayName=\"Delete " + this.tableName + "\" IsStatic=\"false\">"); //Method
                    output.Mj("                <Properties>");
                    output.Mj("                  <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/" + this.tableName + "(" + keyColumn + "='@" + keyColumn + "')</Property>");
                    output.Mj("                </Properties>");
                    output.Mj("                <AccessControlList>");
                    output.Mj("                  <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
                    output.Mj("                    <Right BdcRight=\"Edit\"/>");
                    output.Mj("                    <Right BdcRight=\"Execute\"/>");
                    output.Mj("                    <Right BdcRight=\"SelectableInClients\"/>");
                    output.Mj("                    <Right BdcRight=\"SetPermissions\"/>");
                    output.Mj("                  </AccessControlEntry>");
                    output.Mj("                </AccessControlList>");
                    output.Mj("                <Parameters>");
                    output.Mj("                  <Parameter Name=\"@" + keyColumn + "\" Direction=\"In\">");
                    output.Mj("                    <TypeDescriptor Name=\"" + keyColumn + "\" DefaultDisplayName=\"" + keyColumn + "\" TypeName=\"System.String\" IdentifierName=\"" + keyColumn + "\"/>");
                    output.Mj("                  </Parameter>");
                    output.Mj("                </Parameters>");
                    output.Mj("                <MethodInstances>");
                    output.Mj("                  <MethodInstance Name=\"Delete" + this.tableName + "\" Type=\"Deleter\">");
                    output.Mj("                  <AccessControlList>");
                    output.Mj("                    <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
                    output.Mj("                      <Right BdcRight=\"Edit\"/>");
                    output.Mj("                      <Right BdcRight=\"Execute\"/>");
                    output.Mj("                      <Right BdcRight=\"SelectableInClients\"/>");
                    output.Mj("                      <Right BdcRight=\"SetPermissions\"/>");
                    output.Mj("                     </AccessControlEntry>");
                    output.Mj("                   </AccessControlList>");
                    output.Mj("                 </MethodInstance>"); //Delete
                    output.Mj("                </MethodInstances>");
                    output.Mj("               </Method>");//Delete

                    // These closers pair with Methods opened in WriteCreateMethod and with Entity,
                    // Entities, LobSystem and Model opened in jd.
                    output.Mj("              </Methods>"); //Methods End

                    output.Mj("             </Entity>"); //Entity end
                    output.Mj("            </Entities>"); //Entities end

                  
                    output.Mj("           </LobSystem>"); //LobSystem end
                    output.Mj("          </LobSystems>"); //LobSystems end

                    output.Mj("        </Model>"); //Model end

              }


              /// <summary>
              /// Writes the Updater at the same key URL as ReadSpecific and Delete; its parameters
              /// are one In parameter per column marked UpdaterField="true", and it declares no
              /// return parameter.
              /// </summary>
              private void WriteUpdateMethod(Cat schema)
              {
              string szUpdaterField = "UpdaterField";
                    output.Mj("              <Method Name=\"Update" + this.tableName + "\"" + "  DefaultDisplayName=\"Update " + this.tableName + "\" IsStatic=\"false\">"); //Method
                    output.Mj("                <Properties>");
                    output.Mj("                  <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/" + this.tableName + "(" + keyColumn + "='@" + keyColumn + "')</Property>");
                    output.Mj("                </Properties>");
                    output.Mj("                <AccessControlList>");
                    output.Mj("                  <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
                    output.Mj("                    <Right BdcRight=\"Edit\"/>");
                    output.Mj("                    <Right BdcRight=\"Execute\"/>");
                    output.Mj("                    <Right BdcRight=\"SelectableInClients\"/>");
                    output.Mj("                    <Right BdcRight=\"SetPermissions\"/>");
                    output.Mj("                  </AccessControlEntry>");
                    output.Mj("                </AccessControlList>");
                    output.Mj("                <Parameters>");
                 
                    //columns parameters
                    this.WriteFieldParameters(schema,szUpdaterField);
                    //columns  parameters over 

                    output.Mj("                </Parameters>"); //Parameters end
                    output.Mj("                <MethodInstances>");
                    output.Mj("                  <MethodInstance Name=\"Update" + this.tableName + "\" Type=\"Updater\">");
                    output.Mj("                  <AccessControlList>");
                    output.Mj("                    <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
                    output.Mj("                      <Right BdcRight=\"Edit\"/>");
                    output.Mj("                      <Right BdcRight=\"Execute\"/>");
                    output.Mj("                      <Right BdcRight=\"SelectableInClients\"/>");
                    output.Mj("                      <Right BdcRight=\"SetPermissions\"/>");
                    output.Mj("                     </AccessControlEntry>");
                    output.Mj("                   </AccessControlList>");
                    output.Mj("                 </MethodInstance>"); //Update
                    output.Mj("                </MethodInstances>");
                    output.Mj("               </Method>");//Update

              }


              /// <summary>
              /// Writes the SpecificFinder: one string In parameter named after the key column and
              /// marked as that identifier, and a DynamicType return parameter named after the
              /// table whose fields are the schema's columns.
              /// </summary>
              private void WriteReadSpecificMethod(Cat schema)
              {

                  output.Mj("              <Method Name=\"ReadSpecific" + this.tableName + "\"  DefaultDisplayName=\"Read Specific " + this.tableName + "\" IsStatic=\"false\">"); //Method
                  output.Mj("                <Properties>");
                  output.Mj("                  <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/" + this.tableName + "(" + keyColumn + "='@" + keyColumn + "')</Property>");
                  output.Mj("                </Properties>");
                  output.Mj("                <AccessControlList>");
                  output.Mj("                  <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
                  output.Mj("                    <Right BdcRight=\"Edit\"/>");
                  output.Mj("                    <Right BdcRight=\"Execute\"/>");
                  output.Mj("                    <Right BdcRight=\"SelectableInClients\"/>");
                  output.Mj("                    <Right BdcRight=\"SetPermissions\"/>");
                  output.Mj("                  </AccessControlEntry>");
                  output.Mj("                </AccessControlList>");
                  output.Mj("                <Parameters>");
                  output.Mj("                  <Parameter Name=\"@" + keyColumn + "\" Direction=\"In\">"); //I 
                  output.Mj("                    <TypeDescriptor Name=\"" + keyColumn + "\" DefaultDisplayName=\"" + keyColumn + "\" TypeName=\"System.String\" IdentifierName=\"" + keyColumn + "\"/>");
                  output.Mj("                  </Parameter>");
                  output.Mj("                  <Parameter Name=\"@" + this.tableName + "\" Direction=\"Return\">"); //Return Parameter start 
                  output.Mj("                    <TypeDescriptor Name=\"" + this.tableName + "\" DefaultDisplayName=\"" + this.tableName + "\" TypeName=\"Microsoft.BusinessData.Runtime.DynamicType\">");
                  output.Mj("                      <TypeDescriptors>");
                  this.WriteTypeDescriptors(schema);
                  output.Mj("                      </TypeDescriptors>");
                  output.Mj("                    </TypeDescriptor>");
                  output.Mj("                  </Parameter>"); //Retrun Parameter end
                  output.Mj("                </Parameters>"); //Parameters end
                  output.Mj("                <MethodInstances>");
                  output.Mj("                  <MethodInstance Name=\"ReadSpecific" + this.tableName + "\" Type=\"SpecificFinder\" Default=\"true\" ReturnParameterName=\"@" + this.tableName + "\" ReturnTypeDescriptorPath=\"" + this.tableName + "\">");
                  output.Mj("                  <AccessControlList>");
                  output.Mj("                    <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
                  output.Mj("                      <Right BdcRight=\"Edit\"/>");
                  output.Mj("                      <Right BdcRight=\"Execute\"/>");
                  output.Mj("                      <Right BdcRight=\"SelectableInClients\"/>");
                  output.Mj("                      <Right BdcRight=\"SetPermissions\"/>");
                  output.Mj("                     </AccessControlEntry>");
                  output.Mj("                   </AccessControlList>");
                  output.Mj("                 </MethodInstance>"); //ReadSpecific
                  output.Mj("                </MethodInstances>");
                  output.Mj("               </Method>");//ReadSpecific

              }


               private void WriteCreateMethod(Cat schema)
               {
                string szAccountCreatorReturn = "Create" + this.tableName;
                string szCreatorField = "CreatorField";

                    output.Mj("            <Identifiers>");
                    output.Mj("              <Identifier Name=\"" + this.keyColumn + "\" TypeName=\"System.String\"/>");
                    output.Mj("            </Identifiers>");


                    output.Mj("            <Methods>"); //Methods start
                    output.Mj("              <Method Name=\"Create" + this.tableName + "\"" + "  DefaultDisplayName=\"Create " + this.tableName + "\" IsStatic=\"false\">"); //Method
                    output.Mj("                <Properties>");
                    output.Mj("                  <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/" + this.tableName + "</Property>");
                    output.Mj("                </Properties>");
                    output.Mj("                <AccessControlList>");
                    output.Mj("                  <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
                    output.Mj("                    <Right BdcRight=\"Edit\"/>");
                    output.Mj("                    <Right BdcRight=\"Execute\"/>");
                    output.Mj("                    <Right BdcRight=\"SelectableInClients\"/>");
                    output.Mj("                    <Right BdcRight=\"SetPermissions\"/>");
                    output.Mj("                  </AccessControlEntry>");
                    output.Mj("                </AccessControlList>");
                    output.Mj("                <Parameters>");

                    //columns parameters
                    this.WriteFieldParameters(schema,szCreatorField);
                    //columns  parameters over 
                    output.Mj("                  <Parameter Name=\"@" + szAccountCreatorReturn + "\" Direction=\"Return\">"); //Return Parameter start 1
                    output.Mj("                    <TypeDescriptor Name=\"" + szAccountCreatorReturn + "\" DefaultDisplayName=\"" + szAccountCreatorReturn + "\" TypeName=\"Microsoft.BusinessData.Runtime.DynamicType\">");
                    output.Mj("                      <TypeDescriptors>");
                    this.WriteTypeDescriptors(schema);
                    output.Mj("                      </TypeDescriptors>");
                    output.Mj("                    </TypeDescriptor>");
                    output.Mj("                  </Parameter>"); //Return Parameter end 1


                    output.Mj("                </Parameters>"); //Parameters end

                    output.Mj("                <MethodInstances>");

                    output.Mj("                  <MethodInstance Name=\"" + szAccountCreatorReturn + "\"  Type=\"Creator\"" + " ReturnParameterName=\"@" + szAccountCreatorReturn + "\"" + " ReturnTypeDescriptorPath=\"" + szAccountCreatorReturn + "\">");
                    output.Mj("                  <AccessControlList>");
                    output.Mj("                    <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">");
                    output.Mj("                      <Right BdcRight=\"Edit\"/>");
                    output.Mj("                      <Right BdcRight=\"Execute\"/>");
                    output.Mj("                      <Right BdcRight=\"SelectableInClients\"/>");
                    output.Mj("                      <Right BdcRight=\"SetPermissions\"/>");
                    output.Mj("                     </AccessControlEntry>");
                    output.Mj("                   </AccessControlList>");
                    output.Mj("                 </MethodInstance>"); //Creator

                    output.Mj("                </MethodInstances>");

                    output.Mj("               </Method>");//Creator
            }


            /// <summary>
            /// Emits one In parameter per schema column, reading the lists odata:cname and
            /// odata:cdatatype at the same index, so the i-th type describes the i-th name. szType
            /// is written as an attribute name set to "true": "CreatorField" yields
            /// CreatorField="true" on every descriptor.
            /// </summary>
            private void WriteFieldParameters(Cat schema,string szType)
            {
            ObjectList szNames = schema.OV("odata:cname" ,false);
            ObjectList szDataTypes = schema.OV("odata:cdatatype",false);
            string szName = "";
            string szDataType = "";
            string szNewDataType = "";

            // The loop is bounded by the name list alone, so the type list must have at least as
            // many entries.
            for(int i = 0; i < szNames.t(); i++)
            {
                szName = (string)szNames.e(i);
                szDataType = (string)szDataTypes.e(i);
                szNewDataType = this.ToBdcTypeName(szDataType);

                output.Mj("<Parameter Name=\"@"+szName+"\" Direction=\"In\">");
                // Date columns get a UTC NormalizeDateTime interpretation. The test compares the
                // raw type without lower-casing, so only exactly "datetime" or "data" take this
                // branch.
                if (szDataType.Equals("datetime") || szDataType.Equals("data"))
                {
                    output.Mj("<TypeDescriptor Name=\""+szName+"\" DefaultDisplayName=\""+szName+"\" TypeName=\""+szNewDataType+"\" "+szType+"=\"true\">");
                    output.Mj("  <Interpretation>");
                    output.Mj("    <NormalizeDateTime LobDateTimeMode=\"UTC\"/>");
                    output.Mj("  </Interpretation>");
                    output.Mj("</TypeDescriptor>");

                }
                else
                {
                    output.Mj("<TypeDescriptor Name=\""+szName+"\" DefaultDisplayName=\""+szName+"\" TypeName=\""+szNewDataType+"\" " + szType + "=\"true\">");
                    output.Mj("</TypeDescriptor>");
                }
                output.Mj("</Parameter>");

            }
        }

        /// <summary>
        /// Same column walk as WriteFieldParameters, but it writes plain field descriptors with no
        /// direction or flag attribute; it supplies the fields of the DynamicType return values of
        /// Create, ReadSpecific and ReadAll.
        /// </summary>
        private void WriteTypeDescriptors(Cat schema)
        {
            ObjectList szNames = schema.OV("odata:cname" ,false);
            ObjectList szDataTypes = schema.OV("odata:cdatatype",false);
            string szName = "";
            string szDataType = "";
            string szNewDataType = "";

            for (int i = 0; i < szNames.t(); i++)
            {
                szName = (string)szNames.e(i);
                szDataType = (string)szDataTypes.e(i);
                szNewDataType = this.ToBdcTypeName(szDataType);

                    // As in WriteFieldParameters, only exactly "datetime" or "data" get the UTC
                    // NormalizeDateTime block.
                    if (szDataType.Equals("datetime") || szDataType.Equals("data"))
                    {
                        output.Mj("<TypeDescriptor Name=\"" + szName + "\" DefaultDisplayName=\"" + szName + "\" TypeName=\"" + szNewDataType + "\">");
                        output.Mj("  <Interpretation>");
                        output.Mj("    <NormalizeDateTime LobDateTimeMode=\"UTC\"/>");
                        output.Mj("  </Interpretation>");
                        output.Mj("</TypeDescriptor>");

                    }
                    else
                    {
                        output.Mj("<TypeDescriptor Name=\"" + szName + "\" DefaultDisplayName=\"" + szName + "\" TypeName=\"" + szNewDataType + "\">" + "</TypeDescriptor>");
                    }
               
            }
        }


        /// <summary>
        /// Sends the buffered text as the response body and then empties the buffer so the next
        /// document starts fresh; the reset also happens when context.R is null, in which case the
        /// text is dropped unsent.
        /// </summary>
        private void WriteResponse(ChJ context)
        {
            try
            {
                string szFileName = "EvdeFen.ect";
                // The attachment is named after the table, "order" giving "order.ect"; while
                // tableName is empty, as in an error from RW before Ri set it, the fixed default
                // name is used.
                if (!Cru.qn(this.tableName))
                {
                    szFileName = this.tableName + ".ect";
                }

                if ((context.K("") != null))
                {
                    context.K("").Ob("Content-Disposition", "attachment; filename=" + szFileName);
                }

                // The whole document is converted to bytes once and written in a single jE call
                // before bN.
                byte[] out_ = CxS.t(output.ToString());

                if (context.R != null)
                {
                    context.R.jE(out_);
                    context.R.bN();
                }

                output = new Cue();

            }
            catch (System.Exception e)
            {
                // Any failure, including in CxS.t or the writes, is rethrown as a CodedException;
                // when this runs inside Ri's try block, Ri's catch routes it to RW, which tries
                // once more with an error message.
                throw new CodedException("rsb:console_repsonse", "Unable to write ect to the response." + "The write failed because of the following error." + CxP.p(e));

            }
        }



        /// <summary>
        /// Maps a schema data type to the BDC TypeName, ignoring case: "INT" or "integer" become
        /// the nullable Int32, "boolean", "double" and "datetime"/"data" their nullable
        /// counterparts, and any other value "System.String". A value for which Cru.qn is true
        /// skips the mapping and is returned as given.
        /// </summary>
        private string ToBdcTypeName(string szType)
        {
            if (!Cru.qn(szType))
            {
                szType = szType.ToLower();
                
                if (szType.Equals("int") || szType.Equals("integer"))
                {
                   szType = "System.Nullable'1[System.Int32]"; 
                }
                else if (szType.Equals("boolean"))
                {
                   szType = "System.Nullable'1[System.Boolean]";
                }
                else if(szType.Equals("double"))
                {
                   szType = "System.Nullable'1[System.Double]";
                }
                else if(szType.Equals("datetime") || szType.Equals("data"))
                {
                    szType = "System.Nullable'1[System.DateTime]";
                }
                else
                {
                    // Fallback: any type not matched above, such as "varchar" or "decimal", is
                    // treated as a string.
                    szType = "System.String";
                }
                
            }

            return szType;
        }

    }
}
