/*
 * Holds the command classes that turn an incoming token stack into a request token and pass it to
 * a NativeCommandRunner. The select command builds a query string from the parsed query parts. The
 * update command sends only writable columns that have a value or are named for null updates. The
 * upload command builds an insert into Attachment. The commands that implement RowAppender receive
 * result rows through AppendObject while the runner executes. Afterwards they copy values from the
 * first row back onto the token stack and call OnRead. The test-connection handler forwards both
 * of its calls to a SalesforceOps instance that it creates in its constructor.
 */
namespace rfo150y {
	using System;
	using System.Data;
	using System.Windows.Forms;
	using System.Data.Common;
	using System.Drawing;
	using System.Resources;
	using System.CodeDom.Compiler;
	using System.Runtime.Versioning;

	using evdefen .api ;
	using evdefen .data .helpers .v150y ;
	using evdefen .adonet .adapters .v150y ;
	using evdefen .adonet .connection .v150y ;
	using evdefen .adonet .adapters .exceptions .v150y ;
	using evdefen .adonet .adapters .parameters .v150y ;
	using evdefen .core .builder .v150y ;
	using evdefen .core .tokenizers .v150y ;
	using evdefen .adonet .adapters .querystructure .v150y ;
	using evdefen .adonet .adapters .language .core .v150y ;
	using evdefen .utilities .v150y ;
	using evdefen .logging .v150y ;
	using evdefen .attributes .v150y ;
	using evdefen .core .serializers .v150y ;

	/// <summary>
	/// Passes connection testing and connection-string building straight to the SalesforceOps
	/// instance it owns.
	/// </summary>
	internal class SalesforceOpsTestConnectionHandler : TestConnectionCommandHandler {
		private SalesforceOps salesforceOps = null;
		public SalesforceOpsTestConnectionHandler() : base() {
			salesforceOps = new SalesforceOps();
		}

		public override GenericList<string> TestConnection() {
			GenericList<string> result = salesforceOps.TestConnection();
			return result;
		}

		public override string BuildConnectionString(string alias, JSONNode config) {
			string connectionString = salesforceOps.BuildConnectionString(alias, config);
			return connectionString;
		}
	}

	/// <summary>
	/// The fields below are per-execution state that Execute overwrites on each call.
	/// </summary>
	internal class SalesforceOpsSelectCommand : Command, Serializable {
		private bool allPseudoColumns = false;
		private bool isJoin = false;
		private bool p2cInnerJoin = false;
		private bool c2pInnerJoin = false;
		private MToken queryToken = null;
		private GenericMap<string , string> columnMap = new  GenericMap<string , string>();
		private MTokenCollection tokenStack;

		public SalesforceOpsSelectCommand() {
		}

