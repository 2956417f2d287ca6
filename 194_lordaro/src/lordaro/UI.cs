/*
 * Holds a built-in catalog of script markup and view descriptors grouped by provider name. The
 * static constructor builds it once, under the key made from "ExcelOnline".ToUpper(), and
 * registers the views before the scripts. That gives two static tables: one from script name to
 * markup text, and one list of view descriptors. Callers get an instance through Q, or its
 * shortcut O, which assigns the provider's script table and view list to the instance fields. They
 * then read scripts by name through V and j, an array built from the script table through P, and
 * the view list through b.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Text;

namespace lordaro {
  internal class UI {
    /// <summary>
    /// Maps an upper-cased provider name to that provider's table of script markup keyed by
    /// upper-case file name. The static constructor passes it a single entry, keyed by
    /// "ExcelOnline".ToUpper(); B and Q read it with the same culture-sensitive ToUpper.
    /// </summary>
    private static AKV<string, AKV<string, string>> scriptsByProvider = new AKV<string, AKV<string, string>>();
    /// <summary>
    /// Maps an upper-cased provider name to its list of view descriptors. InitializeViews registers
    /// it with the same key form as scriptsByProvider, which Q relies on because it checks only
    /// scriptsByProvider before reading here.
    /// </summary>
    private static AKV<string, List<string[]>> viewsByProvider = new AKV<string, List<string[]>>();
    /// <summary>
    /// Per-instance script table read by V and P. Q replaces it with the provider's table when the
    /// provider is known; otherwise lookups go to the table created by this initializer.
    /// </summary>
    private AKV<string, string> scripts = new AKV<string, string>();
    /// <summary>
    /// Per-instance view list, declared as List but created as USz. Q replaces it with the
    /// provider's list, and b hands it out as is.
    /// </summary>
    private List<string[]> views = new USz<string[]>();
    /// <summary>
    /// Private, so instances come only from Q, called directly or through O, which sets both fields
    /// after construction.
    /// </summary>
    private UI() {
    }
    /// <summary>
    /// Runs once before UI is first used. InitializeViews goes first so the views entry exists. A
    /// script table is then created, passed to scriptsByProvider.g under the upper-cased provider
    /// key, and given one markup string per upper-case file name. Keys ending .RSD describe result
    /// sets with attr columns; keys ending .RSB describe operations with input and output lists.
    /// </summary>
    static UI() {
      InitializeViews();
      AKV<string, string> aKV = new AKV<string, string>();
      lordaro.UI.scriptsByProvider.g("ExcelOnline".ToUpper(), aKV);
      // Drives marks Id as key. SiteId, ListId and the CreatedBy columns give slash-separated
      // source paths in other:realname. SiteId references SharePointSites.Id, so renaming that
      // view's title needs this reference changed too. On GET it calls excelonlineadoListResources
      // into out and pushes that item.
      aKV.g("DRIVES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Drives\" description=\"Retrieve a list of drive objects.\" other:schema=\"ExcelOnline\"><attr name=\"Id\" xs:type=\"string\" key=\"true\" other:filterable=\"true\" desc=\"The unique identifier of the drive. \" /><attr name=\"SiteId\" xs:type=\"string\" other:filterable=\"true\" desc=\"The ID of the SharePoint site or subsite that this drive belongs to. \" other:realname=\"list/parentReference/siteId\" references=\"SharePointSites.Id\" /><attr name=\"ListId\" xs:type=\"string\" desc=\"The ID of the list this drive corresponds to. \" other:realname=\"list/id\" /><attr name=\"Name\" xs:type=\"string\" desc=\"The name of the drive. \" /><attr name=\"Description\" xs:type=\"string\" desc=\"The description of the drive. \" /><attr name=\"CreatedByName\" xs:type=\"string\" desc=\"The display name of the identity.\" other:realname=\"createdBy/user/displayName\" /><attr name=\"CreatedById\" xs:type=\"string\" desc=\"Unique identifier for the identity.\" other:realname=\"createdBy/user/id\" /><attr name=\"CreatedDateTime\" xs:type=\"datetime\" desc=\"Date and time the drive was created. \" /><attr name=\"LastModifiedDateTime\" xs:type=\"datetime\" desc=\"Date and time the drive was last modified. \" /><attr name=\"WebUrl\" xs:type=\"string\" desc=\"URL that displays the resource in the browser. \" /></rsb:info><rsb:set attr=\"repeatElementXPath\" value=\"/json/value/\" /><rsb:script method=\"GET\"><rsb:call op=\"excelonlineadoListResources\" output=\"out\"><rsb:push item=\"out\" /></rsb:call></rsb:script></rsb:script>");
      // Most SharedDocuments columns take their source path from other:realname, many under
      // remoteItem. Size and SharedDateTime are typed string, while the created and modified times
      // are datetime. The GET call has the same shape as in Drives.
      aKV.g("SHAREDDOCUMENTS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SharedDocuments\" description=\"Retrieve the list of all shared documents. Not every item listed by this view can be used as a workbook since the driver will filter out non excel files. See the Workbook and Worksheets views for more information.\" other:schema=\"ExcelOnline\"><attr name=\"Id\" xs:type=\"string\" key=\"true\" other:realname=\"id\" desc=\"The Id of the shared document\" /><attr name=\"SharedFileId\" xs:type=\"string\" other:realname=\"remoteItem/id\" desc=\"The shared file Id of the document.\" /><attr name=\"DriveId\" xs:type=\"string\" other:realname=\"remoteItem/parentReference/driveId\" desc=\"The drive Id where this document resides.\" /><attr name=\"Name\" xs:type=\"string\" other:realname=\"name\" desc=\"The name of the shared document.\" /><attr name=\"Size\" xs:type=\"string\" other:realname=\"remoteItem/size\" desc=\"The size of the shared document.\" /><attr name=\"SharedByUserName\" xs:type=\"string\" other:realname=\"remoteItem/shared/sharedBy/user/displayName\" desc=\"The name of the user who shared this document.\" /><attr name=\"SharedDateTime\" xs:type=\"string\" other:realname=\"remoteItem/shared/sharedDateTime\" desc=\"The date and time when this document was shared.\" /><attr name=\"CreatedDateTime\" xs:type=\"datetime\" other:realname=\"createddatetime\" desc=\"The date and time when this document was created.\" /><attr name=\"LastModifiedDateTime\" xs:type=\"datetime\" other:realname=\"lastmodifieddatetime\" desc=\"The date and time when this document was last modified.\" /><attr name=\"WebUrl\" xs:type=\"string\" other:realname=\"weburl\" desc=\"The web URL of this shared document.\" /></rsb:info><rsb:set attr=\"repeatElementXPath\" value=\"/json/value/\" /><rsb:script method=\"GET\"><rsb:call op=\"excelonlineadoListResources\" output=\"out\"><rsb:push item=\"out\" /></rsb:call></rsb:script></rsb:script>");
      // This markup is built from three appended chunks rather than one literal.
      StringBuilder stringBuilder2 = new StringBuilder();
      stringBuilder2.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SharePointSites\" description=\"Retrieve the list of all sites in your SharePoint account.\" other:schema=\"ExcelOnline\"><attr name=\"Id\" key=\"true\" xs:type=\"string\" other:filterable=\"false\" description=\"The full identifier of the site.\" /><attr name=\"SiteId\" xs:type=\"string\" other:filterable=\"true\" description=\"The unique identifier of the site collection.\" other:realname=\"SiteId\" /><attr name=\"WebId\" xs:type=\"string\" other:filterable=\"true\" description=\"The Web Id of the site.\" other:realname=\"WebId\" /><attr name=\"SiteName\" xs:type=\"string\" other:filterable=\"true\" description=\"The name of the site.\" other:realname=\"SiteName\" /><attr name=\"Title\" xs:type=\"string\" other:filterable=\"true\" description=\"The title of the site.\" other:realname=\"Title\" /><attr name=\"SiteDescription\" xs:type=\"string\" other:filterable=\"true\" description=\"The description of the site.\" other:realname=\"SiteDescription\" /><attr name=\"Description\" xs:type=\"string\" other:filterable=\"true\" description=\"The description of the item.\" other:realname=\"Description\" /><attr name=\"CreatedDateTime\" xs:type=\"datetime\" other:filterable=\"true\" description=\"Date and time the site was created.\" other:realname=\"Write\" /><attr name=\"LastModifiedDateTime\" xs:type=\"datetime\" other:filterable=\"true\" description=\"Date and time the site was last modified.\" other:realname=\"LastModifiedTime\" /><attr name=\"SPWebUrl\" xs:type=\"string\" other:filterable=\"true\" description=\"URL that displays the resource in the browser.\" other:realname=\"SPWebUrl\" /><attr name=\"Author\" xs:type=\"string\" other:filterable=\"true\" description=\"The author of the site.\" other:realname=\"Author\" /><attr name=\"DocumentSignature\" xs:type=\"string\" other:filterable=\"true\" description=\"The document signature of the site.\" other:realname=\"DocumentSignature\" />");
      // This chunk ends partway through an other:realname attribute name, and the next chunk
      // begins with its remainder. The chunks form well-formed markup only when joined in this
      // order, so edit them together.
      stringBuilder2.Append("<attr name=\"FileExtension\" xs:type=\"string\" other:filterable=\"true\" description=\"The extension of the site's file.\" other:realname=\"FileExtension\" /><attr name=\"SecondaryFileExtension\" xs:type=\"string\" other:filterable=\"true\" description=\"The secondary extension of the site's file.\" other:realname=\"SecondaryFileExtension\" /><attr name=\"FileType\" xs:type=\"string\" other:filterable=\"true\" description=\"The file type of the site.\" other:realname=\"FileType\" /><attr name=\"DocId\" xs:type=\"long\" other:filterable=\"true\" description=\"The unique identifier of the site within a geo location.\" other:realname=\"DocId\" /><attr name=\"GeoLocationSource\" xs:type=\"string\" other:filterable=\"true\" description=\"The geo location of the site.\" other:realname=\"GeoLocationSource\" /><attr name=\"HitHighlightedSummary\" xs:type=\"string\" other:filterable=\"true\" description=\"The heighted summary of the site.\" other:realname=\"HitHighlightedSummary\" /><attr name=\"Importance\" xs:type=\"long\" other:filterable=\"true\" description=\"The importance of the site.\" other:realname=\"importance\" /><attr name=\"IsContainer\" xs:type=\"bool\" other:filterable=\"true\" description=\"Specifies whether the site is a folder.\" other:realname=\"IsContainer\" /><attr name=\"IsDocument\" xs:type=\"bool\" other:filterable=\"true\" description=\"Specifies whether the site is a document.\" other:realname=\"IsDocument\" /><attr name=\"OriginalPath\" xs:type=\"string\" other:filterable=\"true\" description=\"The original site path.\" other:realname=\"OriginalPath\" /><attr name=\"Path\" xs:type=\"string\" other:filterable=\"true\" description=\"The current site path.\" other:realname=\"Path\" /><attr name=\"Rank\" xs:type=\"double\" other:filterable=\"true\" description=\"The rank of the site.\" other:realname=\"Rank\" /><attr name=\"RenderTemplateId\" xs:type=\"string\" other:filterable=\"true\" description=\"The site's control render template name.\" other:r");
      // Unlike the list-style scripts, this one sets no repeatElementXPath. It calls
      // excelonlineadoSharepointSites with a bare push.
      stringBuilder2.Append("ealname=\"RenderTemplateId\" /><attr name=\"SiteLogo\" xs:type=\"string\" other:filterable=\"true\" description=\"The URI of the site's logo.\" other:realname=\"SiteLogo\" /><attr name=\"ViewsLifeTime\" xs:type=\"long\" other:filterable=\"true\" description=\"The total view count since the site was created.\" other:realname=\"ViewsLifeTime\" /><attr name=\"ViewsRecent\" xs:type=\"long\" other:filterable=\"true\" description=\"The total view count of the site in the last 14 days.\" other:realname=\"ViewsRecent\" /><attr name=\"WebTemplate\" xs:type=\"string\" other:filterable=\"true\" description=\"The web temple from which the site is created.\" other:realname=\"WebTemplate\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"excelonlineadoSharepointSites\"><rsb:push /></rsb:call></rsb:script></rsb:script>");
      aKV.g("SHAREPOINTSITES.RSD", stringBuilder2.ToString());
      // Connection-test table: it declares no columns and calls excelonlineadoTestConnection.
      aKV.g("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\"></rsb:info><rsb:call op=\"excelonlineadoTestConnection\" /></rsb:script>");
      // SYS_DATA maps GET, POST, MERGE and DELETE to excelonlineadoSelect, Insert, Update and
      // Delete, each pushing _input. Table is the one required input, and "*" admits others.
      // CREATESCHEMA.RSB sets the same four operation names, so a change here should be mirrored
      // there.
      aKV.g("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Data\" description=\"This is a system table that provides data from the specified ExcelOnline List. Normally you do not use this table directly. It is used when you access data from custom lists.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"Table\" desc=\"The name of the table.\" required=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:push op=\"excelonlineadoSelect\" input=\"_input\" /></rsb:script><rsb:script method=\"POST\"><rsb:push op=\"excelonlineadoInsert\" input=\"_input\" /></rsb:script><rsb:script method=\"MERGE\"><rsb:push op=\"excelonlineadoUpdate\" input=\"_input\" /></rsb:script><rsb:script method=\"DELETE\"><rsb:push op=\"excelonlineadoDelete\" input=\"_input\" /></rsb:script></rsb:script>");
      // The index listing pushes the core coreListIndexes operation rather than a provider
      // operation; its optional TableName input names the table.
      aKV.g("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" desc=\"Indicates whether the index value is unique.\" xs:type=\"boolean\" /><attr name=\"IsPrimary\" desc=\"Indicates whether the column is primary key.\" xs:type=\"boolean\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
      // This entry uses an api: prefixed root element and namespaces, unlike the rsb: markup
      // around it. It pushes excelonlineadoListResources with CatalogName and SchemaName columns.
      aKV.g("SYS_SCHEMAS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_schemas\" desc=\"Lists the datasets for the specified project.\"><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /></api:info><api:push op=\"excelonlineadoListResources\" /></api:script>");
      // Column metadata: CatalogName, SchemaName and TableName pick the table. The call's toout
      // item is pushed, giving the five declared columns.
      aKV.g("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This is a system table that lists the metadata of the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"CatalogName\" desc=\"The catalog containing the given table.\" /><input name=\"SchemaName\" desc=\"The schema containing the given table.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /></rsb:info><rsb:call op=\"excelonlineadoListColumns\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
      // The table listing calls excelonlineadoListTables; of its six columns, only TableName and
      // TableType# carry descriptions.
      aKV.g("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"Lists the name of all worksheets contained within all workbooks.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"Type\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"TableType#\" desc=\"The type of the table.\" /></rsb:info><rsb:call op=\"excelonlineadoListTables\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
      // In Workbooks, other:realName holds two comma-separated paths, a plain one and one under
      // remoteItem. DriveId is filterable, references Drives.Id and carries other:mirrortooutput.
      aKV.g("WORKBOOKS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Workbooks\" description=\"Retrieve a list of workbook objects.\" other:schema=\"ExcelOnline\"><attr name=\"Id\" xs:type=\"string\" key=\"true\" desc=\"The unique identifier of the item within the Drive. \" /><attr name=\"Name\" xs:type=\"string\" desc=\"The name of the item. \" /><attr name=\"CreatedByName\" xs:type=\"string\" desc=\"The display name of the identity.\" other:realName=\"createdBy/user/displayName,remoteItem/createdBy/user/displayName\" /><attr name=\"CreatedById\" xs:type=\"string\" desc=\"Unique identifier for the identity.\" other:realName=\"createdBy/user/id,remoteItem/createdBy/user/id\" /><attr name=\"CreatedDateTime\" xs:type=\"datetime\" desc=\"Date and time the item was created. \" /><attr name=\"LastModifiedDateTime\" xs:type=\"datetime\" desc=\"Date and time the item was last modified. \" /><attr name=\"Size\" xs:type=\"long\" desc=\"Size of the item in bytes.\" other:realName=\"size,remoteItem/size\" /><attr name=\"WebUrl\" xs:type=\"string\" desc=\"URL that displays the resource in the browser. \" /><attr name=\"DriveId\" xs:type=\"string\" desc=\"The ID of the drive that this workbook belongs to. \" other:filterable=\"true\" references=\"Drives.Id\" other:mirrortooutput=\"true\" /></rsb:info><rsb:set attr=\"repeatElementXPath\" value=\"/json/value/\" /><rsb:script method=\"GET\"><rsb:call op=\"excelonlineadoListResources\" output=\"out\"><rsb:push item=\"out\" /></rsb:call></rsb:script></rsb:script>");
      // In Worksheets, WorkbookId references Workbooks.Id and is mirrored to output. Position is
      // declared as integer, and Visibility lists its possible values in the description.
      aKV.g("WORKSHEETS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Worksheets\" description=\"Retrieve a list of worksheet objects. If listing sheets in a workbook which do not belong to the user's drive, please specify the drive id using the Drive connection property.\" other:schema=\"ExcelOnline\"><attr name=\"Id\" xs:type=\"string\" key=\"true\" desc=\"Returns a value that uniquely identifies the worksheet in a given workbook. The value of the identifier remains the same even when the worksheet is renamed or moved.\" /><attr name=\"WorkbookId\" xs:type=\"string\" desc=\"The Id of the workbook containing this worksheet. \" references=\"Workbooks.Id\" other:mirrortooutput=\"true\" /><attr name=\"Name\" xs:type=\"string\" desc=\"The display name of the worksheet.\" /><attr name=\"Position\" xs:type=\"integer\" desc=\"The zero-based position of the worksheet within the workbook.\" /><attr name=\"Visibility\" xs:type=\"string\" desc=\"The visibility of the worksheet. Possible values are: Visible, Hidden, VeryHidden.\" /></rsb:info><rsb:set attr=\"repeatElementXPath\" value=\"/json/value/\" /><rsb:script method=\"GET\"><rsb:call op=\"excelonlineadoListResources\" output=\"out\"><rsb:push item=\"out\" /></rsb:call></rsb:script></rsb:script>");
      // AddWorksheet sets operationName and a constraintType of "ddl,insert" before calling
      // excelonlineadoExecuteOperation. WorkbookId is its one required input.
      aKV.g("ADDWORKSHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"AddWorksheet\" description=\"Add a worksheet to an existing Excel Online workbook.\"><input name=\"WorkbookId\" desc=\"The Id of the workbook. Must belong to drive accessible with current connection properties.\" required=\"true\" /><input name=\"Title\" desc=\"The name of the worksheet.\" /><output name=\"Success\" desc=\"This value shows whether the operation was successful or not.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"AddWorksheet\" /><rsb:set attr=\"constraintType\" value=\"ddl,insert\" /><rsb:call op=\"excelonlineadoExecuteOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
      // CreateSchema puts the four data operation names into _input as getop, mergeop, postop and
      // deleteop, matching SYS_DATA's method mapping, then calls coreCreateSchema. TableName is
      // required; FileStream is described as the target when FileName is not set.
      aKV.g("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table or view.\"><input name=\"TableName\" desc=\"The name of the table or view.\" required=\"True\" /><input name=\"FileName\" desc=\"The full file path and name of the schema to generate. Ex : 'C:\\\\Users\\\\User\\\\Desktop\\\\SmartSheet\\\\sheet.rsd'\" /><input name=\"FileStream\" desc=\"An instance of an output stream where file data is written to. Only used if FileName is not set.\" streamoutput=\"true\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /><output name=\"FileData\" desc=\"If the FileName input is empty.\" /></rsb:info><rsb:set attr=\"_input.getop\" value=\"excelonlineadoSelect\" /><rsb:set attr=\"_input.mergeop\" value=\"excelonlineadoUpdate\" /><rsb:set attr=\"_input.postop\" value=\"excelonlineadoInsert\" /><rsb:set attr=\"_input.deleteop\" value=\"excelonlineadoDelete\" /><rsb:call op=\"coreCreateSchema\"><rsb:push /></rsb:call></rsb:script>");
      // The operationName set here, GetAdminOAuthAuthorizationURL, differs from the script title
      // GetAdminConsentURL; the title and the operation name are separate values.
      aKV.g("GETADMINCONSENTURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetAdminConsentURL\" description=\"Gets the admin consent URL that must be opened separately by an admin of a given domain to grant access to your application. Only needed when using custom OAuth credentials.\"><input name=\"CallbackUrl\" desc=\"The URL the user will be redirected to after authorizing your application. This value must match the Reply URL in the Azure AD app settings.\" /><input name=\"State\" desc=\"The same value for state that you sent when you requested the authorization code.\" /><input name=\"Scope\" description=\"A space-separated list of scopes to request from the Admin. Please check the Microsoft Graph API documentation for a list of available permissions.\" /><output name=\"URL\" desc=\"The authorization URL, entered into a Web browser by the Admin to grant permisssions for your app.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"GetAdminOAuthAuthorizationURL\" /><rsb:call op=\"excelonlineadoExecuteOperation\" out=\"out\"><rsb:push item=\"out\" /></rsb:call></rsb:script>");
      // GetOAuthAccessToken declares six inputs and returns OAuthAccessToken, OAuthRefreshToken
      // and ExpiresIn through the out item of excelonlineadoExecuteOperation.
      aKV.g("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAccessToken\" description=\"Gets the OAuth access token from Excel Online. \"><input name=\"AuthMode\" desc=\"The type of authentication mode to use. The allowed values are APP, WEB. \" /><input name=\"Verifier\" desc=\"The verifier token returned by Excel Online after using the URL obtained with GetOAuthAuthorizationURL. Required for only the Web AuthMode.\" /><input name=\"CallbackUrl\" desc=\"The URL the user will be redirected to after authorizing your application.\" /><input name=\"Scope\" desc=\"A space-separated list of scopes to request from the user when OAuthGrantType='CODE'. Please check the Microsoft Graph API documentation for a list of available permissions. When OAuthGrantType='CLIENT', a scope of 'https://graph.microsoft.com/.default' is used. '/.default' picks up whatever permissions your app already has.\" /><input name=\"State\" desc=\"A value included in the request that will also be returned in the token response. It can be a string of any content that you wish.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" /><output name=\"OAuthAccessToken\" desc=\"The authentication token returned from Excel Online.\" /><output name=\"OAuthRefreshToken\" desc=\"A token that may be used to obtain a new access token.\" /><output name=\"ExpiresIn\" desc=\"The remaining lifetime for the access token in seconds.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"GetOAuthAccessToken\" /><rsb:call op=\"excelonlineadoExecuteOperation\" out=\"out\"><rsb:push item=\"out\" /></rsb:call></rsb:script>");
      aKV.g("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Gets the Excel Online authorization URL. Access the URL returned in the output in a Web browser. This requests the access token that can be used as part of the connection string to Excel Online.\"><input name=\"CallbackUrl\" description=\"The URL that Excel Online will return to after the user has authorized your app.\" /><input name=\"Scope\" description=\"A space-separated list of scopes to request from the user when OAuthGrantType='CODE'. Please check the Microsoft Graph API documentation for a list of available permissions. When OAuthGrantType='CLIENT', a scope of 'https://graph.microsoft.com/.default' is used. '/.default' picks up whatever permissions your app already has.\" /><input name=\"State\" description=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" /><output name=\"URL\" description=\"The URL to be entered into a Web browser to obtain the verifier token and authorize the data provider with.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"GetOAuthAuthorizationURL\" /><rsb:call op=\"excelonlineadoExecuteOperation\" out=\"out\"><rsb:push item=\"out\" /></rsb:call></rsb:script>");
      // The refresh script sets _input.GrantType to REFRESH and _input.AuthMode to WEB before the
      // call. OAuthRefreshToken is its only declared input.
      aKV.g("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with Excel Online.\"><input name=\"OAuthRefreshToken\" desc=\"The old token to be refreshed.\" /><output name=\"OAuthAccessToken\" desc=\"The authentication token returned from Excel Online.\" /><output name=\"ExpiresIn\" desc=\"The remaining lifetime on the access token.\" /><output name=\"OAuthRefreshToken\" desc=\"The OAuth refresh token.\" /></rsb:info><rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" /><rsb:set attr=\"_input.AuthMode\" value=\"WEB\" /><rsb:set attr=\"operationName\" value=\"RefreshOAuthAccessToken\" /><rsb:call op=\"excelonlineadoExecuteOperation\"><rsb:push /></rsb:call></rsb:script>");
      // This script is marked other:ishidden and has an empty description. It pushes
      // coreInstallLicense, as SYS_INSTALLTRIALLICENSE does with a different set of required
      // inputs.
      aKV.g("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      // This hidden cache-clear script pushes coreClearMetadataCache. The values attribute of
      // CacheType lists the accepted cache kinds, and Name picks a table or procedure.
      aKV.g("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
      aKV.g("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      // sys_extensionColumns holds only an info block with no call. It is marked other:isinternal,
      // and its single column NextPageToken has columnsize 255 and other:extension set to
      // api_call.
      aKV.g("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
    }
    /// <summary>
    /// V upper-cases the name with ToUpperInvariant to match the upper-case literal keys. For
    /// example, "drives.rsd" becomes "DRIVES.RSD" and matches the Drives entry, while "Drives"
    /// without the extension matches no key. A null or empty name, or an absent key, gives null.
    /// </summary>
    public string V(string name) {
      string result = null;
      // Guards null and empty names so ToUpperInvariant is never called on null and no lookup is
      // made.
      if (!string.IsNullOrEmpty(name)) {
        string key = name.ToUpperInvariant();
        // The ContainsKey check comes first, so an unknown name leaves result null instead of
        // reaching scripts.d.
        if (this.scripts.ContainsKey(key)) {
          result = this.scripts.d(key);
        }
      }
      return result;
    }
    /// <summary>
    /// Returns the instance's list object itself. After Q for a known provider, that is the list
    /// held in viewsByProvider, so a caller's changes to it show in every later instance for that
    /// provider.
    /// </summary>
    public List<string[]> b() {
      return this.views;
    }
    /// <summary>
    /// True exactly when V returns non-null. Null or empty names and absent keys give false.
    /// </summary>
    public bool j(string name) {
      return this.V(name) != null;
    }
    /// <summary>
    /// Builds a string array from the script table. Its length comes from scripts.t(), and its
    /// entries come from the enumerator returned by scripts.d(), each cast to string, in
    /// enumeration order.
    /// </summary>
    public string[] P() {
      VgR enumerator = this.scripts.d();
      // num counts filled slots; the loop runs while qL() returns true.
      string[] array = new string[this.scripts.t()];
      int num = 0;
      while (enumerator.qL()) {
        array[num++] = (string)enumerator.qf();
      }
      return array;
    }
    /// <summary>
    /// Shortcut for Q with the single built-in provider name, so it gets the same tables as
    /// Q("ExcelOnline").
    /// </summary>
    public static UI O() {
      return lordaro.UI.Q("ExcelOnline");
    }
    /// <summary>
    /// The name is upper-cased with culture-sensitive ToUpper, as the keys were, so "excelonline"
    /// and "ExcelOnline" both give true. A null name throws, since ToUpper is called on it
    /// directly.
    /// </summary>
    public static bool B(string providerName) {
      string key = providerName.ToUpper();
      return lordaro.UI.scriptsByProvider.ContainsKey(key);
    }
    /// <summary>
    /// Returns a new UI on every call. For a known provider it assigns that provider's script table
    /// and view list to the new instance; for an unknown name such as "Foo", the instance keeps the
    /// tables from its field initializers. As in B, the name must not be null.
    /// </summary>
    public static UI Q(string providerName) {
      string key = providerName.ToUpper();
      UI uI = new UI();
      // Only scriptsByProvider is checked here. Reading viewsByProvider depends on InitializeViews
      // having registered the same key, so any new provider needs entries in both tables.
      if (lordaro.UI.scriptsByProvider.ContainsKey(key)) {
        uI.scripts = lordaro.UI.scriptsByProvider.d(key);
        uI.views = lordaro.UI.viewsByProvider.d(key);
      }
      return uI;
    }
    /// <summary>
    /// Creates the provider's view list, passes it to viewsByProvider.g under the upper-cased key,
    /// then fills it through AddViews. The static constructor calls this before anything else, so
    /// the entry exists before any Q call.
    /// </summary>
    private static void InitializeViews() {
      List<string[]> list = new USz<string[]>();
      lordaro.UI.viewsByProvider.g("ExcelOnline".ToUpper(), list);
      lordaro.UI.AddViews(list);
    }
    /// <summary>
    /// Each descriptor is a string array: "VIEW" followed by name and value pairs for title,
    /// description and other:schema. For Drives, index 2 is "Drives", index 4 its description and
    /// index 6 "ExcelOnline", giving seven entries per array.
    /// </summary>
    private static void AddViews(List<string[]> views) {
      // These titles and descriptions repeat the rsb:info values of the matching .RSD scripts, so
      // editing one without the other makes them disagree.
      views.Add(new string[] {
        "VIEW",
        "title",
        "Drives",
        "description",
        "Retrieve a list of drive objects.",
        "other:schema",
        "ExcelOnline"
      });
      // The SharedDocuments description matches the one in SHAREDDOCUMENTS.RSD word for word.
      views.Add(new string[] {
        "VIEW",
        "title",
        "SharedDocuments",
        "description",
        "Retrieve the list of all shared documents. Not every item listed by this view can be used as a workbook since the driver will filter out non excel files. See the Workbook and Worksheets views for more information.",
        "other:schema",
        "ExcelOnline"
      });
      // This title must stay equal to the table name in the Drives SiteId references value,
      // SharePointSites.Id.
      views.Add(new string[] {
        "VIEW",
        "title",
        "SharePointSites",
        "description",
        "Retrieve the list of all sites in your SharePoint account.",
        "other:schema",
        "ExcelOnline"
      });
      // Workbooks is the target of the Worksheets WorkbookId reference, Workbooks.Id, and itself
      // references Drives.Id through DriveId.
      views.Add(new string[] {
        "VIEW",
        "title",
        "Workbooks",
        "description",
        "Retrieve a list of workbook objects.",
        "other:schema",
        "ExcelOnline"
      });
      // The fifth and last view added. The SYS_ scripts and the .RSB operations get no view
      // descriptors.
      views.Add(new string[] {
        "VIEW",
        "title",
        "Worksheets",
        "description",
        "Retrieve a list of worksheet objects. If listing sheets in a workbook which do not belong to the user's drive, please specify the drive id using the Drive connection property.",
        "other:schema",
        "ExcelOnline"
      });
    }
  }
}
