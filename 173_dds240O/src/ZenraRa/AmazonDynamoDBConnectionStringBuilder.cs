using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Collections;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Data.Odbc;

namespace ZenraRa
{
	/// <summary>
	/// Provides the ability to dynamically build new connection strings for AmazonDynamoDB.Net and examine the contents of existing ones.
	/// </summary>
	[DefaultProperty("UseLakeFormation")]
	[TypeConverter(typeof(AmazonDynamoDBConnectionStringBuilderPropertySorter))]
	public class AmazonDynamoDBConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Created on first use through PropertyManagerInternal and replaced whenever a non-empty
		/// connection string is assigned. Every typed property reads and writes its value here.
		/// </summary>
		private dds240O.PropertyManager _platPropertyManager;
		/// <summary>
		/// Holds values for keys in ProviderUndocumentedPropertyList, stored as strings under their
		/// lower-case, space-free names. It is created on first use and dropped by Clear.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Records each value passed through SetValue under its lower-case, space-free key. It is
		/// created on first use and dropped by Clear.
		/// </summary>
		private dds240O.Oky _userInputProperties;

		/// <summary>
		/// Hidden from property grids because it is plumbing, not a connection setting.
		/// </summary>
		[Browsable(false)]
		internal dds240O.PropertyManager PropertyManagerInternal
		{
			get
			{
				// Lazily built with a null argument so a builder made without a connection string
				// still has a manager. The ConnectionString setter builds one from the detected
				// platform instead.
				if(_platPropertyManager == null)
				{
					_platPropertyManager = dds240O.PropertyManager.G(null);
				}
				return _platPropertyManager;
			}
		}

		/// <summary>
		/// Initializes a new instance of the AmazonDynamoDBConnectionStringBuilder class.
		/// </summary>
		public AmazonDynamoDBConnectionStringBuilder() : this("")
		{
		}

		/// <summary>
		/// Filled from the manager on the first read of Keys and reused afterwards.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Case-insensitive ordinal comparer for keyword matching, independent of culture.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Initializes a new instance of the AmazonDynamoDBConnectionStringBuilder class using the supplied connection string.
		/// </summary>
		/// <param name="connString">The connection string to parse for initial key/value pairs to populate the collection.</param>
		public AmazonDynamoDBConnectionStringBuilder(string connString)
		{
			// Routes through the ConnectionString setter, so the empty string from the default
			// constructor only resets the base store and leaves the manager to be created lazily.
			this.ConnectionString = connString;
		}