		public void Execute( MTokenCollection commandTokenStack ) {
			tokenStack = commandTokenStack;

			LanguageService service = ( LanguageService ) commandTokenStack.GetObjectAttribute( "language.service" );
			queryToken = service.GetToken( "_query" );
			MToken connection = service.GetToken( "_connection" );

			SetCommandTokensIntoLogObject( commandTokenStack );

			// The column list and table name come from the parsed "_query" token. A raw SOQL tail
			// comes from the command attributes instead.
			string columns = queryToken.GetAttr( "SelectColumns" );
			string table = queryToken.GetAttr( "table" );
			string pseudoColumns = connection.GetAttr( "pseudocolumns" );
			string soql = commandTokenStack.GetAttribute( "SOQL" );

			// A pseudocolumns value of exactly "*=*" sets the flag. The same test is repeated when
			// columns are expanded below.
			if ( pseudoColumns != null && pseudoColumns.Equals( "*=*" ) ) {
				allPseudoColumns = true;
			}

			// The inner-join flags are parsed only for joins. Otherwise they keep their default of
			// false.
			isJoin = BooleanUtil.Parse( queryToken.GetAttr( "isJoin" ) );
			if ( isJoin ) {
				p2cInnerJoin = LogMessageGenerator.ParseBooleanProperty( queryToken.GetAttr( "P2CInnerJoin" ) , false );
				c2pInnerJoin = LogMessageGenerator.ParseBooleanProperty( queryToken.GetAttr( "C2PInnerJoin" ) , false );
			}
			request.SetAttr( "aliasmapping", queryToken.GetAttr( "SFAliasMap" ) );

			// A "*" column list is expanded by running a column-listing query against the table
			// and joining the column names with ", ". Joins are rejected first because their
			// columns cannot be expanded this way.
			if ( columns.Equals( "*" ) ) {
				if ( isJoin ) {
					throw new SalesforceOpsException( "salesforceadops.select:invalid_join" , "Invalid join query: You must explicitly specify the columns for a join query." );
				}
				columns = "";
				MToken cols = commandTokenStack.CreateToken();
				LogMessageGenerator.SetColumnTokenAttributes( connection , cols , false );

				cols.SetAttr( "query:table" , table );
				cols.SetAttr( "connectionobject" , connection.GetAttr( "connectionobject" ) );

				MToken[] columnTokens = ( ( NativeCommandRunner ) commandTokenStack ).ExecuteQuery( new NativeCommandHandler() , cols );
				bool skipPseudoColumns = "*=*".Equals( connection.GetAttr( "pseudocolumns" ) );
				foreach ( MToken column in columnTokens ) {
					string columnName = column.GetAttr( "columnName" );
					// Pseudo columns are left out only when pseudocolumns is "*=*". Otherwise they
					// are included in the expanded list. For example, columns Id, Name and a
					// pseudo column SOQL give "Id, Name" under "*=*".
					if ( skipPseudoColumns && BooleanUtil.Parse( column.GetAttr( "IsPseudoColumn" ) ) == true ) {
						continue;
					} else {
						if ( columns.Length > 0 ) {
							columns += ", ";
						}
						columns += columnName;
					}
				}
			} else {
				// An explicit list uses SFFields, not the raw SelectColumns text.
				columns = queryToken.GetAttr( "SFFields" );
			}

			// Concatenating a bool with a string produces "True" or "False", while IsJoin itself
			// is set to the literal "true" or "false".
			if ( isJoin ) {
				request.SetAttr( "IsJoin", "true" );
				request.SetAttr( "IsP2cInnerJoin", "" + p2cInnerJoin );
				request.SetAttr( "IsC2pInnerJoin", "" + c2pInnerJoin );
				request.SetAttr( "JoinTables" , queryToken.GetAttr( "SFJoinTables" ) );
			} else {
				request.SetAttr( "IsJoin", "false" );
			}
			// A non-empty SOQL attribute is appended verbatim and replaces every clause built
			// below. Otherwise the clauses are added in the order WHERE, GROUP BY, ORDER BY,
			// LIMIT, OFFSET, each only when it is non-empty. For example, table Account, columns
			// "Id, Name", criteria "Name = 'x'" and limit 10 give "SELECT Id, Name FROM Account
			// WHERE Name = 'x' LIMIT 10".
			string query = "SELECT " + columns + " FROM " + table;
			if ( soql != null && !soql.Equals( "" ) ) {
				query = query + " " + soql;
			} else {
				string criteria = queryToken.GetAttr( "SFCriteria" );
				string orderBy = queryToken.GetAttr( "SFOrderBy" );
				string groupBy = queryToken.GetAttr( "GroupBy" );
				string limit = queryToken.GetAttr( "Limit" );
				string offset = queryToken.GetAttr( "Offset" );
				if ( criteria != null && !criteria.Equals( "" ) ) {
					query = query + " WHERE " + criteria;
				}
				if ( groupBy != null && !groupBy.Equals( "" ) ) {
					query = query + " GROUP BY " + groupBy;
				}
				if ( orderBy != null && !orderBy.Equals( "" ) ) {
					query = query + " ORDER BY " + orderBy;
				}
				if ( limit != null && !limit.Equals( "" ) ) {
					query = query + " LIMIT " + limit;
				}
				if ( offset != null && !offset.Equals( "" ) ) {
					query = query + " OFFSET " + offset;
				}

			}

			// The batch size is fixed at 2000 for every query.
			request.SetAttr( "batchsize", "2000" );
			request.SetAttr( "query", query );

			// When a "rows@next" locator is present, the request becomes a continuation under
			// salesforceQueryMore. The query attribute is still set in that case.
			string commandName = "salesforceQuery";
			if ( commandTokenStack.GetAttribute( "rows@next" ) != null ) {
				request.SetAttr( "querylocator", commandTokenStack.GetAttribute( "rows@next" ) );
				commandName = "salesforceQueryMore";
			}

			( ( NativeCommandRunner ) commandTokenStack ).Execute( CreateHandler( commandName ) , request );
		}
		public string GetDescription() {
			var desc = "";
			return desc;
		}
	}

