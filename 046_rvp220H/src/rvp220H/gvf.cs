/*
 * Holds built-in script documents that describe system tables and procedures for a named set,
 * keyed by upper-case file name. Only the "CSV" set is filled in. The static constructor builds
 * one shared map from set name to file map, once per process. getInstance wraps the matching file
 * map, or an empty one for an unknown set. Lookups upper-case the requested name, so callers may
 * pass any case, and they return null for a missing, null or empty name. Three thin subclasses
 * follow that forward an optional settings object to their bases; one adds a setter that calls two
 * base members in order.
 */
namespace rvp220H {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Each instance is a read-only view over one file map. Its contents come from the static table
    /// and no method here adds or removes entries.
    /// </summary>
    internal class SaK {

        /// <summary>
        /// Maps an upper-case set name to that set's file map. It is filled once in the static
        /// constructor, and every instance for the same set refers to the same inner dictionary
        /// rather than a copy.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> schemasets;

        /// <summary>
        /// Starts as an empty map, so an instance made for an unknown set name still answers
        /// lookups by returning null and reports zero keys. It never holds a null reference.
        /// </summary>
        private Dictionary<string, string> schemafileitems = new Dictionary<string, string>();

        /// <summary>
        /// A private constructor means instances come only from getInstance, which is where
        /// schemafileitems is pointed at the right set.
        /// </summary>
        private SaK() {
        }