		/// <summary>
		/// Gets or sets the connection string associated with the AmazonDynamoDBConnectionStringBuilder.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				// The output is rebuilt from the typed store on every read rather than returned
				// from the base string, so it reflects values set through the typed properties.
				XmlDataProvider.ConnectionStringComposer connectionStringBuilder = new XmlDataProvider.ConnectionStringComposer();
				string key;
				object value;
				foreach(string keyword in Keys)
				{
					// Keys are lowered because ShouldSerialize, TryGetValue and the indexer are
					// given the lower-case form.
					key = keyword.ToLowerInvariant();
					// Only keys that should be serialized and that resolve to a value are written,
					// which keeps untouched settings out of the output.
					if(ShouldSerialize(key) && TryGetValue(key, out value))
					{
						// Values are converted with the invariant culture so numbers and booleans
						// serialize the same way on every locale. A null value is passed through
						// as null instead of being turned into text.
						connectionStringBuilder.Append(key, this[key] == null ? null : Convert.ToString(this[key], CultureInfo.InvariantCulture));
					}
				}
				// Undocumented keys are appended after the documented ones, in the fixed order of
				// ProviderUndocumentedPropertyList, and only when a value was stored for them.
				foreach(string keyword in ProviderUndocumentedPropertyList)
				{
					key = keyword.ToLowerInvariant();
					if (UndocumentedProperties.ContainsKey(key))
					{
						connectionStringBuilder.Append(key, UndocumentedProperties[key]);
					}
				}
				// The builder formats the final string, so quoting and separators come from it
				// rather than from this loop.
				return connectionStringBuilder.GetConnectionString();
			}
			set
			{
				// Null or empty skips platform detection and parsing; only the base store is
				// reset.
				if(string.IsNullOrEmpty(value))
				{
					base.ConnectionString = value;
				}
				else
				{
					// The manager is replaced before parsing, so values held by the previous
					// manager are not carried over. The platform is read from the raw string, e.g.
					// "EvdeFenApp=excel;..." gives "excel", and it falls back to "odbc" when that
					// key is absent.
					_platPropertyManager = dds240O.PropertyManager.G(GetPlatform(value));
					// The parser yields one key/value pair per call and null when the input is
					// exhausted.
					XmlDataProvider.ConnectionStringReader cp = new XmlDataProvider.ConnectionStringReader(value);
					XmlDataProvider.ConnectionStringPair kp;
					XmlDataProvider.ConnectionStringComposer connectionStringBuilder = new XmlDataProvider.ConnectionStringComposer();
					// Each pair is re-emitted through the builder so the base store receives a
					// normalized string rather than the caller's exact text.
					while((kp = cp.GetNextPair()) != null)
					{
						connectionStringBuilder.Append(kp.Left, kp.Right);
					}
					// Only the base store is assigned here; the typed properties read from the new
					// manager.
					base.ConnectionString = connectionStringBuilder.GetConnectionString();
				}
			}
		}

		/// <summary>
		/// The AWS authentication scheme to use.
		/// </summary>
		/// <remarks>
		/// When using AwsCredentialsFile, the path to the credentials provider to use may be set in Credentials File.
		/// 
		/// </remarks>
		[Category("AWS Authentication")]
		[DisplayName("Auth Scheme")]
		[DefaultValue("AwsRootKeys")]
		[Description("Specifies the type of authentication to use when connecting to Amazon DynamoDB. If this property is left blank, the default authentication is used.")]
		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("ADFS,AwsRootKeys,AwsIAMRoles,AwsEC2Roles,AwsWebIdentity,AwsCredentialsFile,Okta,TemporaryCredentials,PingFederate,AwsCognitoBasic,AwsCognitoSrp")]
		[TypeConverter(typeof(AmazonDynamoDBConnectionStringBuilderConverter))]
		public string AuthScheme
		{
			get
			{
				// Every typed property follows this same pattern: the getter reads only from the
				// manager, and the setter writes the manager first and then the base store through
				// SetValue.
				return PropertyManagerInternal.U;
			}
			set
			{
				// The manager is written before SetValue so both stores agree once the setter
				// returns.
				PropertyManagerInternal.U = value;
				// The display-name key with its spaces goes to the base store. SetValue strips the
				// spaces for the user-input record, e.g. "Auth Scheme" becomes "authscheme".
				SetValue("Auth Scheme", value);
			}
		}

		/// <summary>
		/// Keep the local cache updated with the latest data from the source before resolving queries.
		/// </summary>
		/// <remarks>
		/// Keep the local cache updated with the latest data from the source before resolving queries.
		/// </remarks>
		[DisplayName("Auto Cache")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		[DefaultValue(false)]
		[Category("Caching")]
		public bool AutoCache
		{
			get
			{
				return PropertyManagerInternal.ph;
			}
			set
			{
				PropertyManagerInternal.ph = value;
				// A bool is stored in the base store as its Convert.ToString text, for example
				// "True".
				SetValue("Auto Cache", value);
			}
		}

		/// <summary>
		/// Automatically evaluate secondary indexes based on the queried columns.
		/// </summary>
		/// <remarks>
		/// Set to true to automatically evaluate secondary indexes based on the queried columns. This will improve the performance of queries that use the indexed columns. If set to false, the provider will always attempt to use the primary index, whether or not the column is indexed.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[Description("Specifies whether the provider should automatically detect and use secondary indexes based on the query criteria.")]
		[DisplayName("Auto Detect Index")]
		[Category("")]
		public bool AutoDetectIndex
		{
			get
			{
				return PropertyManagerInternal.m;
			}
			set
			{
				PropertyManagerInternal.m = value;
				SetValue("Auto Detect Index", value);
			}
		}

		/// <summary>
		/// The AWS access key for your AWS account.
		/// </summary>
		/// <remarks>
		/// Specifies your AWS account access key. This value is accessible from your AWS security credentials page.
		/// </remarks>
		[DisplayName("AWS Access Key")]
		[Description("Specifies your AWS account access key. This value is accessible from your AWS security credentials page.")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[Category("AWS Authentication")]
		[DefaultValue("")]
		public string AWSAccessKey
		{
			get
			{
				return PropertyManagerInternal.I;
			}
			set
			{
				PropertyManagerInternal.I = value;
				SetValue("AWS Access Key", value);
			}
		}

		/// <summary>
		/// The hosting region for AWS Cognito.
		/// </summary>
		/// <remarks>
		/// The hosting region for AWS Cognito
		/// </remarks>
		[Category("AWS Authentication")]
		[DisplayName("AWS Cognito Region")]
		[Description("The hosting region for AWS Cognito.")]
		[DefaultValue("NORTHERNVIRGINIA")]
		[TypeConverter(typeof(AmazonDynamoDBConnectionStringBuilderConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,HYDERABAD,JAKARTA,MALAYSIA,MELBOURNE,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,CALGARY,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,SPAIN,STOCKHOLM,ZURICH,TELAVIV,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST,ISOLATEDUSEAST,ISOLATEDUSEASTB,ISOLATEDUSWEST,ISOLATEDEUWEST")]
		public string AWSCognitoRegion
		{
			get
			{
				return PropertyManagerInternal.C;
			}
			set
			{
				PropertyManagerInternal.C = value;
				SetValue("AWS Cognito Region", value);
			}
		}

		/// <summary>
		/// A path to a AWS Credentials file to be used for authentication.
		/// </summary>
		/// <remarks>
		/// If this property is left blank, the default location for the current platform is used.
		/// </remarks>
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Category("AWS Authentication")]
		[DisplayName("AWS Credentials File")]
		[Description("The path to the AWS Credentials File to be used for authentication.")]
		[DefaultValue("")]
		public string AWSCredentialsFile
		{
			get
			{
				return PropertyManagerInternal.H;
			}
			set
			{
				PropertyManagerInternal.H = value;
				SetValue("AWS Credentials File", value);
			}
		}

		/// <summary>
		/// Name of the profile to use
		/// </summary>
		/// <remarks>
		/// If not specified the default profile will be used.
		/// </remarks>
		[Category("AWS Authentication")]
		[DisplayName("AWS Credentials File Profile")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("default")]
		[Description("The name of the profile to be used from the supplied AWSCredentialsFile.")]
		public string AWSCredentialsFileProfile
		{
			get
			{
				return PropertyManagerInternal.V;
			}
			set
			{
				PropertyManagerInternal.V = value;
				SetValue("AWS Credentials File Profile", value);
			}
		}

		/// <summary>
		/// Required for assuming roles in other accounts
		/// </summary>
		/// <remarks>
		/// Required for assuming roles in other accounts
		/// </remarks>
		[MyBrowsable]
		[Category("AWS Authentication")]
		[DisplayName("AWS External Id")]
		[Description("A unique identifier that might be required when you assume a role in another account.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string AWSExternalId
		{
			get
			{
				return PropertyManagerInternal.k;
			}
			set
			{
				PropertyManagerInternal.k = value;
				SetValue("AWS External Id", value);
			}
		}

		/// <summary>
		/// The Identity Pool Id
		/// </summary>
		/// <remarks>
		/// The Identity Pool Id.
		/// </remarks>
		[DisplayName("AWS Identity Pool Id")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("AWS Authentication")]
		[Description("The Identity Pool Id.")]
		[DefaultValue("")]
		public string AWSIdentityPoolId
		{
			get
			{
				return PropertyManagerInternal.pi;
			}
			set
			{
				PropertyManagerInternal.pi = value;
				SetValue("AWS Identity Pool Id", value);
			}
		}

		/// <summary>
		/// The hosting region for your Amazon Web Services.
		/// </summary>
		/// <remarks>
		/// The hosting region for your Amazon Web Services.
		/// </remarks>
		[DefaultValue("NORTHERNVIRGINIA")]
		[MyBrowsable]
		[CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,HYDERABAD,JAKARTA,MALAYSIA,MELBOURNE,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,CALGARY,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,SPAIN,STOCKHOLM,ZURICH,TELAVIV,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST,ISOLATEDUSEAST,ISOLATEDUSEASTB,ISOLATEDUSWEST,ISOLATEDEUWEST")]
		[Description("The hosting region for your Amazon Web Services.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("AWS Authentication")]
		[TypeConverter(typeof(AmazonDynamoDBConnectionStringBuilderConverter))]
		[DisplayName("AWS Region")]
		public string AWSRegion
		{
			get
			{
				return PropertyManagerInternal.w;
			}
			set
			{
				PropertyManagerInternal.w = value;
				SetValue("AWS Region", value);
			}
		}

		/// <summary>
		/// The Amazon Resource Name of the role to assume.
		/// </summary>
		/// <remarks>
		/// The Amazon Resource Name of the role to assume.
		/// </remarks>
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("AWS Role ARN")]
		[DefaultValue("")]
		[Description("The Amazon Resource Name of the role to use when authenticating.")]
		[Category("AWS Authentication")]
		public string AWSRoleARN
		{
			get
			{
				return PropertyManagerInternal.B;
			}
			set
			{
				PropertyManagerInternal.B = value;
				SetValue("AWS Role ARN", value);
			}
		}

		/// <summary>
		/// The AWS account secret key.
		/// </summary>
		/// <remarks>
		/// Specifies your AWS account secret key. This value is accessible from your AWS security credentials page.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[DisplayName("AWS Secret Key")]
		[DefaultValue("")]
		[Category("AWS Authentication")]
		[Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
		public string AWSSecretKey
		{
			get
			{
				return PropertyManagerInternal.pk;
			}
			set
			{
				PropertyManagerInternal.pk = value;
				SetValue("AWS Secret Key", value);
			}
		}

		/// <summary>
		/// A session token representing a temporary security credential.
		/// </summary>
		/// <remarks>
		/// This is a session token representing the temporary security credential. The value will be used for setting the AWSCredentials object to use a session token for authentication.
		/// </remarks>
		[Description("Your AWS session token.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("AWS Authentication")]
		[DisplayName("AWS Session Token")]
		public string AWSSessionToken
		{
			get
			{
				return PropertyManagerInternal.pw;
			}
			set
			{
				PropertyManagerInternal.pw = value;
				SetValue("AWS Session Token", value);
			}
		}

		/// <summary>
		/// The id of the User Pool Client App.
		/// </summary>
		/// <remarks>
		/// The id of the User Pool Client App
		/// </remarks>
		[Description("The User Pool Client App Id.")]
		[DisplayName("AWS User Pool Client App Id")]
		[DefaultValue("")]
		[Category("AWS Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		public string AWSUserPoolClientAppId
		{
			get
			{
				return PropertyManagerInternal.qx;
			}
			set
			{
				PropertyManagerInternal.qx = value;
				SetValue("AWS User Pool Client App Id", value);
			}
		}

		/// <summary>
		/// The App Secret if using an App with a Secret to Connect. This can only be used if the App is created as a Server Client.
		/// </summary>
		/// <remarks>
		/// The App Secret if using an App with a Secret to Connect. This can only be used if the App is created as a Server Client.
		/// </remarks>
		[Description("Optional. The User Pool Client App Secret.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("AWS Authentication")]
		[DisplayName("AWS User Pool Client App Secret")]
		public string AWSUserPoolClientAppSecret
		{
			get
			{
				return PropertyManagerInternal.E;
			}
			set
			{
				PropertyManagerInternal.E = value;
				SetValue("AWS User Pool Client App Secret", value);
			}
		}

		/// <summary>
		/// The id of the User Pool.
		/// </summary>
		/// <remarks>
		/// The User Pool will be created automatically by the provider when using AuthScheme=AwsCognitoSrp, specified on first connection, and reused on subsequent connections until set back to initial value or invalidated.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[Description("The User Pool Id.")]
		[DisplayName("AWS User Pool Id")]
		[DefaultValue("")]
		[Category("AWS Authentication")]
		public string AWSUserPoolId
		{
			get
			{
				return PropertyManagerInternal.r;
			}
			set
			{
				PropertyManagerInternal.r = value;
				SetValue("AWS User Pool Id", value);
			}
		}

		/// <summary>
		/// The OAuth 2.0 access token or OpenID Connect ID token that is provided by the identity provider.
		/// </summary>
		/// <remarks>
		/// The provided token must have been issued to an app created for AWS Cognito Identity pools service. A token will be valid for one hour.
		/// </remarks>
		[Description("The OAuth 2.0 access token or OpenID Connect ID token that is provided by an identity provider.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("AWS Web Identity Token")]
		[Category("AWS Authentication")]
		[DefaultValue("")]
		public string AWSWebIdentityToken
		{
			get
			{
				return PropertyManagerInternal.p;
			}
			set
			{
				PropertyManagerInternal.p = value;
				SetValue("AWS Web Identity Token", value);
			}
		}

		/// <summary>
		/// Set to use batching and configure the size in number of rows.
		/// </summary>
		/// <remarks>
		/// Setting this property will enable request batching for insert/update/delete operations. This will resolve multiple rows in a single request for improved performance. Set this property to the maximum number of rows that can batched together.
		/// </remarks>
		[DisplayName("Batch Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		[Category("")]
		[DefaultValue(0)]
		public int BatchSize
		{
			get
			{
				// An int is stored in the base store through Convert.ToString, which uses the
				// current culture. ConnectionString instead serializes it with the invariant
				// culture.
				return PropertyManagerInternal.sc;
			}
			set
			{
				PropertyManagerInternal.sc = value;
				SetValue("Batch Size", value);
			}
		}

		/// <summary>
		/// The schemas to report to clients.
		/// </summary>
		/// <remarks>
		/// Set this property to a comma-separated list of the schemas to make visible to applications. Only the schemas identified by this property are listed as available catalogs in IDEs and SQL manipulation tools. This property also has the side effect of  qualifying all query references such that other schemas not listed are not seen by applications. This property is useful when working with databases that expose schemas with names the client has problems handling.
		/// 
		/// </remarks>
		[DisplayName("Browsable Schemas")]
		[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		[Category("Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string BrowsableSchemas
		{
			get
			{
				return PropertyManagerInternal.j;
			}
			set
			{
				PropertyManagerInternal.j = value;
				SetValue("Browsable Schemas", value);
			}
		}

		/// <summary>
		/// The connection string for connecting to the cache target.
		/// </summary>
		/// <remarks>
		/// The connection string for connecting to the cache target.
		/// </remarks>
		[DisplayName("Cache Connection")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The connection string for the specified cache database.")]
		[Category("Caching")]
		public string CacheConnection
		{
			get
			{
				return PropertyManagerInternal.a;
			}
			set
			{
				PropertyManagerInternal.a = value;
				SetValue("Cache Connection", value);
			}
		}

		/// <summary>
		/// The driver class of a JDBC driver used for caching.
		/// </summary>
		/// <remarks>
		/// The specified driver is used to connect to the target database for all caching operations.
		/// </remarks>
		[Category("Caching")]
		[DisplayName("Cache Driver")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		public string CacheDriver
		{
			get
			{
				return PropertyManagerInternal.f;
			}
			set
			{
				PropertyManagerInternal.f = value;
				SetValue("Cache Driver", value);
			}
		}

		/// <summary>
		/// The file path where the cache should be stored.
		/// </summary>
		/// <remarks>
		/// When using cache to file caching, this specifies the absolute path to the file where content will be cached.
		/// </remarks>
		[DisplayName("Cache Location")]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("%APPDATA%\\EvdeFen\\AmazonDynamoDB Data Provider")]
		[Category("Caching")]
		[Description("Specifies the path to the cache when caching to a file.")]
		public string CacheLocation
		{
			get
			{
				return PropertyManagerInternal.Q;
			}
			set
			{
				PropertyManagerInternal.Q = value;
				SetValue("Cache Location", value);
			}
		}

		/// <summary>
		/// Store table metadata in the cache, reducing the number of requests to the service.
		/// </summary>
		/// <remarks>
		/// Store table metadata in the cache, reducing the number of requests to the service. The metadata is stored in the location defined by the CacheLocation property.
		/// </remarks>
		[DefaultValue(false)]
		[DisplayName("Cache Metadata")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
		public bool CacheMetadata
		{
			get
			{
				return PropertyManagerInternal.J;
			}
			set
			{
				PropertyManagerInternal.J = value;
				SetValue("Cache Metadata", value);
			}
		}

		/// <summary>
		/// The name of the provider used to connect to the cache.
		/// </summary>
		/// <remarks>
		/// The name of the provider used to connect to the cache. Can be the ADO.NET or OLEDB provider name.
		/// </remarks>
		[DisplayName("Cache Provider")]
		[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Caching")]
		public string CacheProvider
		{
			get
			{
				return PropertyManagerInternal.x;
			}
			set
			{
				PropertyManagerInternal.x = value;
				SetValue("Cache Provider", value);
			}
		}

		/// <summary>
		/// The amount of time the cache is considered valid, in seconds.
		/// </summary>
		/// <remarks>
		/// Set this to the tolerance you would allow for out-of-date results.
		/// </remarks>
		[DisplayName("Cache Tolerance")]
		[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(600)]
		public int CacheTolerance
		{
			get
			{
				return PropertyManagerInternal.b;
			}
			set
			{
				PropertyManagerInternal.b = value;
				SetValue("Cache Tolerance", value);
			}
		}

		/// <summary>
		/// The file path where MFA credentials are saved.
		/// </summary>
		/// <remarks>
		/// When using MFA Authentication, this is the location where the temporary credentials will be saved.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("%APPDATA%\\EvdeFen\\AmazonDynamoDB Data Provider\\CredentialsFile.txt")]
		[DisplayName("Credentials Location")]
		[Category("AWS Authentication")]
		[Description("The location of the settings file where MFA credentials are saved.")]
		public string CredentialsLocation
		{
			get
			{
				return PropertyManagerInternal.o;
			}
			set
			{
				PropertyManagerInternal.o = value;
				SetValue("Credentials Location", value);
			}
		}

		/// <summary>
		/// This property is used for the Oracle Database Gateway for ODBC.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This is the same as the PWD property and is used for testing compatibility
		/// with the Oracle Database Gateway for ODBC. The Oracle Database Gateway for
		/// ODBC calls SQLConnect and passes the "user\@server" syntax for the user id
		/// parameter.  This appears to be a common technique when using the Oracle
		/// Database Gateway for ODBC with other providers.  Setting this property
		/// as well as the PWD in the connection string allows the connection to be tested
		/// via the Oracle Database Gateway.
		/// </para>
		/// <para>
		/// When using the Oracle Database Gateway for ODBC, you must set the provider
		/// connection properties via the SQLConnect function.  Entering the provider
		/// properties in the tnsnames.ora file will result in Oracle Gateway errors.
		/// </para>
		/// </remarks>
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Default Domain")]
		[Description("This property is used for the Oracle Database Gateway for ODBC.")]
		public string DefaultDomain
		{
			get
			{
				return PropertyManagerInternal.y;
			}
			set
			{
				PropertyManagerInternal.y = value;
				SetValue("Default Domain", value);
			}
		}

		/// <summary>
		/// Specifies the AWS account domain.
		/// </summary>
		/// <remarks>
		/// Specifies your AWS domain name. This property allows you to specify your own custom domain, which will have been associated with the service by AWS.
		/// </remarks>
		[Category("AWS Authentication")]
		[Description("Specifies your AWS domain name. Use this property to set a custom domain name if your organization has associated one with AWS.")]
		[DisplayName("Domain")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("amazonaws.com")]
		public string Domain
		{
			get
			{
				return PropertyManagerInternal.N;
			}
			set
			{
				PropertyManagerInternal.N = value;
				SetValue("Domain", value);
			}
		}

		/// <summary>
		/// Specifies whether to detect the foreign keys in ODBC.
		/// </summary>
		/// <remarks>
		/// Specifies whether to detect the foreign keys in ODBC. Enabling it may incur some performance penalty. 
		/// </remarks>
		[DefaultValue(false)]
		[Description("Whether to detect the foreign keys in ODBC.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Enable Foreign Key Detection")]
		[Category("")]
		public bool EnableForeignKeyDetection
		{
			get
			{
				return PropertyManagerInternal.uk;
			}
			set
			{
				PropertyManagerInternal.uk = value;
				SetValue("Enable Foreign Key Detection", value);
			}
		}

		/// <summary>
		/// A password if authentication is being handled by a proxy.
		/// </summary>
		/// <remarks>
		/// If the firewall requires authentication, use FirewallUser and FirewallPassword to authenticate. Depending on the type of firewall, it may be possible to authenticate using the username and password of the currently logged-in Windows user using the FirewallType value of TUNNEL and Firewall Autodetect value of true in connections.
		/// 
		/// 1) PORTABLEHTTP only allows for basic HTTP authentication.
		/// 2) WININET allows for proxy authentication that supports NTLM.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[DisplayName("Firewall Password")]
		[Category("Firewall")]
		public string FirewallPassword
		{
			get
			{
				return PropertyManagerInternal.vc;
			}
			set
			{
				PropertyManagerInternal.vc = value;
				SetValue("Firewall Password", value);
			}
		}

		/// <summary>
		/// If a firewall is being used, the TCP port that traffic would be tunneled on. Generally, the default port is 80 for tunneling and 1080 for socks.
		/// </summary>
		/// <remarks>
		/// If a firewall is being used, the TCP port that traffic would be tunneled on. Generally, the default port is 80 for tunneling and 1080 for socks.
		/// </remarks>
		[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		[DefaultValue(0)]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DisplayName("Firewall Port")]
		public int FirewallPort
		{
			get
			{
				return PropertyManagerInternal.Y;
			}
			set
			{
				PropertyManagerInternal.Y = value;
				SetValue("Firewall Port", value);
			}
		}

		/// <summary>
		/// The name or IP address of a proxy-based firewall.
		/// </summary>
		/// <remarks>
		/// A firewall is a security measure intended to prevent unauthorized connection. Typically it is used to protect TCP/IP ports, blocking all but those specifically configured. Firewalls can also specify handling to apply to particular types of TCP/IP traffic.
		///  
		/// The FirewallType value depends on the firewall being used.
		/// Typically http can be used for a HTTP Proxy by specifying the port, user, and password. However, HTTP proxies/firewalls generally also support 'tunneling' if that capability is enabled on the proxy.
		/// Tunneling requires specifying the type of Tunneling (for example, TUNNEL is a standard HTTP CONNECT proxy), the host and port of the firewall, and sometimes a user and password for authentication.
		/// Some proxies will support username/password authentication to a Windows authentication server such as Active Directory. This is usually done by specifying extra properties.  Check the proxy/firewall documentation to determine what is supported and how to configure it.
		/// TCP proxies, such as SOCKS4 and SOCKS5 are less application specific than HTTP proxies. They typically run at a lower TCP/IP level and allow communication for protocols such as http, as well as other protocols.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall Server")]
		[Category("Firewall")]
		[DefaultValue("")]
		[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		public string FirewallServer
		{
			get
			{
				return PropertyManagerInternal.d;
			}
			set
			{
				PropertyManagerInternal.d = value;
				SetValue("Firewall Server", value);
			}
		}

		/// <summary>
		/// An optional value specifying the type of firewall.
		/// </summary>
		/// <remarks>
		/// The following options are available to all providers:
		/// 
		/// NONE - The provider will not attempt to use a firewall. If a firewall is installed and this value is set, communication errors may occur.
		/// TUNNEL - The provider will attempt to tunnel through the firewall. This requires setting the FirewallServer and FirewallPort properties. The firewall must support HTTP tunneling since every provider is bound to a single application-level protocol. For example, an SMTP provider will be able to tunnel through an HTTP firewall since the server _must_ use the HTTP protocol, even though the application is SMTP.
		/// 
		/// Some providers will support additional values appropriate to that provider. See the provider documentation for details.
		/// </remarks>
		[Category("Firewall")]
		[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[DefaultValue("NONE")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(AmazonDynamoDBConnectionStringBuilderConverter))]
		[DisplayName("Firewall Type")]
		public string FirewallType
		{
			get
			{
				return PropertyManagerInternal.z;
			}
			set
			{
				PropertyManagerInternal.z = value;
				SetValue("Firewall Type", value);
			}
		}

		/// <summary>
		/// A user name if authentication to the Firewall is being handled by a proxy-based firewall.
		/// </summary>
		/// <remarks>
		/// If the firewall requires authentication, use FirewallUser and FirewallPassword to authenticate. Depending on the type of firewall, it may be possible to authenticate using the username and password of the currently logged-in Windows user using the FirewallType value of TUNNEL and Firewall Autodetect value of true in connections.
		/// 
		/// 1) PORTABLEHTTP only allows for basic HTTP authentication.
		/// 2) WININET allows for proxy authentication that supports NTLM.
		/// </remarks>
		[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		[DefaultValue("")]
		public string FirewallUser
		{
			get
			{
				return PropertyManagerInternal.IU;
			}
			set
			{
				PropertyManagerInternal.IU = value;
				SetValue("Firewall User", value);
			}
		}

		/// <summary>
		/// Extract nested array elements into individual columns.
		/// </summary>
		/// <remarks>
		/// Nested arrays are returned as a JSON string by default. Set this property to flatten arrays within objects into individual columns. Array member types will be determined by scanning the data for all array elements. For example, if an objects's array contains 300 elements with the last element being the highest, set this property to 300 to ensure the last element is extracted.
		/// </remarks>
		[Category("")]
		[DefaultValue("")]
		[Description("This property flattens nested array elements into individual columns. By default, nested arrays are returned as JSON strings. Set this property to the number of elements to extract from nested arrays.")]
		[DisplayName("Flatten Arrays")]
		[RefreshProperties(RefreshProperties.All)]
		public string FlattenArrays
		{
			get
			{
				return PropertyManagerInternal.II;
			}
			set
			{
				PropertyManagerInternal.II = value;
				SetValue("Flatten Arrays", value);
			}
		}

		/// <summary>
		/// Retrieve nested objects as individual columns.
		/// </summary>
		/// <remarks>
		/// Retrieve nested objects as individual columns. By default, each nested object is returned as a JSON string.
		/// </remarks>
		[Category("")]
		[DisplayName("Flatten Objects")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies whether nested object properties are flattened into individual columns.")]
		[DefaultValue(true)]
		public bool FlattenObjects
		{
			get
			{
				return PropertyManagerInternal.vj;
			}
			set
			{
				PropertyManagerInternal.vj = value;
				SetValue("Flatten Objects", value);
			}
		}

		/// <summary>
		/// Find additional schema info from a sample of the result set.
		/// </summary>
		/// <remarks>
		/// Find additional schema info from a sample of the result set. This may have a performance impact when using static schema.
		/// </remarks>
		[Category("")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Flexible Schema")]
		[Description("Specifies whether the provider should dynamically scan query result sets for additional metadata. Set to true to enable scanning or false to use a static metadata structure.")]
		public bool FlexibleSchema
		{
			get
			{
				return PropertyManagerInternal.i;
			}
			set
			{
				PropertyManagerInternal.i = value;
				SetValue("Flexible Schema", value);
			}
		}

		/// <summary>
		/// Generate schema files.
		/// </summary>
		/// <remarks>
		/// Indicates the user preference as to when schemas should be generated and saved. The valid values are Never, OnUse, OnStart, and OnCreate:
		/// Never indicates that schemaless access is required.
		/// OnStart disables schemaless access mode.
		/// OnUse supports schemaless access mode, and allows persisting discovered metadata.
		/// OnCreate supports schemaless access mode.
		/// </remarks>
		[CandidateValue("Never,OnUse,OnStart,OnCreate")]
		[Category("")]
		[DefaultValue("Never")]
		[Description("Indicates the user preference as to when schemas should be generated and saved.")]
		[DisplayName("Generate Schema Files")]
		[TypeConverter(typeof(AmazonDynamoDBConnectionStringBuilderConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public string GenerateSchemaFiles
		{
			get
			{
				return PropertyManagerInternal.IC;
			}
			set
			{
				PropertyManagerInternal.IC = value;
				SetValue("Generate Schema Files", value);
			}
		}

		/// <summary>
		/// Specifies the data types that will not be converted/mapped (will come as string).
		/// </summary>
		/// <remarks>
		/// The IgnoreTypes configuration property allows the user to specify which types should not be resolved but rather reported as a string. Example, IgnoreTypes=Datetime,Time will for all DateTime and Time types to not be converted to native types, rather they will be reported as strings.
		/// 
		/// This allows the application layer to handle the data as strings and apply any conversions that are not supported by DynamoDB.
		/// </remarks>
		[DefaultValue("Datetime,Date,Time")]
		[Category("")]
		[Description("Specifies which data types should be ignored and reported as strings.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Ignore Types")]
		public string IgnoreTypes
		{
			get
			{
				return PropertyManagerInternal.IH;
			}
			set
			{
				PropertyManagerInternal.IH = value;
				SetValue("Ignore Types", value);
			}
		}

		/// <summary>
		/// Adds a dual table to ODBC for better compatibility with Oracle
		/// </summary>
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Include Dual Table")]
		[DefaultValue(false)]
		public bool IncludeDualTable
		{
			get
			{
				return PropertyManagerInternal.vk;
			}
			set
			{
				PropertyManagerInternal.vk = value;
				SetValue("Include Dual Table", value);
			}
		}

		/// <summary>
		/// Sets the maximum length of a key column.
		/// </summary>
		/// <remarks>
		/// The LimitKeySize property specifies the longest length allowed for string and binary columns to be considered for use as a primary key. This is useful when applications have problems using very large columns as primary keys. Setting this property will override metadata returned by SQLStatistics() and SQLPrimaryKeys().
		///  
		/// Set this property to the longest length of a column that applications should attempt to use as a primary key.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(255)]
		[DisplayName("Limit Key Size")]
		[Description("The maximum length of a primary key column.")]
		public int LimitKeySize
		{
			get
			{
				return PropertyManagerInternal.vq;
			}
			set
			{
				PropertyManagerInternal.vq = value;
				SetValue("Limit Key Size", value);
			}
		}

		/// <summary>
		/// The absolute or relative URI to the folder containing the config files.
		/// </summary>
		/// <remarks>
		/// Depending on your service's requirements, you may need to specify either the absolute path or the path relative to the the current directory.
		/// </remarks>
		[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		[Category("Schema")]
		[DisplayName("Location")]
		[DefaultValue("%APPDATA%\\EvdeFen\\AmazonDynamoDB Data Provider\\Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string Location
		{
			get
			{
				return PropertyManagerInternal.IV;
			}
			set
			{
				PropertyManagerInternal.IV = value;
				SetValue("Location", value);
			}
		}

		/// <summary>
		/// Path to a log file like 'log.txt', relative to the process or absolute. If blank, logs are disabled. Log overhead on performance increases as the verbosity increases, use this feature only debugging.
		/// </summary>
		/// <remarks>
		/// Files names are auto-qualified with time stamps, and log files are rotated as they reach 100mb size. 
		/// Order of precedence for logging settings is:
		/// 
		/// Setting Result
		/// Nothing No Logging
		/// Somefilename.log Single Log File
		/// Somefilename.log + Verbosity=1 Single Log File, Service Details
		/// Somefilename.log + Verbosity=2 Single Log File, Service Details, Requests and Responses
		/// Somefilename.log + Verbosity=3 Single Log File, Service Details, Requests and Responses, Headers
		/// Somefilename.log + Verbosity=4 Single Log File, Service Details, Requests and Responses, Headers, API Abstraction
		/// Somefilename.log + Verbosity=5 Single Log File, Service Details, Requests and Responses, Headers, API Abstraction, API Serialization
		/// Somefilename.log + CustomizedLog="" Single log file generated from a number from 1-5, followed by 2 through 5, using a custom format. See SetLogger description for additional details.
		/// some,file.log + Verbosity=1 + LoggingModules=API Single Log File, Service Details &amp; API Layer (valid modules are HTTP &amp; API)
		/// </remarks>
		[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		[DisplayName("Logfile")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("")]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string Logfile
		{
			get
			{
				return PropertyManagerInternal.Ik;
			}
			set
			{
				PropertyManagerInternal.Ik = value;
				SetValue("Logfile", value);
			}
		}

		/// <summary>
		/// A comma separated list of the only modules you want to log.
		/// </summary>
		/// <remarks>
		/// When this property is set, only events from the core modules are logged. Use the Verbosity property to specify the granularity of logging. 
		/// </remarks>
		[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Log Modules")]
		public string LogModules
		{
			get
			{
				return PropertyManagerInternal.IG;
			}
			set
			{
				PropertyManagerInternal.IG = value;
				SetValue("Log Modules", value);
			}
		}

		/// <summary>
		/// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT.
		/// This property is false by default.
		/// </para>
		/// </remarks>
		[DisplayName("Map Bigint To Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[Category("")]
		[DefaultValue(false)]
		public bool MapBigintToVarchar
		{
			get
			{
				return PropertyManagerInternal.vt;
			}
			set
			{
				PropertyManagerInternal.vt = value;
				SetValue("Map Bigint To Varchar", value);
			}
		}

		/// <summary>
		/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
		/// </summary>
		/// <remarks>
		/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
		/// </remarks>
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[DefaultValue(false)]
		[Category("")]
		[DisplayName("Map To Int")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToInt
		{
			get
			{
				return PropertyManagerInternal.vy;
			}
			set
			{
				PropertyManagerInternal.vy = value;
				SetValue("Map To Int", value);
			}
		}

		/// <summary>
		/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
		/// </summary>
		/// <remarks>
		/// This property has two uses:
		///  
		/// If SQL_BINARY are being returned as SQL_LONGVARBINARY, you can use the
		/// MapToLongVarchar property to force the type to SQL_LONGVARCHAR.
		///  
		/// If SQL_VARCHAR columns are being returned as SQL_WVARCHAR, set
		/// this property to the length of a specific column to force the mapping to be
		/// SQL_LONGVARCHAR. For example if a table "t" has a column "c" (SQL_VARBINARY)
		/// and one "d" (SQL_VARCHAR) and you want to return "c" as SQL_LONGVARCHAR and "d"
		/// as SQL_VARCHAR, this property could be set to "c=-1;d=0;".
		/// </remarks>
		[Category("")]
		[DisplayName("Map To Long Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("-1")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		public string MapToLongVarchar
		{
			get
			{
				return PropertyManagerInternal.Iw;
			}
			set
			{
				PropertyManagerInternal.Iw = value;
				SetValue("Map To Long Varchar", value);
			}
		}

		/// <summary>
		/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This property controls whether or not string types map to SQL_WVARCHAR
		/// instead of SQL_VARCHAR. This property is set by default.
		/// </para>
		/// </remarks>
		[DefaultValue(true)]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Map To WVarchar")]
		[Category("")]
		public bool MapToWVarchar
		{
			get
			{
				return PropertyManagerInternal.wk;
			}
			set
			{
				PropertyManagerInternal.wk = value;
				SetValue("Map To WVarchar", value);
			}
		}

		/// <summary>
		/// The maximum size in number of characters for a single column.
		/// </summary>
		/// <remarks>
		/// Setting this property controls the size of character/binary columns reported on schema calls. It may be necessary to set this on some platforms for compatibility with third-party software that may misinterpret the maximum size value.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[Description("The maximum column size.")]
		[DisplayName("Maximum Column Size")]
		[DefaultValue(16000)]
		[Category("")]
		public int MaximumColumnSize
		{
			get
			{
				return PropertyManagerInternal.v;
			}
			set
			{
				PropertyManagerInternal.v = value;
				SetValue("Maximum Column Size", value);
			}
		}

		/// <summary>
		/// Number of times to retry the request if some random failure occurs.
		/// </summary>
		/// <remarks>
		/// Can be used to minimize failures due to some unforeseen random external problem.
		/// </remarks>
		[DefaultValue("4")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the maximum number of times the provider retries a request when a temporary issue is detected. Temporary issues include network interruptions, transient errors, or exceeding operational thresholds.")]
		[DisplayName("Maximum Request Retries")]
		public string MaximumRequestRetries
		{
			get
			{
				// This setting is typed as a string even though its default "4" is numeric, so the
				// text is kept exactly as entered.
				return PropertyManagerInternal.IB;
			}
			set
			{
				PropertyManagerInternal.IB = value;
				SetValue("Maximum Request Retries", value);
			}
		}

		/// <summary>
		/// The maximum number of files the logger will produce before it auto-rotates.
		/// </summary>
		/// <remarks>
		/// Set to a positive integer to rotate logs in fixed amounts (set to 10 to write a maximum of 10 files). The default value is -1 which means unlimited files.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		[DefaultValue(-1)]
		[DisplayName("Max Log File Count")]
		[Category("Logging")]
		public int MaxLogFileCount
		{
			get
			{
				return PropertyManagerInternal.xn;
			}
			set
			{
				PropertyManagerInternal.xn = value;
				SetValue("Max Log File Count", value);
			}
		}

		/// <summary>
		/// The maximum size of a log file before it auto-rotates into another file
		/// </summary>
		/// <remarks>
		/// Set to a value like 10KB, 10MB, or 1GB to set the maximum size of a log file.
		/// </remarks>
		[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		[DisplayName("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("100MB")]
		public string MaxLogFileSize
		{
			get
			{
				return PropertyManagerInternal.IS;
			}
			set
			{
				PropertyManagerInternal.IS = value;
				SetValue("Max Log File Size", value);
			}
		}

		/// <summary>
		/// The maximum number of rows to fetch for queries that don't use GROUP BY or aggregation.
		/// </summary>
		/// <remarks>
		/// This property will look for a limit in the query itself and select the lowest of the original limit and the value provided in this connection property.
		/// 
		/// If the limit and this connection property are both invalid or set to -1, there is no max limit on how many rows will be returned.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(-1)]
		[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		[DisplayName("Max Rows")]
		public int MaxRows
		{
			get
			{
				return PropertyManagerInternal.xw;
			}
			set
			{
				PropertyManagerInternal.xw = value;
				SetValue("Max Rows", value);
			}
		}

		/// <summary>
		/// The serial number of the MFA device if one is being used.
		/// </summary>
		/// <remarks>
		/// The serial number of the MFA device if one is being used.
		/// </remarks>
		[DefaultValue("")]
		[DisplayName("MFA Serial Number")]
		[Category("AWS Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The serial number of the MFA device if one is being used.")]
		public string MFASerialNumber
		{
			get
			{
				return PropertyManagerInternal.Im;
			}
			set
			{
				PropertyManagerInternal.Im = value;
				SetValue("MFA Serial Number", value);
			}
		}

		/// <summary>
		/// The temporary token generated by an MFA device.
		/// </summary>
		/// <remarks>
		/// If your IAM account requires MFA authentication, this is the temporary token available from your MFA device.
		/// </remarks>
		[DisplayName("MFA Token")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("AWS Authentication")]
		[DefaultValue("")]
		[Description("The temporary token available from your MFA device.")]
		public string MFAToken
		{
			get
			{
				return PropertyManagerInternal.IL;
			}
			set
			{
				PropertyManagerInternal.IL = value;
				SetValue("MFA Token", value);
			}
		}

		/// <summary>
		/// Get the data from the cache, when a cache is configured.
		/// </summary>
		/// <remarks>
		/// This property must be set when using CacheOptions to read data from cache.
		/// </remarks>
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[Description("Get the data from the specified cache database instead of live Amazon DynamoDB data.")]
		[DisplayName("Offline")]
		public bool Offline
		{
			get
			{
				return PropertyManagerInternal.zh;
			}
			set
			{
				PropertyManagerInternal.zh = value;
				SetValue("Offline", value);
			}
		}

		/// <summary>
		/// Overrides normal properties with the ability to send use-case specific hidden properties.
		/// </summary>
		/// <remarks>
		/// Other holds a semicolon-separated sequence of properties. Other properties aren't required for normal driver functionality but have been exposed for special cases.
		/// </remarks>
		[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		[DefaultValue("")]
		[DisplayName("Other")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other
		{
			get
			{
				return PropertyManagerInternal.IE;
			}
			set
			{
				PropertyManagerInternal.IE = value;
				SetValue("Other", value);
			}
		}

		/// <summary>
		/// Specifies the number of items to be returned per request.
		/// </summary>
		/// <remarks>
		/// <para>
		/// When set, this property specifies a number of items to be included in results from requests. If set to -1 (default) the provider will not specify a page size.
		/// </para>
		/// <para>
		/// For requests that exceed this value, the provider will include pages with a primary key to request the next page of results from the API.
		/// </para>
		/// </remarks>
		[DisplayName("Pagesize")]
		[Category("")]
		[DefaultValue(-1)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the maximum number of items provider evaluates per API request. The default value, -1, allows the server to calculate the page size automatically.")]
		public int Pagesize
		{
			get
			{
				return PropertyManagerInternal.zi;
			}
			set
			{
				PropertyManagerInternal.zi = value;
				SetValue("Pagesize", value);
			}
		}

		/// <summary>
		/// The password used to authenticate the IDP user via SSO.
		/// </summary>
		/// <remarks>
		/// Used when SSOLoginURL or IdentityProvider is specified.
		/// 
		/// May also be specified in the User property, if using the UserName:Password syntax.
		/// 
		/// The URL scheme such as https must always be specified.
		/// </remarks>
		[DefaultValue("")]
		[Category("SSO")]
		[DisplayName("Password")]
		[PasswordPropertyText(true)]
		[Description("The password used to authenticate the IDP user via SSO.")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public string Password
		{
			get
			{
				return PropertyManagerInternal.Ir;
			}
			set
			{
				PropertyManagerInternal.Ir = value;
				SetValue("Password", value);
			}
		}

		/// <summary>
		/// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
		/// </summary>
		/// <remarks>
		/// The provider can authenticate to the proxy server using Basic, Digest, Negotiate, NTLM, or Proprietary methods.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[TypeConverter(typeof(AmazonDynamoDBConnectionStringBuilderConverter))]
		[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[DisplayName("Proxy Auth Scheme")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[DefaultValue("BASIC")]
		public string ProxyAuthScheme
		{
			get
			{
				return PropertyManagerInternal.Ip;
			}
			set
			{
				PropertyManagerInternal.Ip = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}

		/// <summary>
		/// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified Proxy server.
		/// </summary>
		/// <remarks>
		/// If true, the provider will automatically detect and use proxy settings. This automatically sets the ProxyServer and ProxyPort, with any existing ProxyServer and ProxyPort values being overwritten.
		/// The provider will check the proxy related environment variables such as ALL_PROXY on Unix hosts and check for Local Area Network (LAN) WPAD using InternetProxyInfo class on Windows and default gateway on Mac.  Check the documentation for your proxy solution to ensure it supports Proxy Auto-Configuration protocol or Web Proxy Autodiscover Protocol.
		/// </remarks>
		[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		[DefaultValue(true)]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy Auto Detect")]
		public bool ProxyAutoDetect
		{
			get
			{
				return PropertyManagerInternal.zo;
			}
			set
			{
				PropertyManagerInternal.zo = value;
				SetValue("Proxy Auto Detect", value);
			}
		}

		/// <summary>
		/// Specifies a semicolon-separated list of domains that should not use the defined proxy settings.
		/// </summary>
		/// <remarks>
		/// When the provider connects to a server from the ProxyExceptions list, proxy settings are ignored.
		/// 
		/// For example: ProxyServer=192.168.1.100; ProxyPort=80; ProxyExceptions=192.168.3.65
		/// </remarks>
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		[DisplayName("Proxy Exceptions")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyExceptions
		{
			get
			{
				return PropertyManagerInternal.Ij;
			}
			set
			{
				PropertyManagerInternal.Ij = value;
				SetValue("Proxy Exceptions", value);
			}
		}

		/// <summary>
		/// A password to be used if the proxy server requires Basic, Digest, or NTLM authentication.
		/// </summary>
		/// <remarks>
		/// Set this along with ProxyUser to the credentials of a user registered with the proxy server.
		/// 
		/// The provider supports Basic, Digest, and NTLM authentication to the proxy server.
		/// </remarks>
		[DefaultValue("")]
		[DisplayName("Proxy Password")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[Description("The password associated with the user specified in the ProxyUser connection property.")]
		[PasswordPropertyText(true)]
		public string ProxyPassword
		{
			get
			{
				return PropertyManagerInternal.Ia;
			}
			set
			{
				PropertyManagerInternal.Ia = value;
				SetValue("Proxy Password", value);
			}
		}

		/// <summary>
		/// The TCP port of the proxy server set in the ProxyServer connection property.
		/// </summary>
		/// <remarks>
		/// When ProxyServer and ProxyPort are set, the ProxyAutoDetect connection string property can be set to true to automatically set the ProxyServer and ProxyPort to that of system's Internet Options.
		/// </remarks>
		[DisplayName("Proxy Port")]
		[Category("Proxy")]
		[DefaultValue(80)]
		[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		[RefreshProperties(RefreshProperties.All)]
		public int ProxyPort
		{
			get
			{
				return PropertyManagerInternal.e;
			}
			set
			{
				PropertyManagerInternal.e = value;
				SetValue("Proxy Port", value);
			}
		}

		/// <summary>
		/// The name or IP address of a proxy server that you want to route HTTP traffic through. Set a port in ProxyPort.
		/// </summary>
		/// <remarks>
		/// Look at ProxyAutoDetect if you want to automatically assign your proxy server. Set this along with ProxyPort to route your requests through a proxy server.
		/// </remarks>
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy Server")]
		[DefaultValue("")]
		[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		public string ProxyServer
		{
			get
			{
				return PropertyManagerInternal.If;
			}
			set
			{
				PropertyManagerInternal.If = value;
				SetValue("Proxy Server", value);
			}
		}

		/// <summary>
		/// Specifies the SSL type the provider uses when connecting to the proxy server set in the ProxyServer  property.
		/// </summary>
		/// <remarks>
		///  The following options are available:
		///  
		/// AUTO: This will make it use TUNNEL when the URL starts with https and NEVER otherwise.
		/// NEVER: No SSL connections are made to the firewall. URLs are expected to start with http:// and the firewall will relay the request without using SSL.
		/// TUNNEL: SSL connections use the CONNECT method. The entire connection is end-to-end encrypted using SSL including the user name and password of the user authenticating to the service.
		/// Note that proxies do not have access to the request headers or content as these are encrypted.
		/// ALWAYS: SSL connections are always made using SSL even if the url starts with http.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(AmazonDynamoDBConnectionStringBuilderConverter))]
		[DefaultValue("AUTO")]
		[DisplayName("Proxy SSL Type")]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[Category("Proxy")]
		[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		public string ProxySSLType
		{
			get
			{
				return PropertyManagerInternal.IQ;
			}
			set
			{
				PropertyManagerInternal.IQ = value;
				SetValue("Proxy SSL Type", value);
			}
		}

		/// <summary>
		/// A username to be used if the proxy server requires Basic, Digest, or NTLM authentication.
		/// </summary>
		/// <remarks>
		/// Set this along with ProxyPasswordto the credentials of a user registered with the proxy server.
		/// 
		/// The provider supports Basic, Digest, and NTLM authentication to the proxy server.
		/// </remarks>
		[DisplayName("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		public string ProxyUser
		{
			get
			{
				return PropertyManagerInternal.Ix;
			}
			set
			{
				PropertyManagerInternal.Ix = value;
				SetValue("Proxy User", value);
			}
		}

		/// <summary>
		/// Changes the behavior of some columns to return pseudocolumn values.
		/// </summary>
		/// <remarks>
		/// The PseudoColumns connection string value affects how some of the columns will be exposed in ODBC. Given a specific table we can set whether or not a column will behave as a pseudocolumn. By default the connection property will not be set and columns will function as usual.
		///  
		/// The value of the PseudoColumns connection string value should follow the pattern "Table1=Column1;Table2=Column2;...". You may use the '*' wildcard as either the table name, the column name, or both. Thus strings such as "TableA=Column1", "TableA=*", "*=Column1", and "*=*" are valid. In cases where multiple strings are matched, the first match wins.
		///  
		/// The PseudoColumns value is a semicolon separated list of column names optionally containing table names and wildcards. Each "element" of PseudoColumns must follow any of the following patterns (please note that "*" wildcard matches any single table or column):
		/// 
		/// 1. "TableName=ColumnName" - This will make a single column for a single table a pseudo column.
		/// 2. "TableName=*" - This will make all columns in the specified table pseudo columns.
		/// 3. "*=*" - This will make any column in any table a pseudo column.
		/// 4. "*=ColumnName" - This will make a column with a specific name a Pseudo column regardless of what table it belongs to.
		/// </remarks>
		[DefaultValue("")]
		[DisplayName("Pseudo Columns")]
		[Category("")]
		[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		[RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns
		{
			get
			{
				return PropertyManagerInternal.Io;
			}
			set
			{
				PropertyManagerInternal.Io = value;
				SetValue("Pseudo Columns", value);
			}
		}

		/// <summary>
		/// Specifies the whether to query using PartiQL or a Scan operation.
		/// </summary>
		/// <remarks>
		/// Adaptive - Tries to execute the statement using a scan, automatically converting filter criteria into a filterExpression. Should any operator or operand fail to convert to a filterExpression operand the operator or operand will fallback into client-side filtering and documents returned by the scan operation will then be evaluated imperatively against it. This is the default query mode.
		/// 
		/// SCAN - Prevents performing client-side filtering on a scan operation and queries will only execute if all the criteria specified in the statement are supported by the DynamoDB Scan API. For example, queries that would typically execute with a "LIKE" expression for filtering would be terminated without such functionality whereby it would be captured under "Adaptive" filter.
		/// 
		/// PartiQL - Will issue a PartiQL SELECT statement rather than use the Scan API.
		/// </remarks>
		[DisplayName("Query Mode")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[CandidateValue("Adaptive,PartiQL,SCAN")]
		[Description("Specifies the mode used by the provider to retrieve results from Amazon DynamoDB.")]
		[TypeConverter(typeof(AmazonDynamoDBConnectionStringBuilderConverter))]
		[DefaultValue("Adaptive")]
		public string QueryMode
		{
			get
			{
				return PropertyManagerInternal.Iy;
			}
			set
			{
				PropertyManagerInternal.Iy = value;
				SetValue("Query Mode", value);
			}
		}

		/// <summary>
		/// Setting ReadOnly to true ensures that CRUD operations can not be used to modify source data.
		/// </summary>
		/// <remarks>
		/// Setting the ReadOnly property to true ensures that CRUD operations can not be used to modify source data.
		/// </remarks>
		[Category("")]
		[DisplayName("Readonly")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Toggles read-only access to Amazon DynamoDB from the provider.")]
		public bool Readonly
		{
			get
			{
				return PropertyManagerInternal.zv;
			}
			set
			{
				PropertyManagerInternal.zv = value;
				SetValue("Readonly", value);
			}
		}

		/// <summary>
		/// This is the minimum number of milliseconds to wait to before retrying a request. The wait time is doubled for each retry.
		/// </summary>
		/// <remarks>
		/// This is the minimum number of milliseconds to wait to before retrying a request. The wait time is doubled for each retry
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("2000")]
		[DisplayName("Retry Wait Time")]
		[Description("Specifies the minimum number of milliseconds the provider waits before retrying a request. The wait time doubles with each retry.")]
		[Category("")]
		public string RetryWaitTime
		{
			get
			{
				return PropertyManagerInternal.IN;
			}
			set
			{
				PropertyManagerInternal.IN = value;
				SetValue("Retry Wait Time", value);
			}
		}

		/// <summary>
		/// The maximum number of rows to scan to look for the columns available in a table.
		/// </summary>
		/// <remarks>
		/// Set this property if you want to do a "dumb" type detection that will check the underlying columns for their data types.
		/// </remarks>
		[DisplayName("Row Scan Depth")]
		[DefaultValue(50)]
		[Description("The maximum number of rows to scan to look for the columns available in a table.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public int RowScanDepth
		{
			get
			{
				return PropertyManagerInternal.n;
			}
			set
			{
				PropertyManagerInternal.n = value;
				SetValue("Row Scan Depth", value);
			}
		}

		/// <summary>
		/// The Runtime Key for the Cloud product.
		/// </summary>
		/// <remarks>
		/// The Runtime Key for the Cloud product.
		/// </remarks>
		[DisplayName("RTK")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		[DefaultValue("")]
		public string RTK
		{
			get
			{
				string value = PropertyManagerInternal.It;
				return value;
			}
			set
			{
				PropertyManagerInternal.It = value;
				SetValue("RTK", value);
			}
		}

		/// <summary>
		/// Specifies the character to use to divide keys by.
		/// </summary>
		/// <remarks>
		/// When this field is set, Map and List attributes will be represented as multiple columns broken up using this character. For example if 'DatabaseName', 'Configuration', and 'setting' are the first, second, and third column names respectively for the table, and 'SeparatorCharacter' is set to '.', the configs inside of the 'Configuration' Map would now be represented via the columns names 'Configuration.config-name' instead of a Map in a single column.
		/// </remarks>
		[Description("Specifies the character or characters used to denote hierarchy in flattened structures, such as Maps and List attributes in DynamoDB.")]
		[DisplayName("Separator Character")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(".")]
		[Category("")]
		public string SeparatorCharacter
		{
			get
			{
				return PropertyManagerInternal.Id;
			}
			set
			{
				PropertyManagerInternal.Id = value;
				SetValue("Separator Character", value);
			}
		}

		/// <summary>
		/// Certificate to be accepted from the server when connecting using TLS/SSL.
		/// </summary>
		/// <remarks>
		/// <p>
		/// If using a TLS/SSL connection, this property can be used to specify the TLS/SSL certificate to be accepted from the server. Any other certificate that is not trusted by the machine is rejected.
		/// </p>
		/// <p>
		/// This property can take the following forms: <BR/>A full PEM Certificate (example: "-----BEGIN CERTIFICATE-----MIIChTCCAe4CAQAwDQYJKoZIhv......8vbGbKBvH2FnVP392Xe6dEjJ2nEnRHOL4iNrQw==-----END CERTIFICATE-----") <BR/>A path to a local file containing the certificate. <BR/>The public key (example: "-----BEGIN RSA PUBLIC KEY-----MIGfMA0GCSqGSIb3DQEB......QcNYa0CAwEAAQ==-----END RSA PUBLIC KEY-----")<BR/>The MD5 Thumbprint (hex values can also be either space or colon separated) <BR/>The SHA1 Thumbprint (hex values can also be either space or colon separated)<BR/>If using a certificate, the certificate store specified in SSLServerCertStore is searched for a certificate with a matching SubjectName. If the certificate is found, it is used to establish the secure connection. If it is not found, the connection is refused.
		///   <BR/>When not specified, the endpoint's certificate should have the same CommonName as the endpoint's URL. If this is not the case, we can use SSLServerCert to explicitly specify the server certificate/thumbprint that is expected.
		/// <BR/>SSLServerCert can be assigned either a wildcard (*). Doing so will trust the provided certificate regardless of issues with the certificate chain.
		/// </p>
		/// <p>
		/// A file path or directory
		/// </p>
		/// <p>
		/// Error messages like "CN name of certificate does not match host name of endpoint" usually signify that the certificate in trust store and the thumbprint specified as a connection parameter don't match. Please make sure they indeed match.
		/// </p>
		/// </remarks>
		[Category("SSL")]
		[DisplayName("SSL Server Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("")]
		[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		public string SSLServerCert
		{
			get
			{
				return PropertyManagerInternal.Iz;
			}
			set
			{
				PropertyManagerInternal.Iz = value;
				SetValue("SSL Server Cert", value);
			}
		}

		/// <summary>
		/// The URL used for consuming the SAML response and exchanging it for service specific credentials.
		/// </summary>
		/// <remarks>
		/// If you support the exchange of a SAMLResponse from your identity provider for Amazon DynamoDB specific credentials via a SSO endpoint, you can specify it here. Please verify that the endpoint works using a SOAP.XML POST with the identity provider.
		/// </remarks>
		[Category("SSO")]
		[DisplayName("SSO Exchange Url")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The URL used for consuming the SAML response and exchanging it for service specific credentials.")]
		public string SSOExchangeUrl
		{
			get
			{
				return PropertyManagerInternal.CU;
			}
			set
			{
				PropertyManagerInternal.CU = value;
				SetValue("SSO Exchange Url", value);
			}
		}

		/// <summary>
		/// The identity provider's login URL.
		/// </summary>
		/// <remarks>
		/// For Ping, this is typically 'https://sso dot PingserverAddress dot com/idp/SSO.saml2', for Okta 'https://SubdomainForOkta dot okta dot com/sso/saml', for ADFS 'https://ADFSserverAddress/adfs/ls/IdpInitiatedSignOn.aspx?loginToRp=AmazonDynamoDB.
		/// 
		/// The login URL can use many protocols and the protocol for SAML2.0 is HTTPS based. For this reason you must specify the scheme such as https.
		/// </remarks>
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("SSO Login URL")]
		[Category("SSO")]
		[Description("The identity provider's login URL.")]
		public string SSOLoginURL
		{
			get
			{
				return PropertyManagerInternal.CI;
			}
			set
			{
				PropertyManagerInternal.CI = value;
				SetValue("SSO Login URL", value);
			}
		}

		/// <summary>
		/// Used to send additional identity provider specific properties.
		/// </summary>
		/// <remarks>
		/// A semicolon separated list of properties required by the identity provider such as the IdentityProvider, SSOExchangeUrl, and a RelyingPartyIdentifier if necessary.
		/// </remarks>
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[DisplayName("SSO Properties")]
		[Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
		[Category("SSO")]
		public string SSOProperties
		{
			get
			{
				return PropertyManagerInternal.CC;
			}
			set
			{
				PropertyManagerInternal.CC = value;
				SetValue("SSO Properties", value);
			}
		}

		/// <summary>
		/// Tables to report to clients.
		/// </summary>
		/// <remarks>
		/// Set this property to a comma-separated list of the tables to make visible to applications.
		/// 
		/// The property also has the side effect of qualifying all query references such that other tables are not visible to applications. This property is useful with IDEs and query tools that become unresponsive or time out as they attempt to query all metadata from configured databases. Setting this property alleviates metadata queries and allows only the tables you specify to be visible to applications.
		/// </remarks>
		[Category("Schema")]
		[DisplayName("Tables")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		public string Tables
		{
			get
			{
				return PropertyManagerInternal.CH;
			}
			set
			{
				PropertyManagerInternal.CH = value;
				SetValue("Tables", value);
			}
		}

		/// <summary>
		/// Number of seconds your AWS credentials will last
		/// </summary>
		/// <remarks>
		/// Values may be between 900 and 129,600.  If a specific AWS Service does not allow the full range, your session duration will be limited to the maximum allowed by the service.
		/// </remarks>
		[DefaultValue("3600")]
		[Category("AWS Authentication")]
		[DisplayName("Temporary Token Duration")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Description("The amount of time (in seconds) a temporary token will last.")]
		public string TemporaryTokenDuration
		{
			get
			{
				return PropertyManagerInternal.CV;
			}
			set
			{
				PropertyManagerInternal.CV = value;
				SetValue("Temporary Token Duration", value);
			}
		}

		/// <summary>
		/// Specifies the number of threads that can be used to scan during a request to DynamoDB.
		/// </summary>
		/// <remarks>
		/// The ThreadCount connection property sets the maximum number of worker threads that are allocated to concurrently scan for query information. By default, this is set to 5.
		/// Setting this to 1 will disable the number of workers to use to scan for data, thus disabling parallel scanning.
		/// </remarks>
		[Description("Specifies the number of threads to allocate for parallel scans during data selection. A value of 1 disables parallel scanning, while higher values increase parallelism.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("5")]
		[DisplayName("Thread Count")]
		[Category("")]
		public string ThreadCount
		{
			get
			{
				return PropertyManagerInternal.Ck;
			}
			set
			{
				PropertyManagerInternal.Ck = value;
				SetValue("Thread Count", value);
			}
		}

		/// <summary>
		/// The value in seconds until the timeout error is thrown, specifying how long to await a server response before timing out. The value 60 seconds is the default. A value of 0 disables the timeout.
		/// </summary>
		/// <remarks>
		/// The value in seconds until the timeout error is thrown, specifying how long to await a server response before timing out. The value 60 seconds is the default. A value of 0 disables the timeout.
		/// </remarks>
		[Category("")]
		[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		[DisplayName("Timeout")]
		[DefaultValue(60)]
		[RefreshProperties(RefreshProperties.All)]
		public int Timeout
		{
			get
			{
				return PropertyManagerInternal.zw;
			}
			set
			{
				PropertyManagerInternal.zw = value;
				SetValue("Timeout", value);
			}
		}

		/// <summary>
		/// Indicates what method should be used to determine the type of columns.
		/// </summary>
		/// <remarks>
		/// The following values are currently supported.
		/// None - The types of attributes of each document are discovered depending on the supplied data. Note that while not using TypeDetectionScheme can be faster, attributes may have unknown types.
		/// RowScan - This setting will cause the provider to use a forward-only cursor and scan rows while trying to determine the types of columns.
		/// </remarks>
		[Description("Specifies the method used to determine the data type of columns.")]
		[DefaultValue("RowScan")]
		[Category("")]
		[TypeConverter(typeof(AmazonDynamoDBConnectionStringBuilderConverter))]
		[DisplayName("Type Detection Scheme")]
		[CandidateValue("None,RowScan")]
		[RefreshProperties(RefreshProperties.All)]
		public string TypeDetectionScheme
		{
			get
			{
				return PropertyManagerInternal.CG;
			}
			set
			{
				PropertyManagerInternal.CG = value;
				SetValue("Type Detection Scheme", value);
			}
		}

		/// <summary>
		/// This property reports all identifiers in upper case.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This property is provided to allow better integration with the Oracle
		/// Database Gateway for ODBC.  This property is more specific to Oracle databases
		/// than the MixedCaseIdentifiers property but it is supported since most
		/// providers should be Oracle Database Gateway compatible.
		/// </para>
		/// <para>
		/// All identifiers should be in upper case by default unless they are
		/// quoted.  Since the majority of providers do not follow these rules, this property
		/// is ignored by default in order to make the provider behave like a
		/// native Oracle Database Gateway provider.  However, some system requirements will
		/// conflict with this requirement.
		/// </para>
		/// <para>
		/// For example, the column names associated with the DUAL
		/// table should be in lower case by default.  If you set this property
		/// to true, the DUAL table column names will all be reported in upper case.
		/// </para>
		/// <para>
		/// Requirements dictate that stored procedure parameters must remain unchanged
		/// and in the same case as they are reported via the provider's metadata.
		/// </para>
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DisplayName("Upper Case Identifiers")]
		[Category("")]
		public bool UpperCaseIdentifiers
		{
			get
			{
				return PropertyManagerInternal.zx;
			}
			set
			{
				PropertyManagerInternal.zx = value;
				SetValue("Upper Case Identifiers", value);
			}
		}

		/// <summary>
		/// Set this to true to use the BatchWriteItem operation for updates and inserts.
		/// </summary>
		/// <remarks>
		/// DynamoDB data may include data types that are not supported by the operations used by default when querying data (ExecuteStatement and BatchExecuteStatement). Notably, Binary and Binary Set data will not be returned when using those operations.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("Specifies the use of the BatchWriteItem operation for updates and inserts. This is required for handling binary or binary-set data, as the default operations (ExecuteStatement/BatchExecuteStatement) do not support these field types.")]
		[DisplayName("Use Batch Write Item Operation")]
		[Category("")]
		public bool UseBatchWriteItemOperation
		{
			get
			{
				return PropertyManagerInternal.u;
			}
			set
			{
				PropertyManagerInternal.u = value;
				SetValue("Use Batch Write Item Operation", value);
			}
		}

		/// <summary>
		/// Set to true to always read the latest available data for a particular item
		/// </summary>
		/// <remarks>
		/// Setting UseConsistentReads to true will use ConsistentRead mode when making HTTP requests. The item will always return the latest available data for a particular item.
		/// </remarks>
		[Description("Specifies whether consistent reads should always be used when querying DynamoDB. Consistent reads provide the most up-to-date data, but consume more read capacity.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[DisplayName("Use Consistent Reads")]
		[Category("")]
		public bool UseConsistentReads
		{
			get
			{
				return PropertyManagerInternal.aaa;
			}
			set
			{
				PropertyManagerInternal.aaa = value;
				SetValue("Use Consistent Reads", value);
			}
		}

		/// <summary>
		/// Set UseLakeFormation to true to use the LakeFormation service to retrieve temporary credentials. TemporaryAuthScheme must be set. Supported services are ADFS, OKTA, PingFederate, and AzureAD.
		/// </summary>
		/// <remarks>
		/// When this property is set to true, AWSLakeFormation service will be used to retrieve temporary credentials, which enforce access policies against the user based on the configured IAM role.  The service can be used when authenticating through OKTA, ADFS, AzureAD, PingFederate, while providing a SAML assertion.
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Connection")]
		[DisplayName("Use Lake Formation")]
		[Description("When this property is set to true, AWSLakeFormation service will be used to retrieve temporary credentials, which enforce access policies against the user based on the configured IAM role. The service can be used when authenticating through OKTA, ADFS, AzureAD, PingFederate, while providing a SAML assertion.")]
		[DefaultValue(false)]
		public bool UseLakeFormation
		{
			get
			{
				return PropertyManagerInternal.aab;
			}
			set
			{
				PropertyManagerInternal.aab = value;
				SetValue("Use Lake Formation", value);
			}
		}

		/// <summary>
		/// The IDP user used to authenticate the IDP via SSO.
		/// </summary>
		/// <remarks>
		/// Used when SSOLoginURL or IdentityProvider is specified.
		/// 
		/// The URL scheme such as https must always be specified.
		/// </remarks>
		[MyBrowsable]
		[Description("The IDP user used to authenticate the IDP via SSO.")]
		[Category("SSO")]
		[DisplayName("User")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string User
		{
			get
			{
				return PropertyManagerInternal.Cw;
			}
			set
			{
				PropertyManagerInternal.Cw = value;
				SetValue("User", value);
			}
		}

		/// <summary>
		/// The URI to your UserDefinedViews configuration file.
		/// </summary>
		/// <remarks>
		/// <para>Views are tables that are used to represent the result
		/// of a pre-defined query expression.  They are commonly used to hide
		/// complex queries from users who may have little to no experience
		/// writing such queries.  The provider uses a specific table resolver class
		/// to find, parse, and execute these "hidden" queries.</para>
		/// <para>
		/// The UserDefinedViews property is an absolute or
		/// relative URI to a JSON configuration file that defines your view.
		/// Auto-detection of these views is built-in and is resolved based
		/// on the connection string.  At design-time (in Visual Studio)
		/// you can set this property directly from the corresponding
		/// drop-down dialog.</para>
		/// </remarks>
		[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		[Category("")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("User Defined Views")]
		public string UserDefinedViews
		{
			get
			{
				return PropertyManagerInternal.CB;
			}
			set
			{
				PropertyManagerInternal.CB = value;
				SetValue("User Defined Views", value);
			}
		}

		/// <summary>
		/// Determines whether simple names are used for tables and columns.
		/// </summary>
		[DefaultValue(false)]
		[Category("")]
		[DisplayName("Use Simple Names")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Boolean determining if simple names should be used for tables and columns.")]
		public bool UseSimpleNames
		{
			get
			{
				return PropertyManagerInternal.R;
			}
			set
			{
				PropertyManagerInternal.R = value;
				SetValue("Use Simple Names", value);
			}
		}

		/// <summary>
		/// Detail level to generate to log file.
		/// </summary>
		/// <remarks>
		/// Verbosity values range from 1 to 5. Higher verbosity levels produce more log entries including logs from lower verbosity levels:
		/// 
		/// 1 Info - capture metadata and service call events
		/// 
		/// 2 Details - capture SQL statements and results
		/// 
		/// 3 Response Data - capture HTTP headers and data
		/// ex: Content-Length: 43
		/// ex: Content-Type: application/json
		/// ex: X-Content-Type-Options: nosniff
		/// 
		/// 4 Diagnostic Info - capture more detailed logs
		/// 
		/// 5 Diagnostics - capture serialization
		/// ex: [{"id":"o0","op":"open"}]
		/// </remarks>
		[DefaultValue("1")]
		[Category("Logging")]
		[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Verbosity")]
		public string Verbosity
		{
			get
			{
				return PropertyManagerInternal.CS;
			}
			set
			{
				PropertyManagerInternal.CS = value;
				SetValue("Verbosity", value);
			}
		}

		/// <summary>
		/// Tables to report to clients as views.
		/// </summary>
		/// <remarks>
		/// Set this property to a comma-separated list of tables to make visible to applications as views. Only the tables identified by this property are reported as views.
		/// </remarks>
		[Category("Schema")]
		[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Views")]
		[DefaultValue("")]
		public string Views
		{
			get
			{
				return PropertyManagerInternal.Cm;
			}
			set
			{
				PropertyManagerInternal.Cm = value;
				SetValue("Views", value);
			}
		}

		/// <summary>
		/// Gets or sets the value associated with the specified key.
		/// </summary>
		/// <param name="key">The key of the item to get or set.</param>
		/// <returns>The value associated with the specified key. If the specified key is not found, trying to get it returns null, and trying to set it creates a new element using the specified key.</returns>
		public override object this[string key]
		{
			get
			{
				// Unlike DbConnectionStringBuilder's documented behavior of returning null, an
				// unknown key throws ArgumentException here.
				object value = null;
				if(TryGetValue(key, out value))
				{
					// For an undocumented key that was never set, TryGetValue succeeds with a null
					// value, so null is returned instead of an exception.
					return value;
				}
				else
				{
					throw InvalidKeyword(key);
				}
			}
			set
			{
				// A key that neither the manager nor the undocumented list accepts, or one that
				// TrySetValue refuses, raises "Keyword not supported".
				if(!TrySetValue(key, value))
				{
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Clears the contents of the AmazonDynamoDBConnectionStringBuilder.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			// The manager is reset in place rather than replaced, so the platform chosen by the
			// last ConnectionString assignment is kept.
			PropertyManagerInternal.S();
			// The dictionaries are set to null rather than emptied; their properties re-create
			// them on next access.
			_undocumentedProperties = null;
			_userInputProperties = null;
		}

		/// <summary>
		/// Gets a collection that contains the keys in the AmazonDynamoDBConnectionStringBuilder.
		/// </summary>
		public override ICollection Keys
		{
			get
			{
				// The keyword list is built once from the manager and wrapped read-only so callers
				// cannot change it.
				if(_validKeyWords == null)
				{
					List<string> validKeywords = PropertyManagerInternal.c();
					_validKeyWords =  new System.Collections.ObjectModel.ReadOnlyCollection<string>(validKeywords.ToArray());
				}
				return _validKeyWords;
			}
		}

		/// <summary>
		/// Removes the entry with the specified key to the AmazonDynamoDBConnectionStringBuilder.
		/// </summary>
		/// <returns>true if the key existed within the connection string and was removed; false if the key did not exist.</returns>
		public override bool Remove(string key)
		{
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
			{
				return true;
			}
			// The base entry is removed first. The method reports true only when the base store
			// and the manager both report a removal.
			string displayName = PropertyManagerInternal.L(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			if(base.Remove(key) && PropertyManagerInternal.X(key))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the AmazonDynamoDBConnectionStringBuilder contains a specific key.
		/// </summary>
		/// <returns>true if the AmazonDynamoDBConnectionStringBuilder contains an entry with the specified key; otherwise false.</returns>
		public override bool ContainsKey(string keyword)
		{
			// The manager is asked first; the base store is consulted only when the manager does
			// not recognize the keyword.
			if(PropertyManagerInternal.O(keyword))
			{
				return true;
			}
			return base.ContainsKey(keyword);
		}

		/// <summary>
		/// Looks for the literal "EvdeFenApp" with a case-sensitive match. For
		/// "EvdeFenApp=excel;User=x": i = 0, the marker is 11 characters long, character 11 is
		/// '=', the segment up to ';' is "EvdeFenApp=excel" (length 17), '=' sits at 11, and the
		/// result is "excel".
		/// </summary>
		private static string GetPlatform(string connString)
		{
			string platform = "odbc";
			int i = connString.IndexOf("EvdeFenApp");
			int sizePlatform = "EvdeFenApp".Length;
			// The character right after the marker must exist and be a space or '=', so a longer
			// key such as "EvdeFenAppX" is not treated as a match. A string that ends right at
			// the marker keeps "odbc".
			if (i > -1 && i+sizePlatform < connString.Length && (connString[i+sizePlatform] == ' ' || connString[i+sizePlatform] == '='))
			{					
				// The value ends at the first ';' after the marker, or at the end of the string
				// when there is none.
				int j = connString.IndexOf(";", i);					
				string line = string.Empty;					
				if (j > -1)
				{
					line = connString.Substring(i,j-i);
				}
				else 
				{
					line = connString.Substring(i);
				}
				int k = line.IndexOf("=");
				// An empty value, as in "EvdeFenApp=;", leaves the default "odbc". With a space
				// before '=', as in "EvdeFenApp = x", everything after '=' is taken, including
				// the leading space, giving " x".
				if (k > -1 && k+1 < line.Length)
				{
					platform = line.Substring(k+1);
				}													
			}
			return platform;
		}

		/// <summary>
		/// Builds the exception without throwing it, so callers can write "throw
		/// InvalidKeyword(key)".
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
		}

		private void SetValue(string key, object value)
		{
			// The base store keeps the display-name key with spaces and a string value, or null
			// when the value is null.
			base[key] = (value == null ? null : Convert.ToString(value));
			// Whitespace is stripped and the key lower-cased so the user-input record matches the
			// form TryGetValue and TrySetValue use.
			string simplifiedKey = regex.Replace(key, string.Empty).ToLowerInvariant();
			UserInputProperties.T(simplifiedKey, value);
		}

		/// <summary>
		/// Retrieves a value corresponding to the supplied key from this AmazonDynamoDBConnectionStringBuilder.
		/// </summary>
		/// <param name="key">The key of the item to retrieve.</param>
		/// <param name="value">The value corresponding to the key.</param>
		/// <returns>true if key was found within the connection string, false otherwise.</returns>
		/// <exception cref="ArgumentException">The key contains a null value.</exception>
		public override bool TryGetValue(string key, out object value)
		{
			// Lookups ignore whitespace and case, so "Auth Scheme", "authscheme" and "AUTH SCHEME"
			// all resolve to the same entry.
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			value = null;
			// Documented keys take priority over undocumented ones when both could match.
			if(PropertyManagerInternal.t(key, out value))
			{
				return true;
			}

			// Any key in the undocumented list counts as present. An unset one succeeds with a
			// null value, which is how the indexer returns null for it instead of throwing.
			if (ProviderUndocumentedPropertyList.Contains(key))
			{
				if (UndocumentedProperties.ContainsKey(key))
				{
					value = UndocumentedProperties[key];
				}
				else 
				{
					value = null;
				}
				return true;
			}

			if(key.StartsWith("_persist_"))
			{
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Created on first access so Clear can drop it by setting the field to null.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties
		{
			get
			{
				if (_undocumentedProperties == null)
				{
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}


		/// <summary>
		/// Created on first access so Clear can drop it by setting the field to null.
		/// </summary>
		internal dds240O.Oky UserInputProperties
		{
			get
			{
				if (_userInputProperties == null)
				{
					_userInputProperties = new dds240O.Oky();
				}
				return _userInputProperties;
			}
		}

		private List<string> _providerUndocumentedPropertyList;
		/// <summary>
		/// Built once per instance and never changed afterwards. Its entries are already lower-case
		/// with no spaces, matching the keys that TryGetValue and TrySetValue produce.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList
		{
			get
			{
				if (_providerUndocumentedPropertyList == null)
				{
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Each call returns a new list, so an instance that changed its copy would not affect
		/// other instances.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
			return new List<string> { "accesskey", "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "region", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "rolearn", "schemacacheduration", "secretkey", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useec2roles", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout" };
		}

		/// <summary>
		/// Shared by every instance; this matches any run of whitespace so it can be removed from
		/// keys.
		/// </summary>
		private static Regex regex = new Regex("\\s+");
		private bool TrySetValue(string key, object value)
		{
			// The key is normalized the same way as in TryGetValue, so a value set under "Auth
			// Scheme" can be read back under "authscheme".
			key = regex.Replace(key, string.Empty).ToLowerInvariant();

			// The manager is tried first. When it accepts the key, the value goes to the base
			// store under the manager's normalized name, not under the caller's spelling.
			if(PropertyManagerInternal.X(key, value))
			{
				string normalizedKey = PropertyManagerInternal.L(key);
				// When this check holds for the normalized name, the set is rejected with false
				// and the indexer throws, even though the manager already accepted it.
				if(string.IsNullOrEmpty(normalizedKey))
				{
					return false;
				}
				SetValue(normalizedKey, value);
				return true;
			}

			// Only keys in the undocumented list or with the "_persist_" prefix are accepted here,
			// and their values are stored as strings. Assigning again overwrites the earlier value
			// rather than adding a duplicate.
			if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
			{
				if(UndocumentedProperties.ContainsKey(key))
				{
					UndocumentedProperties[key] = Convert.ToString(value);
				}
				else
				{
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			}

			// An unrecognized key makes the indexer setter throw.
			return false;
		}
	}
}