	/// <summary>
	/// Runs a native connection test with this command as the row appender. AppendObject discards
	/// every token, so rows stays empty after the clear.
	/// </summary>
	internal class SalesforceOpsTestConnectionCommand : Command, Serializable, RowAppender {
		public void Execute( MTokenCollection commandTokenStack ) {
			SetCommandTokensIntoLogObject( commandTokenStack );

			LanguageService service = ( LanguageService ) commandTokens.GetObjectAttribute( "language.service" );
			MToken connection = service.GetToken( "_connection" );

			this.rows.Clear();
			( ( NativeCommandRunner ) commandTokenStack ).Execute( new NativeTestConnectionHandler() , request , this );
		}
		public string GetDescription() {
			var desc = "";
			return desc;
		}

		public void AppendObject( MToken token ) {
		}
	}

	/// <summary>
	/// Updates one entity. It uses the bulk or command path when either one accepts the request,
	/// and otherwise builds a column-by-column update request.
	/// </summary>
	internal class SalesforceOpsUpdateCommand : Command, Serializable, RowAppender {
		public void Execute( MTokenCollection commandTokenStack ) {
			SetCommandTokensIntoLogObject( commandTokenStack );

			LanguageService service = ( LanguageService ) commandTokens.GetObjectAttribute( "language.service" );
			MToken connection = service.GetToken( "_connection" );
			MToken query = service.GetToken( "_query" );

			request.SetAttr( "objectname" , query.GetAttr( "table" ) );

			bool useBulk = false;
			bool useCommand = false;

			// usebulkapi defaults to false. Only one of the two delegation checks runs, depending
			// on this setting.
			bool bulkApi = LogMessageGenerator.ParseBooleanProperty( connection.GetAttr( "usebulkapi" ) , false );

			if ( bulkApi ) {
				useBulk = this.UseBulkCommand( "salesforceUpdateRow" , this );
			} else {
				useCommand = UseCommandForEntity( "salesforceUpdateRow" , this );
			}
			// This path runs only when neither delegation path took the request.
			if ( !useBulk && !useCommand ) {

				MToken cols = commandTokenStack.CreateToken();
				LogMessageGenerator.SetColumnTokenAttributes( connection , cols , false );
				cols.SetAttr( "query:table" , query.GetAttr( "table" ) );
				cols.SetAttr( "connectionobject" , connection.GetAttr( "connectionobject" ) );

				// Lower-cased so that it matches the lower-cased column names compared below.
				string nullUpdates = query.GetAttr( "NullUpdates" );
				nullUpdates = nullUpdates.ToLower();

				MToken[] columns = ( ( NativeCommandRunner ) commandTokenStack ).ExecuteQuery( new NativeCommandHandler() , cols );
				for ( int i = 0; i < columns.Length; i++ ) {
					MToken column = columns[ i ];
					// Pseudo and read-only columns are never sent, even when the caller supplies a
					// value for them.
					if ( LogMessageGenerator.ParseBooleanProperty( column.GetAttr( "IsPseudoColumn" ) , false ) ||
						LogMessageGenerator.ParseBooleanProperty( column.GetAttr( "IsReadOnly" ) , false ) ) {
						continue;
					}
					String columnName = column.GetAttr( "columnName" ).ToLower();
					String datatype = column.GetAttr( "int_dstype" ).ToLower();
					// A supplied value is sent as "new:<column>". Date and datetime values are
					// reformatted first.
					if ( commandTokens.GetAttribute( columnName ) != null ) {
						string newVal = NormalizeDateTimeFormat( datatype , commandTokens.GetAttribute( columnName ) );
						request.SetAttr( "new:" + columnName , newVal );
					} else {
						// An absent value is sent as an explicit null only when the column name
						// appears in NullUpdates. Each comma-separated name is matched whole, so a
						// column named "name" does not match when NullUpdates contains "accountname".
						if ( System.Array.Exists( nullUpdates.Split( ',' ) , n => n.Trim().Equals( columnName ) ) ) {
							// The empty value together with the null flag marks the column to be
							// cleared rather than left unchanged.
							request.SetAttr( "new:" + columnName , "" );
							request.SetAttr( "null:" + columnName , "true" );
						}
					}
				}

				// The entity is identified by the "id" command attribute.
				request.SetAttr( "id" , commandTokens.GetAttribute( "id" ) );
				request.SetAttr( "connectionobject", ConnectionHelper.GetConnectionObject( commandTokenStack ) );
				( ( NativeCommandRunner ) commandTokenStack ).Execute( new DynamicCommandHandler(), request, this );
			}

			// The bulk path also ends in ProcessRow, which reads only the first result row.
			if ( useCommand ) {
				ProcessRows( this.rows );
			} else {
				ProcessRow( this.rows );
			}
		}

