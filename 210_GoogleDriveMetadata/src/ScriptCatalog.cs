/*
 * Builds a fixed set of script documents for one provider and serves lookups over them by name.
 * The static constructor runs once, before the class is first used. It assembles each script as
 * text with a StringBuilder and hands it to a per-provider map, which is registered in the static
 * catalogs field under the uppercased provider name. ForProvider, and GetDefault, which passes the
 * GoogleDrive name, create an instance and point its scripts field at that provider's map when the
 * key is present. Otherwise the instance keeps the empty map its private constructor made.
 * GetScript, HasScript and GetScriptNames read only from that instance map, and GetScript
 * uppercases the requested name first.
 */
using System;

namespace GoogleDrive.Metadata
{
    /// <summary>
    /// Instances can only come from the static ForProvider or GetDefault, because the only instance
    /// constructor is private. Each instance reads script text through its own scripts field.
    /// </summary>
    internal class ScriptCatalog
    {
        /// <summary>
        /// Shared by every instance and filled only by the static constructor. The outer key is an
        /// uppercased provider name, such as GOOGLEDRIVE. The value is that provider's map of
        /// script name to script text.
        /// </summary>
        private static NameValueMap<string, NameValueMap<string, string>> catalogs;
        /// <summary>
        /// Per-instance view of one provider's scripts, keyed by uppercased script name. It starts
        /// as the empty map from the constructor and is replaced in ForProvider when the provider
        /// key is found in catalogs.
        /// </summary>
        private NameValueMap<string, string> scripts;
        /// <summary>
        /// Private, so callers go through ForProvider, which decides whether this starting map is
        /// kept or swapped for a registered provider map.
        /// </summary>
        private ScriptCatalog()
        {
            // Gives the instance a non-null map even when ForProvider finds no matching provider.
            // GetScript and GetScriptNames can then call members on scripts without a null check.
            scripts = new NameValueMap<string, string>();
        }
        /// <summary>
        /// Runs once before the first static member access or instance creation, so catalogs is
        /// fully populated before ForProvider can read it. An exception thrown here would leave the
        /// type unusable for the rest of the process.
        /// </summary>
        static ScriptCatalog()
        {
            // Created before anything is registered, so the later calls on catalogs have a target.
            catalogs = new NameValueMap<string, NameValueMap<string, string>>();

            // Every script built below goes into this one map. It is registered with catalogs
            // first, and then filled step by step through the same reference.
            NameValueMap<string, string> providerScripts = new NameValueMap<string, string>();
            // "GoogleDrive".ToUpper() yields GOOGLEDRIVE, which is the key that
            // ForProvider("GoogleDrive") rebuilds with its own ToUpper. That match is what lets
            // GetDefault find this map.
            catalogs.D("GoogleDrive".ToUpper(), providerScripts);

            // One builder variable is reused for every script. Each block assigns a fresh
            // StringBuilder, so text from one script never leaks into the next.
            System.Text.StringBuilder x = null;

			// A new builder per script keeps each ToString result limited to that script's own
			// fragments.
			x = new System.Text.StringBuilder();
			// Append inserts no separators, so the finished script is one long line. The
			// indentation inside each fragment is kept as literal spaces, and Append("") adds
			// nothing.
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			// The info element names this script Docs. Its attr children list the columns the
			// script exposes, each with a type, read-only and required flags, and a description.
			x.Append("  <rsb:info title=\"Docs\" description=\"Query the Google Docs contained in a user's Google Drive.\">");
			// Id is the only attr marked key="true". It is also read-only and not queryable, so it
			// has no serverSideOperators list.
			x.Append("    <attr name=\"Id\"           xs:type=\"string\"   readonly=\"true\"  key=\"true\"       other:queryable=\"false\" other:internalname=\"id\"                                                           desc=\"The ID of the file.\" />");
			// Queryable columns carry the comma-separated operators listed in
			// other:serverSideOperators, here contains, = and !=. other:internalname holds the
			// field name given for the column, here name.
			x.Append("    <attr name=\"Name\"         xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"name\"          other:serverSideOperators=\"contains,=,!=\"      desc=\"The name of the file. This is not necessarily unique within a folder. Note that for immutable items such as the top level folders of Team Drives, My Drive root folder, and Application Data folder the name is constant.\" />");
			// TeamDriveId has no other:internalname attribute at all, unlike the columns whose
			// internalname is present but empty.
			x.Append("    <attr name=\"TeamDriveId\"  xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\"                                                                                   desc=\"The Id of the teamDrive.\" />");
			// Description has other:internalname set to fullText and allows only the contains
			// operator, so its internal name differs from its column name.
			x.Append("    <attr name=\"Description\"  xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"fullText\"      other:serverSideOperators=\"contains\"           desc=\"A short description of the file or folder.\" />");
			x.Append("    <attr name=\"Extension\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"fileExtension\"                                                desc=\"The extension of the file.\" />");
			x.Append("    <attr name=\"CreatedTime\"  xs:type=\"datetime\" readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"createdTime\"                                                  desc=\"The creation date of the file or folder.\" />");
			// ModifiedTime is the one column here whose operator list covers the six comparisons
			// <=, <, =, !=, > and >=.
			x.Append("    <attr name=\"ModifiedTime\" xs:type=\"datetime\" readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"modifiedTime\"  other:serverSideOperators=\"<=,<,=,!=,>,>=\"     desc=\"The last modified date of the file or folder.\" />");
			x.Append("    <attr name=\"Size\"         xs:type=\"long\"     readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"size\"                                                         desc=\"The size of the file in bytes.\" />");
			// OwnerName carries an empty other:internalname, as do ChildIds and ChildLinks further
			// down. Those three columns have no internal field name given.
			x.Append("    <attr name=\"OwnerName\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"The name of the resource's owner.\" />");
			// OwnerEmail maps to owners and allows only the in operator. ParentIds follows the
			// same pattern with parents.
			x.Append("    <attr name=\"OwnerEmail\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"owners\"        other:serverSideOperators=\"in\"                 desc=\"The email of the resource's owner.\" />");
			x.Append("    <attr name=\"Starred\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"starred\"       other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource is starred.\" />");
			x.Append("    <attr name=\"Trashed\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"trashed\"       other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource has been moved to the trash.\" />");
			x.Append("    <attr name=\"Viewed\"       xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"false\" other:internalname=\"viewedByMe\"                                                   desc=\"This field sets whether or not the resource has been viewed by the current user.\" />");
			// ParentIds is described as comma-separated, while ChildIds and ChildLinks below are
			// described as semicolon-separated.
			x.Append("    <attr name=\"ParentIds\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"parents\"       other:serverSideOperators=\"in\"                 desc=\"A comma-separated list of parent folder Ids.\" />");
			x.Append("    <attr name=\"ChildIds\"     xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"A semicolon-separated list of child resource Ids.\" />");
			x.Append("    <attr name=\"ChildLinks\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"A semicolon-separated list of child resource links.\" />");
			// Query is declared as an input, not a column. Its description says a value here
			// overrides the WHERE-clause conditions.
			x.Append("    <input name=\"Query\"          description=\"This field accepts a valid Google Drive SDK query, which overrides conditionals in the WHERE clause.\" />");
			x.Append("  </rsb:info>");
			// The Docs script sets StaticMIMEType after the info element and outside the GET
			// block. Folders, Sheets and Videos follow the same pattern with their own MIME types,
			// while Files and Photos set no StaticMIMEType.
			x.Append("    <rsb:set attr=\"StaticMIMEType\"    value=\"application/vnd.google-apps.document\" />");
			x.Append("");
			// Docs declares only a GET block, so this script defines no insert, update or delete
			// path.
			x.Append("    <rsb:script method=\"GET\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Get\" />");
			// The GET block sets action to Get, calls googledriveadoSelect with its output named
			// toout, and pushes each toout item. The other table scripts use the same
			// set-call-push shape.
			x.Append("    <rsb:call op=\"googledriveadoSelect\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("</rsb:script>");

            // Script names are written in upper case, which is the same form GetScript builds with
            // ToUpperInvariant. A caller asking for docs.rsd therefore asks for DOCS.RSD.
            providerScripts.D("DOCS.RSD", x.ToString());

			// Files is the one script in this set with all four methods, GET, POST, MERGE and
			// DELETE.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			// The description names create, update, delete and query, and these match the four
			// method blocks this script declares.
			x.Append("  <rsb:info title=\"Files\" description=\"Create, update, delete, and query the files and folders contained in a user's Google Drive.\">");
			// Only in Files does Id also carry other:filterable="true", alongside key="true".
			x.Append("    <attr name=\"Id\"           xs:type=\"string\"   readonly=\"true\"  key=\"true\"       other:queryable=\"false\" other:internalname=\"id\"            other:filterable=\"true\"                        desc=\"The ID of the file.\" />");
			// Name is required="true" here, while it is required="false" in Docs, Folders, Photos,
			// Sheets and Videos.
			x.Append("    <attr name=\"Name\"         xs:type=\"string\"   readonly=\"false\" required=\"true\"  other:queryable=\"true\"  other:internalname=\"name\"          other:serverSideOperators=\"contains,=,!=\"      desc=\"The name of the file. This is not necessarily unique within a folder. Note that for immutable items such as the top level folders of Team Drives, My Drive root folder, and Application Data folder the name is constant.\" />");
			x.Append("    <attr name=\"TeamDriveId\"  xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\"                                                                                   desc=\"The Id of the teamDrive.\" />");
			x.Append("    <attr name=\"Description\"  xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"fullText\"      other:serverSideOperators=\"contains\"           desc=\"A short description of the file or folder.\" />");
			x.Append("    <attr name=\"Extension\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"fileExtension\"                                                desc=\"The extension of the file.\" />");
			// Files declares a MIMEType column that can be written and queried with contains, =
			// and !=. It sets no StaticMIMEType.
			x.Append("    <attr name=\"MIMEType\"     xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"mimeType\"      other:serverSideOperators=\"contains,=,!=\"      desc=\"The MIME type of the file.\" />");
			x.Append("    <attr name=\"CreatedTime\"  xs:type=\"datetime\" readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"createdTime\"                                                  desc=\"The creation date of the file or folder.\" />");
			// In Files, ModifiedTime, Trashed and Viewed are readonly="true", whereas the same
			// columns are readonly="false" in Docs, Folders, Photos, Sheets and Videos.
			x.Append("    <attr name=\"ModifiedTime\" xs:type=\"datetime\" readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"modifiedTime\"  other:serverSideOperators=\"<=,<,=,!=,>,>=\"     desc=\"The last modified date of the file or folder.\" />");
			x.Append("    <attr name=\"Size\"         xs:type=\"long\"     readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"size\"                                                         desc=\"The size of the file in bytes.\" />");
			x.Append("    <attr name=\"OwnerName\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"The name of the resource's owner.\" />");
			x.Append("    <attr name=\"OwnerEmail\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"owners\"        other:serverSideOperators=\"in\"                 desc=\"The email of the resource's owner.\" />");
			// Folder is a read-only, non-queryable boolean that appears only in the Files script.
			x.Append("    <attr name=\"Folder\"       xs:type=\"boolean\"  readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"folder\"                                                       desc=\"This field shows whether or not the resource is a folder.\" />");
			x.Append("    <attr name=\"Starred\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"starred\"       other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource is starred.\" />");
			x.Append("    <attr name=\"Trashed\"      xs:type=\"boolean\"  readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"trashed\"       other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource has been moved to the trash.\" />");
			x.Append("    <attr name=\"Viewed\"       xs:type=\"boolean\"  readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"viewedByMe\"                                                   desc=\"This field sets whether or not the resource has been viewed by the current user.\" />");
			x.Append("    <attr name=\"ParentIds\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"parents\"       other:serverSideOperators=\"in\"                 desc=\"A comma-separated list of parent folder Ids.\" />");
			x.Append("    <attr name=\"ChildIds\"     xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"A semicolon-separated list of child resource Ids.\" />");
			x.Append("    <attr name=\"ChildLinks\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"A semicolon-separated list of child resource links.\" />");
			x.Append("    <input name=\"Query\"          description=\"This field accepts a valid Google Drive SDK query, which overrides conditionals in the WHERE clause.\" />");
			// LocalFile and FileData are inputs rather than columns, and their descriptions tie
			// them to inserts and updates only. Their description attributes are wrapped in single
			// quotes, which XML accepts just like double quotes.
			x.Append("    <input name=\"LocalFile\"      description='The local file path, including file name, of the file to be uploaded. Required when FileData is not specified. Used only for inserting and updating a file.' />");
			x.Append("    <input name=\"FileData\"       description='If the LocalFile input is empty, file data will be output in the format specified by the Encoding input. Used only for inserting and updating a file.' />");
			// Encoding lists NONE and BASE64 as its values, with BASE64 as the default.
			x.Append("    <input name=\"Encoding\"       description='The FileData input encoding type. Used only for inserting and updating a file.' values='NONE, BASE64' default='BASE64' />");
			x.Append("  </rsb:info>");
			x.Append("");
			x.Append("  <rsb:script method=\"GET\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Get\" />");
			x.Append("    <rsb:call op=\"googledriveadoSelect\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			// POST sets action to Post and calls googledriveadoInsert. It pushes the same toout
			// items as the GET block.
			x.Append("  <rsb:script method=\"POST\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Post\" />");
			x.Append("    <rsb:call op=\"googledriveadoInsert\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			// MERGE sets action to Merge and calls googledriveadoUpdate.
			x.Append("  <rsb:script method=\"MERGE\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Merge\" />");
			x.Append("    <rsb:call op=\"googledriveadoUpdate\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			// DELETE sets action to Delete and calls googledriveadoDelete.
			x.Append("  <rsb:script method=\"DELETE\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Delete\" />");
			x.Append("    <rsb:call op=\"googledriveadoDelete\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("</rsb:script>");

            // Registered under FILES.RSD, so GetScript("Files.rsd") reaches this text after
            // uppercasing.
            providerScripts.D("FILES.RSD", x.ToString());

			// Folders repeats the Docs column set, minus Extension, with a GET block only.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"Folders\" description=\"Query the folders contained in a user's Google Drive.\">");
			x.Append("    <attr name=\"Id\"           xs:type=\"string\"   readonly=\"true\"  key=\"true\"       other:queryable=\"false\" other:internalname=\"id\"                                                          desc=\"The ID of the file.\" />");
			x.Append("    <attr name=\"Name\"         xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"name\"         other:serverSideOperators=\"contains,=,!=\"      desc=\"The name of the file. This is not necessarily unique within a folder. Note that for immutable items such as the top level folders of Team Drives, My Drive root folder, and Application Data folder the name is constant.\" />");
			x.Append("    <attr name=\"TeamDriveId\"  xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\"                                                                                  desc=\"The Id of the teamDrive.\" />");
			x.Append("    <attr name=\"Description\"  xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"fullText\"     other:serverSideOperators=\"contains\"           desc=\"A short description of the file or folder.\" />");
			x.Append("    <attr name=\"CreatedTime\"  xs:type=\"datetime\" readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"createdTime\"                                                 desc=\"The creation date of the file or folder.\" />");
			x.Append("    <attr name=\"ModifiedTime\" xs:type=\"datetime\" readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"modifiedTime\" other:serverSideOperators=\"<=,<,=,!=,>,>=\"     desc=\"The last modified date of the file or folder.\" />");
			x.Append("    <attr name=\"Size\"         xs:type=\"long\"     readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"size\"                                                        desc=\"The size of the file in bytes.\" />");
			x.Append("    <attr name=\"OwnerName\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                            desc=\"The name of the resource's owner.\" />");
			x.Append("    <attr name=\"OwnerEmail\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"owners\"       other:serverSideOperators=\"in\"                 desc=\"The email of the resource's owner.\" />");
			x.Append("    <attr name=\"Starred\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"starred\"      other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource is starred.\" />");
			x.Append("    <attr name=\"Trashed\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"trashed\"      other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource has been moved to the trash.\" />");
			x.Append("    <attr name=\"Viewed\"       xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"false\" other:internalname=\"viewedByMe\"                                                  desc=\"This field sets whether or not the resource has been viewed by the current user.\" />");
			x.Append("    <attr name=\"ParentIds\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"parents\"      other:serverSideOperators=\"in\"                 desc=\"A comma-separated list of parent folder Ids.\" />");
			x.Append("    <attr name=\"ChildIds\"     xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                            desc=\"A semicolon-separated list of child resource Ids.\" />");
			x.Append("    <attr name=\"ChildLinks\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                            desc=\"A semicolon-separated list of child resource links.\" />");
			x.Append("    <input name=\"Query\"          description=\"This field accepts a valid Google Drive SDK query, which overrides conditionals in the WHERE clause.\" />");
			x.Append("  </rsb:info>");
			// The folder MIME type set here is the only difference in static settings between this
			// script and Docs.
			x.Append("    <rsb:set attr=\"StaticMIMEType\"    value=\"application/vnd.google-apps.folder\" />");
			x.Append("");
			x.Append("    <rsb:script method=\"GET\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Get\" />");
			x.Append("    <rsb:call op=\"googledriveadoSelect\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("</rsb:script>");

            // Registered as FOLDERS.RSD.
            providerScripts.D("FOLDERS.RSD", x.ToString());

			// Permissions uses other:filterable instead of other:queryable and internalname, and
			// gives no serverSideOperators.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"Permissions\" description=\"Create, update, delete, and query permissions for resources in a user's Google Drive.\">");
			// PermissionId and ResourceId are both marked key="true", so a permission row has a
			// two-part key.
			x.Append("    <attr name=\"PermissionId\"         xs:type=\"string\"  other:filterable=\"true\"    readonly=\"true\"  key=\"true\"                  desc=\"The Id of the permission for the resource.\" />");
			// ResourceId is both read-only and required="true". It is the only attribute here that
			// carries all three of key, readonly true and required true.
			x.Append("    <attr name=\"ResourceId\"           xs:type=\"string\"  other:filterable=\"true\"    readonly=\"true\"  key=\"true\" required=\"true\"  desc=\"The Id of the resource (a file or folder).\" />");
			// Role and Type list their allowed values only in the description text. No values
			// attribute constrains them.
			x.Append("    <attr name=\"Role\"                 xs:type=\"string\"  other:filterable=\"false\"   readonly=\"false\"            required=\"true\"  desc=\"The role specified for the permission.  It can take only these values: 'READER', 'COMMENTER', 'WRITER', 'OWNER', 'FILE_ORGANIZER', 'ORGANIZER'.\" />");
			x.Append("    <attr name=\"Type\"                 xs:type=\"string\"  other:filterable=\"false\"   readonly=\"false\"            required=\"true\"  desc=\"The type entity to which the permission applies. It can take only these values: 'USER', 'GROUP', 'DOMAIN', 'ANYONE'.\" />");
			x.Append("    <attr name=\"EmailAddress\"         xs:type=\"string\"  other:filterable=\"false\"   readonly=\"false\"            required=\"false\" desc=\"The email address of the user or group to which this permission refers.\" />");
			x.Append("    <attr name=\"Domain\"               xs:type=\"string\"  other:filterable=\"false\"   readonly=\"false\"            required=\"false\" desc=\"The domain to which this permission refers.\" />");
			x.Append("    <attr name=\"AllowFileDiscovery\"   xs:type=\"boolean\" other:filterable=\"false\"   readonly=\"false\"            required=\"false\" desc=\"Whether the permission allows the file or folder to be discovered through search. This is only applicable for permissions of type 'DOMAIN' or 'ANYONE'. The default value for this field is 'false'\" />");
			x.Append("  </rsb:info>");
			x.Append("");
			x.Append("  <rsb:script method=\"GET\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Get\" />");
			// Every call in the Permissions script passes ignoreprefix="ggd", unlike the other
			// table scripts, which pass no ignoreprefix.
			x.Append("    <rsb:call op=\"googledriveadoSelect\" out=\"toout\" ignoreprefix=\"ggd\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("  <rsb:script method=\"POST\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Post\" />");
			x.Append("    <rsb:call op=\"googledriveadoInsert\" out=\"toout\" ignoreprefix=\"ggd\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("  <rsb:script method=\"MERGE\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Merge\" />");
			x.Append("    <rsb:call op=\"googledriveadoUpdate\" out=\"toout\" ignoreprefix=\"ggd\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("  <rsb:script method=\"DELETE\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Delete\" />");
			x.Append("    <rsb:call op=\"googledriveadoDelete\" out=\"toout\" ignoreprefix=\"ggd\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("</rsb:script>");

            // Registered as PERMISSIONS.RSD.
            providerScripts.D("PERMISSIONS.RSD", x.ToString());

			// Photos has the same columns as Docs but sets no StaticMIMEType, so its GET block
			// runs with no fixed MIME type set by this script.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"Photos\" description=\"Query the photos contained in a user's Google Drive.\">");
			x.Append("    <attr name=\"Id\"           xs:type=\"string\"   readonly=\"true\"  key=\"true\"       other:queryable=\"false\" other:internalname=\"id\"                                                           desc=\"The ID of the file.\" />");
			x.Append("    <attr name=\"Name\"         xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"name\"          other:serverSideOperators=\"contains,=,!=\"      desc=\"The name of the file. This is not necessarily unique within a folder. Note that for immutable items such as the top level folders of Team Drives, My Drive root folder, and Application Data folder the name is constant.\" />");
			x.Append("    <attr name=\"TeamDriveId\"  xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\"                                                                                   desc=\"The Id of the teamDrive.\" />");
			x.Append("    <attr name=\"Description\"  xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"fullText\"      other:serverSideOperators=\"contains\"           desc=\"A short description of the file or folder.\" />");
			x.Append("    <attr name=\"Extension\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"fileExtension\"                                                desc=\"The extension of the file.\" />");
			x.Append("    <attr name=\"CreatedTime\"  xs:type=\"datetime\" readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"createdTime\"                                                  desc=\"The creation date of the file or folder.\" />");
			x.Append("    <attr name=\"ModifiedTime\" xs:type=\"datetime\" readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"modifiedTime\"  other:serverSideOperators=\"<=,<,=,!=,>,>=\"     desc=\"The last modified date of the file or folder.\" />");
			x.Append("    <attr name=\"Size\"         xs:type=\"long\"     readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"size\"                                                         desc=\"The size of the file in bytes.\" />");
			x.Append("    <attr name=\"OwnerName\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"The name of the resource's owner.\" />");
			x.Append("    <attr name=\"OwnerEmail\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"owners\"        other:serverSideOperators=\"in\"                 desc=\"The email of the resource's owner.\" />");
			x.Append("    <attr name=\"Starred\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"starred\"       other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource is starred.\" />");
			x.Append("    <attr name=\"Trashed\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"trashed\"       other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource has been moved to the trash.\" />");
			x.Append("    <attr name=\"Viewed\"       xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"false\" other:internalname=\"viewedByMe\"                                                   desc=\"This field sets whether or not the resource has been viewed by the current user.\" />");
			x.Append("    <attr name=\"ParentIds\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"parents\"       other:serverSideOperators=\"in\"                 desc=\"A comma-separated list of parent folder Ids.\" />");
			x.Append("    <attr name=\"ChildIds\"     xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"A semicolon-separated list of child resource Ids.\" />");
			x.Append("    <attr name=\"ChildLinks\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"A semicolon-separated list of child resource links.\" />");
			x.Append("    <input name=\"Query\"          description=\"This field accepts a valid Google Drive SDK query, which overrides conditionals in the WHERE clause.\" />");
			x.Append("  </rsb:info>");
			// The GET block follows the info element directly, with no StaticMIMEType set in
			// between.
			x.Append("    <rsb:script method=\"GET\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Get\" />");
			x.Append("    <rsb:call op=\"googledriveadoSelect\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("  </rsb:script>");

            // Registered as PHOTOS.RSD.
            providerScripts.D("PHOTOS.RSD", x.ToString());

			// Sheets mirrors Docs and differs only in its title, description and the spreadsheet
			// MIME type set below.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"Sheets\" description=\"Query the Google Sheets contained in a user's Google Drive.\">");
			x.Append("    <attr name=\"Id\"           xs:type=\"string\"   readonly=\"true\"  key=\"true\"       other:queryable=\"false\" other:internalname=\"id\"                                                           desc=\"The ID of the file.\" />");
			x.Append("    <attr name=\"Name\"         xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"name\"          other:serverSideOperators=\"contains,=,!=\"      desc=\"The name of the file. This is not necessarily unique within a folder. Note that for immutable items such as the top level folders of Team Drives, My Drive root folder, and Application Data folder the name is constant.\" />");
			x.Append("    <attr name=\"TeamDriveId\"  xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\"                                                                                   desc=\"The Id of the teamDrive.\" />");
			x.Append("    <attr name=\"Description\"  xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"fullText\"      other:serverSideOperators=\"contains\"           desc=\"A short description of the file or folder.\" />");
			x.Append("    <attr name=\"Extension\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"fileExtension\"                                                desc=\"The extension of the file.\" />");
			x.Append("    <attr name=\"CreatedTime\"  xs:type=\"datetime\" readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"createdTime\"                                                  desc=\"The creation date of the file or folder.\" />");
			x.Append("    <attr name=\"ModifiedTime\" xs:type=\"datetime\" readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"modifiedTime\"  other:serverSideOperators=\"<=,<,=,!=,>,>=\"     desc=\"The last modified date of the file or folder.\" />");
			x.Append("    <attr name=\"Size\"         xs:type=\"long\"     readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"size\"                                                         desc=\"The size of the file in bytes.\" />");
			x.Append("    <attr name=\"OwnerName\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"The name of the resource's owner.\" />");
			x.Append("    <attr name=\"OwnerEmail\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"owners\"        other:serverSideOperators=\"in\"                 desc=\"The email of the resource's owner.\" />");
			x.Append("    <attr name=\"Starred\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"starred\"       other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource is starred.\" />");
			x.Append("    <attr name=\"Trashed\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"trashed\"       other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource has been moved to the trash.\" />");
			x.Append("    <attr name=\"Viewed\"       xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"false\" other:internalname=\"viewedByMe\"                                                   desc=\"This field sets whether or not the resource has been viewed by the current user.\" />");
			x.Append("    <attr name=\"ParentIds\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"parents\"       other:serverSideOperators=\"in\"                 desc=\"A comma-separated list of parent folder Ids.\" />");
			x.Append("    <attr name=\"ChildIds\"     xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"A semicolon-separated list of child resource Ids.\" />");
			x.Append("    <attr name=\"ChildLinks\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"A semicolon-separated list of child resource links.\" />");
			x.Append("    <input name=\"Query\"          description=\"This field accepts a valid Google Drive SDK query, which overrides conditionals in the WHERE clause.\" />");
			x.Append("  </rsb:info>");
			// The spreadsheet MIME type set here is what separates Sheets from Docs and Folders,
			// whose GET blocks are otherwise identical.
			x.Append("    <rsb:set attr=\"StaticMIMEType\"    value=\"application/vnd.google-apps.spreadsheet\" />");
			x.Append("");
			x.Append("    <rsb:script method=\"GET\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Get\" />");
			x.Append("    <rsb:call op=\"googledriveadoSelect\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("</rsb:script>");

            // Registered as SHEETS.RSD.
            providerScripts.D("SHEETS.RSD", x.ToString());

			// Sys_Connect has an empty info element and declares no columns or inputs.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\">");
			x.Append("  </rsb:info>");
			// The call has no out attribute and no push, so this script returns no items from
			// googledriveadoTestConnection.
			x.Append("    <rsb:call op=\"googledriveadoTestConnection\"/>");
			x.Append("</rsb:script>");

            // Registered as SYS_CONNECT.RSD.
            providerScripts.D("SYS_CONNECT.RSD", x.ToString());

			// Sys_Indexes declares columns without other: attributes, and most of them without an
			// xs:type.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">");
			// Only IsUnique and IsPrimary carry an xs:type, boolean. The other attrs have no type
			// attribute.
			x.Append("    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />");
			x.Append("    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />");
			x.Append("    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />");
			x.Append("    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />");
			x.Append("    <attr name=\"TableName\"                    desc=\"The name of the table.\" />");
			x.Append("    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>");
			x.Append("    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />");
			x.Append("    <attr name=\"Type\"                         desc=\"The type of the column.\" />");
			x.Append("    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />");
			x.Append("    ");
			// TableName appears both as an attr and as an input, so the same name is used for the
			// filter and for the returned column.
			x.Append("    <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />");
			x.Append("  </rsb:info>");
			// Unlike the table scripts, this one runs rsb:push with op coreListIndexes directly
			// instead of an rsb:call wrapping a push.
			x.Append("  <rsb:push op=\"coreListIndexes\" />");
			x.Append("</rsb:script>");

            // Registered as SYS_INDEXES.RSD.
            providerScripts.D("SYS_INDEXES.RSD", x.ToString());

			// TeamDrives declares GET, POST and DELETE but no MERGE block, so it has no update
			// path.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			// The description mentions create, delete and query, matching the three method blocks
			// below.
			x.Append("  <rsb:info title=\"TeamDrives\" description=\"Create, delete, and query the available TeamDrives for a specific user.\">");
			x.Append("    <attr name=\"Id\"           xs:type=\"string\"   readonly=\"true\"  key=\"true\"       other:queryable=\"false\" other:internalname=\"id\"                                                          desc=\"The Id of the team drive.\" />");
			// Name is required="true" and queryable with contains, = and !=.
			x.Append("    <attr name=\"Name\"         xs:type=\"string\"   readonly=\"false\" required=\"true\"  other:queryable=\"true\"  other:internalname=\"name\"         other:serverSideOperators=\"contains,=,!=\"      desc=\"The name of the team drive.\" />");
			x.Append("    <attr name=\"Capabilities\" xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"capabilities\"                                                desc=\"This field describes the effective capabilities that the current user has for the team drive.\" />");
			// CreatedTime is queryable here with the six comparison operators. In the file-style
			// scripts, CreatedTime is not queryable.
			x.Append("    <attr name=\"CreatedTime\"  xs:type=\"datetime\" readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"createdTime\"  other:serverSideOperators=\"<=,<,=,!=,>,>=\"     desc=\"The creation date of the team drive.\" />");
			// DomainAdminAccess is a boolean input, not a column.
			x.Append("    <input name=\"DomainAdminAccess\" xs:type=\"boolean\"   description=\"If this field is set to true, then all Team Drives of the domain in which you are an administrator are returned.\"/>");
			x.Append("  </rsb:info>");
			x.Append("");
			x.Append("  <rsb:script method=\"GET\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Get\" />");
			x.Append("    <rsb:call op=\"googledriveadoSelect\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("  <rsb:script method=\"POST\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Post\" />");
			x.Append("    <rsb:call op=\"googledriveadoInsert\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			// DELETE calls googledriveadoDelete, just as the Files and Permissions scripts do.
			x.Append("  <rsb:script method=\"DELETE\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Delete\" />");
			x.Append("    <rsb:call op=\"googledriveadoDelete\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("</rsb:script>");

			// Registered as TEAMDRIVES.RSD.
			providerScripts.D("TEAMDRIVES.RSD", x.ToString());

			// Videos follows the Docs layout and sets the video MIME type below.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"Videos\" description=\"Query the Google Videos contained in a user's Google Drive.\">");
			x.Append("    <attr name=\"Id\"           xs:type=\"string\"   readonly=\"true\"  key=\"true\"       other:queryable=\"false\" other:internalname=\"id\"                                                           desc=\"The ID of the file.\" />");
			x.Append("    <attr name=\"Name\"         xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"name\"          other:serverSideOperators=\"contains,=,!=\"      desc=\"The name of the file. This is not necessarily unique within a folder. Note that for immutable items such as the top level folders of Team Drives, My Drive root folder, and Application Data folder the name is constant.\" />");
			x.Append("    <attr name=\"TeamDriveId\"  xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\"                                                                                   desc=\"The Id of the teamDrive.\" />");
			x.Append("    <attr name=\"Description\"  xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"fullText\"      other:serverSideOperators=\"contains\"           desc=\"A short description of the file or folder.\"/>");
			x.Append("    <attr name=\"Extension\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"fileExtension\"                                                desc=\"The extension of the file.\" />");
			x.Append("    <attr name=\"CreatedTime\"  xs:type=\"datetime\" readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"createdTime\"                                                  desc=\"The creation date of the file or folder.\" />");
			x.Append("    <attr name=\"ModifiedTime\" xs:type=\"datetime\" readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"modifiedTime\"  other:serverSideOperators=\"<=,<,=,!=,>,>=\"     desc=\"The last modified date of the file or folder.\" />");
			x.Append("    <attr name=\"Size\"         xs:type=\"long\"     readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"size\"                                                         desc=\"The size of the file in bytes.\" />");
			x.Append("    <attr name=\"OwnerName\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"The name of the resource's owner.\" />");
			x.Append("    <attr name=\"OwnerEmail\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"owners\"        other:serverSideOperators=\"in\"                 desc=\"The email of the resource's owner.\" />");
			x.Append("    <attr name=\"Starred\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"starred\"       other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource is starred.\" />");
			x.Append("    <attr name=\"Trashed\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"trashed\"       other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource has been moved to the trash.\" />");
			x.Append("    <attr name=\"Viewed\"       xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"false\" other:internalname=\"viewedByMe\"                                                   desc=\"This field sets whether or not the resource has been viewed by the current user.\" />");
			x.Append("    <attr name=\"ParentIds\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"parents\"       other:serverSideOperators=\"in\"                 desc=\"A comma-separated list of parent folder Ids.\" />");
			x.Append("    <attr name=\"ChildIds\"     xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"A semicolon-separated list of child resource Ids.\" />");
			x.Append("    <attr name=\"ChildLinks\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"                                                             desc=\"A semicolon-separated list of child resource links.\" />");
			x.Append("    <input name=\"Query\"          description=\"This field accepts a valid Google Drive SDK query, which overrides conditionals in the WHERE clause.\" />");
			x.Append("  </rsb:info>");
			// The video MIME type is set after info, following the same placement as Docs, Folders
			// and Sheets.
			x.Append("    <rsb:set attr=\"StaticMIMEType\"    value=\"application/vnd.google-apps.video\" />");
			x.Append("");
			x.Append("    <rsb:script method=\"GET\">");
			x.Append("    <rsb:set attr=\"action\" value=\"Get\" />");
			x.Append("    <rsb:call op=\"googledriveadoSelect\" out=\"toout\">");
			x.Append("      <rsb:push item=\"toout\"/>");
			x.Append("    </rsb:call>");
			x.Append("  </rsb:script>");
			x.Append("");
			x.Append("  </rsb:script>");

            // Registered as VIDEOS.RSD.
            providerScripts.D("VIDEOS.RSD", x.ToString());

			// From CreateFolder onward, most entries are registered with an .RSB suffix and
			// declare input and output elements instead of attr columns. SYS_EXTENSIONCOLUMNS at
			// the end is the exception and keeps .RSD.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			// &apos; is the XML entity for an apostrophe, so the description reads the user's
			// Google Drive once parsed.
			x.Append("  <rsb:info title=\"CreateFolder\" description=\"Creates a folder in the user&apos;s Google Drive.\">");
			x.Append("    <input  name=\"Name\"            desc=\"The title for the folder.\" />");
			x.Append("    <input  name=\"Description\"     desc=\"The description for the folder.\" />");
			x.Append("    <input  name=\"Starred\"         desc=\"This parameter sets whether or not the resource is starred.\" values=\"TRUE,FALSE\" default=\"FALSE\"/>");
			x.Append("    <input  name=\"ParentIds\"       desc=\"The comma-separated Ids of the parent folders for the new folder.\" />");
			x.Append("    <output name=\"Success\"         desc=\"This parameter sets whether the operation was successful or not.\" />");
			x.Append("    <output name=\"Id\"              desc=\"The ID of the new folder.\" />");
			x.Append("  </rsb:info>");
			x.Append("");
			// Setting Operation to CreateFolder before the call is what selects the action inside
			// googledriveadoStoredProcedures. Several other .RSB scripts call the same op with
			// different Operation values.
			x.Append("  <rsb:set attr=\"Operation\" value=\"CreateFolder\" />");
			// There is no method attribute and no rsb:script method block, so the set and call sit
			// directly under the root element.
			x.Append("  <rsb:call op=\"googledriveadoStoredProcedures\" out=\"toout\">");
			x.Append("    <rsb:push item=\"toout\"/>");
			x.Append("  </rsb:call>");
			x.Append("</rsb:script>");

			// Registered as CREATEFOLDER.RSB.
			providerScripts.D("CREATEFOLDER.RSB", x.ToString());

			// DownloadFile marks Id as required="true". LocalFile, Encoding, Overwrite and
			// FileFormat are optional.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"DownloadFile\" description=\"Downloads a file from the user&apos;s Google Drive.\">");
			x.Append("    <input  name=\"Id\"            desc=\"The Id of the resource to be downloaded.\" required=\"true\" />");
			x.Append("    <input  name=\"LocalFile\"     desc=\"The local file path including the file name for the location where the file will be saved on disk. Leave empty to keep the file in memory.\" />");
			x.Append("    <input  name=\"Encoding\"      desc=\"If the LocalFile input is left empty, the data will be output to FileData in the specified encoding.\" values=\"NONE, BASE64\" default=\"BASE64\" />");
			// Overwrite has the values true and false, with false as the default.
			x.Append("    <input  name=\"Overwrite\"     desc=\"What to do when downloaded file exists. Set true to overwrite.\"  values=\"true,false\"     default=\"false\"/>");
			// FileFormat lists its accepted conversion targets only in the description text.
			x.Append("    <input  name=\"FileFormat\"    desc=\"Used for converting the downloaded file to a different file type. Files may only be converted up to 10MB. Leave this blank to download the file in the same format it is stored in Google. The possible values are application/vnd.openxmlformats-officedocument.wordprocessingml.document, application/vnd.oasis.opendocument.text, application/rtf, text/html, text/plain, and application/pdf.\" />");
			x.Append("    ");
			x.Append("    <output name=\"FileData\"      desc=\"If the LocalFile input is empty, file data will be output in the format specified by the Encoding input.\" />");
			x.Append("    <output name=\"Success\"       desc=\"This value shows a boolean indication of whether the operation was successful or not.\" />");
			x.Append("  </rsb:info>");
			x.Append("	");
			// The Operation value here is downloadFile, starting with a lowercase letter, and is
			// passed as written to googledriveadoStoredProcedures.
			x.Append("  <rsb:set attr=\"Operation\" value=\"downloadFile\" />");
			x.Append("  <rsb:call op=\"googledriveadoStoredProcedures\" out=\"toout\">");
			x.Append("    <rsb:push item=\"toout\"/>");
			x.Append("  </rsb:call>");
			x.Append("	");
			x.Append("</rsb:script>");

			// Registered as DOWNLOADFILE.RSB.
			providerScripts.D("DOWNLOADFILE.RSB", x.ToString());

			// The title Download File Storage contains spaces, while the registered key below has
			// none.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"Download File Storage\" description=\"Downloads a file from the Google Storage.\">");
			// Bucket, ProjectId and Name are all required="true" here.
			x.Append("    <input  name=\"Bucket\"        desc=\"Name of the bucket from which to get the object.\"            required=\"true\" />");
			x.Append("    <input  name=\"ProjectId\"     desc=\"The ID of the project you want to use.\"                      required=\"true\" />");
			x.Append("    <input  name=\"Name\"          desc=\"The name of the resource to be downloaded.\"                  required=\"true\" />");
			x.Append("    <input  name=\"LocalFile\"     desc=\"The local file path including the file name for the location where the file will be saved on disk. Leave empty to keep the file in memory.\" />");
			x.Append("    <input  name=\"Encoding\"      desc=\"If the LocalFile input is left empty, the data will be output to FileData in the specified encoding.\" values=\"NONE, BASE64\" default=\"BASE64\" />");
			x.Append("    <input  name=\"Overwrite\"     desc=\"What to do when downloaded file exists. Set true to overwrite.\"  values=\"true,false\"     default=\"false\"/>");
			x.Append("    ");
			x.Append("    <output name=\"FileData\"      desc=\"If the LocalFile input is empty, file data will be output in the format specified by the Encoding input.\" />");
			x.Append("    <output name=\"Success\"       desc=\"This value shows a boolean indication of whether the operation was successful or not.\" />");
			x.Append("  </rsb:info>");
			x.Append("	    ");
			// DownloadFileStorage is the Operation value for this script. Unlike
			// UploadFileStorage, the call passes no ignoreprefix.
			x.Append("  <rsb:set attr=\"Operation\" value=\"DownloadFileStorage\" />");
			x.Append("  <rsb:call op=\"googledriveadoStoredProcedures\" out=\"toout\">");
			x.Append("    <rsb:push item=\"toout\" />");
			x.Append("  </rsb:call>");
			x.Append("	");
			x.Append("</rsb:script>");

			// Registered as DOWNLOADFILESTORAGE.RSB.
			providerScripts.D("DOWNLOADFILESTORAGE.RSB", x.ToString());

			// EmptyTrash takes no inputs and declares only a Success output.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"EmptyTrash\" description=\"Empties the user&apos;s trash.\">");
			x.Append("    <output name=\"Success\"         desc=\"This parameter sets whether the operation was successful or not.\" />");
			x.Append("  </rsb:info>");
			x.Append("	");
			x.Append("  <rsb:set attr=\"Operation\" value=\"EmptyTrash\" />");
			// ignoreprefix="ggd" is passed here, as it is for UploadFile and the Permissions
			// calls.
			x.Append("  <rsb:call op=\"googledriveadoStoredProcedures\" out=\"toout\" ignoreprefix=\"ggd\">");
			x.Append("    <rsb:push item=\"toout\"/>");
			x.Append("  </rsb:call>");
			x.Append("	");
			x.Append("</rsb:script>");

			// Registered as EMPTYTRASH.RSB.
			providerScripts.D("EMPTYTRASH.RSB", x.ToString());

			// The three scripts from here that use googledriveadoOAuth, plus the two token scripts
			// after them, all pass ignoreprefix="ggl".
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"GetAuthenticatedUserInfo\" description=\"Provides information about the authenticated user.\">");
			x.Append("	<output name=\"Emails\"             desc='Email list of the authenticated user.'/>");
			x.Append("    <output name=\"Name\"               desc='The name of the authenticated user.'/>");
			x.Append("	<output name=\"PhotoUrl\"           desc='The profile picture of the authenticated user.'/>");
			x.Append("   />");
			x.Append("  </rsb:info>");
			x.Append("	 ");
			// This script sets a lowercase operation attribute. GetOAuthAuthorizationURL and
			// RefreshOAuthAccessToken set Operation with a capital O.
			x.Append("<rsb:set attr=\"operation\" value=\"googleauthGetAuthenticatedUserInfo\" />");
			// googledriveadoOAuth is the op for this and the following token scripts, whereas file
			// operations go through googledriveadoStoredProcedures.
			x.Append("  <rsb:call op=\"googledriveadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">");
			x.Append("    <rsb:push item=\"toout\" />");
			x.Append("  </rsb:call>");
			x.Append("	");
			x.Append("</rsb:script>");

			// Registered as GETAUTHENTICATEDUSERINFO.RSB.
			providerScripts.D("GETAUTHENTICATEDUSERINFO.RSB", x.ToString());

			// GetOAuthAccessToken and RefreshOAuthAccessToken set the same operation value. Only
			// the grant_type they set first tells them apart.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"GetOAuthAccessToken\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">");
			// AuthMode is required, lists APP and WEB, and defaults to WEB.
			x.Append("    <input name=\"AuthMode\"       desc=\"The type of authentication mode to use.\" values=\"APP, WEB\" default=\"WEB\" required=\"true\"/>");
			x.Append("    <input name=\"Verifier\"       desc=\"The verifier code returned by Google after permission for the app to connect has been granted.  WEB AuthMode only.\" />");
			// The Scope default here lists four space-separated scopes, while the
			// authorization-URL script's default lists only the last two of them.
			x.Append("    <input name=\"Scope\"          desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://www.googleapis.com/auth/userinfo.email https://www.googleapis.com/auth/userinfo.profile https://www.googleapis.com/auth/drive https://www.googleapis.com/auth/devstorage.read_write\" required=\"true\"/>");
			x.Append("    <input name=\"CallbackURL\"    desc=\"This field determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console, including the HTTP or HTTPS schemes, capitalization, and trailing forward slash ('/').\" />");
			x.Append("    <input name=\"Prompt\"         desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\"  default=\"SELECT_ACCOUNT\" required=\"true\"/>");
			// This element uses a capitalized Values attribute, where the other inputs in this
			// class use lowercase values.
			x.Append("    <input name=\"AccessType\"     desc=\"This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to OFFLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" required=\"true\" />");
			x.Append("    <input name=\"State\"          desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Google authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />");
			x.Append("    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>");
			x.Append("    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>");
			x.Append("    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>");
			x.Append("  </rsb:info>");
			x.Append("");
			// grant_type CODE is set before the call, so the op receives it along with the
			// caller's inputs. RefreshOAuthAccessToken sets REFRESH instead.
			x.Append("  <rsb:set attr=\"grant_type\" value=\"CODE\" />");
			x.Append("  <rsb:set attr=\"operation\" value=\"googleauthGetOAuthAccessToken\" />");
			x.Append("  <rsb:call op=\"googledriveadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">");
			x.Append("    <rsb:push item=\"toout\" />");
			x.Append("  </rsb:call>");
			x.Append("</rsb:script>");

			// Registered as GETOAUTHACCESSTOKEN.RSB.
			providerScripts.D("GETOAUTHACCESSTOKEN.RSB", x.ToString());

			// GetOAuthAuthorizationURL produces a single URL output and takes no Verifier input.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Obtains the OAuth authorization URL used for authentication with various Google services.\">");
			// This Scope default has two entries and omits the two userinfo scopes present in
			// GetOAuthAccessToken's default.
			x.Append("    <input name=\"Scope\"          desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://www.googleapis.com/auth/drive https://www.googleapis.com/auth/devstorage.read_write\" required=\"true\"/>");
			x.Append("    <input name=\"CallbackURL\"    desc=\"This field determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console, including the HTTP or HTTPS schemes, case, and trailing forward slash ('/').\" />");
			x.Append("    <input name=\"Prompt\"         desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\"  default=\"SELECT_ACCOUNT\" required=\"true\"/>");
			x.Append("    <input name=\"AccessType\"     desc=\"This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to OFFLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" required=\"true\" />");
			x.Append("    <input name=\"State\"          desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Possible uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />");
			x.Append("    <output name=\"URL\"           desc='The URL to complete user authentication.'/>");
			x.Append("  </rsb:info>");
			x.Append("");
			// This script sets response_type to CODE, not grant_type, before calling the same op.
			x.Append("  <rsb:set attr=\"response_type\" value=\"CODE\" />");
			x.Append("  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAuthorizationURL\" />");
			x.Append("  <rsb:call op=\"googledriveadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">");
			x.Append("    <rsb:push item=\"toout\" />");
			x.Append("  </rsb:call>");
			x.Append("</rsb:script>");

			// Registered as GETOAUTHAUTHORIZATIONURL.RSB.
			providerScripts.D("GETOAUTHAUTHORIZATIONURL.RSB", x.ToString());

			// RefreshOAuthAccessToken reuses the access-token operation and changes only
			// grant_type, to REFRESH.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("    <rsb:info title=\"RefreshOAuthAccessToken\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">");
			x.Append("    <input name=\"OAuthRefreshToken\"  desc=\"The refresh token returned from the original authorization code exchange.\" required='true' />");
			x.Append("    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>");
			x.Append("    <output name=\"OAuthRefreshToken\" desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>");
			x.Append("    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>");
			x.Append("  </rsb:info>");
			x.Append("");
			// Setting grant_type to REFRESH here, rather than CODE, is the only step that makes
			// this script behave differently from GetOAuthAccessToken.
			x.Append("  <rsb:set attr=\"grant_type\" value=\"REFRESH\" />");
			x.Append("  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAccessToken\" />");
			x.Append("  <rsb:call op=\"googledriveadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">");
			x.Append("    <rsb:push item=\"toout\" />");
			x.Append("  </rsb:call>");
			x.Append("	");
			x.Append("</rsb:script>");

			// Registered as REFRESHOAUTHACCESSTOKEN.RSB.
			providerScripts.D("REFRESHOAUTHACCESSTOKEN.RSB", x.ToString());

			// RevokeToken takes one input and returns Success.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"RevokeToken\"       description=\"Revoke access given to an application.\">");
			// Per the description, the literal value thisToken stands for the current access token
			// instead of an explicit token string.
			x.Append("    <input name=\"TokenToRevoke\"       desc='The token to revoke. The token can be an access token or a refresh token. If the token is an access token and it has a corresponding refresh token, the refresh token will also be revoked. Set this to \"thisToken\" to revoke the current access token.' />");
			x.Append("		<output name=\"Success\"            desc='This value shows whether the operation was successful.'/>");
			x.Append("  </rsb:info>");
			x.Append("");
			// The operation value is googleauthRevokeToken, set with a lowercase attribute name
			// like GetAuthenticatedUserInfo.
			x.Append("  <rsb:set attr=\"operation\" value=\"googleauthRevokeToken\" />");
			x.Append("  <rsb:call op=\"googledriveadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">");
			x.Append("    <rsb:push item=\"toout\" />");
			x.Append("  </rsb:call>");
			x.Append("</rsb:script>");

			// Registered as REVOKETOKEN.RSB.
			providerScripts.D("REVOKETOKEN.RSB", x.ToString());

			// StopWatchingResources requires Id and ResourceId, and declares no outputs.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"StopWatchingResources\" description=\"Stops receiving notifications for a particular channel before it expires. If successful, this method returns an empty response.\">");
			// Id and ResourceId are the only inputs marked required="true" here. Address,
			// ChannelToken and the rest are optional.
			x.Append("    <input  name=\"Id\"           required=\"true\"         desc=\"A required property string that uniquely identifies this new notification channel within your project.\"/>");
			x.Append("    <input  name=\"ResourceId\"   required=\"true\"         desc=\"A required opaque ID that identifies the resource being watched on this channel.\"/>");
			x.Append("    <input  name=\"Address\"                              desc=\"An optional property string set to the URL that listens and responds to notifications for this notification channel. This is your Webhook callback URL, and it must use HTTPS.\"  />");
			x.Append("    <input  name=\"ChannelToken\"                         desc=\"An optional token property that specifies an arbitrary string value to use as a channel token.\" />");
			x.Append("    <input  name=\"Expiration\"                           desc=\"An optional property string set to a Unix timestamp (in ms) of the date and time when you want the Drive API to stop sending messages for this notification channel.\" />");
			x.Append("    <input  name=\"ResourceURI\"                          desc=\"An optional version-specific identifier for the watched resource.\" />");
			x.Append("    <input  name=\"Payload\"    xs:type=\"boolean\"         desc=\"An optional boolean value to indicate whether payload is wanted.\" values=\"true,false\" />");
			// AdditionalParameters has xs:type object, and its description shows a JSON example
			// with two keys.
			x.Append("	<input  name=\"AdditionalParameters\"                   desc='An optional json object used for specifying additional parameters that controll delivery channel behavior. Example : {\"key1\":\"value1\",\"key2\":\"value2\"}'  xs:type=\"object\" />   ");
			x.Append("");
			x.Append("  </rsb:info>");
			x.Append("	");
			// Operation StopWatchingResources is handled by googledriveadoStoredProcedures, and no
			// Entity attribute is set.
			x.Append("  <rsb:set attr=\"Operation\" value=\"StopWatchingResources\" />");
			x.Append("  <rsb:call op=\"googledriveadoStoredProcedures\" out=\"toout\">");
			x.Append("    <rsb:push item=\"toout\"/>");
			x.Append("  </rsb:call>");
			x.Append("	");
			x.Append("</rsb:script>");

			// Registered as STOPWATCHINGRESOURCES.RSB.
			providerScripts.D("STOPWATCHINGRESOURCES.RSB", x.ToString());

			// SubscribeToFileChanges and SubscribeToUserChanges share the Operation value
			// SubscribeToChanges and differ in the Entity they set.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"SubscribeToFileChanges\"          description=\"Sets up a notification channel to start watching for changes to a single File resource.\">");
			// FileId, Id and Address are required here, and SupportsAllDrives defaults to false.
			x.Append("    <input  name=\"FileId\"     required=\"true\"       desc=\"Required. The file id to subscribe changes to.\" />");
			x.Append("    <input  name=\"SupportsAllDrives\"                desc=\"Whether the requesting application supports both My Drives and shared drives.\" xs:type=\"boolean\" values=\"true,false\" default=\"false\" />");
			x.Append("    <input  name=\"Id\"         required=\"true\"       desc=\"A required property string that uniquely identifies this new notification channel within your project.\"  />");
			x.Append("    <input  name=\"Address\"    required=\"true\"       desc=\"A required property string set to the URL that listens and responds to notifications for this notification channel.\"/>");
			x.Append("    <input  name=\"ChannelToken\"                     desc=\"An optional token property that specifies an arbitrary string value to use as a channel token.\" />");
			x.Append("    <input  name=\"Expiration\"                       desc=\"An optional property string set to a Unix timestamp (in ms) of the date and time when you want the Drive API to stop sending messages for this notification channel.\" />");
			x.Append("    <input  name=\"ResourceId\"                       desc=\"An optional opaque ID that identifies the resource being watched on this channel.\" />");
			x.Append("    <input  name=\"ResourceURI\"                      desc=\"An optional version-specific identifier for the watched resource.\" />");
			x.Append("    <input  name=\"Payload\"    xs:type=\"boolean\"     desc=\"An optional boolean value to indicate whether payload is wanted.\" values=\"true,false\" />");
			x.Append("    <input  name=\"AdditionalParameters\"             desc='Optional. A json object used for specifying additional parameters that controll delivery channel behavior. Example : {\"key1\":\"value1\",\"key2\":\"value2\"}'  xs:type=\"object\" />");
			x.Append("    <output name=\"Kind\"             \t\t\t    desc=\"The id for the file which was uploaded or updated.\" />");
			x.Append("    <output name=\"Id\"                \t\t\t\tdesc=\"ID you specified for this channel.\" />");
			x.Append("    <output name=\"ResourceId\"       \t\t\t    desc=\"ID of the watched resource.\" />");
			x.Append("    <output name=\"ResourceUri\"     \t\t\t\t    desc=\"Version-specific ID of the watched resource.\" />");
			x.Append("    <output name=\"Token\"            \t\t\t    desc=\"Present only if one was provided.\" />");
			x.Append("    <output name=\"Expiration\"       \t\t\t    desc=\"Actual expiration time as Unix timestamp (in ms), if applicable.\" />");
			x.Append("  </rsb:info>");
			x.Append("	");
			// Both subscribe scripts send this same Operation value, so the handler can only tell
			// them apart by Entity.
			x.Append("  <rsb:set attr=\"Operation\" value=\"SubscribeToChanges\" />");
			// Entity Files points the subscription at one file. The user-changes script sets
			// Changes instead.
			x.Append("  <rsb:set attr=\"Entity\" value=\"Files\" />");
			x.Append("");
			x.Append("  <rsb:call op=\"googledriveadoStoredProcedures\" out=\"toout\">");
			x.Append("    <rsb:push item=\"toout\"/>");
			x.Append("  </rsb:call>");
			x.Append("	");
			x.Append("</rsb:script>");

			// Registered as SUBSCRIBETOFILECHANGES.RSB.
			providerScripts.D("SUBSCRIBETOFILECHANGES.RSB", x.ToString());

			// SubscribeToUserChanges has no FileId input, and Id and Address are its only required
			// inputs.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"SubscribeToUserChanges\"          description=\"Sets up a notification channel to start watching for all Changes resources.\">");
			x.Append("    <input  name=\"Id\"         required=\"true\"       desc=\"Requried. A property string that uniquely identifies this new notification channel within your project.\"  />");
			x.Append("    <input  name=\"Address\"    required=\"true\"       desc=\"Requried. A property string set to the URL that listens and responds to notifications for this notification channel.\"/>");
			x.Append("    <input  name=\"ChannelToken\"                     desc=\"A token property that specifies an arbitrary string value to use as a channel token.\" />");
			x.Append("    <input  name=\"Expiration\"                       desc=\"A property string set to a Unix timestamp (in ms) of the date and time when you want the Drive API to stop sending messages for this notification channel.\" />");
			x.Append("    <input  name=\"ResourceId\"                       desc=\"An opaque ID that identifies the resource being watched on this channel.\" />");
			x.Append("    <input  name=\"ResourceURI\"                      desc=\"A version-specific identifier for the watched resource.\" />");
			x.Append("    <input  name=\"Payload\"    xs:type=\"boolean\"     desc=\"An optional boolean value to indicate whether payload is wanted.\" values=\"true,false\" />");
			x.Append("	<input  name=\"AdditionalParameters\"             desc='Optional. A json object used for specifying additional parameters that controll delivery channel behavior. Example : {\"key1\":\"value1\",\"key2\":\"value2\"}'  xs:type=\"object\" />");
			x.Append("    <output name=\"Kind\"             \t\t\t    desc=\"The id for the file which was uploaded or updated.\" />");
			x.Append("    <output name=\"Id\"                \t\t\t\tdesc=\"ID you specified for this channel.\" />");
			x.Append("    <output name=\"ResourceId\"       \t\t\t    desc=\"ID of the watched resource.\" />");
			x.Append("    <output name=\"ResourceUri\"     \t\t\t\t    desc=\"Version-specific ID of the watched resource.\" />");
			x.Append("    <output name=\"Token\"            \t\t\t    desc=\"Present only if one was provided.\" />");
			x.Append("    <output name=\"Expiration\"       \t\t\t    desc=\"Actual expiration time as Unix timestamp (in ms), if applicable.\" />");
			x.Append("  </rsb:info>");
			x.Append("	");
			// The Operation value is the same as in SubscribeToFileChanges.
			x.Append("  <rsb:set attr=\"Operation\" value=\"SubscribeToChanges\" />");
			// Entity Changes is the only setting that distinguishes this script from the
			// file-level subscription.
			x.Append("  <rsb:set attr=\"Entity\" value=\"Changes\" />");
			x.Append("");
			x.Append("  <rsb:call op=\"googledriveadoStoredProcedures\" out=\"toout\" >");
			x.Append("    <rsb:push item=\"toout\"/>");
			x.Append("  </rsb:call>");
			x.Append("	");
			x.Append("</rsb:script>");

			// Registered as SUBSCRIBETOUSERCHANGES.RSB.
			providerScripts.D("SUBSCRIBETOUSERCHANGES.RSB", x.ToString());

			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"UploadFile\" description=\"Uploads a file to the user&apos;s Google Drive.\">");
			// Id is optional, and its description says to set it only when updating an existing
			// document.
			x.Append("    <input  name=\"Id\"              desc=\"The id for the file. Only needs to be set when updating an existing document.\" />");
			x.Append("    <input  name=\"Name\"            desc=\"The title for the file, including the extension.\" />");
			x.Append("    <input  name=\"Description\"     desc=\"The description for the file.\" />");
			x.Append("    <input  name=\"Starred\"         desc=\"This parameter sets whether or not the resource is starred.\" values=\"TRUE,FALSE\" default=\"FALSE\"/>");
			x.Append("    <input  name=\"Trashed\"         desc=\"This field sets whether or not the resource has been moved to the trash.\" default=\"FALSE\" />");
			x.Append("    <input  name=\"Viewed\"          desc=\"This field sets whether or not the resource has been viewed by the current user.\" default=\"FALSE\" />");
			x.Append("    <input  name=\"MIMEType\"        desc=\"This parameter explicitly sets the MIME type for the document.  If left empty, it will be determined automatically.\" />");
			x.Append("    <input  name=\"ParentIds\"       desc=\"The comma-separated Ids of the parent folders for the uploaded document.\" />");
			// LocalFile and FileData are alternative sources for the upload, and the description
			// requires LocalFile when FileData is absent.
			x.Append("    <input  name=\"LocalFile\"       desc=\"The local file path including the file name of the file to be uploaded. A value for this field is required when FileData is not specified.\" />");
			x.Append("    <input  name=\"FileData\"        desc=\"If the LocalFile input is empty, the file data will be output to a file in the format specified by the Encoding parameter.\" />");
			x.Append("    <input  name=\"Encoding\"        desc=\"The FileData input encoding type.\" values=\"NONE, BASE64\" default=\"BASE64\" />");
			x.Append("    ");
			x.Append("    <output name=\"Id\"              desc=\"The id for the file which was uploaded or updated.\" />");
			x.Append("    <output name=\"Success\"         desc=\"This parameter sets whether the operation was successful or not.\" />");
			x.Append("  </rsb:info>");
			x.Append("	");
			x.Append("  <rsb:set attr=\"Operation\" value=\"UploadFile\" />");
			// UploadFile passes ignoreprefix="ggd", while UploadFileStorage below passes ggl to
			// the same op.
			x.Append("  <rsb:call op=\"googledriveadoStoredProcedures\" out=\"toout\" ignoreprefix=\"ggd\">");
			x.Append("    <rsb:push item=\"toout\"/>");
			x.Append("  </rsb:call>");
			x.Append("	");
			x.Append("</rsb:script>");

			// Registered as UPLOADFILE.RSB.
			providerScripts.D("UPLOADFILE.RSB", x.ToString());

			// Upload File Storage requires Bucket and ProjectId. Name is optional unless FileData
			// is used, according to its description.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"Upload File Storage\" description=\"Uploads a file to the Google Storage.\">");
			x.Append("    <input  name=\"Bucket\"               desc=\"Name of the bucket in which to store the new object.\"      required=\"true\" />");
			x.Append("    <input  name=\"ProjectId\"            desc=\"API project identifier.\"          required=\"true\" />");
			// The description ties Name to the data source: with LocalFile it replaces the file's
			// name, and with FileData it is mandatory.
			x.Append("    <input  name=\"Name\"                 desc=\"The object's name that will be saved in Storage. If it is used with LocalFile, it will overwrite the name of the original file, if it is used with FileData then it is mandatory.\" />");
			// Acl offers six predefined values and defaults to PRIVATE.
			x.Append("    <input  name=\"Acl\"                  desc=\"Apply a predefined set of access controls to this object.\"      values=\"PRIVATE,PUBLIC_READ,PUBLIC_READ_WRITE,AUTHENTICATED_READ,BUCKET_OWNER_READ,BUCKET_OWNER_FULL_CONTROL\"  default=\"PRIVATE\"/>");
			x.Append("    <input  name=\"MIMEType\"             desc=\"This parameter explicitly sets the MIME type for the document. If left empty, it will be determined automatically.\" />");
			x.Append("    <input  name=\"ContentDisposition\"   desc=\"A request and response header that specifies presentational information about the data being transmitted.\" />");
			x.Append("    <input  name=\"LocalFile\"            desc=\"The local file path including the file name of the file to be uploaded. A value for this field is required when FileData is not specified.\" />");
			x.Append("    <input  name=\"FileData\"             desc=\"If the LocalFile input is empty, the file data will be output to a file in the format specified by the Encoding parameter.\" />");
			x.Append("    <input  name=\"Encoding\"             desc=\"The FileData input encoding type.\" values=\"NONE, BASE64\" default=\"BASE64\" />");
			x.Append("    <output name=\"Success\"              desc=\"This parameter sets whether the operation was successful or not.\" />");
			x.Append("    ");
			x.Append("  </rsb:info>");
			x.Append("	");
			x.Append("  <rsb:set attr=\"Operation\" value=\"UploadFileStorage\" />");
			// This is the only call to googledriveadoStoredProcedures that passes
			// ignoreprefix="ggl".
			x.Append("  <rsb:call op=\"googledriveadoStoredProcedures\" out=\"toout\" ignoreprefix=\"ggl\">");
			x.Append("    <rsb:push item=\"toout\" />");
			x.Append("  </rsb:call>");
			x.Append("	");
			x.Append("</rsb:script>");

			// Registered as UPLOADFILESTORAGE.RSB.
			providerScripts.D("UPLOADFILESTORAGE.RSB", x.ToString());

			// The three SYS_ .RSB scripts carry other:ishidden="true" and an empty description.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">");
			x.Append("    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>");
			x.Append("    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>");
			x.Append("  </rsb:info>");
			// coreInstallLicense is pushed directly with the two required inputs ProductKey and
			// FileLocation.
			x.Append("  <rsb:push op=\"coreInstallLicense\"/>");
			x.Append("</rsb:script>");

			// Registered as SYS_ACTIVATELICENSE.RSB.
			providerScripts.D("SYS_ACTIVATELICENSE.RSB", x.ToString());

			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">");
			// CacheType lists six values, All plus five specific cache kinds, and has no default.
			x.Append("    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />");
			x.Append("    <input name=\"Name\" desc=\"The table or procedure name.\"/>");
			x.Append("  </rsb:info>");
			// coreClearMetadataCache is pushed with CacheType and Name, both optional.
			x.Append("  <rsb:push op=\"coreClearMetadataCache\"/>");
			x.Append("</rsb:script>");

			// Registered as SYS_CLEARMETADATACACHE.RSB.
			providerScripts.D("SYS_CLEARMETADATACACHE.RSB", x.ToString());

			// SYS_INSTALLTRIALLICENSE pushes the same coreInstallLicense op as SYS_ACTIVATELICENSE
			// but requires Name, Email and FileLocation instead of ProductKey.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			x.Append("  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">");
			x.Append("    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>");
			x.Append("    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>");
			x.Append("    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>");
			x.Append("  </rsb:info>");
			// The shared op receives different inputs from the two license scripts. ProductKey is
			// present only in the activation script.
			x.Append("  <rsb:push op=\"coreInstallLicense\"/>");
			x.Append("</rsb:script>");

			// Registered as SYS_INSTALLTRIALLICENSE.RSB.
			providerScripts.D("SYS_INSTALLTRIALLICENSE.RSB", x.ToString());

			// sys_extensionColumns has a lowercase title and is marked other:isinternal instead of
			// ishidden.
			x = new System.Text.StringBuilder();
			x.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
			// This script has no call or push, and declares only metadata.
			x.Append("  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">");
			// NextPageToken is a string column limited by columnsize 255 and tagged
			// other:extension api_call.
			x.Append("    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />");
			x.Append("  </rsb:info>");
			x.Append("</rsb:script>");

			// This is the last registration. Once the constructor returns, no code in this class
			// adds further entries to providerScripts or catalogs.
			providerScripts.D("SYS_EXTENSIONCOLUMNS.RSD", x.ToString());
        }
        /// <summary>
        /// Returns the registered text for a script name, or null when nothing matches. An instance
        /// from an unknown provider always gets null because its map is the empty one from the
        /// constructor.
        /// </summary>
        public string GetScript(string name)
        {
            // Starts as null so that every path that does not find a match returns null.
            string result = null;

            // A null or empty name skips the lookup entirely and returns null, so ToUpperInvariant
            // is never called on null.
            if(!string.IsNullOrEmpty(name))
            {
                // The name is uppercased without regard to culture. For example, Files.rsd becomes
                // FILES.RSD, which is the form used when the script was registered.
                string key = name.ToUpperInvariant();
                // ContainsKey is checked before scripts.u is called, so u is reached only for a
                // key the map reports as present.
                if(scripts.ContainsKey(key))
                {
                    // The result is whatever scripts.u returns for the uppercased key.
                    result = scripts.u(key);
                }
            }

            // Null here means no script was found or the name was empty. Callers such as HasScript
            // rely on that.
            return result;
        }
        /// <summary>
        /// Reports whether GetScript finds text for the name. A null or empty name therefore yields
        /// false.
        /// </summary>
        public bool HasScript(string name)
        {
            // The test depends on GetScript returning null for every miss. A script registered
            // with null text would also count as absent.
            bool result = (GetScript(name)) != null;

            return result;
        }
        /// <summary>
        /// Collects the keys of this instance's scripts map into a new array. For an instance with
        /// the empty map, the result depends on what scripts.H() gives for that map.
        /// </summary>
        public string[] GetScriptNames()
        {
            // The cursor comes from the same scripts map that H() sizes the array from. Both must
            // describe the same entries for the array to be filled exactly.
            KeyCursor cursor = scripts.i();
            // The array length is fixed here from scripts.H(). The loop below writes one slot per
            // cursor step, so it must take no more steps than this length.
            string[] result = new string[scripts.H()];
            // count is both the number of names written so far and the next free index.
            int count = 0;

            // The loop runs for as long as cursor.Oc() returns true, and each pass writes exactly
            // one slot.
            while(cursor.Oc())
            {
                // The cast to string assumes each value from cursor.Oe() is a string. The
                // post-increment writes at count and then advances it.
                result[count++] = ((string) cursor.Oe());
            }

            // Slots past the final count, if any, remain null.
            return result;
        }
        /// <summary>
        /// Shortcut for ForProvider with the single provider name registered in the static
        /// constructor.
        /// </summary>
        public static ScriptCatalog GetDefault()
        {
            // GoogleDrive is uppercased inside ForProvider to GOOGLEDRIVE, which matches the key
            // used in the static constructor, so this catalog has the registered scripts.
            ScriptCatalog result = ForProvider("GoogleDrive");

            return result;
        }
        /// <summary>
        /// Always returns a new instance, even for an unknown provider. In that case the instance
        /// keeps its own empty map, and every GetScript call on it returns null.
        /// </summary>
        public static ScriptCatalog ForProvider(string provider)
        {
            // Uses ToUpper, the same call the static constructor used on the provider name, so
            // both sides build the key the same way. A null provider throws a
            // NullReferenceException here before anything else runs.
            string key = provider.ToUpper();
            // The instance is built before the lookup, so it already holds the constructor's empty
            // map if the provider is missing.
            ScriptCatalog catalog = new ScriptCatalog();
            // Only a provider name present in catalogs replaces the instance map. For example,
            // GoogleDrive becomes GOOGLEDRIVE and matches, while any other name leaves the empty
            // map in place.
            if (catalogs.ContainsKey(key))
            {
                // The instance's scripts field is set to what catalogs.u returns for the key,
                // replacing the empty map from the private constructor.
                catalog.scripts = catalogs.u(key);
            }

            // The caller receives an instance whose scripts field is either the provider's
            // registered map or the empty starting map.
            return catalog;
        }
	}
}
