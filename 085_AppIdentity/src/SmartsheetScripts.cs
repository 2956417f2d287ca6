/*
 * Builds a fixed set of XML script definitions from string literals and serves them by catalog
 * name and then by upper-cased file name, such as "ATTACHMENTS.RSD". The static constructor runs
 * first and fills the shared scriptsByCatalog with two catalog maps. ForCatalog, and
 * GetSmartsheetScripts, which passes "Smartsheet" to it, then build an instance whose scripts
 * field is taken from scriptsByCatalog.T for one catalog key. If the key is absent, the instance
 * keeps an empty map of its own. Callers read that instance through GetScript, HasScript and
 * ListScriptNames, and the private constructor forces every instance through the factories.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace App.Identity {
    /// <summary>
    /// Serves as a read-only view over one catalog. Only ForCatalog assigns scripts after
    /// construction, and none of the instance methods assign it again. Because the class is
    /// internal, only code in the same assembly can reach it. Every instance built for the same
    /// catalog name is filled from the same entry of the one static map.
    /// </summary>
    internal class SmartsheetScripts {
        /// <summary>
        /// Shared by every instance because it is static. It is keyed by the upper-case catalog
        /// name that ForCatalog tests with ContainsKey. In the code shown, W is called on it only
        /// from the static constructor, with the keys "SMARTSHEET" (from "Smartsheet".ToUpper())
        /// and "TOBEIMPLEMENTEDLATER". The field initializer runs before the static constructor
        /// body, which is why that body can call W on it straight away. A lookup has to arrive in
        /// the same upper-case form as these keys, or it will not match.
        /// </summary>
        private static ScriptMap<string, ScriptMap<string, string>> scriptsByCatalog = new ScriptMap<string, ScriptMap<string, string>>();
        /// <summary>
        /// The map this instance answers from. The initializer gives each new instance its own
        /// freshly constructed map. ForCatalog replaces it only when the catalog key is present.
        /// When the key is absent the fresh map stays, and GetScript then returns null for names it
        /// does not contain.
        /// </summary>
        private ScriptMap<string, string> scripts = new ScriptMap<string, string>();

        /// <summary>
        /// Returns the script text for a file name, or null when the name is null, empty or not a
        /// key of this instance's map. The name is upper-cased before the lookup, but the keys are
        /// compared as they were passed to W. So mixed-case input reaches upper-case keys, while a
        /// key written in lower case could never be matched from here.
        /// </summary>
        public String GetScript(string name) {
          // Starts as null so that the early exit and a missed lookup both return the same value,
          // the one HasScript tests for.
          String str = null;
          // Null and the empty string both return null before anything is called on name. Without
          // this guard, name.ToUpperInvariant() would throw NullReferenceException for null. A
          // name made only of spaces is not caught here and goes on to the lookup.
          if (string.IsNullOrEmpty(name)) { return str; }
          // Upper-cases with the invariant culture, so the result does not depend on the thread's
          // culture. Example: "attachments.rsd" becomes "ATTACHMENTS.RSD", the exact key the
          // static constructor uses. "Attachments" without the extension becomes "ATTACHMENTS",
          // which is not among the keys passed to W in this class, so that call returns null.
          string str1 = name.ToUpperInvariant();
          // T is called only after ContainsKey reports the key. When the key is not reported, str
          // stays null and is returned as is.
          if (scripts.ContainsKey(str1)) { str = scripts.T(str1); }
          // Returns either null or the text from T unchanged. Nothing here parses, checks or
          // copies the XML inside it.
          return str;
        }

        /// <summary>
        /// Answers through GetScript, so it applies the same upper-casing and the same null and
        /// empty handling. For a null or empty name it returns false instead of throwing.
        /// </summary>
        public bool HasScript(string name) {
          // Does the full lookup rather than a separate key test, so this method and GetScript
          // always agree on any given name.
          return GetScript(name) != null;
        }

        /// <summary>
        /// Returns a new array filled with the results of EJ() cast to string, in the order the
        /// enumerator produces them; nothing here sorts them. For an instance whose catalog was not
        /// found, the array is built from the empty map the field initializer created.
        /// </summary>
        public string[] ListScriptNames() {
          // A() is called before the array is sized, and nothing in this method touches the map
          // between the two calls.
          ScriptEnumerator enumerator = scripts.A();
          // The array length is fixed here by s(). The loop below writes one element for each true
          // result of Eg(), starting at index 0, so s() and the number of times Eg() returns true
          // need to agree. If Eg() returned true more often, names[i++] would throw
          // IndexOutOfRangeException. If it returned true less often, the last elements would stay
          // null.
          string[] names = new string[scripts.s()];
          // Index of the next free slot in names. It is advanced after each store, so when the
          // loop ends it equals the number of elements written.
          int i = 0;
          while (enumerator.Eg()) names[i++] = (string)enumerator.EJ();
          // Each call returns a freshly allocated array, so a caller that changes it does not
          // affect the map or later calls. Each element went through a (string) cast, which throws
          // InvalidCastException if EJ() yields a value that is not a string.
          return names;
        }

        /// <summary>
        /// Private and empty, so the only way to get an instance is through GetSmartsheetScripts or
        /// ForCatalog. Each instance still receives its own empty scripts map from the field
        /// initializer before a factory assigns a catalog map.
        /// </summary>
        private SmartsheetScripts() {}

        /// <summary>
        /// Shortcut for the first catalog the static constructor builds. It passes "Smartsheet",
        /// which ForCatalog upper-cases to "SMARTSHEET". That is the same key the static
        /// constructor produced with "Smartsheet".ToUpper(), so both sides of the match go through
        /// the same conversion.
        /// </summary>
        public static SmartsheetScripts GetSmartsheetScripts() {
          // Each call builds a new instance and nothing is cached, so two calls return different
          // objects filled from the same catalog entry.
          return ForCatalog("Smartsheet");
        }

        /// <summary>
        /// Builds an instance for the named catalog. An unknown name does not throw: the instance
        /// keeps the empty map from the field initializer, so GetScript returns null and HasScript
        /// returns false for names that map does not contain. A null argument throws
        /// NullReferenceException at str.ToUpper(), unlike GetScript, which returns null for null
        /// input.
        /// </summary>
        public static SmartsheetScripts ForCatalog(string str) {
          // ToUpper here uses the current culture, not the invariant culture used by GetScript. An
          // argument already written in upper case, such as "SMARTSHEET" or
          // "TOBEIMPLEMENTEDLATER", passes through unchanged. A mixed-case argument is converted
          // by the rules of the thread's culture before the comparison. Example: "smartsheet" and
          // "SmartSheet" both become "SMARTSHEET" and reach the first catalog.
          string str1 = str.ToUpper();
          // Created before the lookup so that both outcomes return an object. The private
          // constructor can be called here because this method belongs to the same class.
          SmartsheetScripts result = new SmartsheetScripts();
       
          // ForCatalog is a static member, so the runtime has already run the static constructor
          // before this test, and scriptsByCatalog has been given both catalogs. If that
          // constructor threw, every later use of the type throws TypeInitializationException and
          // never reaches this line.
          if (scriptsByCatalog.ContainsKey(str1)) {
            // Replaces the instance's own freshly created map with the result of T(str1). The map
            // from the field initializer is then no longer held by this instance.
            result.scripts = scriptsByCatalog.T(str1);
          }

          // Returns the instance whether or not the catalog was found. A caller that needs to tell
          // the two cases apart can call HasScript with a file name it expects, or inspect
          // ListScriptNames.
          return result;
        }
        /// <summary>
        /// Runs at most once per application domain, before the first use of the type, and fills
        /// both catalogs. Every script is assembled from string literals joined with +, so changing
        /// a script means editing this method and rebuilding; nothing here reads files. The single
        /// String.Format call in MERCHANT.RSD has no arguments and returns its text unchanged,
        /// because the text holds no braces. Any brace added to that literal would make
        /// String.Format throw FormatException, which would then fail the whole type
        /// initialization.
        /// </summary>
        static SmartsheetScripts() {
          // Receives 25 calls to W below, each pairing an upper-case file name with one XML
          // document. Names ending in .RSD describe tables. Each has an rsb:info block of attr
          // elements carrying xs:type, readonly, key, required and normalized flags. Most then set
          // elementmap to "/json/" and a relativexpath such as "data", "cells" or "rows", and most
          // have a GET block that calls smartsheetadoSelect and pushes "out". Names ending in .RSB
          // set operationName and call smartsheetadoExecuteOperation. SYS_CONNECT.RSD calls
          // smartsheetadoTestConnection instead.
          ScriptMap<string, string> smartsheet = new ScriptMap<string, string>();
          // Passes this map to scriptsByCatalog.W under "SMARTSHEET" before any script is passed
          // to it. This is the key GetSmartsheetScripts and ForCatalog("Smartsheet") look up. In
          // the scripts below, references values such as Users.ID, Sheets.ID, Columns.ID,
          // Groups.ID, Discussions.ID and Templates.ID name tables whose scripts here mark ID with
          // key="true". Renaming one of those tables or its ID attribute means updating these
          // strings by hand; nothing in this class checks them. MERCHANT.RSD sets neither
          // elementmap nor relativexpath, and the listing tables that page declare a Rows@Next
          // input.
          scriptsByCatalog.W("Smartsheet".ToUpper(), smartsheet);

          // ATTACHMENTS.RSD
          smartsheet.W("ATTACHMENTS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Attachments\" description=\"Query Smartsheet Attachments. Attachments can exist on a Comment (i.e., within a Discussion), on a Row, or on a Sheet.\">" +
					"			<attr name=\"ID\"									      			xs:type=\"long\"			readonly=\"true\"		key=\"true\"						                  normalized=\"true\"	desc=\"The unique identifier of the attachment.\"/>" +
					"		<attr name=\"Name\"									      			xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The name of the attachment.\"/>" +
					"		<attr name=\"Url\"									      			xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The temporary URL of the attachment (files only).\"/>" +
					"		<attr name=\"UrlExpiresInMillis\"				      			xs:type=\"long\"			readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The temporary URL time to live for the attachment (files only).\"/>" +
					"		<attr name=\"AttachmentType\"									      xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The attachment type (one of FILE, GOOGLE_DRIVE, LINK, BOX_COM, DROPBOX, EVERNOTE, or EGNYTE).\"/>" +
					"		<attr name=\"AttachmentSubType\"					      xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The attachment subtype, valid only for either GOOGLE_DRIVE attachments or EGNYTE attachments. Possible values for GOOGLE_DRIVE attachments: DOCUMENT, SPREADSHEET, PRESENTATION, PDF, DRAWING. Possible values for EGNYTE attachments: FOLDER.\"/>" +
					"		<attr name=\"CreatedAt\"									      xs:type=\"timestamp\"	readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The attachment subtype, valid only for either GOOGLE_DRIVE attachments or EGNYTE attachments. Possible values for GOOGLE_DRIVE attachments: DOCUMENT, SPREADSHEET, PRESENTATION, PDF, DRAWING. Possible values for EGNYTE attachments: FOLDER.\"/>" +
					"		<attr name=\"CreatedBy_ID\"											    xs:type=\"long\"			readonly=\"true\"		required=\"false\"  references=\"Users.ID\" normalized=\"true\"	desc=\"The Id of the user who created the attachment.\"   />" +
					"		<attr name=\"CreatedBy_Email\"							      xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The email address of the user.\"   />" +
					"		<attr name=\"CreatedBy_Name\"						      		xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The full name of the user. Read-only.\"   />" +
					"		<attr name=\"CreatedBy_FirstName\"				      		xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The first name of the user.\"   />" +
					"		<attr name=\"CreatedBy_LastName\"					      	xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The last name of the user.\"   />" +
					"		<attr name=\"CreatedBy_Admin\"						       		xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"Flag indicating whether the user is a system admin. A system admin can manage users and accounts.\"   />" +
					"		<attr name=\"CreatedBy_LicensedSheetCreator\"	xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"Flag indicating whether the user is a licensed user. A licensed user can create and own sheets.\"   />" +
					"		<attr name=\"CreatedBy_GroupAdmin\"				      	xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"Flag indicating whether the user is a group admin. A group admin can create and edit groups.\"  />" +
					"		<attr name=\"CreatedBy_ResourceViewer\"			    xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"Flag indicating whether the user is a resource viewer. A resource viewer can access resource views.\"   />" +
					"		<attr name=\"CreatedBy_Status\"						    	xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"User status, set to one of the following values: active, pending, declined.\"  />" +
					"		<attr name=\"MimeType\"							    			xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"Attachment MIME type. For example PNG.\"/>" +
					"		<attr name=\"ParentType\"							      		xs:type=\"string\"		readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The type of object the attachment belongs to. Possible values: SHEET, ROW, or COMMENT.\"/>" +
					"		<attr name=\"ParentId\"							      				xs:type=\"long\"			readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The Id of the parent.\"/>" +
					"		<attr name=\"SizeInKb\"		        	              xs:type=\"long\"			readonly=\"true\"		required=\"false\"						        normalized=\"true\"	desc=\"The size of the file, if the attachmentType is FILE.\"/>" +
					"		<attr name=\"RowID\"															xs:type=\"long\"      readonly=\"true\"     						                      normalized=\"true\"	desc=\"The Id of the row.\"/>" +
					"		<attr name=\"DiscussionID\"													xs:type=\"long\"  	  readonly=\"true\"     						                      normalized=\"true\"	desc=\"The Id of the discussion.\"/>" +
					"		<attr name=\"CommentID\"														xs:type=\"long\" 	    readonly=\"true\"     						                      normalized=\"true\"	desc=\"The Id of the comment.\"/>" +
					"		<attr name=\"SheetID\"														xs:type=\"long\" 	    readonly=\"true\"     						                      normalized=\"true\"	desc=\"The Id of the sheet.\"/>" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // CELLHISTORY.RSD
          smartsheet.W("CELLHISTORY.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"CellHistory\" description=\"Query the available CellHistory of a cell in Smartsheet.\">" + 
                    "		<attr name=\"Value\"			 	 		    xs:type=\"string\"      readonly=\"true\"    		key=\"true\"		normalized=\"true\"		desc=\"The value of the cell.\"/>" +
					"		<attr name=\"modifiedBy_Name\"		xs:type=\"string\"      readonly=\"true\"     						    normalized=\"true\"		desc=\"The name of the user who last modified the cell.\"/>" +
					"		<attr name=\"modifiedBy_Email\"		xs:type=\"string\"      readonly=\"true\"     						    normalized=\"true\"		desc=\"The email address of the user who last modified the cell.\"/>" +
					"		<attr name=\"SheetId\"				    xs:type=\"string\"      readonly=\"true\"     						    normalized=\"true\"		desc=\"The Id of the sheet.\"/>" +
					"		<attr name=\"RowId\"					      xs:type=\"string\"      readonly=\"true\"     						    normalized=\"true\"		desc=\"The Id of the row.\"/>" +
					"		<attr name=\"ColumnId\"					    xs:type=\"string\"      readonly=\"true\"     						    normalized=\"true\"		desc=\"The Id of the column.\"/>" +
					"			</rsb:info>" +
          "		<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
          "	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
          "	<rsb:script method=\"GET\">" +
          "		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
          "			<rsb:push item=\"out\"/>" +
          "		</rsb:call>" +
          "	</rsb:script>" +
          "	</rsb:script>");

          // CELLS.RSD
          smartsheet.W("CELLS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Cells\" description=\"Query Smartsheet Cells. A collection of Cells comprises each Row in a Sheet.\">" +
					"			<attr name=\"ColumnId\"							        xs:type=\"long\"		readonly=\"true\"		key=\"true\"						                       references=\"Columns.ID\" normalized=\"true\"	  desc=\"The Id of the column that the cell is located in.\" />" +
					"		<attr name=\"ColumnType\"								      xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"The type definition on the Column object.\"/>" +
					"		<attr name=\"Value\"								      		xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"The value of the cell. A string, a number, or a boolean value.\"/>" +
					"		<attr name=\"DisplayValue\"							      xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"Visual representation of cell contents as presented to the user in the UI.\"/>" +
					"		<attr name=\"Formula\"					              	xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"The formula for a cell, if set.\"/>" +
					"				<attr name=\"Hyperlink_Url\"								xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"A hyperlink to a URL, sheet, or report. When the hyperlink is a URL link, this property will contain the URL value.\"  />" +
					"		<attr name=\"Hyperlink_SheetID\"						xs:type=\"long\"		readonly=\"true\"		required=\"false\"	references=\"Sheets.ID\"	 normalized=\"true\"	  desc=\"If non-null, this hyperlink is a link to the sheet with this Id.\"   />" +
					"		<attr name=\"Hyperlink_ReportID\"						xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"If non-null, this hyperlink is a link to the report with this Id.\" />" +
					"				<attr name=\"LinkInFromCell_Status\"				xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"One of the following values: OK (the link is in a good state), BROKEN (the row or sheet linked to was deleted), or INACCESSIBLE (the sheet linked to cannot be viewed by this user). Several other values indicate unusual error conditions: NOT_SHARED, BLOCKED, CIRCULAR, INVALID, and DISABLED.\"  other:xpath=\"LinkInFromCell/Status\" />" +
					"		<attr name=\"LinkInFromCell_SheetID\"				xs:type=\"long\"		readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"Sheet Id of the sheet that the linked cell belongs to.\"   />" +
					"		<attr name=\"LinkInFromCell_RowID\"					xs:type=\"long\"		readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"Row Id of the linked cell.\"   />" +
					"		<attr name=\"LinkInFromCell_ColumnID\"			xs:type=\"long\"		readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"Column Id of the linked cell.\"   />" +
					"		<attr name=\"LinkInFromCell_SheetName\"			xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"Sheet Name of the linked cell.\"  />" +
					"		<attr name=\"LinksOutToCells\"							    xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"false\"	  desc=\"An array of CellLink objects. Zero or more outbound links from this cell to cells in other sheets whose values mirror the value of this cell.\"   />" +
					"		<attr name=\"Format\"							            	xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"The format descriptor.\"  />" +
					"		<attr name=\"ConditionalFormat\"						    xs:type=\"string\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"The format descriptor describing the conditional formatting of the cell.\"  />" +
					"		<attr name=\"Strict\"								            xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						                     normalized=\"true\"	  desc=\"Set to false to enable lenient parsing. Defaults to true. This attribute can be specified in a request, but will never be present in a response.\"  />" +
					"		<attr name=\"SheetID\"		 		                    xs:type=\"long\"     	readonly=\"true\"     						                                                      normalized=\"true\"	  desc=\"The sheet Id.\"/>" +
					"		<attr name=\"RowId\"		 		                    	xs:type=\"long\"     	readonly=\"true\"     						                                                      normalized=\"true\"	  desc=\"The row Id.\"/>" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"cells\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // COLUMNS.RSD
          smartsheet.W("COLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Columns\" description=\"Query Smartsheet Columns in a Sheet or Report.\">" +
					"			<attr name=\"ID\"							                xs:type=\"long\"		readonly=\"true\"		key=\"true\"						normalized=\"true\"	  desc=\"The column Id.\"/>" +
					"		<attr name=\"Index\"                            xs:type=\"long\"		readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"The column index.\"/>" +
					"		<attr name=\"Title\"						              	xs:type=\"string\"	readonly=\"false\"	required=\"true\"						  normalized=\"true\"	  desc=\"The column title.\"/>" +
					"		<attr name=\"Primary\"						              xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"Whether the column is the Primary Column.\"/>" +
					"		<attr name=\"Type\"							                xs:type=\"string\"	readonly=\"false\"	required=\"true\"						  normalized=\"true\"	  desc=\"The column type. One of the following values: Text_Number, Date, Datetime, Contact_List, Checkbox, Picklist, Duration, Predecessor, Abstract_datetime.\"/>" +
					"		<!-- <attr name=\"Options\"							            xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"false\"	desc=\"Array of the options available for the column\"  other:aggregate=\"/json/options\"/> -->" +
					"		<attr name=\"Hidden\"							              xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"Whether the column is hidden.\"  />" +
					"		<attr name=\"Symbol\"							              xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"The column symbol. Possible values for the checkbox column type: star, flag. Possible values for the picklist column type: harvey_balls, priority, ryg, priority_hml, decision_symbols, decision_shapes, vcr, rygb, rygg, weather, progress, arrows_3_way, arrows_4_way, arrows_5_way, directions_3_way, directions_4_way, ski, signal, star_rating, hearts, money, effort, pain.\"  />" +
					"		<attr name=\"SystemColumnType\"						  xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"The system column type. Possible values: auto_number, modified_date, modified_by, created_date, created_by.\"  />" +
					"		<attr name=\"AutoNumberFormat_Prefix\"			xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"The prefix for an autonumber system column. The prefix can include the following date tokens: yy, yyyy, mm, dd.\"   />" +
					"		<attr name=\"AutoNumberFormat_Suffix\"			xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"The suffix for an autonumber system column. The suffix can include the following date tokens: yy, yyyy, mm, dd.\"   />" +
					"		<attr name=\"AutoNumberFormat_Fill\"				  xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"The zero padding. Must be between 0 and 10 zero (0) characters.\"   />" +
					"		<attr name=\"AutoNumberFormat_StartingNumber\"	xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"The starting number for the zero padding.\"   />" +
					"		<!-- <attr name=\"Tags\"							                xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"false\"	desc=\"Set of tags to indicate special columns. Each element in the array will be set to one of the following values: calendar_start_date, calendar_end_date, gantt_start_date, gantt_end_date, gantt_percent_complete, gantt_display_label, gantt_predecessor, gantt_duration, gantt_assigned_resource\"  other:aggregate=\"/json/tags\" /> -->" +
					"		<attr name=\"Width\"							                xs:type=\"long\"		readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"The display width of the column in pixels.\"  />" +
					"		<attr name=\"Format\"							              xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"The format descriptor.\"  />" +
					"		<attr name=\"Filter_Type\"						            xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"The filter applied to the column. Possible values: list, custom.\" 	 />" +
					"		<attr name=\"Filter_ExcludeSelected\"			    	xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"If true, rows containing cells matching the Values or Criteria columns are excluded instead of included.\" 	 />" +
					"		<attr name=\"Values\"							              xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"false\"	desc=\"The values for a list filter.  An array of literal cell values that this filter will match against row cells in this column. The type of the objects in the array depend on the type of the cell values selected to be filtered on when the filter was created. These may be strings, numbers, booleans, or dates.\" 		other:aggregate=\"/json/filter/values\" />" +
					"		<attr name=\"Criteria\"							              xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"false\"	desc=\"The criteria of a custom filter. An array of Criteria objects specifying custom criteria against which to match cell values.\" 			other:aggregate=\"/json/filter/criteria\" />" +
					"		<attr name=\"Locked\"							              xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"Whether the column is locked. A value of true indicates that the column has been locked by the sheet owner or the admin.\" />" +
					"		<attr name=\"LockedForUser\"						        xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"Whether the column is locked for the requesting user.\" />" +
					"		<attr name=\"SheetID\"			    		 		          xs:type=\"long\"    	readonly=\"true\"     						      normalized=\"true\"	  desc=\"The sheet Id.\"/>" +
					"		<attr name=\"RowID\"			    		 		          	xs:type=\"long\"    	readonly=\"true\"     						      normalized=\"true\"	  desc=\"The row Id.\"/>" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // COMMENTS.RSD
          smartsheet.W("COMMENTS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Comments\" description=\"Query Smartsheet Comments in a Discussion.\">" +
					"			<attr name=\"ID\"							              xs:type=\"long\"		readonly=\"true\"		key=\"true\"						          normalized=\"true\"	  desc=\"The unique identifier of the comment.\"/>" +
					"		<attr name=\"Text\"							              xs:type=\"string\"	readonly=\"false\"	required=\"true\"						      normalized=\"true\"	  desc=\"The comment body.\"/>" +
					"		<attr name=\"CreatedBy_ID\"							      xs:type=\"long\"		readonly=\"true\"		required=\"false\"	references=\"Users.ID\"		    normalized=\"true\"	  desc=\"The user Id.\"   />" +
					"		<attr name=\"CreatedBy_Email\"					      xs:type=\"string\"	readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"The email address of the user.\"   />" +
					"		<attr name=\"CreatedBy_Name\"					      	xs:type=\"string\"	readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"The full name of the user who created the comment.\"  />" +
					"		<attr name=\"CreatedBy_FirstName\"				    xs:type=\"string\"	readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"The first name of the user who created the comment.\"   />" +
					"		<attr name=\"CreatedBy_LastName\"				      xs:type=\"string\"	readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"The last name of the user who created the comment.\"   />" +
					"		<attr name=\"CreatedBy_Admin\"					      xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"Whether the comment was created by a system admin. A system admin can manage users and account.\"   />" +
					"		<attr name=\"CreatedBy_LicensedSheetCreator\"	xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"Flag indicating whether the comment was created by a licensed user. A licensed user can create and own sheets.\"   />" +
					"		<attr name=\"CreatedBy_GroupAdmin\"				    xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"Flag indicating whether the comment was created by a group admin. A group admin can create and edit groups.\"  />" +
					"		<attr name=\"CreatedBy_ResourceViewer\"			  xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"Flag indicating whether the comment was created by a resource viewer. A resource viewer can access resource views.\"  />" +
					"		<attr name=\"CreatedBy_Status\"					      	xs:type=\"string\"	readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"Status of the user who created the comment. Possible values: active, pending, declined.\"   />" +
					"		<attr name=\"CreatedAt\"							            xs:type=\"datetime\"  readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"The time of creation.\"/>" +
					"		<attr name=\"ModifiedAt\"							            xs:type=\"datetime\"	readonly=\"true\"		required=\"false\"						      normalized=\"true\"	  desc=\"The time of the last modification.\"/>" +
					"		<attr name=\"Attachments\"							          xs:type=\"string\"	readonly=\"true\"		required=\"false\"						      normalized=\"false\"  desc=\"Array of attachment objects.\"  other:aggregate=\"/json/attachments\"/>" +
					"		<attr name=\"DiscussionID\"							          xs:type=\"long\"		readonly=\"true\"		required=\"false\"	references=\"Discussions.ID\"	normalized=\"true\"	  desc=\"The Id of the discussion.\"  />" +
					"		<attr name=\"SheetID\"							              xs:type=\"long\"		readonly=\"true\"		required=\"false\"	references=\"Sheets.ID\"	  normalized=\"true\"	  desc=\"The Id of the sheet.\"  />" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // CONTACTS.RSD
          smartsheet.W("CONTACTS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Contacts\" description=\"Query Smartsheet Contacts. A Contact is the personal contact of a user in Smartsheet.\">" +
					"			<attr name=\"ID\"			                xs:type=\"string\"		readonly=\"true\"		key=\"true\"						        normalized=\"true\"	desc=\"The unique identifier of the contact.\"/>" +
					"		<attr name=\"Name\"			                xs:type=\"string\"		readonly=\"true\"		required=\"false\"					  normalized=\"true\"	desc=\"The full name of the contact.\"/>" +
					"		<attr name=\"Email\"			                xs:type=\"string\"		readonly=\"true\"		required=\"false\"					  normalized=\"true\"	desc=\"The email address of the contac.\"/>" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // DISCUSSIONS.RSD
          smartsheet.W("DISCUSSIONS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Discussions\" " +
		            "		description=\"Query Smartsheet Discussions. A Discussion is a collection of one or more Comments. A Discussion can exist on a Row or a Sheet.\">" +
					"			<attr name=\"ID\"	                          	xs:type=\"long\"		readonly=\"true\"		key=\"true\"					      		normalized=\"true\"	  desc=\"The Id of the discussion.\"/>" +
					"		<attr name=\"Title\"	                          	xs:type=\"string\"	readonly=\"false\"	required=\"true\"						  normalized=\"true\"	  desc=\"The title of the comment.\"/>" +
					"		<attr name=\"Comments\"	                        xs:type=\"string\"	readonly=\"false\"	required=\"true\"						  normalized=\"false\"	desc=\"An array of comment objects.\" other:aggregate=\"/json/comments\"/>" +
					"		<attr name=\"ParentID\"	                        xs:type=\"long\"		readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The Id of the directly associated row or sheet.\" />" +
					"		<attr name=\"ParentType\"	                      xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The type of the directly associated row or sheet. Possible values: SHEET or ROW.\" />" +
					"		<attr name=\"LastCommentedAt\"	                xs:type=\"datetime\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The time of the most recent comment.\" />" +
					"		<attr name=\"LastCommentedUser_ID\"	            xs:type=\"long\"		readonly=\"true\"		required=\"false\"	references=\"Users.ID\"	normalized=\"true\"	  desc=\"The Id of the user who last commented.\"   />" +
					"		<attr name=\"LastCommentedUser_Email\"			    xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The email address of the user who last commented.\"   />" +
					"		<attr name=\"LastCommentedUser_Name\"			      xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The full name of the user who last commented.\"   />" +
					"		<attr name=\"LastCommentedUser_FirstName\"		  xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The first name of the user who last commented.\"   />" +
					"		<attr name=\"LastCommentedUser_LastName\"		    xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The last name of the user who last commented.\"   />" +
					"		<attr name=\"LastCommentedUser_Admin\"			    xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"Flag indicating whether the user who last commented is a system admin. A system admin can manage users and accounts.\"   />" +
					"		<attr name=\"LastCommentedUser_LicensedSheetCreator\"	xs:type=\"boolean\"	readonly=\"true\"	required=\"false\"						  normalized=\"true\"	  desc=\"Flag indicating whether the user who last commented is a licensed user. A licensed user can create and own sheets.\"   />" +
					"		<attr name=\"LastCommentedUser_GroupAdmin\"		  xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"Flag indicating whether the user who last commented is a group admin. A group admin can create and edit groups.\"   />" +
					"		<attr name=\"LastCommentedUser_ResourceViewer\"	  xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"Flag indicating whether the user who last commented is a resource viewer. A resource viewer can access resource views.\"   />" +
					"		<attr name=\"LastCommentedUser_Status\"			    xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"User status, set to one of the following values: active, pending, declined.\"   />" +
					"		<attr name=\"CreatedBy_ID\"			                xs:type=\"long\"		readonly=\"true\"		required=\"false\"	references=\"Users.ID\"	normalized=\"true\"	  desc=\"The Id of the user who created the discussion.\"   />" +
					"		<attr name=\"CreatedBy_Email\"			            xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The email address of the user who created the discussion.\"  />" +
					"		<attr name=\"CreatedBy_Name\"			              xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The full name of the user who created the discussion.\"   />" +
					"		<attr name=\"CreatedBy_FirstName\"			        xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The first name of the user who created the discussion.\"   />" +
					"		<attr name=\"CreatedBy_LastName\"			          xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The last name of the user who created the discussion.\"   />" +
					"		<attr name=\"CreatedBy_Admin\"			            xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"Whether the discussion was created by a system admin.\"   />" +
					"		<attr name=\"CreatedBy_LicensedSheetCreator\"	  xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"Whether the discussion was created by a licensed user.\"   />" +
					"		<attr name=\"CreatedBy_GroupAdmin\"			        xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"Whether the discussion was created by a group admin.\"   />" +
					"		<attr name=\"CreatedBy_ResourceViewer\"			    xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"Whether the discussion was created by a resource viewer.\"   />" +
					"		<attr name=\"CreatedBy_Status\"			            xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The status of the user who created the discussion. Possible values: active, pending, declined.\"   />" +
					"		<attr name=\"AccessLevel\"			                xs:type=\"string\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"The permissions the user has to access the discussion.\"  />" +
					"		<attr name=\"ReadOnly\"			                  	xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						  normalized=\"true\"	  desc=\"Whether the user can modify the discussion.\"  />" +
					"		<attr name=\"SheetId\"		 		                  xs:type=\"long\"     	readonly=\"true\"     						  normalized=\"true\"	  desc=\"The sheet Id.\"/>" +
					"		<attr name=\"RowId\"		 		                    xs:type=\"long\" 	    readonly=\"true\"     						  normalized=\"true\"	  desc=\"The row Id.\"/>" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // FAVORITES.RSD
          smartsheet.W("FAVORITES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Favorites\" " +
		            "		description=\"Query Smartsheet Favorites.\">" +
					"			<attr name=\"Type\"			                xs:type=\"string\"	readonly=\"false\"	required=\"true\"						normalized=\"true\"	desc=\"The type of the favorite. Possible values: workspace, folder, sheet, report, template.\"/>" +
					"		<attr name=\"ObjectID\"		                  xs:type=\"long\"		readonly=\"false\"	required=\"true\"						normalized=\"true\"	desc=\"The unique identifier of the item marked as a favorite. If the favorite type is template, only a private sheet-type template Id is allowed.\"/>" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"				</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // FOLDERS.RSD
          smartsheet.W("FOLDERS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Folders\" " +
		            "		description=\"Query Smartsheet Folders in the Sheets folder for the user, in another Folder, or in a Workspace.\">" +
					"			<attr name=\"ID\"						            xs:type=\"long\"		readonly=\"true\"		key=\"true\"					            normalized=\"true\"	  desc=\"The unique identifier of the folder.\"/>" +
					"		<attr name=\"Name\"						            xs:type=\"string\"	readonly=\"false\"	required=\"true\"						normalized=\"true\"	  desc=\"The folder name.\"/>" +
					"		<attr name=\"Favorite\"					            xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"Whether the user has marked the Folder as a Favorite in their Home tab.\"/>" +
					"		<attr name=\"Permalink\"				            xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"true\"	  desc=\"URL that represents a direct link to the Folder in Smartsheet.\"/>" +
					"		<attr name=\"Sheets\"					              xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"false\"	desc=\"Array of sheet objects.\" 		other:aggregate=\"/json/sheets\"/>" +
					"			<attr name=\"Reports\"					            xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"false\"	desc=\"Array of report objects.\" 		other:aggregate=\"/json/reports\"/>" +
					"		<attr name=\"Templates\"				            xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"false\"	desc=\"Array of template objects.\" 	other:aggregate=\"/json/templates\"/>" +
					"		<attr name=\"WorkspaceID\"				          xs:type=\"string\"	readonly=\"true\"		required=\"false\"					normalized=\"false\"	desc=\"The Id of the workspace.\" />" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // GROUPS.RSD
          smartsheet.W("GROUPS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Groups\" " +
		            "		description=\"Query Smartsheet Groups. A Group is a collection of Group Members.\">" +
					"			<attr name=\"ID\"						                xs:type=\"long\"		readonly=\"true\"		key=\"true\"						          normalized=\"true\"	  desc=\"The unique identifier of the group.\"/>" +
					"		<attr name=\"Name\"						                xs:type=\"string\"	readonly=\"false\"	required=\"true\"					        normalized=\"true\"	  desc=\"The name of the group.\"/>" +
					"		<attr name=\"Description\"				              xs:type=\"string\"	readonly=\"true\"		required=\"false\"					      normalized=\"true\"	  desc=\"The description of the group.\"/>" +
					"		<attr name=\"Owner\"						                xs:type=\"string\"	readonly=\"true\"		required=\"false\"					      normalized=\"true\"	  desc=\"The email address of the group.\"/>" +
					"		<attr name=\"OwnerID\"						              xs:type=\"long\"		readonly=\"true\"		required=\"false\" 	references=\"Users.ID\"	normalized=\"true\"	  desc=\"The user Id of the owner of the group.\" />" +
					"		<attr name=\"Members\"					                xs:type=\"string\"	readonly=\"true\"		required=\"false\"					      normalized=\"false\"	desc=\"Array of GroupMember objects.\" 	other:aggregate=\"/json/members\"/>" +
					"		<attr name=\"CreatedAt\"					              xs:type=\"datetime\"	readonly=\"true\"		required=\"false\"					      normalized=\"true\"	  desc=\"Time of creation.\"/>" +
					"		<attr name=\"ModifiedAt\"				              	xs:type=\"datetime\"	readonly=\"true\"		required=\"false\"					      normalized=\"true\"	  desc=\"Time of the last modification.\"/>" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // HOME.RSD
          smartsheet.W("HOME.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Home\" " +
		            "		description=\"Query objects on the Home tab in Smartsheet. The Home tab shows all objects a User has access to.\">" +
					"			<attr name=\"Sheets\"						xs:type=\"string\" readonly=\"true\" required=\"false\" normalized=\"false\"		desc=\"Array of sheet objects.\" other:aggregate=\"/json/sheets\"/>" +
					"		<attr name=\"Folders\"						xs:type=\"string\" readonly=\"true\" required=\"false\" normalized=\"false\"		desc=\"Array of folder objects.\" other:aggregate=\"/json/folders\"/>" +
					"		<attr name=\"Reports\"						xs:type=\"string\" readonly=\"true\" required=\"false\" normalized=\"false\"		desc=\"Array of report objects.\" other:aggregate=\"/json/reports\"/>" +
					"		<attr name=\"Templates\"					xs:type=\"string\" readonly=\"true\" required=\"false\" normalized=\"false\"		desc=\"Array of template objects.\" other:aggregate=\"/json/templates\"/>" +
					"		<attr name=\"Workspaces\"					xs:type=\"string\" readonly=\"true\" required=\"false\" normalized=\"false\"		desc=\"Array of workspace objects.\" other:aggregate=\"/json/workspaces\"/>" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // MERCHANT.RSD
          smartsheet.W("MERCHANT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Merchant\" description=\"Query account information for a Merchant.\">" +
                    String.Format("		<attr name=\"ID\"			                        xs:type=\"string\"      readonly=\"true\"	  key=\"true\"		normalized=\"true\"		    desc=\"The unique identifier for the merchant.\"/>") +
					"		<attr name=\"Name\"			                        xs:type=\"string\"      readonly=\"true\"   required=\"false\"	normalized=\"true\"   desc=\"The name associated with the merchant account.\"/>" +
					"		<attr name=\"Email\"			             	        	  xs:type=\"string\"      readonly=\"true\"   required=\"false\"  normalized=\"true\"   desc=\"The email address associated with the merchant account.\"/>" +
					"		<attr name=\"Country_Code\"                         xs:type=\"string\"      readonly=\"true\"   required=\"false\"  normalized=\"true\"  	desc=\"The country associated with the merchant account.\"/>" +
					"		<attr name=\"Language_Code\"                        xs:type=\"string\"      readonly=\"true\"   required=\"false\"  normalized=\"true\"  	desc=\"The language associated with the merchant account.\"/>" +
					"		<attr name=\"Currency_Code\"			             	  xs:type=\"string\"      readonly=\"true\"   required=\"false\"  normalized=\"true\"  	desc=\"The currency associated with the merchant account.\"/>" +
					"		<attr name=\"Business_Name\"                        xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The name of the business of the merchant.\" />" +
					"		<attr name=\"Business_Address_Address_Line_1\"      xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The first line of the address of the business of the merchant.\"                        other:xpath=\"Business_Address/Address_Line_1\" />" +
					"		<attr name=\"Business_Address_Locality\"    		    xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The locality of the address of the business of the merchant.\"                    	   other:xpath=\"Business_Address/Locality\" />" +
					"		<attr name=\"Business_Address_Administrative_District_Level_1\"   xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The administrative district in the  address of the business of the merchant.\" 	                  	   other:xpath=\"Business_Address/Administrative_District_Level_1\" />" +
					"		<attr name=\"Business_Address_Postal_Code\"    		  xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The postal code of the business of the merchant.\"  	                     other:xpath=\"Business_Address/Postal_Code\" />" +
					"		<attr name=\"Business_Phone_Calling_Code\"    		  xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The area code of the business of the merchant.\"                   other:xpath=\"Business_Phone/Calling_Code\" />" +
					"		<attr name=\"Business_Phone_Number\"    					  xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The phone number of the business of the merchant.\"                   other:xpath=\"Business_Phone/Phone_Number\" />" +
					"		<attr name=\"Business_Type\"                        xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The type of business operated by the merchant.\" />" +
					"		<attr name=\"Shipping_Address_Address_Line_1\"      xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The first line of the shipping address of the merchant.\"  			                       other:xpath=\"Shipping_Address/Address_Line_1\" />" +
					"		<attr name=\"Shipping_Address_Locality\"    					xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The locality of the shipping address of the merchant.\"  			                       other:xpath=\"Shipping_Address/Locality\" />" +
					"		<attr name=\"Shipping_Address_Administrative_District_Level_1\"   xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The administrative district of the shipping address of the merchant.\"  			                       other:xpath=\"Shipping_Address/Administrative_District_Level_1\" />" +
					"		<attr name=\"Shipping_Address_Postal_Code\"    				  xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The postal code of the merchant.\"  			                       other:xpath=\"Shipping_Address/Postal_Code\" />" +
					"		<attr name=\"Account_Type\"    								          xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The type of the account. Possible values: LOCATION or BUSINESS type.\" />" +
					"		<attr name=\"Account_Capabilities\"							    xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"false\"	desc=\"Capabilities that are enabled for the Smartsheet account for the merchant.\" other:aggregate=\"/JSON/Account_Capabilities\" />" +
					"		<attr name=\"Location_Details_Nickname\"    				    xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"Additional information for a single-location account.\"                other:xpath=\"Location_Details/Nickname\" />" +
					"		<attr name=\"Market_URL\"                           xs:type=\"string\"      readonly=\"true\"	  required=\"false\"	normalized=\"true\"		desc=\"The URL of the online store of the merchant.\" />" +
					"		" +
					"		</rsb:info>" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"	</rsb:script>");

          // REPORTS.RSD
          smartsheet.W("REPORTS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Reports\" " +
		            "		description=\"Query Smartsheet Reports.\">" +
					"			" +
					"			<attr name=\"ID\"            xs:type=\"string\"      readonly=\"true\"    		key=\"true\"		normalized=\"true\"		desc=\"The unique identifier of the report.\"/>" +
					"		<attr name=\"Name\"			 	 xs:type=\"string\"      readonly=\"true\"     						    normalized=\"true\"		desc=\"The name of the report.\"/>" +
					"		" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"	</rsb:script>");

          // ROWS.RSD
          smartsheet.W("ROWS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Rows\" " +
		            "		description=\"Query Rows in a Sheet or Report. Each Row is composed of a collection of Cells, and may optionally contain Discussions and Attachments.\">" +
					"			<attr name=\"ID\"		                        xs:type=\"long\"		readonly=\"true\"		key=\"true\"						                              normalized=\"true\"	  desc=\"The unique identifier of the row.\"/>" +
					"		<attr name=\"SheetID\"			                    xs:type=\"long\"		readonly=\"true\"		required=\"false\"	references=\"Sheets.ID\"	       normalized=\"true\"	  desc=\"The Id of the parent sheet.\" />" +
					"		<attr name=\"RowNumber\"			                  xs:type=\"long\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"The row number within the sheet. Starts at 1.\"/>" +
					"		<attr name=\"Version\"			                    xs:type=\"long\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"The version number. This is incremented every time a sheet is modified.\"/>" +
					"		<attr name=\"FilteredOut\"			                xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"True if this row is filtered out by a column filter (and thus is not displayed in the Smartsheet app). False if the row is not filtered out.\"/>" +
					"		<attr name=\"InCriticalPath\"			              xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"True if the sheet is a project sheet with dependencies enabled and this row is in the critical path.\"/>" +
					"		<attr name=\"Locked\"			                      xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"Whether the row has been locked by the sheet owner or the admin.\"/>" +
					"		<attr name=\"LockedForUser\"			                xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"Whether the row is locked for the requesting user.\"/>" +
					"		<attr name=\"Expanded\"			                    xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"Whether the row is expanded or collapsed.\"/>" +
					"		<attr name=\"AccessLevel\"			                  xs:type=\"string\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"The permissions the user has to access the sheet that contains the row.\"/>" +
					"		<attr name=\"Format\"			                    xs:type=\"string\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"The format descriptor.\"/>" +
					"		<attr name=\"ConditionalFormat\"			          xs:type=\"string\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"The format descriptor for a conditional filter. \"/>" +
					"		<attr name=\"CreatedAt\"			                  xs:type=\"datetime\"	readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"Time of creation.\"/>" +
					"		<attr name=\"ModifiedAt\"			                  xs:type=\"datetime\"	readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"Time of the last modification.\"/>" +
					"		<attr name=\"Cells\"			                      xs:type=\"string\"		readonly=\"true\"		required=\"false\"						                            normalized=\"false\"	desc=\"Array of cell objects belonging to the row.\"	other:aggregate=\"/json/cells\"/>" +
					"		<attr name=\"Discussions\"			                xs:type=\"string\"		readonly=\"true\"		required=\"false\"						                            normalized=\"false\"	desc=\"Array of discussion objects.\"	other:aggregate=\"/json/discussions\"/>" +
					"		<attr name=\"Attachments\"			                xs:type=\"string\"		readonly=\"true\"		required=\"false\"						                            normalized=\"false\"	desc=\"Array of attachment objects.\"	other:aggregate=\"/json/attachments\"/>" +
					"		<attr name=\"Columns\"			                    xs:type=\"string\"		readonly=\"true\"		required=\"false\"						                            normalized=\"false\"	desc=\"Array of column objects.\"	other:aggregate=\"/json/columns\"/>" +
					"		<attr name=\"Permalink\"			                  xs:type=\"string\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"URL that represents a direct link to the row in Smartsheet. \"/>" +
					"				<attr name=\"ParentID\"			                    xs:type=\"long\"		readonly=\"true\"		required=\"false\"						                              normalized=\"true\"	  desc=\"The Id of the parent row.\" />" +
					"		<attr name=\"SiblingID\"			                  xs:type=\"long\"		readonly=\"true\"		required=\"false\"						                              normalized=\"true\"	  desc=\"The Id of the previous sibling row at the same hierarchical level of this row.\"/>" +
					"		<attr name=\"ToTop\"			                  	xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						                              normalized=\"true\"	  desc=\"Flag used to specify the location for a new or moved row.\"/>" +
					"		<attr name=\"ToBottom\"			                    xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						                              normalized=\"true\"	  desc=\"Flag used to specify the location for a new or moved row.\"/>" +
					"		<attr name=\"Above\"			                    xs:type=\"boolean\"		readonly=\"true\"		required=\"false\"						                            normalized=\"true\"	  desc=\"Flag used to specify the location for a new or moved row.\"/>" +
					"		" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"rows\" />" +
					"		" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"	</rsb:script>");

          // SERVERINFORMATION.RSD
          smartsheet.W("SERVERINFORMATION.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"ServerInformation\" " +
		            "		description=\"Query Smartsheet Server Information including application constants.\">" +
					"				" +
					"		<attr name=\"SupportedLocales\"		xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"false\"	desc=\"Array of strings representing all Smartsheet-supported locales.\"		other:aggregate=\"/json/supportedLocales\"/> " +
					"		<attr name=\"Formats_Defaults\"		xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"A format descriptor where each element describes the formats the Smartsheet Web application displays for format values that have not been set.\"	/>" +
					"		<attr name=\"FontFamily\"				xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Font families with additional font information.\"		other:aggregate=\"/json/format/fontFamily\"/>" +
					"		<attr name=\"FontSize\"					xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Font sizes in points.\"			other:aggregate=\"/json/formats/fontSize\"/>" +
					"		<attr name=\"Bold\"							xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Specifies bold font. Possible values: none, on.\"		other:aggregate=\"/json/formats/bold\"/>" +
					"		<attr name=\"Italic\"						xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Specifies italic font. Possible values: none, on.\"		other:aggregate=\"/json/formatsitalic\"/>" +
					"		<attr name=\"Underline\"				xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Specifies underlined font. Possible values: none, on.\"		other:aggregate=\"/json/formats/underline\"/>" +
					"		<attr name=\"Strikethrough\"			xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Specifies strikethrough font. Possible values: none, on.\"		other:aggregate=\"/json/formats/strikethrough\"/>" +
					"		" +
					"		<attr name=\"HorizontalAlign\"		xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"false\"	desc=\"Specifies horizontally aligned text. Possible values: none, on.\"		other:aggregate=\"/json/formats/horizontalAlign\"/>" +
					"		<attr name=\"VerticalAlign\"			xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"false\"	desc=\"Specifies vertically aligned text. Possible values: top, middle, bottom. Note: default is the default value, which is equivalent to top.\"		other:aggregate=\"/json/formats/verticalAlign\"/>" +
					"		<attr name=\"Color\"								xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"false\"	desc=\"Color hex values. Note: None is the default value for all colors. Applications will need to handle this value and use app-defined colors (typically this is Black for text color and White for background color).\" other:aggregate=\"/json/formats/color\"/>" +
					"		" +
					"		<attr name=\"Currency\"							xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"false\"	desc=\"Currency codes and symbols.\"  	other:aggregate=\"/json/formats/currency\"/>" +
					"		<attr name=\"ThousandsSeparator\"		xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"false\"	desc=\"Specifies whether the thousands separator for a number is displayed. Possible values: none, on.\"  	other:aggregate=\"/json/formats/thousandsSeparator\"/>" +
					"		<attr name=\"NumberFormat\"			xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"false\"	desc=\"The number format. Possible values: none, NUMBER, CURRENCY, PERCENT.\"  other:aggregate=\"/json/formats/numberFormat\"/>" +
					"		<attr name=\"TextWrap\"					xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"false\"	desc=\"Whether the text is wrapped. Possible values: none, on.\"  other:aggregate=\"/json/formats/textWrap\"/>" +
					"		" +
					"		" +
					"			</rsb:info>" +
					"		" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // SHARES.RSD
          smartsheet.W("SHARES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Shares\" " +
		            "		description=\"Query the Sharing operations of Reports, Sheets, and Workspaces.\">" +
					"			<attr name=\"ID\"						          xs:type=\"string\"	readonly=\"true\"		key=\"true\"							            normalized=\"true\"	desc=\"The unique identifier of this share.\"/>" +
					"		<attr name=\"Type\"						          xs:type=\"string\"	readonly=\"true\"		required=\"false\"						          normalized=\"true\"	desc=\"The type of this share. Possible values: USER or GROUP.\"/>" +
					"		<attr name=\"UserID\"						        xs:type=\"long\"		readonly=\"true\"		required=\"false\" references=\"Users.ID\"		  normalized=\"true\"	desc=\"The user Id for a user share.\"/>" +
					"		<attr name=\"GroupID\"						        xs:type=\"long\"		readonly=\"true\"		required=\"false\" references=\"Groups.ID\"		  normalized=\"true\"	desc=\"The group Id of a group share.\"/>" +
					"		<attr name=\"Email\"						          xs:type=\"string\"	readonly=\"true\"		required=\"false\"						          normalized=\"true\"	desc=\"The email address for a user share.\"/>" +
					"		<attr name=\"Name\"						          	xs:type=\"string\"	readonly=\"true\"		required=\"false\"						          normalized=\"true\"	desc=\"The full name for a user share where the user is also a contact. The group name for a group share. \"/>" +
					"		<attr name=\"AccessLevel\"					      xs:type=\"string\"	readonly=\"false\"	required=\"true\"						          normalized=\"true\"	desc=\"The access level for the user or group on the shared object.\"/>" +
					"		<attr name=\"Subject\"						        xs:type=\"string\"	readonly=\"true\"		required=\"false\"						          normalized=\"true\"	desc=\"The subject of the email that will optionally be sent to notify the recipient.\"/>" +
					"		<attr name=\"Message\"						        xs:type=\"string\"	readonly=\"true\"		required=\"false\"						          normalized=\"true\"	desc=\"The message to be included in the body of the email that will optionally be sent to the recipient. \"/>" +
					"		<attr name=\"CcMe\"							          xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"						          normalized=\"true\"	desc=\"Whether or not to send a copy of the email to the sharer of the sheet. \"/>" +
					"		<attr name=\"WorkspaceID\"					      xs:type=\"long\"		readonly=\"true\"		required=\"false\"						          normalized=\"true\"	desc=\"The Id of the workspace.\"/>" +
					"		<attr name=\"SheetID\"						        xs:type=\"long\"		readonly=\"true\"		required=\"false\"						          normalized=\"true\"	desc=\"The Id of the sheet.\"/>" +
					"		" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // SHEETS.RSD
          smartsheet.W("SHEETS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Sheets\" " +
		            "		description=\"Query Smartsheets Sheets. A Sheet can exist in the Sheets folder for the user (Home), in a Folder, or in a Workspace. It is comprised of Columns, Rows, and Cells, and may optionally contain Attachments and Discussions.\">" +
					"			<attr name=\"ID\"						                      xs:type=\"long\"		readonly=\"true\"		key=\"true\"					                        normalized=\"true\"	  desc=\"The unique identifier of the sheet.\"/>" +
					"		<attr name=\"Name\"						                      xs:type=\"string\"	readonly=\"false\"	required=\"true\"					                      normalized=\"true\"	  desc=\"The name of the sheet.\"/>" +
					"		<attr name=\"Version\"					                      xs:type=\"long\"		readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"A number that is incremented every time a sheet is modified.\"/>" +
					"		<attr name=\"TotalRowCount\"			                    xs:type=\"long\"		readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"The total number of rows in the sheet.\"/>" +
					"		<attr name=\"AccessLevel\"				                    xs:type=\"string\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"User permissions on the sheet.\"/>" +
					"		<attr name=\"EffectiveAttachmentOptions\"		        xs:type=\"string\"	readonly=\"true\"		required=\"false\"					                        normalized=\"false\"	desc=\"Array of enum strings indicating the allowable attachment options for the current user and sheet.\"		other:aggregate=\"/json/effectiveAttachmentOptions\"/>" +
					"		<attr name=\"ReadOnly\"					                      xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"Whether the Sheet belongs to an expired trial. \"/>" +
					"		<attr name=\"GanttEnabled\"				                    xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"Whether Gantt is enabled.\"/>" +
					"		<attr name=\"DependenciesEnabled\"			              xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"Whether dependencies are enabled.\"/>" +
					"		<attr name=\"ResourceManagementEnabled\"		        xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"Whether resource management is enabled.\"/>" +
					"		<attr name=\"Favorite\"					                      xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"Whether the user has marked this sheet as a favorite in their Home tab.\"/>" +
					"		<attr name=\"ShowParentRowsForFilters\"		            xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"Whether the show parent rows option is enabled for the filters.\"/>" +
					"		<attr name=\"UserSettings_CriticalPathEnabled\"		  xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"Whether the user has Show Critical Path turned on for this sheet. Note this setting only has an effect on project sheets with dependencies enabled.\" />" +
					"		<attr name=\"Owner\"					                        xs:type=\"string\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"Email address of the sheet owner.\"   />" +
					"		<attr name=\"OwnerID\"					                      xs:type=\"long\"		readonly=\"true\"		required=\"false\"	references=\"Users.ID\"	    normalized=\"true\"	  desc=\"User Id of the Sheet owner.\"  />" +
					"		<attr name=\"Permalink\"				                      xs:type=\"string\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"URL that represents a direct link to the sheet in Smartsheet.\"  />" +
					"		<attr name=\"Source_ID\"			  	                      xs:type=\"long\"		readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"The Id of the Sheet or Template from which the enclosing sheet was created.\"     />" +
					"		<attr name=\"Source_Type\"			  	                      xs:type=\"string\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"The type of the source object. Possible values: sheet or template.\"     />" +
					"		<attr name=\"CreatedAt\"				                      xs:type=\"datetime\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"Time that the sheet was created.\"  />" +
					"		<attr name=\"ModifiedAt\"				                      xs:type=\"datetime\"	readonly=\"true\"		required=\"false\"					                        normalized=\"true\"	  desc=\"Time that the sheet was modified.\"  />" +
					"		<attr name=\"Columns\"					                      xs:type=\"string\"	readonly=\"false\"	required=\"true\"					                        normalized=\"false\"	desc=\"Array of column objects.\" other:aggregate=\"/json/columns\"  />" +
					"		<attr name=\"Rows\"						                      xs:type=\"string\"	readonly=\"true\"		required=\"false\"					                        normalized=\"false\"	desc=\"Array of row objects.\" other:aggregate=\"/json/rows\"  />" +
					"		<attr name=\"Discussions\"				                    xs:type=\"string\"	readonly=\"true\"		required=\"false\"					                        normalized=\"false\"	desc=\"Array of discussion objects. \" other:aggregate=\"/json/discussions\"  />" +
					"		<attr name=\"Attachments\"				                    xs:type=\"string\"	readonly=\"true\"		required=\"false\"					                        normalized=\"false\"	desc=\"Array of attachment objects. \" other:aggregate=\"/json/attachments\"  />" +
					"		<attr name=\"FromID\"					                      xs:type=\"long\"		readonly=\"false\"	required=\"true\" references=\"Templates.ID\" normalized=\"true\"	  desc=\"The Id of the Template from which to create the Sheet. \"   />" +
					"		<attr name=\"WorkspaceID\"				                    xs:type=\"long\"    readonly=\"true\"    						                                                normalized=\"true\"	  desc=\"The Id of the workspace.\"/>" +
					"		<attr name=\"FolderID\"					                      xs:type=\"long\"    readonly=\"true\"    						                                                normalized=\"true\"	  desc=\"The Id of the folder.\"/>" +
					"		" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"				" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // SYS_CONNECT.RSD
          smartsheet.W("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                "  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\">" +
                "  </rsb:info>" +
                "  " +
                "  <rsb:call op=\"smartsheetadoTestConnection\"/>" +
                "  </rsb:script>");


          // SYS_DATA.RSD
          smartsheet.W("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                "  <rsb:info title=\"Sys_Data\" description=\"This is a system table that provides data from the Smartsheet object. Normally you do not use this table directly. It is used when you access data from Smartsheet.\">" +
                "    <input name=\"*\" desc=\"Input varies depending on the table.\" />" +
                "    <input name=\"Table\" desc=\"The name of the table.\" required=\"true\" />  </rsb:info>" +
                "  " +
                "  <rsb:script method=\"GET\">" +
                "    <rsb:push op=\"salesforceadoTest\" input=\"_input\"/>" +
                "  </rsb:script>" +
                "  <rsb:script method=\"POST\">" +
                "    <rsb:push op=\"salesforceadoAdd\" input=\"_input\"/>" +
                "  </rsb:script>" +
                "  <rsb:script method=\"MERGE\">" +
                "    <rsb:push op=\"salesforceadoUpdate\" input=\"_input\"/>" +
                "  </rsb:script>" +
                "  " +
                "  <rsb:script method=\"GETDELETED\">" +
                "    <rsb:push op=\"salesforceadoGetDeleted\" input=\"_input\"/>" +
                "  </rsb:script>" +
                "  <rsb:script method=\"DELETE\">" +
                "    <rsb:push op=\"salesforceadoDelete\" input=\"_input\"/>" +
                "  </rsb:script>" +
                "  </rsb:script>");


		  // TEMPLATES.RSD
          smartsheet.W("TEMPLATES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Templates\" " +
		            "		description=\"Query Smartsheet Templates.\">" +
					"			<attr name=\"ID\"						                xs:type=\"long\"		readonly=\"true\"		key=\"true\"				                normalized=\"true\"	desc=\"The unique identifier of the template.\"/>" +
					"		<attr name=\"Name\"						                xs:type=\"string\"	readonly=\"true\"		required=\"false\"			        normalized=\"true\"	desc=\"The name of the template.\"/>" +
					"		<attr name=\"Description\"				              xs:type=\"string\"	readonly=\"true\"		required=\"false\"			        normalized=\"true\"	desc=\"The description for the template.\"/>" +
					"		<attr name=\"AccessLevel\"				              xs:type=\"string\"	readonly=\"true\"		required=\"false\"			        normalized=\"true\"	desc=\"The user permissions on the template.\"/>" +
					"		<attr name=\"Permalink\"				              	xs:type=\"string\"	readonly=\"true\"		required=\"false\"			        normalized=\"true\"	desc=\"The permalink for the template.\"/>" +
					"		<attr name=\"Image\"						                xs:type=\"string\"	readonly=\"true\"		required=\"false\"			        normalized=\"true\"	desc=\"The image link for the template.\"/>" +
					"		<attr name=\"Locale\"					                  xs:type=\"string\"	readonly=\"true\"		required=\"false\"			        normalized=\"true\"	desc=\"The locale for the template.\"/>" +
					"		<attr name=\"FolderId\"					                xs:type=\"long\"    readonly=\"true\"    						                        normalized=\"true\"	desc=\"The Id of the folder the template is part of.\"/>" +
					"		<attr name=\"WorkspaceId\"						          xs:type=\"long\"    readonly=\"true\"    						                        normalized=\"true\"	desc=\"The Id of the workspace the template is part of.\"/>" +
					"		<attr name=\"TemplateType\"						          xs:type=\"string\"   readonly=\"true\"    						                          normalized=\"true\"	desc=\"The template type.\"/>" +
					"		" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"				" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // USERS.RSD
          smartsheet.W("USERS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Users\" " +
		            "		description=\"Query the Users in the organization.\">" +
					"			<attr name=\"ID\"				                    xs:type=\"long\"	readonly=\"true\"	key=\"true\"				  normalized=\"true\"	desc=\"The unique identifier of the user.\"/>" +
					"		<attr name=\"Account_ID\"				              xs:type=\"long\"    readonly=\"true\"     						        normalized=\"true\"	desc=\"The Id of the associated account.\"/>" +
					"		<attr name=\"Account_Name\"				            xs:type=\"string\"  readonly=\"true\"     						        normalized=\"true\"	desc=\"The name of the associated account.\"/>" +
					"		<attr name=\"Email\"						                xs:type=\"string\"	readonly=\"false\"	required=\"true\"		        normalized=\"true\"	desc=\"The email address of the user.\"/>" +
					"		<attr name=\"Name\"						                  xs:type=\"string\"	readonly=\"true\"		required=\"false\"	        normalized=\"true\"	desc=\"The full name of the user.\"/>" +
					"		<attr name=\"FirstName\"				                xs:type=\"string\"	readonly=\"true\"		required=\"false\"	        normalized=\"true\"	desc=\"The first name of the user.\"/>" +
					"		<attr name=\"LastName\"				                  xs:type=\"string\"	readonly=\"true\"		required=\"false\"	        normalized=\"true\"	desc=\"The last name of the user.\"/>" +
					"		<attr name=\"Admin\"				                    xs:type=\"boolean\"	readonly=\"false\"	required=\"true\"		      normalized=\"true\"	desc=\"Whether the user is a system admin. A system admin can manage users and accounts.\"/>" +
					"		<attr name=\"Locale\"				                    xs:type=\"string\"	readonly=\"false\"	required=\"true\"		      normalized=\"true\"	desc=\"The locale for the user.\"/>" +
					"		<attr name=\"TimeZone\"				                  xs:type=\"string\"	readonly=\"false\"	required=\"true\"		      normalized=\"true\"	desc=\"The timezone for the user.\"/>" +
					"		<attr name=\"LicensedSheetCreator\"			        xs:type=\"boolean\"	readonly=\"false\"	required=\"true\"		      normalized=\"true\"	desc=\"Whether the user is a licensed user. A licensed user can create and own sheets.\"/>" +
					"		<attr name=\"GroupAdmin\"				                xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"	        normalized=\"true\"	desc=\"Whether the user is a group admin. A group admin can create and edit groups.\"/>" +
					"		<attr name=\"ResourceViewer\"				            xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"	        normalized=\"true\"	desc=\"Whether the user is a resource viewer. A resource viewer can access resource views.\"/>" +
					"		<attr name=\"Status\"				                    xs:type=\"string\"	readonly=\"true\"		required=\"false\"	        normalized=\"true\"	desc=\"The status of the user. Possible values: ACTIVE, PENDING, DECLINED.\"/>" +
					"		<attr name=\"GroupId\"							              xs:type=\"long\"    readonly=\"true\"    						        normalized=\"true\"	desc=\"The Id of the group.\"/>" +
					"		" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"				" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // WORKSPACES.RSD
          smartsheet.W("WORKSPACES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Workspaces\" " +
		            "		description=\"Query Smartsheet Workspaces.\">" +
					"			<attr name=\"ID\"						                    xs:type=\"long\"		readonly=\"true\"		key=\"true\"					      normalized=\"true\"	desc=\"The unique identifier of the workspace.\"/>" +
					"			<attr name=\"Name\"						                  xs:type=\"string\"	readonly=\"false\"	required=\"true\"				normalized=\"true\"	desc=\"The name of the workspace.\"/>" +
					"		<attr name=\"Favorite\"					                xs:type=\"boolean\"	readonly=\"true\"		required=\"false\"			      normalized=\"true\"	desc=\"Whether the user has marked the workspace as a Favorite.\"/>" +
					"		<attr name=\"AccessLevel\"				              xs:type=\"string\"	readonly=\"true\"		required=\"false\"			      normalized=\"true\"	desc=\"The access permissions the user has to the Workspace.\"/>" +
					"		<attr name=\"Permalink\"				                xs:type=\"string\"	readonly=\"true\"		required=\"false\"			      normalized=\"true\"	desc=\"URL that represents a direct link to the workspace in Smartsheet.\"/>" +
					"		<attr name=\"Sheets\"					                  xs:type=\"string\"	readonly=\"true\"		required=\"false\"			      normalized=\"false\"	desc=\"Array of sheet objects.\"		other:aggregate=\"/json/sheets\"/>" +
					"		" +
					"			<attr name=\"Folders\"					                xs:type=\"string\"	readonly=\"true\"		required=\"false\"			      normalized=\"false\"	desc=\"Array of folder objects.\"		other:aggregate=\"/json/folders\"/>" +
					"		<attr name=\"Reports\"					                xs:type=\"string\"	readonly=\"true\"		required=\"false\"			      normalized=\"false\"	desc=\"Array of report objects.\"		other:aggregate=\"/json/reports\"/>" +
					"		<attr name=\"Templates\"					              xs:type=\"string\"	readonly=\"true\"		required=\"false\"			      normalized=\"false\"	desc=\"Array of template objects.\"	other:aggregate=\"/json/templates\"/>" +
					"		" +
					"				<input name=\"Rows@Next\" description=\"This is used to page through multiple pages of results and should not be set manually.\"/>" +
					"		" +
					"		</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"data\" />" +
					"		" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");


          // GETOAUTHACCESSTOKEN.RSB
          smartsheet.W("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                "    <rsb:info title=\"GetOAuthAccessToken\" description=\"Gets the OAuth access token from Smartsheet. \">" +
                "    <input name=\"Scope\"                desc=\"The scope or permissions you are requesting.\" default=\"READ_SHEETS READ_USERS READ_CONTACTS\" />" +
                "    <input name=\"CallbackUrl\"          description=\"The URL the user will be redirected to after authorizing your application.\" default=\"http://localhost:33333\" />" +
                "     <output name=\"OAuthAccessToken\"               desc=\"The OAuth token.\"/> " +
                "     <output name=\"OAuthRefreshToken\"              desc=\"The OAuth refresh token.\"/> " +
                "     <output name=\"ExpiresIn\"                      desc=\"The remaining lifetime for the access token in seconds.\"/>" +
                "    </rsb:info>  " +
                "    <rsb:set attr=\"operationName\"           value=\"GetOAuthAccessToken\" />" +
                "    <rsb:call op=\"smartsheetadoExecuteOperation\" out=\"out\">" +
                "    <rsb:push item=\"out\"/>" +
                "  </rsb:call>" +
                "</rsb:script>");

          // GETOAUTHAUTHORIZATIONURL.RSB
          smartsheet.W("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                "	  <rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Gets the Smartsheet authorization URL. Access the URL returned in the output in an Internet browser. This requests the access token that can be used as part of the connection string to Smartsheet.\">" +
                "		    <input name=\"CallbackUrl\"        desc=\"The URL that Smartsheet will return to after the user has authorized your app.\" default=\"http://localhost:33333\" required=\"true\"/>" +
                "    <input name=\"Scope\"              desc=\"The scope or permissions you are requesting.\" default=\"READ_SHEETS ADMIN_USERS\"/>" +
                "    " +
                "    <output name=\"URL\"               desc=\"The URL to be entered into a Web browser to obtain the verifier token and authorize the data provider with.\"/>" +
                "  </rsb:info>" +
                "		  		" +
                "		  <rsb:set attr=\"operationName\"           value=\"GetOAuthAuthorizationURL\" />" +
                "	    <rsb:call op=\"smartsheetadoExecuteOperation\" out=\"out\">" +
                "    <rsb:push item=\"out\"/>" +
                "  </rsb:call>" +
                "  </rsb:script>");
          // REFRESHOAUTHACCESSTOKEN.RSB
          smartsheet.W("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                "  <rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with various Smartsheet services.\">" +
                "    <input name=\"OAuthRefreshToken\"  desc=\"The refresh token returned with the previous access token.\" required=\"true\" />" +
                "    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from Smartsheet. This can be used in subsequent calls to other operations for this particular service.'/>" +
                "    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>" +
                "    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>" +
                "    " +
                "      </rsb:info>" +
                "  <rsb:set attr=\"operationName\"           value=\"RefreshOAuthAccessToken\" />" +
                "    <rsb:call op=\"smartsheetadoExecuteOperation\" out=\"toout\">" +
                "    <rsb:push item=\"toout\" />" +
                "  </rsb:call>" +
                "	</rsb:script>");

          // A second map that receives only SEARCHING.RSD. That script has the same shape as the
          // table scripts above: an attr list, elementmap "/json/" and a GET block calling
          // smartsheetadoSelect. Unlike most of them, it marks no attribute key="true" and
          // declares no Rows@Next input. SEARCHING.RSD is not among the names passed to
          // smartsheet.W, so a lookup through GetSmartsheetScripts does not reach it. It is
          // reached only through the catalog key given at the end of this constructor.
          ScriptMap<string, string> tblVwViews = new ScriptMap<string, string>();

          // SEARCHING.RSD
          tblVwViews.W("SEARCHING.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "	<rsb:info title=\"Searching\" " +
		            "		description=\"Use the Search operations to search a specific Sheet or to search across all Sheets that a User can access.\">" +
					"			<attr name=\"TotalCount\"				              xs:type=\"long\"		readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Total number of search results\"/>" +
					"		<attr name=\"Text\"					                  xs:type=\"string\"	readonly=\"false\"	required=\"true\"			  normalized=\"true\"	desc=\"Search result text excerpt\"/>" +
					"	<attr name=\"ObjectID\"				                xs:type=\"long\"		readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Search result object ID\"  />" +
					"			<attr name=\"ObjectType\"				              xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Search result object type (row, sheet, report, template, discussion, attachment)\"  />" +
					"		<attr name=\"ParentObjectID\"			            xs:type=\"long\"		readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Search result parent object ID\"  />" +
					"		<attr name=\"ParentObjectType\"			          xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Search result parent object type (workspace, folder, sheet, report, template)\"  />" +
					"		<attr name=\"ParentObjectName\"			          xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"true\"	desc=\"Search result parent object name\"  />" +
					"		<attr name=\"ContextData\"				            xs:type=\"string\"	readonly=\"true\"		required=\"false\"			normalized=\"false\"	desc=\"Additional info on search result context (row num…)\"	other:aggregate=\"/json/contextData\"  />" +
					"				" +
					"		" +
					"			</rsb:info>" +
					"			<rsb:set attr=\"elementmap\"           	value=\"/json/\" />" +
					"	<rsb:set attr=\"relativexpath\"           value=\"\" />" +
					"		" +
					"		<rsb:script method=\"GET\">" +
					"		<rsb:call op=\"smartsheetadoSelect\" output=\"out\">" +
					"			<rsb:push item=\"out\"/>" +
					"		</rsb:call>" +
					"	</rsb:script>" +
					"		</rsb:script>");

          // Passes the second map to scriptsByCatalog.W under the literal "TOBEIMPLEMENTEDLATER".
          // That literal is already upper case and, unlike the first key, is not passed through
          // ToUpper. ForCatalog upper-cases its argument, so ForCatalog("TOBEIMPLEMENTEDLATER")
          // reaches this map, and mixed-case spellings do too, subject to the thread culture noted
          // on ForCatalog. GetSmartsheetScripts never reaches it. This is the last step of the
          // constructor, so both catalog keys have been passed to W by the time any lookup runs.
          scriptsByCatalog.W("TOBEIMPLEMENTEDLATER", tblVwViews);
        }
    }
} // App.Identity