		/// <summary>
		/// Changes only non-null values whose type is exactly xsd:date or xsd:datetime. Such a
		/// value is parsed and rewritten in DATE_FORMAT or DATETIME_FORMAT. Because of the exact
		/// match above, the EndsWith tests choose the same way an equality test would. A value of
		/// any other type, such as xsd:string, is returned unchanged.
		/// </summary>
		private string NormalizeDateTimeFormat( string datatype , string srcval ) {
			string ret = srcval;
			if ( !LogMessageGenerator.IsNull( srcval ) && ( datatype.Equals( "xsd:date" ) || datatype.Equals( "xsd:datetime" ) ) ) {
				DateTimeFormat inputDtf = DateTimeFormat.ParseDate( srcval , false , true );
				if ( datatype.EndsWith( "xsd:datetime" ) ) {
					ret = inputDtf.ToFormattedDateString( DATETIME_FORMAT );
				} else if ( datatype.EndsWith( "xsd:date" ) ) {
					ret = inputDtf.ToFormattedDateString( DATE_FORMAT );
				}
			}
			return ret;
		}
		public string GetDescription() {
			RSBContent desc = new RSBContent();
			desc.AppendLine( "<rsb:info                     desc='Updates an entity or set of entities on a given table.'>" );
			desc.AppendLine( "<input name='*'               desc='Inputs may vary for various operations.' />" );
			desc.AppendLine( "<output name='id'             desc='Id of the updated entity.' />" );
			desc.AppendLine( "<output name='*'              desc='Entities may be returned with additional values.' />" );
			desc.AppendLine( "</rsb:info>" );
			string description = desc.ToString();
			return description;
		}

		/// <summary>
		/// Each token must implement RowSource, because it is cast before its row is taken.
		/// </summary>
		public void AppendObject( MToken token ) {
			ResultRow row = ( ( RowSource ) token ).GetRow();
			this.rows.Add( row );
		}

		/// <summary>
		/// Reads only the first row. On an empty list nothing is set and OnRead is not called.
		/// </summary>
		private void ProcessRow( RowList rows ) {
			if ( rows.Size() > 0 ) {
				ResultRow row = ( ResultRow ) rows.GetItem( 0 );
				commandTokens.SetAttribute( "id" , row.GetValue( "id" ) );
				// The key is set as written, "successs", from the row's sf:success value.
				commandTokens.SetAttribute( "successs" , row.GetValue( "sf:success" ) );
				commandTokens.OnRead();
			}
		}
	}

	/// <summary>
	/// Inserts an Attachment record under the parent named by objectid and returns the new id.
	/// </summary>
	internal class SalesforceOpsUploadAttachmentCommand : Command, Serializable, RowAppender {
		public SalesforceOpsUploadAttachmentCommand() {
		}

