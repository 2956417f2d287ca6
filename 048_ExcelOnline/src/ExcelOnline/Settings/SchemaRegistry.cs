/*
 * Holds a fixed, in-memory catalogue of schema scripts. Each script is an XML text that declares a
 * table, view or operation (its columns, inputs, outputs and the operation calls it makes) and is
 * keyed by an upper-case file name ending in .RSD or .RSB. The static constructor builds every
 * script once and stores them in one inner map, filed in a static outer map under the upper-cased
 * connector name. ForConnector, and GetInstance for the ExcelOnline connector, create a registry
 * that reads that inner map, or keeps an empty one when the connector is unknown. GetSchema,
 * HasSchema and GetSchemas then look names up case-insensitively, and nothing in the class adds or
 * removes entries after the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace ExcelOnline.Settings {
  /// <summary>
  /// Instances come only from ForConnector, because the constructor is private. Each call yields a
  /// fresh object, so two registries for the same connector are distinct objects that read the
  /// entries stored under that connector.
  /// </summary>
  internal class SchemaRegistry {
    /// <summary>
    /// The outer key is the connector name upper-cased with ToUpper. The inner map goes from an
    /// upper-case schema file name, such as DRIVES.RSD, to the full script text. It is filled only
    /// in the static constructor, which stores exactly one connector entry.
    /// </summary>
    private static ColumnIndexMap<string, ColumnIndexMap<string, string>> schemasByConnector;
    /// <summary>
    /// Starts as a new empty map, so a registry made for an unknown connector still answers lookups
    /// and GetSchema returns null instead of failing. ForConnector replaces it with the connector's
    /// inner map when that connector key exists.
    /// </summary>
    private ColumnIndexMap<string, string> schemas = new ColumnIndexMap<string, string>();

    /// <summary>
    /// Private, so registries come only from ForConnector or GetInstance, which choose the map each
    /// one reads.
    /// </summary>
    private SchemaRegistry() {}

    /// <summary>
    /// Runs once, before the first use of the type, so every script below exists before any
    /// GetSchema call. Each block follows the same steps: a new StringBuilder, a series of Append
    /// calls that join fragments with no line breaks between them, then an Add under an upper-case
    /// key. The leading spaces inside each fragment become part of the stored text.
    /// </summary>
    static SchemaRegistry() {
      schemasByConnector = new ColumnIndexMap<string, ColumnIndexMap<string, string>>();

      ColumnIndexMap<string, string> c = new ColumnIndexMap<string, string>();
      // The connector key is made with ToUpper on the same literal that GetInstance passes to
      // ForConnector, which also upper-cases it, so both sides produce EXCELONLINE. The scripts
      // are then added through c, the inner map filed under that key.
      schemasByConnector.Add("ExcelOnline".ToUpper(), c);
      
      // Declared once and reassigned to a new builder at the start of every block. Without that
      // reset, each script would carry the text of every script before it.
      StringBuilder d = null;

      d = new StringBuilder();
      // Drives script. The info block lists the columns, with Id marked as the key. SiteId is
      // filterable, mirrored to output and points at SharePointSites.Id, an entry defined further
      // down in this constructor. The two CreatedBy columns carry realname paths into nested
      // createdBy/user fields, while the other columns carry none. repeatElementXPath is set
      // before the GET block, which calls excelonlineadoListResources with its result named out
      // and pushes each item of it.
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      d.Append("   <rsb:info title=\"Drives\" description=\"Retrieve a list of drive objects.\" other:catalog=\"EvdeFen\" other:schema=\"ExcelOnline\">");
      d.Append("     <attr   name=\"Id\"                     xs:type=\"string\"     key=\"true\"   other:filterable=\"true\"   desc=\"The unique identifier of the drive. \"                                                                                                                                                  />");
      d.Append("     <attr   name=\"SiteId\"                 xs:type=\"string\"                  other:filterable=\"true\"   desc=\"The ID of the SharePoint site or subsite that this drive belongs to. \"                                                 references=\"SharePointSites.Id\"   other:mirrortooutput=\"true\"   />");
      d.Append("     <attr   name=\"Name\"                   xs:type=\"string\"                                            desc=\"The name of the drive. \"                                                                                                                                                               />");
      d.Append("     <attr   name=\"Description\"            xs:type=\"string\"                                            desc=\"The description of the drive. \"                                                                                                                                                        />");
      d.Append("     <attr   name=\"CreatedByName\"          xs:type=\"string\"                                            desc=\"The display name of the identity.\"                                       other:realname=\"createdBy/user/displayName\"                                                                   />");
      d.Append("     <attr   name=\"CreatedById\"            xs:type=\"string\"                                            desc=\"Unique identifier for the identity.\"                                     other:realname=\"createdBy/user/id\"                                                                            />");
      d.Append("     <attr   name=\"CreatedDateTime\"        xs:type=\"datetime\"                                          desc=\"Date and time the drive was created. \"                                                                                                                                                 />");
      d.Append("     <attr   name=\"LastModifiedDateTime\"   xs:type=\"datetime\"                                          desc=\"Date and time the drive was last modified. \"                                                                                                                                           />");
      d.Append("     <attr   name=\"WebUrl\"                 xs:type=\"string\"                                            desc=\"URL that displays the resource in the browser. \"                                                                                                                                       />");
      d.Append("   </rsb:info>");
      d.Append("   <rsb:set attr=\"repeatElementXPath\" value=\"/json/value/\" />");

      d.Append("  <rsb:script method=\"GET\">");
      d.Append("     <rsb:call op=\"excelonlineadoListResources\" output=\"out\">");
      d.Append("       <rsb:push item=\"out\" />");
      d.Append("     </rsb:call>");
      d.Append("   </rsb:script>");

      d.Append(" </rsb:script>");
      // Keys are written in upper case with the file suffix. drives.rsd therefore matches after
      // GetSchema upper-cases it, while a plain Drives without the suffix does not.
      c.Add("DRIVES.RSD", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Unlike Drives, every column here names its source in realname. Half read from the nested
      // remoteItem object (SharedFileId, DriveId, Size, SharedByUserName, SharedDateTime), for
      // example DriveId from remoteItem/parentReference/driveId. The other half read top-level
      // fields: Id, Name, the two date columns and WebUrl. Size and SharedDateTime are declared as
      // string, while the two other dates are datetime. No column is filterable or references
      // another entry, and the GET block is the same ListResources call as in Drives.
      d.Append("   <rsb:info title=\"SharedDocuments\" description=\"Retrieve the list of all shared documents. Not every item listed by this view can be used as a workbook since the driver will filter out non excel files. See the Workbook and Worksheets views for more information.\" other:catalog=\"EvdeFen\" other:schema=\"ExcelOnline\">");
      d.Append("     <attr   name=\"Id\"                     xs:type=\"string\"     key=\"true\"   other:realname=\"id\"                                            desc=\"The Id of the shared document\"                             />");
      d.Append("     <attr   name=\"SharedFileId\"           xs:type=\"string\"                  other:realname=\"remoteItem/id\"                                 desc=\"The shared file Id of the document.\"                       />");
      d.Append("     <attr   name=\"DriveId\"                xs:type=\"string\"                  other:realname=\"remoteItem/parentReference/driveId\"            desc=\"The drive Id where this document resides.\"                 />");
      d.Append("     <attr   name=\"Name\"                   xs:type=\"string\"                  other:realname=\"name\"                                          desc=\"The name of the shared document.\"                          />");
      d.Append("     <attr   name=\"Size\"                   xs:type=\"string\"                  other:realname=\"remoteItem/size\"                               desc=\"The size of the shared document.\"                          />");
      d.Append("     <attr   name=\"SharedByUserName\"       xs:type=\"string\"                  other:realname=\"remoteItem/shared/sharedBy/user/displayName\"   desc=\"The name of the user who shared this document.\"            />");
      d.Append("     <attr   name=\"SharedDateTime\"         xs:type=\"string\"                  other:realname=\"remoteItem/shared/sharedDateTime\"              desc=\"The date and time when this document was shared.\"          />");
      d.Append("     <attr   name=\"CreatedDateTime\"        xs:type=\"datetime\"                other:realname=\"createddatetime\"                               desc=\"The date and time when this document was created.\"         />");
      d.Append("     <attr   name=\"LastModifiedDateTime\"   xs:type=\"datetime\"                other:realname=\"lastmodifieddatetime\"                          desc=\"The date and time when this document was last modified.\"   />");
      d.Append("     <attr   name=\"WebUrl\"                 xs:type=\"string\"                  other:realname=\"weburl\"                                        desc=\"The web URL of this shared document.\"                      />");
      d.Append("   </rsb:info>");
      d.Append("   <rsb:set attr=\"repeatElementXPath\" value=\"/json/value/\" />");

      d.Append("  <rsb:script method=\"GET\">");
      d.Append("     <rsb:call op=\"excelonlineadoListResources\" output=\"out\">");
      d.Append("       <rsb:push item=\"out\" />");
      d.Append("     </rsb:call>");
      d.Append("   </rsb:script>");

      d.Append(" </rsb:script>");
      c.Add("SHAREDDOCUMENTS.RSD", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Id is the key and the only column marked not filterable. Every other column is filterable
      // and names a realname source, almost always identical to its own name. Traced from the
      // attributes, the exceptions are: CreatedDateTime reads Write, LastModifiedDateTime reads
      // LastModifiedTime, and Importance reads lower-case importance. Besides string and datetime,
      // the types are long (DocId, Importance, ViewsLifeTime, ViewsRecent), double (Rank) and bool
      // (IsContainer, IsDocument).
      d.Append("   <rsb:info title=\"SharePointSites\" description=\"Retrieve the list of all sites in your SharePoint account.\" other:catalog=\"EvdeFen\" other:schema=\"ExcelOnline\">");
      d.Append("     <attr   name=\"Id\"                       key=\"true\"   xs:type=\"string\"     other:filterable=\"false\"   description=\"The full identifier of the site.\"                                                                     />");
      d.Append("     <attr   name=\"SiteId\"                                xs:type=\"string\"     other:filterable=\"true\"    description=\"The unique identifier of the site collection.\"              other:realname=\"SiteId\"                   />");
      d.Append("     <attr   name=\"WebId\"                                 xs:type=\"string\"     other:filterable=\"true\"    description=\"The Web Id of the site.\"                                    other:realname=\"WebId\"                    />");
      d.Append("     <attr   name=\"SiteName\"                              xs:type=\"string\"     other:filterable=\"true\"    description=\"The name of the site.\"                                      other:realname=\"SiteName\"                 />");
      d.Append("     <attr   name=\"Title\"                                 xs:type=\"string\"     other:filterable=\"true\"    description=\"The title of the site.\"                                     other:realname=\"Title\"                    />");
      d.Append("     <attr   name=\"SiteDescription\"                       xs:type=\"string\"     other:filterable=\"true\"    description=\"The description of the site.\"                               other:realname=\"SiteDescription\"          />");
      d.Append("     <attr   name=\"Description\"                           xs:type=\"string\"     other:filterable=\"true\"    description=\"The description of the item.\"                               other:realname=\"Description\"              />");
      d.Append("     <attr   name=\"CreatedDateTime\"                       xs:type=\"datetime\"   other:filterable=\"true\"    description=\"Date and time the site was created.\"                        other:realname=\"Write\"                    />");
      d.Append("     <attr   name=\"LastModifiedDateTime\"                  xs:type=\"datetime\"   other:filterable=\"true\"    description=\"Date and time the site was last modified.\"                  other:realname=\"LastModifiedTime\"         />");
      d.Append("     <attr   name=\"SPWebUrl\"                              xs:type=\"string\"     other:filterable=\"true\"    description=\"URL that displays the resource in the browser.\"             other:realname=\"SPWebUrl\"                 />");
      d.Append("     <attr   name=\"Author\"                                xs:type=\"string\"     other:filterable=\"true\"    description=\"The author of the site.\"                                    other:realname=\"Author\"                   />");
      d.Append("     <attr   name=\"DocumentSignature\"                     xs:type=\"string\"     other:filterable=\"true\"    description=\"The document signature of the site.\"                        other:realname=\"DocumentSignature\"        />");
      d.Append("     <attr   name=\"FileExtension\"                         xs:type=\"string\"     other:filterable=\"true\"    description=\"The extension of the site's file.\"                          other:realname=\"FileExtension\"            />");
      d.Append("     <attr   name=\"SecondaryFileExtension\"                xs:type=\"string\"     other:filterable=\"true\"    description=\"The secondary extension of the site's file.\"                other:realname=\"SecondaryFileExtension\"   />");
      d.Append("     <attr   name=\"FileType\"                              xs:type=\"string\"     other:filterable=\"true\"    description=\"The file type of the site.\"                                 other:realname=\"FileType\"                 />");
      d.Append("     <attr   name=\"DocId\"                                 xs:type=\"long\"       other:filterable=\"true\"    description=\"The unique identifier of the site within a geo location.\"   other:realname=\"DocId\"                    />");
      d.Append("     <attr   name=\"GeoLocationSource\"                     xs:type=\"string\"     other:filterable=\"true\"    description=\"The geo location of the site.\"                              other:realname=\"GeoLocationSource\"        />");
      d.Append("     <attr   name=\"HitHighlightedSummary\"                 xs:type=\"string\"     other:filterable=\"true\"    description=\"The heighted summary of the site.\"                          other:realname=\"HitHighlightedSummary\"    />");
      d.Append("     <attr   name=\"Importance\"                            xs:type=\"long\"       other:filterable=\"true\"    description=\"The importance of the site.\"                                other:realname=\"importance\"               />");
      d.Append("     <attr   name=\"IsContainer\"                           xs:type=\"bool\"       other:filterable=\"true\"    description=\"Specifies whether the site is a folder.\"                    other:realname=\"IsContainer\"              />");
      d.Append("     <attr   name=\"IsDocument\"                            xs:type=\"bool\"       other:filterable=\"true\"    description=\"Specifies whether the site is a document.\"                  other:realname=\"IsDocument\"               />");
      d.Append("     <attr   name=\"OriginalPath\"                          xs:type=\"string\"     other:filterable=\"true\"    description=\"The original site path.\"                                    other:realname=\"OriginalPath\"             />");
      d.Append("     <attr   name=\"Path\"                                  xs:type=\"string\"     other:filterable=\"true\"    description=\"The current site path.\"                                     other:realname=\"Path\"                     />");
      d.Append("     <attr   name=\"Rank\"                                  xs:type=\"double\"     other:filterable=\"true\"    description=\"The rank of the site.\"                                      other:realname=\"Rank\"                     />");
      d.Append("     <attr   name=\"RenderTemplateId\"                      xs:type=\"string\"     other:filterable=\"true\"    description=\"The site's control render template name.\"                   other:realname=\"RenderTemplateId\"         />");
      d.Append("     <attr   name=\"SiteLogo\"                              xs:type=\"string\"     other:filterable=\"true\"    description=\"The URI of the site's logo.\"                                other:realname=\"SiteLogo\"                 />");
      d.Append("     <attr   name=\"ViewsLifeTime\"                         xs:type=\"long\"       other:filterable=\"true\"    description=\"The total view count since the site was created.\"           other:realname=\"ViewsLifeTime\"            />");
      d.Append("     <attr   name=\"ViewsRecent\"                           xs:type=\"long\"       other:filterable=\"true\"    description=\"The total view count of the site in the last 14 days.\"      other:realname=\"ViewsRecent\"              />");
      d.Append("     <attr   name=\"WebTemplate\"                           xs:type=\"string\"     other:filterable=\"true\"    description=\"The web temple from which the site is created.\"             other:realname=\"WebTemplate\"              />");
      d.Append("   </rsb:info>");

      // The GET call here is excelonlineadoSharepointSites rather than the ListResources op the
      // other list tables use. It has no named output and a bare push, and this entry sets no
      // repeatElementXPath before it.
      d.Append("   <rsb:script method=\"GET\">");
      d.Append("     <rsb:call op=\"excelonlineadoSharepointSites\">");
      d.Append("       <rsb:push />");
      d.Append("     </rsb:call>");
      d.Append("   </rsb:script>");

      d.Append(" </rsb:script>");
      c.Add("SHAREPOINTSITES.RSD", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Sys_Connect declares no columns, inputs or method blocks. Its only action is a call to
      // excelonlineadoTestConnection, placed directly inside the outer script element.
      d.Append("   <rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\">");
      d.Append("   </rsb:info>");

      d.Append("   <rsb:call op=\"excelonlineadoTestConnection\" />");

      d.Append(" </rsb:script>");
      c.Add("SYS_CONNECT.RSD", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Sys_Data takes a required Table input plus a wildcard * input that stands for any other
      // name. Each of its four method blocks pushes one op with _input as input: GET goes to
      // excelonlineadoSelect, POST to excelonlineadoInsert, MERGE to excelonlineadoUpdate and
      // DELETE to excelonlineadoDelete. CreateSchema below writes the same four op names into
      // _input, so renaming one here means changing it there too.
      d.Append("   <rsb:info title=\"Sys_Data\" description=\"This is a system table that provides data from the specified ExcelOnline List. Normally you do not use this table directly. It is used when you access data from custom lists.\">");
      d.Append("     <input   name=\"*\"       desc=\"Input varies depending on the table.\"                     />");
      d.Append("     <input   name=\"Table\"   desc=\"The name of the table.\"                 required=\"true\"   />");
      d.Append("   </rsb:info>");

      d.Append("   <rsb:script method=\"GET\">");
      d.Append("     <rsb:push op=\"excelonlineadoSelect\" input=\"_input\" />");
      d.Append("   </rsb:script>");

      d.Append("   <rsb:script method=\"POST\">");
      d.Append("     <rsb:push op=\"excelonlineadoInsert\" input=\"_input\" />");
      d.Append("   </rsb:script>");

      d.Append("   <rsb:script method=\"MERGE\">");
      d.Append("     <rsb:push op=\"excelonlineadoUpdate\" input=\"_input\" />");
      d.Append("   </rsb:script>");

      d.Append("   <rsb:script method=\"DELETE\">");
      d.Append("     <rsb:push op=\"excelonlineadoDelete\" input=\"_input\" />");
      d.Append("   </rsb:script>");

      d.Append(" </rsb:script>");
      c.Add("SYS_DATA.RSD", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Sys_Indexes declares nine attributes, two of them boolean, and one TableName input that is
      // not marked required. Its single push goes to coreListIndexes, a core op rather than an
      // excelonlineado one, and it sits outside any method block.
      d.Append("   <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">");
      d.Append("     <attr   name=\"IndexName\"     desc=\"The name of the index.\"                                              />");
      d.Append("     <attr   name=\"ColumnName\"    desc=\"The name of the column.\"                                             />");
      d.Append("     <attr   name=\"CatalogName\"   desc=\"The name of the catalog.\"                                            />");
      d.Append("     <attr   name=\"SchemaName\"    desc=\"The name of the schema.\"                                             />");
      d.Append("     <attr   name=\"TableName\"     desc=\"The name of the table.\"                                              />");
      d.Append("     <attr   name=\"IsUnique\"      desc=\"Indicates whether the index value is unique.\"    xs:type=\"boolean\"   />");
      d.Append("     <attr   name=\"IsPrimary\"     desc=\"Indicates whether the column is primary key.\"    xs:type=\"boolean\"   />");
      d.Append("     <attr   name=\"Type\"          desc=\"The type of the column.\"                                             />");
      d.Append("     <attr   name=\"SortOrder\"     desc=\"The order used in the collation of the index.\"                       />");
      d.Append("     <input  name=\"TableName\"     desc=\"The name of the table to list indexes for.\"                          />");
      d.Append("  </rsb:info>");

      d.Append("   <rsb:push op=\"coreListIndexes\" />");

      d.Append(" </rsb:script>");
      c.Add("SYS_INDEXES.RSD", d.ToString());
      
      d = new StringBuilder();
      // This entry declares CatalogName and SchemaName and pushes excelonlineadoListResources
      // directly. It has no call wrapper and no method block around that push.
      d.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">");
      d.Append("  <api:info title=\"sys_schemas\" desc=\"Lists the datasets for the specified project.\">");
      d.Append("    <attr   name=\"CatalogName\"       desc=\"The name of the catalog.\"                                       />");
      d.Append("     <attr   name=\"SchemaName\"        desc=\"The name of the schema.\"                                        />");
      d.Append("   </api:info>");

      d.Append("  <api:push op=\"excelonlineadoListResources\" />");

      d.Append("</api:script>");
      c.Add("SYS_SCHEMAS.RSD", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Describes the columns of the table named by the TableName input. Two of its five
      // attributes are boolean. excelonlineadoListColumns is called with its result named toout
      // through an out attribute, and each item of toout is pushed.
      d.Append("   <rsb:info title=\"sys_tablecolumns\" description=\"This is a system table that lists the metadata of the table columns.\">");
      d.Append("     <attr   name=\"ColumnName\"       desc=\"The name of the column.\"                                       />");
      d.Append("     <attr   name=\"IsKey\"            desc=\"Whether or not the column is a key.\"       xs:type=\"boolean\"   />");
      d.Append("     <attr   name=\"SystemDataType\"   desc=\"The data type of the column.\"                                  />");
      d.Append("     <attr   name=\"IsReadOnly\"       desc=\"Whether or not the column is read-only.\"   xs:type=\"boolean\"   />");
      d.Append("     <attr   name=\"Description\"      desc=\"The description of the column.\"                                />");
      d.Append("     <input  name=\"TableName\"        desc=\"The name of the table to describe.\"                            />");
      d.Append("  </rsb:info>");

      d.Append("   <rsb:call op=\"excelonlineadoListColumns\" out=\"toout\">");
      d.Append("     <rsb:push item=\"toout\" />");
      d.Append("   </rsb:call>");

      d.Append(" </rsb:script>");
      c.Add("SYS_TABLECOLUMNS.RSD", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Declares six attributes, and only the last two carry a desc. Rows come from
      // excelonlineadoListTables by the same call-then-push-toout pattern as sys_tablecolumns.
      d.Append("   <rsb:info title=\"sys_tables\" description=\"Lists the name of all worksheets contained within all workbooks.\">");
      d.Append("     <attr   name=\"Id\"                                            />");
      d.Append("     <attr   name=\"SchemaName\"                                    />");
      d.Append("     <attr   name=\"CatalogName\"                                   />");
      d.Append("     <attr   name=\"Type\"                                          />");
      d.Append("     <attr   name=\"TableName\"     desc=\"The name of the table.\"   />");
      d.Append("     <attr   name=\"TableType#\"    desc=\"The type of the table.\"   />");
      d.Append("   </rsb:info>");

      d.Append("   <rsb:call op=\"excelonlineadoListTables\" out=\"toout\">");
      d.Append("     <rsb:push item=\"toout\" />");
      d.Append("   </rsb:call>");

      d.Append(" </rsb:script>");
      c.Add("SYS_TABLES.RSD", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Id is the key. CreatedByName, CreatedById and Size each list two comma-separated realName
      // paths, the second one under remoteItem, for example size,remoteItem/size. DriveId is
      // filterable, references Drives.Id and is mirrored to output. That links workbooks to the
      // Drives entry in the same way SiteId links drives to SharePointSites.
      d.Append("   <rsb:info title=\"Workbooks\" description=\"Retrieve a list of workbook objects.\" other:catalog=\"EvdeFen\" other:schema=\"ExcelOnline\">");
      d.Append("     <attr   name=\"Id\"                     xs:type=\"string\"     key=\"true\"   desc=\"The unique identifier of the item within the Drive. \"                                                                                      />");
      d.Append("     <attr   name=\"Name\"                   xs:type=\"string\"                  desc=\"The name of the item. \"                                                                                                                    />");
      d.Append("     <attr   name=\"CreatedByName\"          xs:type=\"string\"                  desc=\"The display name of the identity.\"                      other:realName=\"createdBy/user/displayName,remoteItem/createdBy/user/displayName\"  />");
      d.Append("     <attr   name=\"CreatedById\"            xs:type=\"string\"                  desc=\"Unique identifier for the identity.\"                    other:realName=\"createdBy/user/id,remoteItem/createdBy/user/id\"                    />");
      d.Append("     <attr   name=\"CreatedDateTime\"        xs:type=\"datetime\"                desc=\"Date and time the item was created. \"                                                                                                      />");
      d.Append("     <attr   name=\"LastModifiedDateTime\"   xs:type=\"datetime\"                desc=\"Date and time the item was last modified. \"                                                                                                />");
      d.Append("     <attr   name=\"Size\"                   xs:type=\"long\"                    desc=\"Size of the item in bytes.\"                              other:realName=\"size,remoteItem/size\"                                             />");
      d.Append("     <attr   name=\"WebUrl\"                 xs:type=\"string\"                  desc=\"URL that displays the resource in the browser. \"                                                                                           />");
      d.Append("     <attr   name=\"DriveId\"                xs:type=\"string\"                  desc=\"The ID of the drive that this workbook belongs to. \"                  other:filterable=\"true\"               references=\"Drives.Id\"            other:mirrortooutput=\"true\"   />");
      d.Append("   </rsb:info>");
      d.Append("   <rsb:set attr=\"repeatElementXPath\" value=\"/json/value/\" />");

      d.Append("  <rsb:script method=\"GET\">");
      d.Append("     <rsb:call op=\"excelonlineadoListResources\" output=\"out\">");
      d.Append("       <rsb:push item=\"out\" />");
      d.Append("     </rsb:call>");
      d.Append("   </rsb:script>");

      d.Append(" </rsb:script>");
      c.Add("WORKBOOKS.RSD", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // WorkbookId references Workbooks.Id and is mirrored to output. This completes a chain of
      // references through the entries in this map: Worksheets to Workbooks to Drives to
      // SharePointSites. Position is an integer, and Visibility is a string whose desc names three
      // values. No column is marked filterable, and the GET block is the same ListResources call
      // as in Drives.
      d.Append("   <rsb:info title=\"Worksheets\" description=\"Retrieve a list of worksheet objects. If listing sheets in a workbook which do not belong to the user's drive, please specify the drive id using the Drive connection property.\" other:catalog=\"EvdeFen\" other:schema=\"ExcelOnline\">");
      d.Append("     <attr   name=\"Id\"           xs:type=\"string\"    key=\"true\"   desc=\"Returns a value that uniquely identifies the worksheet in a given workbook. The value of the identifier remains the same even when the worksheet is renamed or moved.\"                                                             />");
      d.Append("     <attr   name=\"WorkbookId\"   xs:type=\"string\"                 desc=\"The Id of the workbook containing this worksheet. \"                                                                                                                      references=\"Workbooks.Id\"   other:mirrortooutput=\"true\"   />");
      d.Append("     <attr   name=\"Name\"         xs:type=\"string\"                 desc=\"The display name of the worksheet.\"                                                                                                                                                                                                />");
      d.Append("     <attr   name=\"Position\"     xs:type=\"integer\"                desc=\"The zero-based position of the worksheet within the workbook.\"                                                                                                                                                                     />");
      d.Append("     <attr   name=\"Visibility\"   xs:type=\"string\"                 desc=\"The visibility of the worksheet. Possible values are: Visible, Hidden, VeryHidden.\"                                                                                                                                                />");
      d.Append("   </rsb:info>");
      d.Append("   <rsb:set attr=\"repeatElementXPath\" value=\"/json/value/\" />");

      d.Append("  <rsb:script method=\"GET\">");
      d.Append("     <rsb:call op=\"excelonlineadoListResources\" output=\"out\">");
      d.Append("       <rsb:push item=\"out\" />");
      d.Append("     </rsb:call>");
      d.Append("   </rsb:script>");

      d.Append(" </rsb:script>");
      c.Add("WORKSHEETS.RSD", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Operation entries use the .RSB suffix instead of .RSD. AddWorksheet requires WorkbookId,
      // takes an optional Title and declares a Success output. It sets operationName and
      // constraintType before calling excelonlineadoExecuteOperation, so both values are in place
      // when the call runs. constraintType holds two comma-separated values, ddl and insert.
      d.Append("   <rsb:info title=\"AddWorksheet\" description=\"Add a worksheet to an existing Excel Online workbook.\">");
      d.Append("     <input   name=\"WorkbookId\"   desc=\"The Id of the workbook. Must belong to drive accessible with current connection properties.\"   required=\"true\"   />");

      d.Append("    <input   name=\"Title\"        desc=\"The name of the worksheet.\"                                                        />");
      d.Append("     <output  name=\"Success\"      desc=\"This value shows whether the operation was successful or not.\"                     />");
      d.Append("  </rsb:info>");

      d.Append("   <rsb:set attr=\"operationName\" value=\"AddWorksheet\" />");
      d.Append("   <rsb:set attr=\"constraintType\" value=\"ddl,insert\" />");

      d.Append("  <rsb:call op=\"excelonlineadoExecuteOperation\" out=\"toout\">");
      d.Append("     <rsb:push item=\"toout\" />");
      d.Append("   </rsb:call>");

      d.Append("</rsb:script>");
      c.Add("ADDWORKSHEET.RSB", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // CreateSchema requires TableName. FileName is optional, and FileStream is marked as a
      // stream output. Before calling coreCreateSchema, it copies into _input the four op names
      // that Sys_Data uses, one per method, under getop, mergeop, postop and deleteop.
      d.Append("   <rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table or view.\">");
      d.Append("     <input   name=\"TableName\"    desc=\"The name of the table or view.\"                                                                                                           required=\"True\"   />");
      d.Append("     <input   name=\"FileName\"     desc=\"The full file path and name of the schema to generate. Ex : 'C:\\\\Users\\\\User\\\\Desktop\\\\SmartSheet\\\\sheet.rsd'\"                                              />");
      d.Append("     <input   name=\"FileStream\"   desc=\"An instance of an output stream where file data is written to. Only used if FileName is not set.\"                   streamoutput=\"true\"                     />");
      d.Append("     <output  name=\"Result\"       desc=\"Returns Success or Failure.\"                                                                                                                                />");
      d.Append("     <output  name=\"FileData\"     desc=\"If the FileName input is empty.\"                                                                                                                            />");
      d.Append("   </rsb:info>");

      d.Append("   <rsb:set attr=\"_input.getop\" value=\"excelonlineadoSelect\" />");
      d.Append("   <rsb:set attr=\"_input.mergeop\" value=\"excelonlineadoUpdate\" />");
      d.Append("   <rsb:set attr=\"_input.postop\" value=\"excelonlineadoInsert\" />");
      d.Append("   <rsb:set attr=\"_input.deleteop\" value=\"excelonlineadoDelete\" />");

      d.Append("   <rsb:call op=\"coreCreateSchema\">");
      d.Append("     <rsb:push />");
      d.Append("   </rsb:call>");

      d.Append(" </rsb:script>");
      c.Add("CREATESCHEMA.RSB", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Takes CallbackUrl, State and Scope as inputs and declares a URL output. The operationName
      // set before the call is GetAdminOAuthAuthorizationURL, not the entry's own title, and the
      // result is pushed through the item named out.
      d.Append("   <rsb:info title=\"GetAdminConsentURL\" description=\"Gets the admin consent URL that must be opened separately by an admin of a given domain to grant access to your application. Only needed when using custom OAuth credentials.\">");
      d.Append("     <input   name=\"CallbackUrl\"   desc=\"The URL the user will be redirected to after authorizing your application. This value must match the Reply URL in the Azure AD app settings.\"                                                                                                                                                                       />");
      d.Append("     <input   name=\"State\"         desc=\"The same value for state that you sent when you requested the authorization code.\"                                                                                                                                                                                                                                  />");
      d.Append("     <input   name=\"Scope\"                                                                                                                                                               description=\"A space-separated list of scopes to request from the Admin. Please check the Microsoft Graph API documentation for a list of available permissions.\"   />");
      d.Append("     <output  name=\"URL\"           desc=\"The authorization URL, entered into a Web browser by the Admin to grant permisssions for your app.\"                                                                                                                                                                                                                 />");
      d.Append("  </rsb:info>");

      d.Append("   <rsb:set attr=\"operationName\" value=\"GetAdminOAuthAuthorizationURL\" />");
      d.Append("  <rsb:call op=\"excelonlineadoExecuteOperation\" out=\"out\">");
      d.Append("     <rsb:push item=\"out\" />");
      d.Append("   </rsb:call>");

      d.Append("</rsb:script>");
      c.Add("GETADMINCONSENTURL.RSB", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // The inputs cover both modes: AuthMode with APP or WEB, a Verifier that the desc ties to
      // the WEB mode, plus CallbackUrl, Scope, State and Prompt. The outputs are the access token,
      // the refresh token and ExpiresIn. Here operationName matches the title, and the result goes
      // through out as in the other token entries.
      d.Append("   <rsb:info title=\"GetOAuthAccessToken\" description=\"Gets the OAuth access token from Excel Online. \">");
      d.Append("     <input   name=\"AuthMode\"            desc=\"The type of authentication mode to use. The allowed values are APP, WEB. \"                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                      />");
      d.Append("     <input   name=\"Verifier\"            desc=\"The verifier token returned by Excel Online after using the URL obtained with GetOAuthAuthorizationURL. Required for only the Web AuthMode.\"                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                    />");
      d.Append("     <input   name=\"CallbackUrl\"         desc=\"The URL the user will be redirected to after authorizing your application.\"                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                     />");
      d.Append("     <input   name=\"Scope\"               desc=\"A space-separated list of scopes to request from the user when OAuthGrantType='CODE'. Please check the Microsoft Graph API documentation for a list of available permissions. When OAuthGrantType='CLIENT', a scope of 'https://graph.microsoft.com/.default' is used. '/.default' picks up whatever permissions your app already has.\"                                                                                                                                                                                                                                                                                                                         />");
      d.Append("     <input   name=\"State\"               desc=\"A value included in the request that will also be returned in the token response. It can be a string of any content that you wish.\"                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                             />");
      d.Append("     <input   name=\"Prompt\"                                                                                                                                                                                                                                                                                                                                                              description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\"   />");
      d.Append("     <output  name=\"OAuthAccessToken\"    desc=\"The authentication token returned from Excel Online.\"                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                           />");
      d.Append("    <output  name=\"OAuthRefreshToken\"   desc=\"A token that may be used to obtain a new access token.\"                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                         />");
      d.Append("     <output  name=\"ExpiresIn\"           desc=\"The remaining lifetime for the access token in seconds.\"                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                        />");
      d.Append("   </rsb:info>");

      d.Append("   <rsb:set attr=\"operationName\" value=\"GetOAuthAccessToken\" />");
      d.Append("  <rsb:call op=\"excelonlineadoExecuteOperation\" out=\"out\">");
      d.Append("     <rsb:push item=\"out\" />");
      d.Append("   </rsb:call>");

      d.Append("</rsb:script>");
      c.Add("GETOAUTHACCESSTOKEN.RSB", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Same set-then-call pattern as GetOAuthAccessToken, with operationName
      // GetOAuthAuthorizationURL. Its inputs are CallbackUrl, Scope and Prompt, and its single
      // output is URL. The Verifier input of GetOAuthAccessToken is described as the token
      // obtained through this URL.
      d.Append("   <rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Gets the Excel Online authorization URL. Access the URL returned in the output in a Web browser. This requests the access token that can be used as part of the connection string to Excel Online.\">");
      d.Append("     <input   name=\"CallbackUrl\"   desc=\"The URL that Excel Online will return to after the user has authorized your app.\"                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                               />");
      d.Append("     <input   name=\"Scope\"         desc=\"A space-separated list of scopes to request from the user when OAuthGrantType='CODE'. Please check the Microsoft Graph API documentation for a list of available permissions. When OAuthGrantType='CLIENT', a scope of 'https://graph.microsoft.com/.default' is used. '/.default' picks up whatever permissions your app already has.\"                                                                                                                                                                                                                                                                                                                         />");
      d.Append("     <input   name=\"Prompt\"                                                                                                                                                                                                                                                                                                                                                        description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\"   />");
      d.Append("     <output  name=\"URL\"           desc=\"The URL to be entered into a Web browser to obtain the verifier token and authorize the data provider with.\"                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                    />");
      d.Append("  </rsb:info>");

      d.Append("   <rsb:set attr=\"operationName\" value=\"GetOAuthAuthorizationURL\" />");
      d.Append("  <rsb:call op=\"excelonlineadoExecuteOperation\" out=\"out\">");
      d.Append("     <rsb:push item=\"out\" />");
      d.Append("   </rsb:call>");

      d.Append("</rsb:script>");
      c.Add("GETOAUTHAUTHORIZATIONURL.RSB", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Declares only OAuthRefreshToken as input. Before the call, the script fixes
      // _input.GrantType to REFRESH and _input.AuthMode to WEB, so neither has to come from the
      // caller. Its call has no named output and a bare push, unlike the other token operations.
      d.Append("   <rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with Excel Online.\">");
      d.Append("     <input   name=\"OAuthRefreshToken\"   desc=\"The old token to be refreshed.\"                         />");
      d.Append("     <output  name=\"OAuthAccessToken\"    desc=\"The authentication token returned from Excel Online.\"   />");

      d.Append("    <output  name=\"ExpiresIn\"           desc=\"The remaining lifetime on the access token.\"            />");
      d.Append("   </rsb:info>");

      d.Append("   <rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" />");
      d.Append("   <rsb:set attr=\"_input.AuthMode\" value=\"WEB\" />");
      d.Append("   <rsb:set attr=\"operationName\" value=\"RefreshOAuthAccessToken\" />");

      d.Append("  <rsb:call op=\"excelonlineadoExecuteOperation\">");
      d.Append("     <rsb:push />");
      d.Append("   </rsb:call>");

      d.Append("</rsb:script>");
      c.Add("REFRESHOAUTHACCESSTOKEN.RSB", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // This entry and the next two are marked hidden and have empty descriptions. This one and
      // SYS_INSTALLTRIALLICENSE push the same coreInstallLicense op and differ only in their
      // inputs: ProductKey here, Name and Email there, with FileLocation required in both.
      d.Append("  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">");
      d.Append("    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>");
      d.Append("    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>");
      d.Append("  </rsb:info>");
      d.Append("  <rsb:push op=\"coreInstallLicense\"/>");
      d.Append("</rsb:script>");
      c.Add("SYS_ACTIVATELICENSE.RSB", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      d.Append("  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">");
      // CacheType lists six allowed values in its values attribute, from All through
      // ProcedureParameters. The push then goes to coreClearMetadataCache with no method block.
      d.Append("    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />");
      d.Append("    <input name=\"Name\" desc=\"The table or procedure name.\"/>");
      d.Append("  </rsb:info>");
      d.Append("  <rsb:push op=\"coreClearMetadataCache\"/>");
      d.Append("</rsb:script>");
      c.Add("SYS_CLEARMETADATACACHE.RSB", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      d.Append("  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">");
      d.Append("    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>");
      d.Append("    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>");
      d.Append("    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>");
      d.Append("  </rsb:info>");
      d.Append("  <rsb:push op=\"coreInstallLicense\"/>");
      d.Append("</rsb:script>");
      c.Add("SYS_INSTALLTRIALLICENSE.RSB", d.ToString());
      
      d = new StringBuilder();
      d.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
      // Marked internal rather than hidden. It has no method block or call and only declares
      // NextPageToken, a string column with size 255 and extension api_call.
      d.Append("  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">");
      d.Append("    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />");
      d.Append("  </rsb:info>");
      d.Append("</rsb:script>");
      // Last Add. The constructor makes 21 Add calls with distinct keys into c: 12 with the .RSD
      // suffix and 9 with .RSB.
      c.Add("SYS_EXTENSIONCOLUMNS.RSD", d.ToString());
      
    }

    /// <summary>
    /// Returns the script stored under the upper-cased name, or null. The flag named missing starts
    /// out true for a non-empty name, so a null or empty name skips the lookup and returns null.
    /// Otherwise the flag is reset to whether the key is absent. For example, workbooks.rsd becomes
    /// WORKBOOKS.RSD, is found and returns its script text, while Workbooks without a suffix is
    /// absent and yields null.
    /// </summary>
    public string GetSchema(string name) {
      string script = null;
      string key, result;
      bool missing = !string.IsNullOrEmpty(name);
      if (!missing) {
        result = script;
      } else {
        // The stored keys are plain ASCII upper case; invariant upper-casing matches them under
        // every culture.
        key = name.ToUpperInvariant();
        // ContainsKey is checked before Get, so an unknown key leaves script at null and never
        // reaches Get.
        missing = !schemas.ContainsKey(key);
        if (!missing) {
          script = schemas.Get(key);
        }

        result = script;
      }

      return result;
    }

    /// <summary>
    /// Goes through GetSchema, so it follows the same rules. Null or empty names give false, and
    /// matching ignores case: HasSchema("sys_data.rsd") upper-cases to SYS_DATA.RSD, finds the
    /// script and returns true.
    /// </summary>
    public bool HasSchema(string name) {
      bool found = !(GetSchema(name) == null);
      return found;
    }

    /// <summary>
    /// Copies every key of this registry's map into an array sized by Count(), in whatever order
    /// GetKeys yields them. The iterator must yield no more keys than Count() reports, or the index
    /// would run past the array end. A registry for an unknown connector reads a new map to which
    /// nothing was added.
    /// </summary>
    public string[] GetSchemas() {
      FieldIterator keys = schemas.GetKeys();
      string[] names = new string[schemas.Count()];
      int index = 0;

      while (keys.MoveNext()) {
        // Current() is cast to string, so every key in the map must be a string. The names come
        // back as stored, upper case with suffix, such as DRIVES.RSD, not as the spelling a caller
        // used in GetSchema.
        names[index++] = (string) keys.Current();
      }

      return names;
    }

    /// <summary>
    /// Shortcut for the one connector the static constructor fills. ForConnector upper-cases
    /// ExcelOnline to EXCELONLINE, the key the inner map was stored under. Each call returns a new
    /// registry object.
    /// </summary>
    public static SchemaRegistry GetInstance() {
      SchemaRegistry registry = ForConnector("ExcelOnline");

      return registry;
    }

    /// <summary>
    /// Upper-cases the connector name with ToUpper so that it matches the stored key however the
    /// caller cases it; a null connector throws at that call. A new registry is always made. When
    /// the key is absent, the registry keeps its own empty map, so an unknown name such as Other
    /// gives a registry whose lookups return null, not a null registry.
    /// </summary>
    public static SchemaRegistry ForConnector(string connector) {
      string key = connector.ToUpper();
      SchemaRegistry registry = new SchemaRegistry();
      SchemaRegistry result;
      bool missing = !schemasByConnector.ContainsKey(key);

      if (!missing) {
        // Only this assignment connects an instance to the entries built by the static
        // constructor. Skipping it would leave every registry on its empty starting map.
        registry.schemas = schemasByConnector.Get(key);
      }

      result = registry;
      return result;
    }
  }
}
