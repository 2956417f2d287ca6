/*
 * Adapts a generic OData query and write engine to a directory service reached through Graph
 * endpoints. DirectoryRoleFilter decides, for each filter node, navigation or aggregate, whether
 * the work goes to the server or stays local, and which relation columns allow a pushed join.
 * AzureAdConnection holds static state shared by everything here: the base URL and several
 * resource-name lists. ApplyDefaults must run before BaseUrl is read, because it is what writes
 * that static. The password and member-check operations post JSON directly with the connection's
 * bearer token, the domain operations wrap batch insert and delete, and OperationDispatcher routes
 * an operation name to one handler.
 */
using System;
using System.Data;

namespace Compression {
    /// <summary>
    /// Query executor whose overrides decide what part of a query can be sent to the server.
    /// Anything rejected here is left for the base executor to evaluate locally.
    /// </summary>
    internal class DirectoryRoleFilter
        : ODataQueryExecutor {
    		/// <summary>
    		/// Sets the preferred format and stores the restrictions in the private field before
    		/// delegating, so both are already set while the base builds the result.
    		/// </summary>
    		protected internal override QueryResult ProcessQueryRoot( SchemaRestrictions restrictions ) {
    			this.PreferredFormat = "none";
    			this.Restrictions = restrictions;
    			QueryResult resultTable = base.ProcessQueryRoot( restrictions );
    			return resultTable;
    		}
    		/// <summary>
    		/// The inline-count builder is assigned before the base call, so the base configuration
    		/// runs with that builder already in place rather than replacing it afterwards.
    		/// </summary>
    		protected internal override void ConfigureFeedBuilder( ) {
    			this.FeedBuilder = new InlineCountQueryBuilder( );
    			base.ConfigureFeedBuilder( );
    		}
    		/// <summary>
    		/// Walks the filter tree recursively. A node can be pushed only if every leaf under it
    		/// passes. For example, `a eq 1 and b like &lt;contains-pattern&gt;` on users yields
    		/// true for the left side and false for the right, so the whole AND stays local.
    		/// </summary>
    		protected internal override bool CanPushDownFilter( ExpressionNode2 expression ) {
    			if ( expression is LogicalExpression ) {
    				// On the directoryroles and roledefinitions tables, no AND/OR combination is
    				// pushed at all, whatever its operands are. The table-name match ignores case.
    				if ( !StringUtil.EqualsIgnoreCase( base.TableDefinition.GetName( ), "directoryroles" ) && !StringUtil.EqualsIgnoreCase( base.TableDefinition.GetName( ), "roledefinitions" ) ) {
    					// Both sides are evaluated before the && test rather than short-circuited,
    					// so diagnostics are recorded for a failing right side even when the left
    					// side already failed.
    					bool leftSupported = this.CanPushDownFilter( ( ( LogicalExpression )expression ).GetLeft( ) );
    					bool rightSupported = this.CanPushDownFilter( ( ( LogicalExpression )expression ).GetRight( ) );
    					return ( leftSupported && rightSupported );
    				}
    				else {
    					return false;
    				}
    			}
    			else if ( expression is NotExpression ) {
    				// A NOT is pushable exactly when its operand is; the negation itself adds no
    				// restriction.
    				return this.CanPushDownFilter( ( ( NotExpression )expression ).GetOperand( ) );
    			}
    			else if ( expression is ComparisonExpression && ( ( ComparisonExpression )expression  ).GetOperator( ) != BinaryOperator.In  ) {
    				ComparisonExpression comparison = ( ComparisonExpression )expression;
    				OperandBase left;
    				OperandBase right;
    				BinaryOperator op ;
    				left = new OperandBase( );
    				right = new OperandBase( );
    				op = comparison.GetOperator( );
    				// ResolveOperands fills the two empty operand objects. A CodedException from
    				// it is swallowed, which leaves left.Column unset so the null check below
    				// rejects the push.
    				try {
    					UriFormatter.ResolveOperands( comparison, left, right, this.ColumnDescriptors, op, "" );
    				}
    				catch ( CodedException ) {
    				}
    				// Without a resolved column on the left, there is no column metadata to check
    				// supported operators against, so the comparison stays local.
    				if ( left.Column == null ) {
    					return false;
    				}
    				// For LIKE, the right operand's text is classified. Contains, EndsWith and
    				// general patterns are rejected with a diagnostic. Any other kind falls
    				// through to the operator check.
    				if ( op.Equals( BinaryOperator.Like  ) ) {
    					LikePatternParser.LikePatternKind patternKind ;
    					patternKind = LikePatternParser.Parse( right.Value );
    					if ( patternKind.Equals( LikePatternParser.LikePatternKind.Contains  ) || patternKind.Equals( LikePatternParser.LikePatternKind.EndsWith  ) || patternKind.Equals( LikePatternParser.LikePatternKind.Pattern  ) ) {
    						this.AddDiagnostic( comparison, DiagnosticKind.Unsupported );
    						return false;
    					}
    				}
    				// Each column carries an "other:supportedoperators" property. A missing or
    				// empty value means no operator is pushable on that column; otherwise the
    				// operator must appear in that list.
    				if ( StringUtil.IsNullOrEmpty( left.Column.GetProperty( "other:supportedoperators" ) ) || !UriFormatter.IsOperatorSupported( left.Column.GetProperty( "other:supportedoperators" ), op ) ) {
    					this.AddDiagnostic( comparison, DiagnosticKind.Unsupported );
    					return false;
    				}
    				return true;
    			}
    			// IN is never pushed. A diagnostic is added only when the right side is an
    			// ExpressionItem or TypedLiteral; other right-side forms return false silently.
    			if ( expression is ComparisonExpression && ( ( ComparisonExpression )expression  ).GetOperator( ) == BinaryOperator.In  ) {
    				if ( ( ( ComparisonExpression )expression  ).GetValue( ) is ExpressionItem || ( ( ComparisonExpression )expression  ).GetValue( ) is TypedLiteral ) {
    					this.AddDiagnostic( ( ( ComparisonExpression )expression  ).GetValue( ), DiagnosticKind.Unsupported );
    				}
    				return false;
    			}
    			// Node kinds not matched above fall back to the base executor's decision.
    			return base.CanPushDownFilter( expression );
    		}
    		/// <summary>
    		/// Navigation is refused outright for the four role-related tables, matched ignoring
    		/// case. All other tables defer to the base.
    		/// </summary>
    		protected internal override bool CanApplyNavigation( ExpressionNode2 node ) {
    			bool canApply;
    			if ( StringUtil.EqualsIgnoreCase( this.RequestContext.GetTableName( ), "DirectoryRoles" ) || StringUtil.EqualsIgnoreCase( this.RequestContext.GetTableName( ), "DirectoryRoleTemplates" ) ) {
    				return false;
    			}
    			if ( StringUtil.EqualsIgnoreCase( this.RequestContext.GetTableName( ), "RoleDefinitions" ) || StringUtil.EqualsIgnoreCase( this.RequestContext.GetTableName( ), "RoleAssignments" ) ) {
    				return false;
    			}
    			canApply = base.CanApplyNavigation( node );
    			return canApply;
    		}
    		/// <summary>
    		/// Refuses a DistinctSpec node named "count" when the current table is in
    		/// ListResourceNames. The lookup ignores case, so a table named "Users" matches the
    		/// entry "users".
    		/// </summary>
    		protected internal override bool CanEvaluateNode( EntityProperty node ) {
    			bool canEvaluate;
    			if ( StringUtil.IndexOfIgnoreCase( AzureAdConnection.ListResourceNames, this.RequestContext.GetTableName( ) ) > -1 && node is DistinctSpec && StringUtil.EqualsIgnoreCase( "count", node.GetName( ) ) ) {
    				return false;
    			}
    			canEvaluate = base.CanEvaluateNode( node );
    			return canEvaluate;
    		}
    		/// <summary>
    		/// Maps a relation and join column to push-down support. Each supported pair returns
    		/// Supported with 1; everything else returns None with -1. For example, relation
    		/// "DirectoryRoleMembers" with column "roleid" passes both case-insensitive checks and
    		/// returns Supported.
    		/// </summary>
    		protected internal override object ResolveRelationLink( ComparisonExpression comparison, UriResolver relation, string columnName ) {
    			string relationName;
    			string[] tableNames;
    			relationName = relation.GetName( );
    			tableNames = new string[] {
    					"deviceregisteredowners",
    					"deviceregisteredusers"
    			};
    			if ( StringUtil.ContainsValue( tableNames, relationName, true ) && StringUtil.EqualsIgnoreCase( columnName, "DeviceId" ) ) {
    				return new PushedJoinInfo( PushedJoinInfo.PushMode.Supported, 1 );
    			}
    			if ( StringUtil.EqualsIgnoreCase( "directoryrolemembers", relationName ) && StringUtil.EqualsIgnoreCase( columnName, "RoleId" ) ) {
    				return new PushedJoinInfo( PushedJoinInfo.PushMode.Supported, 1 );
    			}
    			if ( StringUtil.EqualsIgnoreCase( "administrativeunitmembers", relationName ) && StringUtil.EqualsIgnoreCase( columnName, "UnitId" ) ) {
    				return new PushedJoinInfo( PushedJoinInfo.PushMode.Supported, 1 );
    			}
    			// The same local array is reassigned for the next group of relations, which all
    			// join on UserId.
    			tableNames = new string[] {
    					"userapplicationroleassignments",
    					"usermanagers",
    					"usermemberships",
    					"phoneauthenticationmethods"
    			};
    			if ( StringUtil.ContainsValue( tableNames, relationName, true ) && StringUtil.EqualsIgnoreCase( columnName, "UserId" ) ) {
    				return new PushedJoinInfo( PushedJoinInfo.PushMode.Supported, 1 );
    			}
    			// Group relations are accepted only when the join column is GroupId.
    			tableNames = new string[] {
    					"groupapplicationroleassignments",
    					"groupmembers"
    			};
    			if ( StringUtil.ContainsValue( tableNames, relationName, true ) && StringUtil.EqualsIgnoreCase( columnName, "GroupId" ) ) {
    				return new PushedJoinInfo( PushedJoinInfo.PushMode.Supported, 1 );
    			}
    			// Any relation or column not listed above gets no pushed join.
    			return new PushedJoinInfo( PushedJoinInfo.PushMode.None, -1 );
    		}
    	SchemaRestrictions Restrictions=null;
    }
    /// <summary>
    /// Request part that changes the signed-in user's password with a single POST.
    /// </summary>
    internal class ChangePasswordOperation
        : IRequestPart {
    		public void Execute( IRequestContext context ) {
    			string environment;
    			string url;
    			string currentPassword;
    			string newPassword;
    			DriverConnection connection ;
    			connection = ( DriverConnection )context.GetObject( "connection" );
    			// An empty AzureEnvironment setting falls back to "GLOBAL". That value picks the
    			// Graph base URL the endpoint path is appended to.
    			environment = StringUtil.DefaultIfEmpty( connection.GetSetting( "AzureEnvironment" ), "GLOBAL" );
    			url = CloudEndpoints.GetGraphBase( environment ) + "v1.0/me/changePassword";
    			currentPassword = context.GetInput( "CurrentPassword" );
    			newPassword = context.GetInput( "NewPassword" );
    			{
    				HttpRequest request;
    				JsonBuilder body;
    				ContentKind content ;
    				// Both passwords are checked before any request object is built, so a missing
    				// input fails with code "500" without contacting the server.
    				if ( StringUtil.IsNullOrEmpty( currentPassword ) ) {
    					throw OperationException.CreateError( "500", "Column {0} is required", new object[] {
    							"CurrentPassword"
    					} );
    				}
    				if ( StringUtil.IsNullOrEmpty( newPassword ) ) {
    					throw OperationException.CreateError( "500", "Column {0} is required", new object[] {
    							"NewPassword"
    					} );
    				}
    				{
    					string accessToken;
    					accessToken = connection.GetSetting( "OAuthAccessToken" );
    					request = new HttpRequest( context.GetHttpContext( ), UriFormatter.GetRequestOptions( context ) );
    					request.SetContentType( "application/json" );
    					request.SetAccept( "application/json" );
    					// The bearer token is read from the connection setting at call time. No
    					// refresh is attempted here.
    					request.SetAuthorization( "Bearer " + accessToken );
    					// Marks the body as masked and names the two password fields to be masked.
    					request.SetMaskBody( true );
    					request.SetMaskedFields( "currentPassword,newPassword" );
    					body = new JsonBuilder( );
    					{
    						body.Set( "/json/currentPassword", currentPassword, ValueKindTable<ValueKind>.String );
    						body.Set( "/json/newPassword", newPassword, ValueKindTable<ValueKind>.String );
    						request.SetUrl( url );
    						{
    							content = new ContentKind( request, false );
    							{
    								content.SetBody( body.ToString( ) );
    								// Close runs in finally, so the content is closed even if Send
    								// throws. In that case the exception propagates and no success
    								// row is written.
    								try {
    									content.Send( "POST" );
    								}
    								finally {
    									content.Close( );
    								}
    								{
    									// On a send that returns without error, exactly one row
    									// with Success = "True" is committed.
    									context.SetOutput( "Success", "True" );
    									context.CommitRow( );
    								}
    							}
    						}
    					}
    				}
    			}
    		}
    		/// <summary>
    		/// An empty token signals that no further page follows.
    		/// </summary>
    		public string GetContinuationToken( ) {
    			string token = "";
    			return token;
    		}
    }
    /// <summary>
    /// Request part that asks the server which of the given object ids the user belongs to, and
    /// returns the matches as one joined value.
    /// </summary>
    internal class CheckMemberObjectsOperation
        : IRequestPart {
    		public void Execute( IRequestContext context ) {
    			string environment;
    			string url;
    			string userId;
    			string ids;
    			DriverConnection connection ;
    			connection = ( DriverConnection )context.GetObject( "connection" );
    			environment = StringUtil.DefaultIfEmpty( connection.GetSetting( "AzureEnvironment" ), "GLOBAL" );
    			url = CloudEndpoints.GetGraphBase( environment ) + "v1.0/";
    			userId = context.GetInput( "UserId" );
    			// Ids is a comma-separated list. A missing value becomes empty, and every space is
    			// stripped, so "a, b" becomes "a,b".
    			ids = StringUtil.DefaultIfEmpty( context.GetInput( "Ids" ), "" );
    			ids = StringUtil.Replace( ids, " ", "" );
    			{
    				string accessToken;
    				HttpRequest request;
    				JsonBuilder body;
    				ContentKind content ;
    				string response;
    				RowList<string> values;
    				JsonReader reader;
    				// The empty check comes after space removal, so an input of only spaces is
    				// rejected too.
    				if ( StringUtil.IsNullOrEmpty( ids ) ) {
    					throw OperationException.CreateError( "500", "At least one Id must be specified in the Ids parameter.", new object[] {
} );
    				}
    				// Without a UserId, the call targets the signed-in user's "me" path. Otherwise
    				// the id is URL-encoded into the users path.
    				if ( StringUtil.IsNullOrEmpty( userId ) ) {
    					url += "me/checkMemberObjects";
    				}
    				else {
    					url = url + "users/" + StringUtil.UrlEncode( userId ) + "/checkMemberObjects";
    				}
    				accessToken = connection.GetSetting( "OAuthAccessToken" );
    				request = new HttpRequest( context.GetHttpContext( ), UriFormatter.GetRequestOptions( context ) );
    				request.SetContentType( "application/json" );
    				request.SetAccept( "application/json" );
    				request.SetAuthorization( "Bearer " + accessToken );
    				body = new JsonBuilder( );
    				// Builds a JSON array by quoting around each comma. For example, "a,b" becomes
    				// ["a","b"], stored as raw JSON rather than as a string value.
    				body.Set( "/json/ids", "[\"" + StringUtil.Replace( ids, ",", "\",\"" ) + "\"]", ValueKindTable<ValueKind>.Json );
    				request.SetUrl( url );
    				content = new ContentKind( request, false );
    				content.SetBody( body.ToString( ) );
    				response = null;
    				// The response is only parsed after Send returns. Close in finally releases
    				// the content either way.
    				try {
    					response = new HttpSender( ).Send( content, "POST" );
    				}
    				finally {
    					content.Close( );
    				}
    				values = new RowList<string>( );
    				reader = new JsonReader( );
    				// The response is parsed leniently. If it has no /json/value array, the loop
    				// is skipped and Value is the join of an empty list.
    				reader.SetLenient( true );
    				reader.SetInput( response );
    				reader.Parse( );
    				if ( reader.HasPath( "/json/value" ) ) {
    					reader.Select( "/json/value" );
    					int count, index;
    					count = reader.GetCount( );
    					for ( index = 0 ; index < count ; index++ ) {
    						// Each array element is converted to text before being collected.
    						values.Add( StringUtil.ToText( reader.GetValue( index ), true ) );
    					}
    				}
    				context.SetOutput( "Success", "True" );
    				context.SetOutput( "Value", StringUtil.JoinList( values ) );
    				context.CommitRow( );
    			}
    		}
    		public string GetContinuationToken( ) {
    			string token = "";
    			return token;
    		}
    }
    /// <summary>
    /// Authenticator for the directory service. All its static fields are shared by every instance
    /// and by the other classes in this code.
    /// </summary>
    internal class AzureAdConnection
        : AzureAuthenticator {
    		/// <summary>
    		/// Written only by ApplyDefaults. Because it is static, each call replaces it for every
    		/// reader, so the last environment applied is the one seen.
    		/// </summary>
    		public static string BaseUrl;
    		public static string[] ResourceNames;
    		public static string[] SyncResourceNames;
    		public static string[] ListResourceNames;
    		public static string[] RoleTableNames;
    		/// <summary>
    		/// Fills connection properties that are still empty with service defaults. User and
    		/// password are always removed, and the retry-header settings are always overwritten
    		/// with Retry-After in seconds, whatever was set before.
    		/// </summary>
    		protected internal static void ApplyDefaults( ConnectionProperties properties,  DriverConnection connection ) {
    			{
    				string environment, graphBase;
    				environment = StringUtil.DefaultIfEmpty( connection.GetSetting( "AzureEnvironment" ), "GLOBAL" );
    				graphBase = CloudEndpoints.GetGraphBase( environment );
    				AzureAdConnection.BaseUrl = graphBase + "v1.0/";
    				// Only empty values are replaced, so a caller-supplied url, version or OAuth
    				// endpoint is kept.
    				if ( StringUtil.IsNullOrEmpty( properties.GetValue( "url" ) ) ) {
    					properties.SetValue( "url", AzureAdConnection.BaseUrl );
    				}
    				if ( StringUtil.IsNullOrEmpty( properties.GetValue( "odataversion" ) ) ) {
    					properties.SetValue( "odataversion", "4.0" );
    				}
    				if ( StringUtil.IsNullOrEmpty( properties.GetValue( "version" ) ) ) {
    					properties.SetValue( "version", "2.0" );
    				}
    				if ( StringUtil.IsNullOrEmpty( properties.GetValue( "OAuthAuthorizationUrl" ) ) ) {
    					properties.SetValue( "OAuthAuthorizationUrl", CloudEndpoints.GetAuthorizeUrl( environment, "common", 1 ) );
    				}
    				if ( StringUtil.IsNullOrEmpty( properties.GetValue( "OAuthAccessTokenUrl" ) ) ) {
    					properties.SetValue( "OAuthAccessTokenUrl", CloudEndpoints.GetTokenUrl( environment, "common", 1 ) );
    				}
    				if ( StringUtil.IsNullOrEmpty( properties.GetValue( "format" ) ) ) {
    					properties.SetValue( "format", "JSON" );
    				}
    				properties.RemoveValue( "user" );
    				properties.RemoveValue( "password" );
    				properties.SetValue( "retryHeaderTimeToWaitName", "Retry-After" );
    				properties.SetValue( "retryHeaderTimeUnit", "second" );
    			}
    		}
    		/// <summary>
    		/// Only the value "AdminAuthURL" changes behaviour, by enabling the broad scope list in
    		/// CreateConnectionParameters.
    		/// </summary>
    		string authUrlName="AuthURL";
    		protected internal IRequestContext RequestContext=null;
    		protected internal ConnectionProperties ConnectionSettings=null;
    		public AzureAdConnection( ) {
    		}
    		public AzureAdConnection( string authUrlName ) {
    			this.authUrlName = authUrlName;
    		}
    		/// <summary>
    		/// Builds OAuth parameters and picks a scope in order. First, the connection's scope is
    		/// used when the context supplies none. Next, a client grant or service-principal
    		/// scheme gets the ".default" scope. Last, admin mode with no context scope gets the
    		/// fixed admin list. If none apply, the base parameters' scope is left as is.
    		/// </summary>
    		public override ConnectionProperties CreateConnectionParameters( IRequestContext context ) {
    			ConnectionProperties parameters ;
    			ServiceContext connection ;
    			string grantType;
    			parameters = base.CreateConnectionParameters( context );
    			connection = ( ServiceContext )context.GetObject( "connection" );
    			// The grant type is compared to "CLIENT" ignoring case in the scope selection
    			// below.
    			grantType = connection.GetSetting( "oauthgranttype" );
    			parameters.SetValue( "oauthendpointversion", "2.0" );
    			parameters.SetValue( "useEvdeFenCallback", "true" );
    			if ( StringUtil.EqualsIgnoreCase( connection.GetSetting( "" ), "AzureAD" ) && !StringUtil.IsNullOrEmpty( connection.GetSetting( "" ) ) ) {
    				throw OperationException.CreateError( "500", "If specifying an OAuthJWTCert set AuthScheme to AzureServicePrincipalCert instead of AzureAD.", new object[] {
} );
    			}
    			// For example, with no context scope and a connection scope of "X", the parameters
    			// get "X" and the later branches are skipped.
    			if ( StringUtil.IsNullOrEmpty( context.GetInput( "scope" ) ) && !StringUtil.IsNullOrEmpty( connection.GetSetting( "scope" ) ) ) {
    				parameters.SetValue( "scope", connection.GetSetting( "scope" ) );
    			}
    			else if ( ( !StringUtil.IsNullOrEmpty( grantType ) && StringUtil.EqualsIgnoreCase( grantType, "CLIENT" ) ) || StringUtil.EqualsIgnoreCase( connection.GetSetting( "" ), "azureServicePrincipal" ) || StringUtil.EqualsIgnoreCase( connection.GetSetting( "" ), "azureServicePrincipalCert" ) ) {
    				parameters.SetValue( "scope", "https://graph.microsoft.com/.default" );
    			}
    			else if ( StringUtil.IsNullOrEmpty( context.GetInput( "scope" ) ) && StringUtil.EqualsIgnoreCase( this.authUrlName, "AdminAuthURL" ) ) {
    				// Requested only when the instance was built with "AdminAuthURL" and the
    				// context gives no scope.
    				parameters.SetValue( "scope", "https://graph.microsoft.com/group.readwrite.all https://graph.microsoft.com/user.read.all https://graph.microsoft.com/user.read https://graph.microsoft.com/directory.readwrite.all https://graph.microsoft.com/RoleManagement.ReadWrite.Directory https://graph.microsoft.com/directory.accessasuser.all https://graph.microsoft.com/domain.readwrite.all https://graph.microsoft.com/device.read.all https://graph.microsoft.com/RoleManagement.Read.Directory https://graph.microsoft.com/organization.Read.all https://graph.microsoft.com/Application.ReadWrite.all https://graph.microsoft.com/groupmember.readwrite.all https://graph.microsoft.com/AuditLog.Read.All https://graph.microsoft.com/DeviceLocalCredential.Read.All" );
    			}
    			return parameters;
    		}
    		public override string GetTokenUrl( ) {
    			string value;
    			value = "SB2sY8nlp01pvyfbYh6K/bapscMzlTCTp7S5MdsmQkhfbOdVsRmBGQCMzHJYGt9O";
    			return value;
    		}
    		public override string GetRedirectUrl( ) {
    			string value;
    			value = "pzHvro/Q9g8M23Iie3p8xPNDw7flGC66kgGXCbhmDzliTLUS1Zr1kXl8bqBHBNxO";
    			return value;
    		}
    		/// <summary>
    		/// Returns the Graph service root as a constant, independent of the configured
    		/// environment.
    		/// </summary>
    		public override string GetAuthorizationUrl( ) {
    			string value;
    			value = "https://graph.microsoft.com/";
    			return value;
    		}
    		/// <summary>
    		/// Fills the shared lists once per process. ResourceNames has 18 entries;
    		/// SyncResourceNames and ListResourceNames have 15 each; RoleTableNames has 6.
    		/// </summary>
    		static AzureAdConnection( ) {
    			AzureAdConnection.ResourceNames = new string[] {
    					"domains",
    					"devices",
    					"users",
    					"directoryRoles",
    					"organization",
    					"groups",
    					"directoryRoleTemplates",
    					"contracts",
    					"contacts",
    					"roleDefinitions",
    					"roleAssignments",
    					"administrativeUnits",
    					"applications",
    					"directoryAudits",
    					"signIns",
    					"onPremisesDirectorySynchronization",
    					"deviceLocalCredentials",
    					"subscribedSKUs"
    			};
    			// Differs from ResourceNames by leaving out contracts, roleDefinitions and
    			// roleAssignments.
    			AzureAdConnection.SyncResourceNames = new string[] {
    					"domains",
    					"devices",
    					"users",
    					"directoryRoles",
    					"organization",
    					"directoryRoleTemplates",
    					"contacts",
    					"administrativeUnits",
    					"groups",
    					"applications",
    					"directoryAudits",
    					"signIns",
    					"onPremisesDirectorySynchronization",
    					"deviceLocalCredentials",
    					"subscribedSKUs"
    			};
    			// Read by DirectoryRoleFilter.CanEvaluateNode through a case-insensitive lookup,
    			// so the camelCase entries match any casing of the table name. Unlike
    			// ResourceNames, it leaves out directoryRoleTemplates, roleDefinitions and
    			// roleAssignments.
    			AzureAdConnection.ListResourceNames = new string[] {
    					"domains",
    					"devices",
    					"users",
    					"groups",
    					"directoryRoles",
    					"organization",
    					"contracts",
    					"contacts",
    					"administrativeUnits",
    					"applications",
    					"directoryAudits",
    					"signIns",
    					"onPremisesDirectorySynchronization",
    					"deviceLocalCredentials",
    					"subscribedSKUs"
    			};
    			// Entries are all lowercase, unlike the other lists.
    			AzureAdConnection.RoleTableNames = new string[] {
    					"directoryroles",
    					"directoryroletemplates",
    					"roledefinitions",
    					"roleassignments",
    					"subscribedskus",
    					"profilecardproperties"
    			};
    		}
    }
    /// <summary>
    /// Deletes one row identified by an id taken from the query's filter.
    /// </summary>
    internal class DomainDeleteOperation
        : DeleteBatchOperation,IRequestPart {
    		public void Execute( IRequestContext context ) {
    			string tableName, id;
    			// The base is configured first so that Parameters and Connection exist before
    			// ApplyDefaults fills them.
    			base.ConfigureRequest( context );
    			this.ContentFormat = "json";
    			base.SetDateTimeOffsetFormat( "" );
    			this.ODataVersionSetting = "4.0";
    			AzureAdConnection.ApplyDefaults( this.Parameters,  this.Connection );
    			this.Query = ( QueryOperation )context.GetObject( "query" );
    			tableName = this.Query.GetTable( ).GetName( );
    			// The id must appear as a filter value on the "id" column. Without it, the delete
    			// fails with code "500" before any request is sent.
    			id = UriFormatter.FindFilterValue( this.Query.GetTable( ).GetCriteria( ), "id" );
    			{
    				string baseUrl;
    				baseUrl = AzureAdConnection.BaseUrl;
    				if ( StringUtil.IsNullOrEmpty( id ) ) {
    					throw OperationException.CreateError( "500", "Column {0} is required", new object[] {
    							"id"
    					} );
    				}
    				// ETags are turned off and the id-style URL is not used for this delete.
    				this.Parameters.SetValue( "useetags", "false" );
    				this.UseIdUrl = false;
    				try {
    					{
    						base.ExecuteOperation( context );
    					}
    				}
    				catch ( CodedException ex ) {
    					{
    						string message;
    						message = StringUtil.GetMessage( ex );
    						if ( message.Contains( "Resource could not be discovered." ) || message.Contains( "Invalid object identifier" ) ) {
    							throw new ODataServiceException( message );
    						}
    						if ( message.Contains( "Domain deletion attempt failed" ) ) {
    						}
    						else {
    							throw;
    						}
    					}
    				}
    			}
    		}
    		protected internal QueryOperation Query=null;
    		/// <summary>
    		/// Explicit interface member that returns the base class's empty payload as the token.
    		/// </summary>
    		string IRequestPart.GetContinuationToken( ) {
    			string token;
    			token = base.GetEmptyPayload( );
    			return token;
    		}
    }
    /// <summary>
    /// Inserts a row through the batch insert base. The post body is built here instead of from the
    /// generic column writer.
    /// </summary>
    internal class DomainInsertOperation
        : InsertBatchOperation,IRequestPart {
    		public void Execute( IRequestContext context ) {
    			base.ConfigureRequest( context );
    			this.ODataVersionSetting = "4.0";
    			base.SetDateTimeOffsetFormat( "" );
    			this.Query2 = ( QueryOperation )context.GetObject( "query" );
    			// ApplyDefaults runs before BaseUrl is read below, so the path reflects this
    			// connection's environment rather than a value left by another connection.
    			AzureAdConnection.ApplyDefaults( this.Parameters,  this.Connection );
    			{
    				string tableName, baseUrl;
    				tableName = this.Query2.GetTable( ).GetName( );
    				baseUrl = AzureAdConnection.BaseUrl;
    				// Inserts into OnPremisesDirectorySynchronization are rejected with code "500"
    				// before any request is built.
    				if ( StringUtil.EqualsIgnoreCase( tableName, "OnPremisesDirectorySynchronization" ) ) {
    					throw OperationException.CreateError( "500", "This table does not support '{0}'.", new object[] {
"inserts"
					} );
    				}
    				// The prebuilt body goes in through the "postdata" parameter, and the base URL
    				// becomes the relative path for the base execution.
    				this.Parameters.SetValue( "postdata", this.BuildPostData( tableName ) );
    				this.RelativePath = baseUrl;
    				{
    					base.ExecuteOperation( context );
    				}
    			}
    		}
    		/// <summary>
    		/// Only the domains table gets content: its required Id value from the insert is
    		/// written to the body. For any other table nothing is set on the builder before it is
    		/// serialized.
    		/// </summary>
    		private string BuildPostData( string tableName) {
    			JsonBuilder body ;
    			body = new JsonBuilder( );
    			if ( StringUtil.EqualsIgnoreCase( tableName, "domains" ) ) {
    				string id ;
    				id = UriFormatter.FindColumnValue( this.Query2.GetTable( ).GetValues( ), "id" );
    				if ( StringUtil.IsNullOrEmpty( id ) ) {
    					throw OperationException.CreateError( "500", "Column {0} is required", new object[] {
							"Id"
						} );
    				}
    				body.Set( "json/id", id, ValueKindTable<ValueKind>.String );
    			}
    			return body.ToString( );
    		}
    		/// <summary>
    		/// A column is written only when its "other:includeinpostdata" property parses true. A
    		/// missing or unparseable value defaults to true, so only an explicit false excludes
    		/// the column.
    		/// </summary>
    		protected internal virtual void WritePropertyValue( ColumnInfo column, string path, ODataRequest request, string prefix, LookupTable<string, ColumnInfo> columns ) {
    			if ( StringUtil.ParseBool( column.GetProperty( "other:includeinpostdata" ), true ) ) {
    				{
    					base.WritePropertyValue( column, path, request, prefix, columns );
    				}
    			}
    		}
    		protected internal QueryOperation Query2=null;
    		/// <summary>
    		/// Explicit interface member that returns the base class's empty body as the token.
    		/// </summary>
    		string IRequestPart.GetContinuationToken( ) {
    			string token;
    			token = base.GetEmptyBody( );
    			return token;
    		}
    }
    /// <summary>
    /// Entry point for named operations. It configures the request once, validates the name against
    /// the connection, then runs exactly one handler with the shared parameters.
    /// </summary>
    internal class OperationDispatcher
        : ODataRequestWriter,IRequestPart {
    		/// <summary>
    		/// A null token means no continuation is offered for dispatched operations.
    		/// </summary>
    		public string GetContinuationToken( ) {
    			string token;
    			token = null;
    			return token;
    		}
    		public void Execute( IRequestContext context ) {
    			string operationName;
    			{
    				DriverConnection connection ;
    				// Configuration must come first so that this.Parameters is populated before it
    				// is handed to the chosen handler.
    				this.ConfigureRequest( context );
    				operationName = context.GetInput( "operationName" );
    				connection = ( DriverConnection )context.GetObject( "connection" );
    				// The connection checks the constraint type and operation name before any
    				// handler is chosen. Whether it throws on a mismatch is up to CheckOperation.
    				connection.CheckOperation( context.GetInput( "constraintType" ),  operationName );
    				// Names are compared ignoring case, so "addmember" and "AddMember" select the
    				// same handler. The first match in the chain wins.
    				if ( StringUtil.EqualsIgnoreCase( operationName, "ActivateDirectoryRole" ) ) {
    					context.RunOperation( new ActivateDirectoryRole( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "AddMember" ) ) {
    					context.RunOperation( new AddDirectoryRoleMember( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RemoveMember" ) ) {
    					context.RunOperation( new DirectoryRoleMemberRemoveCommand( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "VerifyDomain" ) ) {
    					context.RunOperation( new VerifyDomain( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "PromoteDomain" ) ) {
    					context.RunOperation( new DomainPromoteCommand( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "AddUserApplicationRoleAssignment" ) ) {
    					context.RunOperation( new AssignUserAppRole( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "AddGroupApplicationRoleAssignment" ) ) {
    					context.RunOperation( new AssignAppRoleToGroup( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "CheckMemberObjectsForUser" ) ) {
    					context.RunOperation( new CheckMemberObjectsOperation( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RemoveUserApplicationRoleAssignment" ) ) {
    					context.RunOperation( new RemoveAppRoleAssignment( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RemoveGroupApplicationRoleAssignment" ) ) {
    					context.RunOperation( new GroupAppRoleAssignmentDeleteCommand( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "AddGroupMember" ) ) {
    					context.RunOperation( new AddGroupMember( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RemoveGroupMember" ) ) {
    					context.RunOperation( new GroupMemberRemoveCommand( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "AssignManager" ) ) {
    					context.RunOperation( new SetUserManager( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RemoveManager" ) ) {
    					context.RunOperation( new UserManagerRemoveCommand( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "AssignLicense" ) ) {
    					context.RunOperation( new AssignUserLicense( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "ResetPassword" ) ) {
    					context.RunOperation( new ResetUserPassword( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "ChangePassword" ) ) {
    					context.RunOperation( new ChangePasswordOperation( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "InviteExternalUser" ) ) {
    					context.RunOperation( new InviteUserOperation( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "AddGroupOwner" ) ) {
    					context.RunOperation( new AddGroupOwner( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RemoveGroupOwner" ) ) {
    					context.RunOperation( new GroupOwnerRemoveCommand( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "AddPhoneAuthenticationMethod" ) ) {
    					context.RunOperation( new AddPhoneAuthMethod( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "UpdatePhoneAuthenticationMethod" ) ) {
    					context.RunOperation( new UpdatePhoneNumber( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RemovePhoneAuthenticationMethod" ) ) {
    					context.RunOperation( new DeletePhoneMethod( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "AddPrivilegedRole" ) ) {
    					context.RunOperation( new AssignDirectoryRole( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RemovePrivilegedRole" ) ) {
    					context.RunOperation( new RequestRoleEligibility( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RemoveUserPhoto" ) ) {
    					context.RunOperation( new DeleteUserPhoto( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RetrieveUserPhoto" ) ) {
    					context.RunOperation( new GetUserPhoto( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "UpdateUserPhoto" ) ) {
    					context.RunOperation( new UpdateUserPhoto( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RetrieveManagerChain" ) ) {
    					context.RunOperation( new GetUserManager( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "AddProfileCardProperty" ) ) {
    					context.RunOperation( new UpdateProfileCardProperty( ), this.Parameters );
    				}
    				else if ( StringUtil.EqualsIgnoreCase( operationName, "RemoveProfileCardProperty" ) ) {
    					context.RunOperation( new DeleteProfileCardProperty( ), this.Parameters );
    				}
    				else {
    					// Any name not matched above fails with code "500" and quotes the name
    					// back in the message.
    					throw new CodedException( "500", StringUtil.Format( "The provider does not allow the \"{0}\" operation.", operationName) );
    				}
    			}
    		}
    }
}