		public void Execute( MTokenCollection commandTokenStack ) {
			SetCommandTokensIntoLogObject( commandTokenStack );

			string base64Data;
			string fileName;
			// Accepts either both base64data and filename, or a fullpath to a file that exists. If
			// only one of the first pair is given, the fullpath route is required.
			if ( !LogMessageGenerator.IsNull( commandTokenStack.GetAttribute( "base64data" ) ) && !LogMessageGenerator.IsNull( commandTokenStack.GetAttribute( "filename" ) ) ) {
				base64Data = commandTokenStack.GetAttribute( "base64data" );
				fileName = commandTokenStack.GetAttribute( "filename" );
			} else {
				if ( LogMessageGenerator.IsNull( commandTokenStack.GetAttribute( "fullpath" ) ) ) {
					throw new OperationFailedException( "You must specify either the Base64Data and the FileName or the FullPath to the file." );
				}
				string fullPath = commandTokenStack.GetAttribute( "fullpath" );
				LocalFile file = new LocalFile( fullPath );
				if ( !file.Exists() ) {
					throw new OperationFailedException( "Could not locate the file specified in the FullPath." );
				}
				if ( LogMessageGenerator.IsNull( commandTokenStack.GetAttribute( "filename" ) ) ) {
					// The file name is the text after the last backslash. For example,
					// "C:\docs\a.pdf" gives "a.pdf". A path with no backslash gives LastIndexOf
					// -1, so the whole path is used.
					fileName = fullPath.Substring( fullPath.LastIndexOf( '\\' ) + 1 );
				} else {
					fileName = commandTokenStack.GetAttribute( "filename" );
				}
				// The file bytes are read and base64-encoded, so both input modes reach the
				// request in the same form.
				byte[] contents = LogMessageGenerator.GetFileContents( commandTokenStack , fullPath );
				base64Data = LogMessageGenerator.ToBase64( contents );
			}

			// The extension is the text after the last dot. With no dot, LastIndexOf returns -1
			// and the whole lower-cased name is used; "README" becomes "readme", which matches no
			// branch and stays text/plain.
			string fileExtension = fileName.Substring( fileName.LastIndexOf( '.' ) + 1 ).ToLower();
			string contentType = "text/plain";

			// An extension that matches none of the branches keeps the text/plain default.
			if ( !LogMessageGenerator.IsNull( fileExtension ) ) {
				if ( fileExtension.ToLower().Equals( "xls" ) ) {
					contentType = "application/vnd.ms-excel";
				} else if ( fileExtension.ToLower().Equals( "xlsx" ) ) {
					contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
				} else if ( fileExtension.ToLower().Equals( "txt" ) ) {
					contentType = "text/plain";
				} else if ( fileExtension.ToLower().Equals( "doc" ) ) {
					contentType = "application/msword";
				} else if ( fileExtension.ToLower().Equals( "docx" ) ) {
					contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
				} else if ( fileExtension.ToLower().Equals( "htm" ) || fileExtension.ToLower().Equals( "html" ) ) {
					contentType = "text/html";
				} else if ( fileExtension.ToLower().Equals( "pdf" ) ) {
					contentType = "application/pdf";
				} else if ( fileExtension.ToLower().Equals( "ppt" ) || fileExtension.ToLower().Equals( "pps" ) ) {
					contentType = "application/vnd.ms-powerpoint";
				} else if ( fileExtension.ToLower().Equals( "odt" ) ) {
					contentType = "application/vnd.oasis.opendocument.text";
				} else if ( fileExtension.ToLower().Equals( "ods" ) ) {
					contentType = "application/vnd.oasis.opendocument.spreadsheet";
				} else if ( fileExtension.ToLower().Equals( "rtf" ) ) {
					contentType = "application/rtf";
				} else if ( fileExtension.ToLower().Equals( "csv" ) ) {
					contentType = "text/csv";
				} else if ( fileExtension.ToLower().Equals( "tsv" ) || fileExtension.ToLower().Equals( "tab" ) ) {
					contentType = "text/tab-separated-values";
				} else if ( fileExtension.ToLower().Equals( "sxw" ) ) {
					contentType = "application/vnd.sun.xml.writer";
				}
			} else {
				contentType = "text/plain";
			}

			// Every field is sent as a "new:" value with a matching "datatype:" entry of String.
			request.SetAttr( "objectname" , "Attachment" );
			request.SetAttr( "new:parentid" , commandTokenStack.GetAttribute( "objectid" ) );
			request.SetAttr( "datatype:parentid" , "String" );
			request.SetAttr( "new:name" , fileName );
			request.SetAttr( "datatype:name" , "String" );
			request.SetAttr( "new:body" , base64Data );
			request.SetAttr( "datatype:body" , "String" );
			request.SetAttr( "new:contenttype" , contentType );
			request.SetAttr( "datatype:contenttype" , "String" );

			( ( NativeCommandRunner ) commandTokenStack ).Execute( new NativeInsertHandler() , request , this );

			// The new id is read from the first appended row as sf:id.
			ResultRow row = ( ResultRow ) this.rows.ElementAt( 0 );
			commandTokenStack.SetAttribute( "id" , row.GetValue( "sf:id" ) );
			commandTokenStack.OnRead();

			// Rows are cleared after use so that the next execution starts with an empty list.
			this.rows.Clear();
		}


		public void AppendObject( MToken token ) {
			ResultRow row = ( ( RowSource ) token ).GetRow();
			this.rows.Add( row );
		}
		public string GetDescription() {
			RSBContent desc = new RSBContent();
			desc.AppendLine( "<rsb:info                     desc='Perform a TwitterOps operation.'>" );
			desc.AppendLine( "<input name='*'               desc='Inputs may vary for various operations.' />" );
			desc.AppendLine( "<output name='id'             desc='Id of the returned entity.' />" );
			desc.AppendLine( "<output name='*'              desc='Entities may be returned with many values.' />" );
			desc.AppendLine( "</rsb:info>" );
			string description = desc.ToString();
			return description;
		}
	}
}