        /// <summary>
        /// Runs once before the first use of the class. Every entry is a literal XML script, so the
        /// table needs no file access and cannot fail partway through loading.
        /// </summary>
        static SaK() {
            schemasets = new Dictionary<string, Dictionary<string, string>>();
            // This local shares its name with the instance field but is a separate dictionary. It
            // is registered under the set name before it is filled, which works because the set
            // map keeps a reference to it: every entry added below is visible through schemasets.
            Dictionary<string, string> schemafileitems = new Dictionary<string, string>();

            // The key is upper-cased to match how getInstance normalises its argument. For
            // example, getInstance("csv") upper-cases to "CSV" and finds this map.
            schemasets[@"CSV".ToUpper()] = schemafileitems;

            // Every key in this set is written in upper case with its extension, because
            // getSchemaFileContent upper-cases the requested name before looking it up. This
            // script declares no inputs or outputs and only pushes the connection-test op.
            schemafileitems[@"SYS_CONNECT.RSD"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
    <rsb:info title=""sys_connect"" description=""This is a system table that allows you to test a connection."">
    </rsb:info>
    <rsb:push op=""csvproviderTestConnection"" />
</rsb:script>";


            // Routes by request method. GET sets operation to Get and POST sets it to Add, and
            // both push the same options-wrapper op. DELETE and MERGE set only the method
            // attribute before pushing their own ops, so operation is left unset for them. The
            // info block accepts any input name plus TableName.
            schemafileitems[@"SYS_DATA.RSD"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
    <rsb:info title=""sys_data"" description=""This is a system table that provides data from an CSV Document. Normally you do not use this table directly. It is used when you access data from CSV services."">
        <input  name=""*""           desc=""Input varies depending on the table.""   />
        <input  name=""TableName""   desc=""The name of the table.""                 />
    </rsb:info>
   <rsb:script method=""GET"">
        <rsb:set attr=""method"" value=""GET"" />
        <rsb:set attr=""operation"" value=""Get"" />
        <rsb:push op=""csvproviderCSVOptionsWrapper"" />
    </rsb:script>
    <rsb:script method=""POST"">
        <rsb:set attr=""method"" value=""POST"" />
        <rsb:set attr=""operation"" value=""Add"" />
        <rsb:push op=""csvproviderCSVOptionsWrapper"" />
    </rsb:script>
    <rsb:script method=""DELETE"">
        <rsb:set attr=""method"" value=""DELETE"" />
        <rsb:push op=""csvproviderDelete"" />
    </rsb:script>
    <rsb:script method=""MERGE"">
        <rsb:set attr=""method"" value=""MERGE"" />
        <rsb:push op=""csvproviderMerge"" />
    </rsb:script>
</rsb:script>";

            // Declares the index attributes returned per row, with IsUnique and IsPrimary typed as
            // boolean. It takes TableName as its one input and hands the work to the
            // coreListIndexes op rather than a provider-specific one.
            schemafileitems[@"SYS_INDEXES.RSD"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""Sys_Indexes"" description=""This is a system table that lists the indexes of the table."">
    <attr name=""IndexName""                    desc=""The name of the index."" />
    <attr name=""ColumnName""                   desc=""The name of the column."" />
    <attr name=""CatalogName""                  desc=""The name of the catalog."" />
    <attr name=""SchemaName""                   desc=""The name of the schema."" />
    <attr name=""TableName""                    desc=""The name of the table."" />
    <attr name=""IsUnique""   xs:type=""boolean"" desc=""Indicates whether the index value is unique.""/>
    <attr name=""IsPrimary""  xs:type=""boolean"" desc=""Indicates whether the column is primary key.""  />
    <attr name=""Type""                         desc=""The type of the column."" />
    <attr name=""SortOrder""                    desc=""The order used in the collation of the index."" />
   
    <input name=""TableName"" desc=""The name of the table to list indexes for."" />
  </rsb:info>
  <rsb:push op=""coreListIndexes"" />
</rsb:script>";

            // Sets op to "columns" before pushing, so the pushed provider op can tell this request
            // apart from the sys_tables one, which sets op to "tables". IsKey and IsReadOnly are
            // the only boolean-typed attributes.
            schemafileitems[@"SYS_TABLECOLUMNS.RSD"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
    <rsb:info title=""sys_tablecolumns"" description=""This scripts lists the table columns."">
        <attr   name=""ColumnName""       desc=""The name of the column.""                                       />
        <attr   name=""IsKey""            desc=""Whether or not the column is a key.""       xs:type=""boolean""   />
        <attr   name=""SystemDataType""   desc=""The datatype of the column.""                                   />
        <attr   name=""IsReadOnly""       desc=""Whether or not the column is read-only.""   xs:type=""boolean""   />
        <attr   name=""Description""      desc=""The description of the column.""                                />

        <input  name=""TableName""        desc=""The name of the table to describe.""                            />
    </rsb:info>
    <rsb:set attr=""op"" value=""columns"" />
    <rsb:push op=""csvproviderSysTableColumns"" />
</rsb:script>";

            // Sets op to "tables" for every method, then chooses the pushed op by method: GET
            // lists tables, MERGE alters a table and DELETE drops one. A method other than these
            // three matches no inner script, so no provider op is pushed.
            schemafileitems[@"SYS_TABLES.RSD"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
    <rsb:info title=""sys_tables"" description=""This lists the available tables."">
        <attr   name=""Id""                                            />
        <attr   name=""SchemaName""                                    />
        <attr   name=""CatalogName""                                   />
        <attr   name=""TableType#""                                     />
        <attr   name=""TableName""     desc=""The name of the table.""   />
    </rsb:info>
    <rsb:set attr=""op"" value=""tables"" />
    <rsb:script method=""GET"">
        <rsb:push op=""csvproviderSysTables"" />
    </rsb:script>
    <rsb:script method=""MERGE"">
        <rsb:push op=""csvproviderAlterTable"" />
    </rsb:script>
    <rsb:script method=""DELETE"">
        <rsb:push op=""csvproviderDropTable"" />
    </rsb:script>
</rsb:script>";

            // Takes Verb and AutoCommit as inputs and pushes a single transaction op with no
            // method-specific branches.
            schemafileitems[@"SYS_TRANSACTION.RSD"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
    <rsb:info title=""sys_transaction"" description=""This is a system table that enables you call a store procedure from the specified MySQL DB. Normally you do not use this table directly."">
        <input  name=""Verb""         desc=""Input varies depending on the table.""   />
        <input  name=""AutoCommit""   desc=""Input varies depending on the table.""   />
    </rsb:info>
    <rsb:push op=""csvproviderSysTransaction"" />
</rsb:script>";


            // The copy, delete and move scripts all push the same file-operations op and differ
            // only in the operation value they set first. Here that value is CopyFile, with
            // SourcePath and DestinationPath both marked required.
            schemafileitems[@"COPYFILE.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""CopyFile"" desc=""Copies a file from a local or cloud storage."">
    <input   name=""SourcePath""        description=""The path of the file which will be copied.""           xs:type=""string""    required=""true""   />
    <input   name=""DestinationPath""   description=""The path of the file where it will be copied.""        xs:type=""string""    required=""true""   />
    <output  name=""Success""           description=""Determines if the operation was successful or not.""   xs:type=""boolean""                     />
  </rsb:info>
  
  <rsb:set attr=""operation"" value=""CopyFile"" />
  <rsb:push op=""csvproviderFileOperations"" />

</rsb:script>";

            // Pushes the schema-creation op directly without setting any attribute first. Only
            // TableName is marked required. FileStream is flagged as a stream output, and FileData
            // is declared as the output used when FileName is empty.
            schemafileitems[@"CREATESCHEMA.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""CreateSchema"" desc=""Creates a schema file for the resource."">
    <input   name=""TableName""    desc=""The name of the collection and also the name of the schema (.rsd) file.""                                                                                         required=""True""   />
    <input   name=""URI""          desc=""The Uniform Resource Identifier (URI) of the CSV resource.""                                                                                                                        />
    <input   name=""FileName""     desc=""The file name of the generated schema file (.rsd file). Use the Location connection property to specify the path to the schema file.""                                              />
    <input   name=""FileStream""   desc=""An instance of an output stream where file data is written to. Only used if LocalFolderPath is not set.""                                   streamoutput=""true""                     />
    <output  name=""Result""       desc=""Returns Success or Failure.""                                                                                                                                                       />
    <output  name=""FileData""     desc=""If the FileName input is empty.""                                                                                                                                                   />
  </rsb:info>
  
  <rsb:push op=""csvproviderCreateSchema"" />

</rsb:script>";

            // Same pattern as CopyFile with operation set to DeleteFile. Its single Path input
            // carries no required flag, unlike the copy and move scripts.
            schemafileitems[@"DELETEFILE.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""DeleteFile"" desc=""Delete file from a local or cloud storage."">
    <input   name=""Path""      description=""Path of the file to delete.""                          xs:type=""string""    />
    <output  name=""Success""   description=""Determines if the operation was successful or not.""   xs:type=""boolean""   />
  </rsb:info>
  
  <rsb:set attr=""operation"" value=""DeleteFile"" />
  <rsb:push op=""csvproviderFileOperations"" />

</rsb:script>";

            // Each of AccessType, Scope and AccessToken is copied into an OAuthParam: attribute
            // only when the matching input is present, inside rsb:check blocks. Operation is then
            // set and the shared OAuth utility op is called, and each result item is pushed under
            // the name toout. Inputs marked for version 1 and for version 2 sit side by side, and
            // the GrantType, AuthMode and Sign_Method defaults are declared in the info block.
            schemafileitems[@"GETOAUTHACCESSTOKEN.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""GetOAuthAccessToken"" description=""Obtains the OAuth access token to be used for authentication with data sources using OAuth."">
    <input   name=""Other_Options""            description=""Other options to control behavior of OAuth.""                                                                                                                                                                                                                                                                                                                                                                                                                                        />
    
    <!-- v1 -->
    <input   name=""Cert""                     description=""Path for a personal certificate .pfx file. Only available for OAuth 1.0.""                                                                                                                                                                                                                                                                                                                                                                                                           />
    <input   name=""Cert_Password""            description=""Personal certificate password. Only available for OAuth 1.0.""                                                                                                                                                                                                                                                                                                                                                                                                                       />
    <input   name=""AuthToken""                description=""The request token returned by GetOAuthAuthorizationUrl. Available only for OAuth 1.0.""                                                                                                                                                                                                                                                                                                                                                                                              />
    <input   name=""AuthKey""                  description=""The request secret key returned by GetOAuthAuthorizationUrl. Available only for OAuth 1.0.""                                                                                                                                                                                                                                                                                                                                                                                         />
    <input   name=""AuthSecret""               description=""This field is deprecated. Please use AuthKey going forward.""                                                                                                                                                                                                                                                                                                                                                                                         />
    <input   name=""Sign_Method""              description=""The signature method used to calculate the signature for OAuth 1.0.""                                                                                                                                                                                                                                                                                                                                                          values=""HMAC-SHA1,PLAINTEXT""            default=""HMAC-SHA1""   />
    <!-- end v1 -->

    <input   name=""GrantType""                description=""Authorization grant type. Only available for OAuth 2.0.""                                                                                                                                                                                                                                                                                                                                                              values=""CODE,PASSWORD,CLIENT,REFRESH""   default=""CODE""        />
    <input   name=""Post_Data""                description=""The post data to submit, if any.""                                                                                                                                                                                                                                                                                                                                                                                                                                                   />
    <input   name=""AuthMode""                 description=""The type of authentication mode to use.""                                                                                                                                                                                                                                                                                                                                                                              values=""APP, WEB""                       default=""WEB""         />
    <input   name=""Verifier""                 description=""The verifier code returned by the data source after permission for the app to connect has been granted.  WEB AuthMode only.""                                                                                                                                                                                                                                                                                                                                                        />
    <input   name=""Scope""                    description=""The scope of access to the APIs.  By default, access to all APIs used by this data provider will be specified.""                                                                                                                                                                                                                                                                                                                                                                     />
    <input   name=""CallbackURL""              description=""This field determines where the response is sent. ""                                                                                                                                                                                                                                                                                                                                                                                                                                 />
    <input   name=""Prompt""                   description=""This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.""  default=""SELECT_ACCOUNT""/>
    <input   name=""AccessType""               description=""This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.""                                                                 />
    <input   name=""State""                    description=""This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Google authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.""                                                                                                               />
    
    <output  name=""OAuthAccessToken""         description=""The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.""                                                                                                                                                                                                                                                                                                                                               />
    <output  name=""OAuthAccessTokenSecret""   description=""The OAuth access token secret.""                                                                                                                                                                                                                                                                                                                                                                                                                                                     />
    <output  name=""OAuthRefreshToken""        description=""A token that may be used to obtain a new access token.""                                                                                                                                                                                                                                                                                                                                                                             />
    <output  name=""ExpiresIn""                description=""The remaining lifetime on the access token.""                                                                                                                                                                                                                                                                                                                                                                                                                                        />
    <output  name=""*""                        description=""Other outputs that may be returned by the data source.""                                                                                                                                                                                                                                                                                                                                                                                                                             />
  </rsb:info>
  <rsb:check attr=""_input.AccessType"">
    <rsb:set attr=""OAuthParam:access_type"" value=""[_input.AccessType]"" />
  </rsb:check>

  <rsb:check attr=""_input.Scope"">
    <rsb:set attr=""OAuthParam:scope"" value=""[_input.Scope]"" />
  </rsb:check>

  <rsb:check attr=""_input.AccessToken"">
    <rsb:set attr=""OAuthParam:access_token"" value=""[_input.AccessToken]"" />
  </rsb:check>

  <rsb:set attr=""operation"" value=""GetOAuthAccessToken"" />

  <rsb:call op=""utiladoCloudOAuth"" out=""toout"" ignoreprefix=""ggl"">
    <rsb:push item=""toout"" />
  </rsb:call>
</rsb:script>";

            // Mirrors the access-token script but checks only AccessType and Scope, and it fixes
            // response_type to CODE before calling the same OAuth utility op with Operation set to
            // GetOAuthAuthorizationURL. It declares the AuthToken and AuthKey outputs that the
            // info text says feed into GetOAuthAccessToken.
            schemafileitems[@"GETOAUTHAUTHORIZATIONURL.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""GetOAuthAuthorizationURL"" description=""Obtains the OAuth authorization URL used for authentication with data sources using OAuth."">
    <!-- v1 -->
    <input   name=""Cert""             desc=""Path for a personal certificate .pfx file. Only available for OAuth 1.0.""                                                                                                                                                                                                                                                                                                                                                                                                  />
    <input   name=""Cert_Password""    desc=""Personal certificate password. Only available for OAuth 1.0.""                                                                                                                                                                                                                                                                                                                                                                                                              />
    <input   name=""Sign_Method""      desc=""The signature method used to calculate the signature for OAuth 1.0.""                                                                                                                                                                                                                                                                                                                                                  values=""HMAC-SHA1,PLAINTEXT""   default=""HMAC-SHA1""   />
    <!-- end v1 -->

    <input   name=""Scope""            desc=""The scope of access to the APIs.  By default, access to all APIs used by this data provider will be specified.""                                                                                                                                                                                                                                                                                                                                                            />
    <input   name=""CallbackURL""      desc=""The URL the user will be redirected to after authorizing your application.""                                                                                                                                                                                                                                                                                                                                                                                                />
    <input   name=""Prompt""           desc=""This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.""  default=""SELECT_ACCOUNT""/>
    <input   name=""AccessType""       desc=""This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.""                                                        />
    <input   name=""State""            desc=""This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Possible uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.""                                                                                         />
    <input   name=""Other_Options""    desc=""Other options to control the behavior of OAuth.""                                                                                                                                                                                                                                                                                                                                                                                                                           />
    
    <output  name=""AuthToken""        desc=""The authorization token, passed into the GetOAuthAccessToken stored procedure.""                                                                                                                                                                                                                                                                                                                                                                                            />
    <output  name=""AuthKey""          desc=""The authorization key, passed into the GetOAuthAccessToken stored procedure.""                                                                                                                                                                                                                                                                                                                                                                                              />
    <output  name=""AuthSecret""       desc=""This field is deprecated. Please use AuthKey going forward.""                                                                                                                                                                                                                                                                                                                                                                                                               />
    <output  name=""URL""              desc=""The URL to complete user authentication.""                                                                                                                                                                                                                                                                                                                                                                                                                                  />
  </rsb:info>
  <rsb:check attr=""_input.AccessType"">
    <rsb:set attr=""OAuthParam:access_type"" value=""[_input.AccessType]"" />
  </rsb:check>

  <rsb:check attr=""_input.Scope"">
    <rsb:set attr=""OAuthParam:scope"" value=""[_input.Scope]"" />
  </rsb:check>
  <rsb:set attr=""response_type"" value=""CODE"" />
  <rsb:set attr=""Operation"" value=""GetOAuthAuthorizationURL"" />

  <rsb:call op=""utiladoCloudOAuth"" out=""toout"" ignoreprefix=""ggl"">
    <rsb:push item=""toout"" />
  </rsb:call>
</rsb:script>";

            // Takes an optional Mask filter and returns FileName, LastModified and CreatedAt per
            // file. The last two are typed long, and the info text gives -1 for CreatedAt when the
            // storage lacks that field.
            schemafileitems[@"LISTFILES.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""ListFiles"" desc=""List files from a local or cloud storage."">
    <input   name=""Mask""           xs:type=""string""   desc=""Filter mask value. Ex: '*.csv'""                                                                                    />
    <output  name=""FileName""       xs:type=""string""   desc=""Returns the file name.""                                                                                            />
    <output  name=""LastModified""   xs:type=""long""     desc=""Returns the unix timestamp when this file was last modified.""                                                      />
    <output  name=""CreatedAt""      xs:type=""long""     desc=""Returns the unix timestamp when this file was created. Returns -1 when the storage does not support this field.""   />
  </rsb:info>
  <rsb:push op=""csvproviderListFiles"" />

</rsb:script>";

            // Same shape as CopyFile, differing only in the operation value MoveFile, so the
            // shared file-operations op has to branch on that attribute.
            schemafileitems[@"MOVEFILE.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""MoveFile"" desc=""Moves file from a local or cloud storage."">
    <input   name=""SourcePath""        description=""The path of the file which will be moved.""            xs:type=""string""    required=""true""   />
    <input   name=""DestinationPath""   description=""The path of the file where it will be moved.""         xs:type=""string""    required=""true""   />
    <output  name=""Success""           description=""Determines if the operation was successful or not.""   xs:type=""boolean""                     />
  </rsb:info>
  
  <rsb:set attr=""operation"" value=""MoveFile"" />
  <rsb:push op=""csvproviderFileOperations"" />

</rsb:script>";

            // Needs no grant-type or mode inputs from the caller: it hard-codes grant_type REFRESH
            // and authmode WEB, then reuses the GetOAuthAccessToken operation of the shared OAuth
            // op. OAuthRefreshToken is its only required input.
            schemafileitems[@"REFRESHOAUTHACCESSTOKEN.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
    <rsb:info title=""RefreshOAuthAccessToken"" description=""Exchanges a refresh token for a new access token."">
        <input  name=""OAuthRefreshToken""   desc=""The refresh token returned from the original authorization code exchange.""                                                                       required=""true""   />
        <output name=""OAuthAccessToken""    desc=""The authentication token returned from the data source. This can be used in subsequent calls to other operations for this particular service.""                     />
        <output name=""OAuthRefreshToken""   desc=""The authentication token returned from the data source. This can be used in subsequent calls to other operations for this particular service.""                     />
        <output name=""ExpiresIn""           desc=""The remaining lifetime on the access token.""                                                                                                                       />
    </rsb:info>
    <rsb:set attr=""grant_type"" value=""REFRESH"" />
    <rsb:set attr=""authmode"" value=""WEB"" />
    <rsb:set attr=""Operation"" value=""GetOAuthAccessToken"" />
    <rsb:call op=""utiladoCloudOAuth"" out=""toout"" ignoreprefix=""ggl"">
        <rsb:push item=""toout"" />
    </rsb:call>
</rsb:script>";


            // Marked hidden through other:ishidden. It requires ProductKey and FileLocation and
            // pushes the same license-install op that SYS_INSTALLTRIALLICENSE uses, so that op
            // must tell the two apart from the inputs supplied.
            schemafileitems[@"SYS_ACTIVATELICENSE.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""SYS_ACTIVATELICENSE"" description="""" other:ishidden=""true"">
    <input name=""ProductKey""   required =""true""     desc=""The product key to be activated.""/>
    <input name=""FileLocation"" required =""true""     desc=""The location to store the license file.""/>
  </rsb:info>
  <rsb:push op=""coreInstallLicense""/>
</rsb:script>";


            // Also hidden. CacheType lists the accepted values from All down to
            // ProcedureParameters, and Name narrows the clear to one table or procedure; neither
            // input is marked required.
            schemafileitems[@"SYS_CLEARMETADATACACHE.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""SYS_CLEARMETADATACACHE"" description="""" other:ishidden=""true"">
    <input name=""CacheType"" desc=""The cache type."" values=""All,Tables,Views,TableColumns,Procedures,ProcedureParameters"" />
    <input name=""Name"" desc=""The table or procedure name.""/>
  </rsb:info>
  <rsb:push op=""coreClearMetadataCache""/>
</rsb:script>";


            // A hidden script that requires Name, Email and FileLocation and shares
            // coreInstallLicense with SYS_ACTIVATELICENSE.
            schemafileitems[@"SYS_INSTALLTRIALLICENSE.RSB"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""SYS_INSTALLTRIALLICENSE"" description="""" other:ishidden=""true"">
    <input name=""Name""         required =""true""     desc=""The user name.""/>
    <input name=""Email""        required =""true""     desc=""The user email address.""/>
    <input name=""FileLocation"" required =""true""     desc=""The location to store the license file.""/>
  </rsb:info>
  <rsb:push op=""coreInstallLicense""/>
</rsb:script>";


            // The only entry with no push or call. It just declares the NextPageToken column, with
            // a column size of 255 and marked as an api_call extension. The whole script is
            // flagged internal.
            schemafileitems[@"SYS_EXTENSIONCOLUMNS.RSD"] = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""sys_extensionColumns"" description=""A list of extension columns"" other:isinternal=""true"">
    <attr name=""NextPageToken"" xs:type=""string"" columnsize=""255"" description=""The token of the next page data."" other:extension=""api_call"" />
  </rsb:info>
</rsb:script>";
        }

        /// <summary>
        /// Returns the script text for a file name in any case, or null when the name is null,
        /// empty or not in this instance's set.
        /// </summary>
        public string getSchemaFileContent(string fileName) {

            string content = null;
            if (string.IsNullOrEmpty(fileName)) {
                return content;
            }
            // ToUpperInvariant makes lookups independent of the current culture. For example,
            // "sys_tables.rsd" becomes "SYS_TABLES.RSD" and matches the stored key.
            string key = fileName.ToUpperInvariant();
            if (schemafileitems.ContainsKey(key)) {
                content = schemafileitems[key];
            }
            return content;
        }

        /// <summary>
        /// 检查是否包含给定的键
        /// </summary>
        public bool containsFileKey(string fileName) {
            // Delegates to getSchemaFileContent, so it follows the same case and null rules: a
            // null or empty name gives false, and "copyfile.rsb" gives true.
            return getSchemaFileContent(fileName) != null;
        }

        /// <summary>
        /// 返回已有的所有 Schema 文件中的所有表名
        /// </summary>
        public string[] getAllFileKey() {
            // Copies the keys in the dictionary's enumeration order, which is not a guaranteed
            // order. The names come back exactly as stored, upper case with extension. For a set
            // with no entries the array is empty, not null.
            string[] keys = new string[schemafileitems.Count];
            int j = 0;
            foreach (string key in schemafileitems.Keys) {
                keys[j++] = key;
            }
            return keys;
        }

        /// <summary>
        /// 从本地获取指定数据库下的所有 rsd 文件的内容
        /// </summary>
        public static SaK getInstance() {
            // Uses "CSV" as the default set, the only one the static constructor fills.
            return getInstance(@"CSV");
        }

        public static SaK getInstance(string setName) {
            // Uses culture-sensitive ToUpper, unlike the invariant call in getSchemaFileContent. A
            // null setName throws here, before any instance is made.
            string key = setName.ToUpper();
            // Each call returns a new wrapper. Wrappers for the same set share one dictionary
            // reference, so they always see identical contents.
            SaK instance = new SaK();
            if (schemasets.ContainsKey(key)) {
                instance.schemafileitems = schemasets[key];
            }
            return instance;
        }

    }

    /// <summary>
    /// Both constructors end at the base constructor taking Sar. The parameterless one passes null,
    /// so the base must accept a missing settings object.
    /// </summary>
    internal class Sag : SPK {
        public Sag() : this(null) { }
        public Sag(Sar settings) : base(settings) { }
    }
    /// <summary>
    /// The same pattern as Sag for SPY: the parameterless constructor forwards null as the Sat
    /// settings.
    /// </summary>
    internal class SaY : SPY {
        public SaY() : this(null) { }
        public SaY(Sat settings) : base(settings) { }
    }
    /// <summary>
    /// The same forwarding pattern for SPW with Sau settings.
    /// </summary>
    internal class SaQ : SPW {
        public SaQ() : this(null) { }
        public SaQ(Sau settings) : base(settings) { }
        /// <summary>
        /// Calls the base member x with the value and then l, in that order. Callers rely on this
        /// method to make both calls, so swapping or dropping either one changes what the base
        /// sees.
        /// </summary>
        public void SetRelatedTableColumnProperty(string value) {
            x(value);
            l();
        }
    }
}
