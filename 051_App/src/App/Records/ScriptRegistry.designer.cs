using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace App.Records
{
    /// <summary>
    /// An internal object that contains table and stored procedure scripts.
    /// </summary>
    internal class ScriptRegistry
    {
        private static Dictionary<string, Dictionary<string, string>> providerScripts;
        private Dictionary<string, string> scripts;
        private ScriptRegistry()
        {
            scripts = new Dictionary<string, string>();
        }

        static ScriptRegistry()
        {
            providerScripts = new Dictionary<string, Dictionary<string, string>>();

            Dictionary<string, string> googlesheets = new Dictionary<string, string>();
            providerScripts.Add("GoogleSheets".ToUpper(), googlesheets);
            System.Text.StringBuilder SB = null;


            SB = new System.Text.StringBuilder();
            SB.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
            SB.Append("  <rsb:info title=\"Folders\" description=\"Query the folders contained in a user's Google Drive.\">");
            SB.Append("    <attr name=\"Id\"           xs:type=\"string\"   readonly=\"true\"  key=\"true\"       other:queryable=\"false\" other:internalname=\"id\"                                                          desc=\"The ID of the folder.\" />");
            SB.Append("    <attr name=\"Name\"         xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"name\"         other:serverSideOperators=\"contains,=,!=\"      desc=\"The name of the folder. This is not necessarily unique within a folder. Note that for immutable items such as the top level folders of Team Drives, My Drive root folder, and Application Data folder the name is constant.\" />");
            SB.Append("    <attr name=\"TeamDriveId\"  xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\"                                   other:fieldname=\"driveId\"			    		desc=\"The Id of the teamDrive.\" />");
            SB.Append("    <attr name=\"Description\"  xs:type=\"string\"   readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"fullText\"     other:serverSideOperators=\"contains\"			desc=\"A short description of the folder or folder.\" other:fieldname=\"description\"  />");
            SB.Append("    <attr name=\"CreatedTime\"  xs:type=\"datetime\" readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"createdTime\"                                                 desc=\"The creation date of the folder or folder.\" />");
            SB.Append("    <attr name=\"ModifiedTime\" xs:type=\"datetime\" readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"modifiedTime\" other:serverSideOperators=\"<=,<,=,!=,>,>=\"     desc=\"The last modified date of the folder or folder.\" />");
            SB.Append("    <attr name=\"Size\"         xs:type=\"long\"     readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"size\"                                                             desc=\"The size of the folder in bytes.\" />");
            SB.Append("    <attr name=\"OwnerName\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"             other:fieldname=\"owners\"                  		desc=\"The name of the resource's owner.\" />");
            SB.Append("    <attr name=\"OwnerEmail\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"owners\"       other:serverSideOperators=\"in\"                 desc=\"The email of the resource's owner.\" />");
            SB.Append("    <attr name=\"Starred\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"starred\"      other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource is starred.\" />");
            SB.Append("    <attr name=\"Trashed\"      xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"true\"  other:internalname=\"trashed\"      other:serverSideOperators=\"=,!=\"               desc=\"This field sets whether or not the resource has been moved to the trash.\" />");
            SB.Append("    <attr name=\"Viewed\"       xs:type=\"boolean\"  readonly=\"false\" required=\"false\" other:queryable=\"false\" other:internalname=\"viewedByMe\"                                                  desc=\"This field sets whether or not the resource has been viewed by the current user.\" />");
            SB.Append("    <attr name=\"ParentIds\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"true\"  other:internalname=\"parents\"      other:serverSideOperators=\"in\"                 desc=\"A comma-separated list of parent folder Ids.\" />");
            SB.Append("    <attr name=\"ChildIds\"     xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"             other:excludefilter=\"true\"                     desc=\"A semicolon-separated list of child resource Ids.\" />");
            SB.Append("    <attr name=\"ChildLinks\"   xs:type=\"string\"   readonly=\"true\"  required=\"false\" other:queryable=\"false\" other:internalname=\"\"             other:excludefilter=\"true\"                     desc=\"A semicolon-separated list of child resource links.\" />");
            SB.Append("    <input name=\"Query\"          description=\"This field accepts a valid Google Drive SDK query, which overrides conditionals in the WHERE clause.\" />");
            SB.Append("  </rsb:info>  ");
            SB.Append("  <rsb:script method=\"GET\">");
            SB.Append("    <rsb:set attr=\"action\" value=\"Get\" />");
            SB.Append("    <rsb:set attr=\"operation\" value=\"googledriveListFolders\" /> ");
            SB.Append("    <rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\">");
            SB.Append("    <rsb:push item=\"toout\"/>");
            SB.Append("    </rsb:call>");
            SB.Append("  </rsb:script>");
            SB.Append("</rsb:script>");
            googlesheets.Add("FOLDERS.RSD", SB.ToString());
            SB = new System.Text.StringBuilder();
            SB.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    ");
            SB.Append(" <rsb:info title=\"Sheets\" description=\"Returns a list of a user's sheets and their relevant information.\">    ");
            SB.Append("         <!-- Column definitions -->    ");
            SB.Append("         <attr   name=\"SpreadsheetId\"       xs:type=\"string\"    other:filterable=\"true\"   other:xpath=\"/json/spreadsheetId\"                                                                          desc=\"The assigned Id of the spreadsheet.\"                  />    ");
            SB.Append("         <attr   name=\"SpreadsheetName\"     xs:type=\"string\"    other:filterable=\"true\"   other:xpath=\"/json/properties/title\"                                                                       desc=\"The name of the spreadsheet.\"                         />    ");
            SB.Append("         <attr   name=\"SheetId\"             xs:type=\"string\"                                                                                                                                             desc=\"The assigned Id of the sheet.\"                        />    ");
            SB.Append("         <attr   name=\"SheetName\"           xs:type=\"string\"                              other:xpath=\"/json/sheets/properties/title\"                                                    desc=\"The name of the sheet.\"                               />    ");
            SB.Append("         <attr   name=\"SheetIndex\"          xs:type=\"integer\"                             other:xpath=\"/json/sheets/properties/index\"                                                    desc=\"The index of the sheet within the spreadsheet.\"       />    ");
            SB.Append("         <attr   name=\"SheetType\"           xs:type=\"string\"                                                                                                                                             desc=\"The type of sheet. Defaults to GRID.\"                 />    ");
            SB.Append("         <attr   name=\"Hidden\"              xs:type=\"boolean\"                                                                                                                                            desc=\"Specifies if the sheet is hidden in the UI or not.\"   />    ");
            SB.Append("         <attr   name=\"RowCount\"            xs:type=\"integer\"                             other:xpath=\"/json/sheets/properties/gridProperties/rowCount\"                                  desc=\"The number of rows in the grid.\"                      />    ");
            SB.Append("         <attr   name=\"ColumnCount\"         xs:type=\"integer\"                             other:xpath=\"/json/sheets/properties/gridProperties/columnCount\"                               desc=\"The number of columns in the grid.\"                   />    ");
            SB.Append("         <attr   name=\"FrozenRowCount\"      xs:type=\"integer\"                             other:xpath=\"/json/sheets/properties/gridProperties/frozenRowCount\"                            desc=\"The number of rows that are frozen in the grid.\"      />    ");
            SB.Append("         <attr   name=\"FrozenColumnCount\"   xs:type=\"integer\"                             other:xpath=\"/json/sheets/properties/gridProperties/frozenColumnCount\"                         desc=\"The number of columns that are frozen in the grid.\"   />    ");
            SB.Append("     </rsb:info>     ");
            SB.Append("     <rsb:script method=\"GET\">        ");
            SB.Append("         <rsb:call op=\"googlesheetsadoListSheets\" output=\"out\">            ");
            SB.Append("             <rsb:push item=\"out\" />        ");
            SB.Append("         </rsb:call>    ");
            SB.Append("     </rsb:script> ");
            SB.Append("</rsb:script>");
            googlesheets.Add("SHEETS.RSD", SB.ToString());
            SB = new System.Text.StringBuilder();
            SB.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    ");
            SB.Append(" <rsb:info title=\"Spreadsheets\" description=\"Returns a list of a user's spreadsheets and their relevant information.\">    ");
            SB.Append("         <!-- Column definitions -->    ");
            SB.Append("         <attr   name=\"Id\"                      xs:type=\"string\"     key=\"true\" other:fieldname=\"id\"  			desc=\"The assigned Id of the spreadsheet.\"                      />    ");
            SB.Append("         <attr   name=\"Name\"                    xs:type=\"string\"                other:fieldname=\"name\"  			desc=\"The name of the spreadsheet.\"                             />    ");
            SB.Append("         <attr   name=\"Description\"             xs:type=\"string\"                other:fieldname=\"description\"  	desc=\"A short description of the spreadsheet.\"                  />    ");
            SB.Append("         <attr   name=\"OwnerName\"               xs:type=\"string\"                other:fieldname=\"owners\"  		desc=\"The name of the resource's owner.\"                        />    ");
            SB.Append("        <attr   name=\"OwnerEmail\"              xs:type=\"string\"                other:fieldname=\"owners\"  		desc=\"The email of the resource's owner.\"                       />    ");
            SB.Append("        <attr   name=\"ModifiedTime\"            xs:type=\"datetime\"              other:fieldname=\"modifiedTime\"  	desc=\"The last updated date and time of this spreadsheet.\"      />    ");
            SB.Append("         <attr   name=\"CreatedTime\"             xs:type=\"datetime\"              other:fieldname=\"createdTime\"  	desc=\"The created date and time of this spreadsheet.\"           />    ");
            SB.Append("         <attr   name=\"Trashed\"                 xs:type=\"boolean\"               other:fieldname=\"trashed\"  		desc=\"Whether the spreadsheet has been trashed.\"                />    ");
            SB.Append("         <attr   name=\"Starred\"                 xs:type=\"boolean\"               other:fieldname=\"starred\"  		desc=\"Whether the user has starred the spreadsheet.\"            />    ");
            SB.Append("         <attr   name=\"Viewed\"                  xs:type=\"boolean\"               other:fieldname=\"viewedByMe\"		desc=\"Whether the user has viewed the spreadsheet.\"             />    ");
            SB.Append("         <attr   name=\"ParentIds\"               xs:type=\"string\"                other:fieldname=\"parents\"			desc=\"A comma-separated list of parent folder Ids.\"    />    ");
            SB.Append("     </rsb:info>     ");
            SB.Append("     <!-- Operation definitions -->    ");
            SB.Append("     <rsb:script method=\"GET\">        ");
            SB.Append("         <rsb:set attr=\"operation\" value=\"googledriveListSpreadsheets\" />        ");
            SB.Append("         <rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\">            ");
            SB.Append("             <rsb:push item=\"toout\" />        ");
            SB.Append("         </rsb:call>    ");
            SB.Append("     </rsb:script> ");
            SB.Append("</rsb:script>");
            googlesheets.Add("SPREADSHEETS.RSD", SB.ToString());
            
            // SYS_CONNECT
            googlesheets.Add("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                              + " <rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">    "
                                              + " </rsb:info>    "
                                              + " <rsb:call op=\"googlesheetsadoTestConnection\" out=\"toout\">        "
                                              + "     <rsb:push item=\"toout\" />    "
                                              + "</rsb:call> "
                                              + "</rsb:script>");
            
            // SYS_DATA
            googlesheets.Add("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                           + " <rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified Google spreadsheet. Normally you do not use this table directly. It is used when you access data from custom lists.\">    "
                                           + "     <input  name=\"*\"       desc=\"Input varies depending on the table.\"                     />    "
                                           + "     <input  name=\"Table\"   desc=\"The name of the table.\"                 required=\"true\"   />    "
                                           + " </rsb:info>    "
                                           + " <!-- Operation definitions -->    "
                                           + " <rsb:script method=\"GET\">        "
                                           + "     <rsb:push op=\"googlesheetsadoSelect\" />    "
                                           + " </rsb:script>    "
                                           + " <rsb:script method=\"MERGE\">        "
                                           + "     <rsb:call op=\"googlesheetsadoUpdate\" output=\"out\">            "
                                           + "         <rsb:push item=\"out\" />        "
                                           + "     </rsb:call>    "
                                           + " </rsb:script>    "
                                           + " <rsb:script method=\"POST\">        "
                                           + "     <rsb:call op=\"googlesheetsadoInsert\" output=\"out\">            "
                                           + "         <rsb:push item=\"out\" />        "
                                           + "     </rsb:call>    "
                                           + " </rsb:script>    "
                                           + " <rsb:script method=\"DELETE\">        "
                                           + "     <rsb:call op=\"googlesheetsadoDelete\" output=\"out\">            "
                                           + "         <rsb:push item=\"out\" />        "
                                           + "     </rsb:call>    "
                                           + " </rsb:script> "
                                           + "</rsb:script>");
            // SYS_INDEXES
            googlesheets.Add("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                "  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">" +
                                                "    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />" +
                                                "    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />" +
                                                "    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />" +
                                                "    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />" +
                                                "    <attr name=\"TableName\"                    desc=\"The name of the table.\" />" +
                                                "    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>" +
                                                "    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />" +
                                                "    <attr name=\"Type\"                         desc=\"The type of the column.\" />" +
                                                "    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />" +
                                                "    " +
                                                "    <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />" +
                                                "  </rsb:info>" +

                                                "  <rsb:push op=\"coreListIndexes\" />" +
                                                "</rsb:script>");

            // SYS_TABLECOLUMNS
            googlesheets.Add("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                                   + " <rsb:info title=\"sys_tablecolumns\" description=\"This is a system table that lists the metadata of the table columns.\">    "
                                                   + "     <attr   name=\"ColumnName\"       desc=\"The name of the column.\"                                       />    "
                                                   + "     <attr   name=\"IsKey\"            desc=\"Whether or not the column is a key.\"       xs:type=\"boolean\"   />    "
                                                   + "     <attr   name=\"SystemDataType\"   desc=\"The data type of the column.\"                                  />    "
                                                   + "     <attr   name=\"IsReadOnly\"       desc=\"Whether or not the column is read-only.\"   xs:type=\"boolean\"   />    "
                                                   + "     <attr   name=\"Description\"      desc=\"The description of the column.\"                                />    "
                                                   + "     <input  name=\"TableName\"        desc=\"The name of the table to describe.\"                            />    "
                                                   + " </rsb:info>    "
                                                   + " <rsb:call op=\"googlesheetsadoListColumns\" out=\"toout\">        "
                                                   + "     <rsb:push item=\"toout\" />    "
                                                   + " </rsb:call> "
                                                   + "</rsb:script>");

            // SYS_TABLES
            googlesheets.Add("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                             + " <rsb:info title=\"sys_tables\" description=\"Lists the name of all worksheets contained within all spreadsheets.\">    "
                                             + "     <attr   name=\"Id\"                                            />    "
                                             + "     <attr   name=\"SchemaName\"                                    />    "
                                             + "     <attr   name=\"CatalogName\"                                   />    "
                                             + "     <attr   name=\"TableType#\"                                          />    "
                                             + "     <attr   name=\"TableName\"     desc=\"The name of the table.\"   />    "
                                             + " </rsb:info>    "
                                             + " <rsb:call op=\"googlesheetsadoListTables\" out=\"toout\">        "
                                             + "     <rsb:push item=\"toout\" />    "
                                             + " </rsb:call> "
                                             + "</rsb:script>");

            // ADDSHEET
            googlesheets.Add("ADDSHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                           + " <rsb:info title=\"AddSheet\" description=\"Add a worksheet to an existing Google spreadsheet.\">    "
                                           + "     <input  name=\"SpreadsheetId\"       desc=\"The ID of the spreadsheet.\"                                                                                                  required=\"true\"   />    "
                                           + "     <input  name=\"SheetId\"             desc=\"The ID of the sheet. Must be non-negative. This field cannot be changed once set.\"                                                             />    "
                                           + "     <input  name=\"Title\"               desc=\"The name of the sheet.\"                                                                                                                        />    "
                                           + "     <input  name=\"Index\"               desc=\"The index of the sheet within the spreadsheet.\"                                                                                                />    "
                                           + "     <input  name=\"SheetType\"           desc=\"The type of sheet. Defaults to GRID. This field cannot be changed once set.\"         values=\"GRID,OBJECT\"   default=\"GRID\"                     />    "
                                           + "     <input  name=\"RowCount\"            desc=\"The number of rows in the grid.\"                                                                                                               />    "
                                           + "     <input  name=\"ColumnCount\"         desc=\"The number of columns in the grid.\"                                                                                                            />    "
                                           + "     <input  name=\"FrozenRowCount\"      desc=\"The number of rows that are frozen in the grid.\"                                                                                               />    "
                                           + "     <input  name=\"FrozenColumnCount\"   desc=\"The number of columns that are frozen in the grid.\"                                                                                            />    "
                                           + "     <input  name=\"HideGridlines\"       desc=\"True if the grid is not showing gridlines in the UI.\"                                 xs:type=\"boolean\"                                        />    "
                                           + "     <input  name=\"Hidden\"              desc=\"True if the sheet is hidden in the UI, false if it is visible.\"                       xs:type=\"boolean\"                                        />    "
                                           + "     <input  name=\"RightToLeft\"         desc=\"True if the sheet is an RTL sheet instead of an LTR sheet.\"                           xs:type=\"boolean\"                                        />    "
                                           + "     <output name=\"Success\"             desc=\"This value shows whether the operation was successful or not.\"                                                                                 />    "
                                           + " </rsb:info>    "
                                           + " <rsb:set attr=\"Operation\"         value=\"googleSheetAddSheet\" />    "
                                           + " <rsb:set attr=\"constraintType\"    value=\"insert\"/> "
                                           + "<rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\" ignoreprefix=\"ggl\">        "
                                           + "     <rsb:push item=\"toout\" />    "
                                           + " </rsb:call> "
                                           + "</rsb:script>");

            // COPYSHEET
            googlesheets.Add("COPYSHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                            + " <rsb:info title=\"CopySheet\" description=\"Copies a sheet from a spreadsheet to another spreadsheet.\">    "
                                            + "     <input  name=\"SpreadsheetId\"              desc=\"The ID of the spreadsheet containing the sheet to copy.\"                        required=\"true\"    />    "
                                            + "     <input  name=\"SheetId\"                    desc=\"The ID of the sheet to copy\"                                                    required=\"true\"    />    "
                                            + "     <input  name=\"DestinationSpreadsheetId\"   desc=\"The ID of the spreadsheet where it will be copied to.\"                          required=\"true\"    />    "
                                            + "     <input  name=\"SheetName\"                  desc=\"Optional parameter. The new name you want to set to the newly created sheet.\"   required=\"false\"   />    "
                                            + "     <output name=\"Success\"                    desc=\"This value shows whether the operation was successful or not.\"                                     />    "
                                            + "     <output name=\"SheetId\"                    desc=\"The Id of the newly created sheet\"                                                                 />    "
                                            + " </rsb:info>    "
                                            + " <rsb:set attr=\"Operation\"         value=\"googleSheetCopySheet\" />    "
                                            + " <rsb:set attr=\"constraintType\"    value=\"insert\"/> "
                                            + "<rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\" ignoreprefix=\"ggd\">        "
                                            + "     <rsb:push item=\"toout\" />    "
                                            + " </rsb:call> "
                                            + "</rsb:script>");
            // CREATESCHEMA
            googlesheets.Add("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"> "
                                               + "  <rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table or view.\"> "
                                               + "    <input   name=\"TableName\"    desc=\"The name of the table or view.\"                                                                                  required=\"True\"                             /> "
                                               + "    <input   name=\"FileStream\"   desc=\"An instance of an output stream where file data is written to. Only used if FileName is not set.\"                                      streamoutput=\"true\"   /> "
                                               + "    <input   name=\"FileName\"     desc=\"The full file path and name of the schema to generate. Ex : 'C:\\\\Users\\\\User\\\\Desktop\\\\SmartSheet\\\\sheet.rsd'\"   required=\"False\"                            /> "
                                               + "    <output  name=\"Result\"       desc=\"Returns Success or Failure.\"                                                                                                                                 /> "
                                               + "    <output  name=\"FileData\"     desc=\"File data that will be outputted encoded in Base64 if the FileName and FileStream inputs are not set.\"                                                       /> "
                                               + "  </rsb:info> "
                                               + "  <rsb:set attr=\"_input.getop\" value=\"googlesheetsadoSelect\" />"
                                               + "  <rsb:set attr=\"_input.mergeop\" value=\"googlesheetsadoUpdate\" />"
                                               + "  <rsb:set attr=\"_input.postop\" value=\"googlesheetsadoInsert\" />"
                                               + "  <rsb:set attr=\"_input.deleteop\" value=\"googlesheetsadoDelete\" />"
                                               + "  <rsb:call op=\"coreCreateSchema\"> "
                                               + "    <rsb:push /> "
                                               + "  </rsb:call> "
                                               + "</rsb:script>");
            
            // CREATESPREADSHEET
            googlesheets.Add("CREATESPREADSHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                                    + " <rsb:info title=\"CreateSpreadsheet\" description=\"Creates a spreadsheet in the user's Google Drive.\">    "
                                                    + "     <input  name=\"Title\"         desc=\"The title for the spreadsheet.\"                                                                                  />    "
                                                    + "     <input  name=\"Description\"   desc=\"The description for the spreadsheet.\"                                                                            />    "
                                                    + "     <input  name=\"Hidden\"        desc=\"This parameter sets whether or not the resource is hidden.\"               xs:type=\"boolean\"    default=\"FALSE\"   />    "
                                                    + "     <input  name=\"Restricted\"    desc=\"This parameter sets whether or not the resource is restricted.\"           xs:type=\"boolean\"    default=\"FALSE\"   />    "
                                                    + "     <input  name=\"Starred\"       desc=\"This parameter sets whether or not the resource is starred.\"              xs:type=\"boolean\"    default=\"FALSE\"   />    "
                                                    + "     <input  name=\"Parents\"       desc=\"The Ids of the parent folders for the created spreadsheet.\"                                                      />    "
                                                    + "     <output name=\"Success\"       desc=\"This parameter indicates whether the operation was successful or not.\"                                           />    "
                                                    + "     <output name=\"Id\"            desc=\"The Id of the new spreadsheet.\"                                                                                  />    "
                                                    + " </rsb:info>    "
                                                    + " <rsb:set attr=\"Operation\"         value=\"googledriveCreateSpreadsheet\" />    "
                                                    + " <rsb:set attr=\"constraintType\"    value=\"insert\"/> "
                                                    + "<rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\" ignoreprefix=\"ggd\">        "
                                                    + "     <rsb:push item=\"toout\" />    "
                                                    + " </rsb:call> "
                                                    + "</rsb:script>");
            
            // DELETESHEET
            googlesheets.Add("DELETESHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                              + " <rsb:info title=\"DeleteSheet\" description=\"Deletes a worksheet in an existing Google spreadsheet.\">    "
                                              + "     <input  name=\"SpreadsheetId\"   desc=\"The ID of the spreadsheet.\"                                      required=\"true\"   />    "
                                              + "     <input  name=\"SheetId\"         desc=\"The ID of the sheet.\"                                            required=\"true\"   />    "
                                              + "     <output name=\"Success\"         desc=\"This value shows whether the operation was successful or not.\"                     />    "
                                              + " </rsb:info>    "
                                              + " <rsb:set attr=\"Operation\" value=\"googleSheetDeleteSheet\" />    "
                                              + " <rsb:set attr=\"constraintType\"    value=\"delete\"/> "
                                              + "<rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\" ignoreprefix=\"ggl\">        "
                                              + "     <rsb:push item=\"toout\" />    "
                                              + " </rsb:call> "
                                              + "</rsb:script>");
            
            // DELETESPREADSHEET
            googlesheets.Add("DELETESPREADSHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                                    + " <rsb:info title=\"DeleteSpreadsheet\" description=\"Deletes a spreadsheet.\">    "
                                                    + "     <input  name=\"SpreadsheetId\"   desc=\"The ID of the spreadsheet.\"                                      required=\"true\"   />    "
                                                    + "     <output name=\"Success\"         desc=\"This value shows whether the operation was successful or not.\"                     />    "
                                                    + " </rsb:info>    "
                                                    + " <rsb:set attr=\"Operation\"         value=\"googledriveDeleteSpreadsheet\" />    "
                                                    + " <rsb:set attr=\"constraintType\"    value=\"delete\"/> "
                                                    + "<rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\" ignoreprefix=\"ggd\">        "
                                                    + "     <rsb:push item=\"toout\" />    "
                                                    + " </rsb:call> "
                                                    + "</rsb:script>");
            
            // DOWNLOADDOCUMENT
            googlesheets.Add("DOWNLOADDOCUMENT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                                   + " <rsb:info title=\"DownloadDocument\" description=\"Downloads a file from the user's Google Drive.\">    "
                                                   + "     <input   name=\"Id\"           desc=\"The Id of the resource to be downloaded.\"                                                                                                                                                                                                                                                        required=\"true\"   />    "
                                                   + "     <input   name=\"FileFormat\"   desc=\"The file format to be applied when saving the file, such as text/plain.\"                                                                      default=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet\"                                                                                          />    "
                                                   + "     <input   name=\"LocalFile\"    desc=\"The local file path including the file name for the location where the file will be saved on disk. Leave empty to keep the file in memory.\"                                                                                                                                                                        />    "
                                                   + "     <input   name=\"Encoding\"     desc=\"If the LocalFile input is left empty, the data will be output to FileData in the specified encoding.\"                                         default=\"BASE64\"                                                              values=\"NONE, BASE64\"                                                                  />    "
                                                   + "     <input   name=\"Overwrite\"    desc=\"What to do when downloaded file exists. Set true to overwrite.\"                                                                               default=\"false\"                                                                                                                xs:type=\"boolean\"                     />    "
                                                   + "     <input   name=\"FileStream\"   desc=\"An instance of an output stream where file data is written to. Only used if LocalFile is not set.\"                                                                                                                                                     streamoutput=\"true\"                                         />    "
                                                   + "     <output  name=\"Success\"      desc=\"This value shows a boolean indication of whether the operation was successful or not.\"                                                                                                                                                                                                                             />    "
                                                   + "     <output  name=\"FileData\"     desc=\"If the LocalFile and FileStream inputs are empty, file data will be output in the format specified by the Encoding input.\"                                                                                                                                                                                         />    "
                                                   + " </rsb:info>    "
                                                   + " <rsb:set attr=\"Operation\" value=\"googledriveDownloadFile\" />    "
                                                   + " <rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\" ignoreprefix=\"ggd\">        "
                                                   + "     <rsb:push item=\"toout\" />    "
                                                   + " </rsb:call> "
                                                   + "</rsb:script>");
            
            // FORMATRANGE
            googlesheets.Add("FORMATRANGE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                              + " <rsb:info title=\"FormatRange\" description=\"Format cells in a specific range\">    "
                                              + "     <input  name=\"SpreadsheetId\"     desc=\"The ID of the spreadsheet.\"                                                                    required=\"true\"   />    "
                                              + "     <input  name=\"SheetId\"           desc=\"The ID of the sheet. Must be non-negative.\"                                                    required=\"true\"   />    "
                                              + "     <input  name=\"Range\"             desc=\"The range of the cells to format. The format should be, for example A1:C3.\"                    required=\"true\"   />    "
                                              + "     <input  name=\"BackgroundColor\"   desc=\"Specify background color by providing RGB values for Red, Green, Blue. For example 255,0,0.\"                     />    "
                                              + "     <input  name=\"Bold\"              desc=\"Bold the text of the cells. Accepts true or false.\"                                                              />    "
                                              + "     <input  name=\"FontSize\"          desc=\"Set font size by providing an int value.\"                                                                        />    "
                                              + "     <input  name=\"FontFamily\"        desc=\"Set the font used by providing its name.\"                                                                        />    "
                                              + "     <output name=\"Success\"           desc=\"This value shows whether the operation was successful or not.\"                                                   />    "
                                              + " </rsb:info>    "
                                              + " <rsb:set attr=\"Operation\" value=\"googleSheetFormatRange\" />    "
                                              + " <rsb:set attr=\"constraintType\"    value=\"update\"/> "
                                              + "<rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\">        "
                                              + "     <rsb:push item=\"toout\" />    "
                                              + " </rsb:call> "
                                              + "</rsb:script>");

            // GETOAUTHACCESSTOKEN
            googlesheets.Add("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                        "  <rsb:info title=\"GetOAuthAccessToken\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">" +
                                                        "    <input name=\"AuthMode\"       desc=\"The type of authentication mode to use.\" values=\"APP, WEB\" default=\"WEB\" required=true/>" +
                                                        "    <input name=\"Verifier\"       desc=\"The verifier code returned by Google after permissions have been granted for the app to connect.  WEB AuthMode only.\" />" +
                                                        "    <input name=\"Scope\"          desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://www.googleapis.com/auth/drive https://www.googleapis.com/auth/spreadsheets\" required=true/>" +
                                                        "    <input name=\"CallbackURL\"    desc=\"Determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console (including the HTTP or HTTPS schemes, capitalization, and trailing '/').\" />" +
                                                        "    <input name=\"Prompt\"         desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\"  default=\"SELECT_ACCOUNT\" required=\"true\"/>" +
                                                        "    <input name=\"AccessType\"     desc=\"Indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to OFFLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" required=true />" +
                                                        "    <input name=\"State\"          desc=\"Indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />" +
                                                        "    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>" +
                                                        "    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>" +
                                                        "    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>      " +
                                                        "  </rsb:info>" +
                                                        "  <rsb:set attr=\"grant_type\" value=\"CODE\" />" +
                                                        "  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAccessToken\" />" +
                                                        "  <rsb:call op=\"googlesheetsadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">" +
                                                        "    <rsb:push item=\"toout\" />" +
                                                        "  </rsb:call>" +
                                                        "</rsb:script>");

            // GETOAUTHAUTHORIZATIONURL
            googlesheets.Add("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                             "  <rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Obtains the OAuth authorization URL for authentication with various Google services.\">" +
                                                             "    <input name=\"Scope\"          desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://www.googleapis.com/auth/drive https://www.googleapis.com/auth/spreadsheets\" required=true/>" +
                                                             "    <input name=\"CallbackURL\"    desc=\"Determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console (including the HTTP or HTTPS schemes, capitalization, and trailing '/').\" />" +
                                                             "    <input name=\"Prompt\"         desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\"  default=\"SELECT_ACCOUNT\" required=\"true\"/>" +
                                                             "    <input name=\"AccessType\"     desc=\"Indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to OFFLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" required=true />" +
                                                             "    <input name=\"State\"          desc=\"Indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Uses include redirecting the user to the correct resource in your site, nonces, and cross-site-request-forgery mitigations.\" />" +
                                                             "    <output name=\"URL\"           desc='The URL to complete user authentication.'/>      " +
                                                             "  </rsb:info>" +
                                                             "  <rsb:set attr=\"response_type\" value=\"CODE\" />" +
                                                             "  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAuthorizationURL\" />" +
                                                             "  <rsb:call op=\"googlesheetsadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">" +
                                                             "    <rsb:push item=\"toout\" />" +
                                                             "  </rsb:call>" +
                                                             "</rsb:script>");
            // REFRESHOAUTHACCESSTOKEN
            googlesheets.Add("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                                          + " <rsb:info title=\"Refresh OAuth Access Token\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">    "
                                                          + "     <input  name=\"OAuthRefreshToken\"   desc=\"The refresh token returned from the original authorization code exchange.\"                                                              required=\"true\"   />    "
                                                          + "     <output name=\"OAuthAccessToken\"    desc=\"The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.\"                     />    "
                                                          + "     <output name=\"ExpiresIn\"           desc=\"The remaining lifetime on the access token.\"                                                                                                              />    "
                                                          + " </rsb:info>    "
                                                          + " <rsb:set attr=\"grant_type\" value=\"REFRESH\" />    "
                                                          + " <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAccessToken\" />    "
                                                          + " <rsb:call op=\"googlesheetsadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">        "
                                                          + "     <rsb:push item=\"toout\" />    "
                                                          + " </rsb:call> "
                                                          + "</rsb:script>");
            
            // UPDATESHEET
            googlesheets.Add("UPDATESHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    "
                                              + " <rsb:info title=\"UpdateSheet\" description=\"Updates properties of the sheet for the specified SpreadsheetId and SheetId.\">    "
                                              + "     <input  name=\"SpreadsheetId\"       desc=\"The ID of the spreadsheet.\"                                                             required=\"true\"   />    "
                                              + "     <input  name=\"SheetId\"             desc=\"The ID of the sheet. Must be non-negative.\"                                             required=\"true\"   />    "
                                              + "     <input  name=\"Title\"               desc=\"The name of the sheet.\"                                                                                   />    "
                                              + "     <input  name=\"Index\"               desc=\"The index of the sheet within the spreadsheet.\"                                                           />    "
                                              + "     <input  name=\"RowCount\"            desc=\"The number of rows in the grid.\"                                                                          />    "
                                              + "     <input  name=\"ColumnCount\"         desc=\"The number of columns in the grid.\"                                                                       />    "
                                              + "     <input  name=\"FrozenRowCount\"      desc=\"The number of rows that are frozen in the grid.\"                                                          />    "
                                              + "     <input  name=\"FrozenColumnCount\"   desc=\"The number of columns that are frozen in the grid.\"                                                       />    "
                                              + "     <input  name=\"HideGridlines\"       desc=\"True if the grid is not showing gridlines in the UI.\"              xs:type=\"boolean\"                      />    "
                                              + "     <input  name=\"Hidden\"              desc=\"True if the sheet is hidden in the UI, false if it is visible.\"    xs:type=\"boolean\"                      />    "
                                              + "     <input  name=\"RightToLeft\"         desc=\"True if the sheet is an RTL sheet instead of an LTR sheet.\"        xs:type=\"boolean\"                      />    "
                                              + "     <output name=\"Success\"             desc=\"This value shows whether the operation was successful or not.\"                                            />    "
                                              + " </rsb:info>    "
                                              + " <rsb:set attr=\"Operation\"         value=\"googleSheetUpdateSheet\" />    "
                                              + " <rsb:set attr=\"constraintType\"    value=\"insert\"/> "
                                              + " <rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\">        "
                                              + "     <rsb:push item=\"toout\" />    "
                                              + " </rsb:call> "
                                              + "</rsb:script>");

            // UPLOADDOCUMENT
            googlesheets.Add("UPLOADDOCUMENT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                   "  <rsb:info title=\"UploadDocument\" description=\"Uploads a file to the user's Google Drive.\">" +
                                                   "    <input   name=\"Id\"            desc=\"The Id for the file. Only needs to be set when updating an existing document.\"" +
                                                   "                                    />" +
                                                   "    <input   name=\"Name\"          desc=\"The name for the file, including the extension.\"" +
                                                   "                                    />" +
                                                   "    <input   name=\"Description\"   desc=\"The description for the file.\"" +
                                                   "                                    />" +
                                                   "    <input   name=\"Starred\"       desc=\"This parameter sets whether or not the resource is starred.\"" +
                                                   "                                    xs:type=\"boolean\" default=\"FALSE\" />" +
                                                   "    <input   name=\"ParentIds\"     desc=\"The Ids of the parent folders for the uploaded document.\"" +
                                                   "                                    />" +
                                                   "    <input   name=\"MIMEType\"      desc=\"The MIME type of the file.\"" +
                                                   "                                    default=\"application/vnd.google-apps.spreadsheet\" />" +
                                                   "    <input   name=\"LocalFile\"     desc=\"The local file path including the file name of the file to be uploaded. A value for this field is required when FileData or Content are both not specified.\" " +
                                                   "                                    />" +
                                                   "    <input   name=\"FileData\"      desc=\"If the LocalFile input is empty, the file data will be used in the format specified by the Encoding parameter.\" " +
                                                   "                                    />" +
                                                   "    <input   name=\"Content\"       desc=\"If the LocalFile and FileData inputs are empty, Content will be used as an InputStream to read the file data.\"" +
                                                   "                                    streaminput=\"true\" />" +
                                                   "    <input   name=\"Encoding\"      desc=\"The FileData input encoding type.\"  " +
                                                   "                                    default=\"BASE64\" values=\"NONE, BASE64\" />" +
                                                   "    <output  name=\"Id\"            desc=\"The id of the file.\"" +
                                                   "                                    />" +
                                                   "    <output  name=\"Success\"       desc=\"This parameter sets whether the operation was successful or not.\" />" +
                                                   "  </rsb:info>" +
                                                   "  <rsb:set attr=\"Operation\" value=\"googledriveUploadFile\" /> " +
                                                   "  <rsb:check attr=\"_input.Id\"> " +
                                                   "    <rsb:set attr=\"Operation\" value=\"googledriveUpdateResource\" /> " +
                                                   "  </rsb:check> " +
                                                   "  <rsb:call op=\"googlesheetsadoExecuteOperation\" out=\"toout\">" +
                                                   "    <rsb:push item=\"toout\" />" +
                                                   "  </rsb:call>" +
                                                   "</rsb:script>");
            
            // SYS_ACTIVATELICENSE
            googlesheets.Add("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                        "  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">" +
                                                        "    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>" +
                                                        "    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
                                                        "  </rsb:info>" +
                                                        "  <rsb:push op=\"coreInstallLicense\"/>" +
                                                        "</rsb:script>");
            // SYS_CLEARMETADATACACHE
            googlesheets.Add("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                           "  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">" +
                                                           "    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />" +
                                                           "    <input name=\"Name\" desc=\"The table or procedure name.\"/>" +
                                                           "  </rsb:info>" +
                                                           "  <rsb:push op=\"coreClearMetadataCache\"/>" +
                                                           "</rsb:script>");

            // SYS_INSTALLTRIALLICENSE
            googlesheets.Add("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                            "  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">" +
                                                            "    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>" +
                                                            "    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>" +
                                                            "    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
                                                            "  </rsb:info>" +
                                                            "  <rsb:push op=\"coreInstallLicense\"/>" +
                                                            "</rsb:script>");

            // SYS_EXTENSIONCOLUMNS
            googlesheets.Add("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"> " +
                                                         "  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"> " +
                                                         "    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /> " +
                                                         "  </rsb:info>" +
                                                         "</rsb:script>");
        }

        public String FindScript(String sn)
        {
            String result = null;
            if (!string.IsNullOrEmpty(sn))
            {
                string key = sn.ToUpperInvariant();
                if (scripts.ContainsKey(key))
                {
                    result = scripts[key];
                }
            }
            return result;
        }

        public Boolean HasScript(String sn)
        {
            return FindScript(sn) != null;
        }

        public String [] ScriptNames()
        {
            Dictionary<string, string>.KeyCollection keys = scripts.Keys;
            String[] result = new String[scripts.Count];
            int index = 0;
            foreach(String name in keys) result[index++] = name;
            return result;
        }


        public static ScriptRegistry ForGoogleSheets()
        {
            return ForProvider("GoogleSheets");
        }


        public static ScriptRegistry ForProvider(string storedProcedureGroup)
        {
            string key = storedProcedureGroup.ToUpper();
            ScriptRegistry result = new ScriptRegistry();
            if (providerScripts.ContainsKey(key))
            {
                result.scripts =
                    providerScripts[key];
            }
            return result;
        }
    }
}
