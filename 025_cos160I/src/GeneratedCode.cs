/*
 * These classes are commands that check or adjust values in c and then pass a new inner procedure
 * to the request, plus a name provider that forwards every call to a default one. Each Execute
 * calls S before its working method, so S always runs before c is read. ColumnsProcedure and
 * EntityListProcedure pass themselves to px along with c, and their AddRecord keeps each record it
 * gets, in OutputCollector or in Records. The two OAuth commands forward through vB without
 * passing themselves. GetDescription returns fixed markup that lists inputs and outputs.
 */
using System;

class ColumnsProcedure : OperationBase, ICommand, IExecutionHandler
{
	public void Execute (IRequest request)
	{
		S (request);
		RunColumnQuery (request);
	}
	
	/// <summary>
	/// Chooses the entity set and then runs a DataReaderProcedure. When uz is false for
	/// "tablename", that value is used; otherwise "table" from the record sa returns for "_query"
	/// is used. The choice is written under "entityset" before px runs, so the inner procedure can
	/// find it.
	/// </summary>
	public void RunColumnQuery (IRequest request)
	{
		// The looked-up service is cast, so an object of another type registered under
		// "language.service" throws InvalidCastException.
		LanguageService languageService = (LanguageService) ServiceContext.uL ("language.service");
		DataRecord queryRecord = languageService.sa ("_query");
		bool noTableName = StringSplitter.uz (c.uR ("tablename"));
		if (!noTableName)
		{
			c.CC ("entityset", c.uR ("tablename"));
		}
		else
		{
			c.CC ("entityset", queryRecord.uR ("table"));
		}
		// Clearing before px means the collector ends up holding only rows added during this call.
		OutputCollector.Clear ();
		request.px (new DataReaderProcedure (), c, this);
		J ();
	}
	
	public string GetDescription ()
	{
		DescriptionBuilder builder = new DescriptionBuilder ();
		builder.uM ("<rsb:info                     desc='Returns the columns for a specified table.'>");
		builder.uM ("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
		builder.uM ("<input name='*'               desc='Various connection string properties, which may change.' />");
		builder.uM ("<output name='EntityName'                 desc='The underlying entity name.' />");
		builder.uM ("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
		builder.uM ("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
		builder.uM ("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
		builder.uM ("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
		builder.uM ("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
		builder.uM ("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
		builder.uM ("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
		builder.uM ("<output name='Description'                desc='The description of the column.' />");
		builder.uM ("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
		builder.uM ("</rsb:info>");
		string output = builder.ToString ();
		return output;
	}
	
	/// <summary>
	/// The cast throws InvalidCastException for any record that does not implement
	/// IResultTableProvider; otherwise the row from sK is appended.
	/// </summary>
	public void AddRecord (DataRecord record)
	{
		ResultRow row = ((IResultTableProvider) record).sK ();
		OutputCollector.Add (row);
	}
	
	public ColumnsProcedure ()
	{
	}
}

class OAuthAccessTokenProcedure : OperationBase, ICommand
{
	public void Execute (IRequest request)
	{
		base.S (request);
		PrepareAccessToken (request);
	}
	
	/// <summary>
	/// Each check can throw, so a failing check stops the method before any later write to c.
	/// GrantType is replaced by "" when null, so the Equals call below cannot throw.
	/// </summary>
	public void PrepareAccessToken (IRequest request)
	{
		string GrantType = c.uR("GrantType") != null ? c.uR("GrantType") : "";
		bool ok = StringSplitter.uz (c.uR ("version"));
		if (!ok)
		{
			// This check applies only when version equals "1.0" exactly (case-sensitive). For
			// example, version "1.0" with uz true on OAuthRequestTokenUrl throws, while version
			// "2.0" passes whatever that URL is.
			ok = !(c.uR ("version") == "1.0") || !StringSplitter.uz (c.uR ("OAuthRequestTokenUrl"));
			if (!ok)
			{
				throw ErrorFactory2.Q ("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
			}
		}
		ok = !StringSplitter.uz (c.uR ("OAuthAccessTokenUrl"));
		if (!ok)
		{
			throw ErrorFactory2.Q ("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.");
		}
		// This runs after the access-token URL check, so that check sees the original value. For
		// GrantType "Refresh" (ordinal, case-sensitive), the refresh URL from v then replaces
		// OAuthAccessTokenUrl in c when uz is false for it.
		ok = !GrantType.Equals ("Refresh") || StringSplitter.uz (v.uR ("OAuthRefreshTokenURL"));
		if (!ok)
		{
			c.CC ("OAuthAccessTokenUrl", v.uR ("OAuthRefreshTokenURL"));
		}
		// && binds tighter than ||, so the check passes when r on GrantType and "PASSWORD" is
		// true, or when uz is false for both the client id and the secret.
		ok = StringUtils.r (GrantType, "PASSWORD") || !StringSplitter.uz (c.uR ("OAuthClientId")) && !StringSplitter.uz (c.uR ("OAuthClientSecret"));
		if (!ok)
		{
			throw ErrorFactory2.Q ("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.");
		}
		ok = StringSplitter.uz (c.uR ("authmode"));
		if (!ok)
		{
			String authMode;
			authMode = c.uR ("authmode");
			// Normalises authmode to one of two values: any casing of "web", such as "WEB",
			// becomes "Web", and any other value, such as "desktop", becomes "App".
			ok = !authMode.ToLower ().Equals ("web");
			if (!ok)
			{
				c.CC ("authmode", "Web");
			}
			else
			{
				c.CC ("authmode", "App");
			}
		}
		// AuthToken, AuthSecret and CallbackUrl are copied from ServiceContext.sj only when uz is
		// false for them; otherwise whatever c already holds is left as it is.
		ok = StringSplitter.uz (ServiceContext.sj ("AuthToken"));
		if (!ok)
		{
			c.CC ("AuthToken", ServiceContext.sj ("AuthToken"));
		}
		ok = StringSplitter.uz (ServiceContext.sj ("AuthSecret"));
		if (!ok)
		{
			c.CC ("AuthSecret", ServiceContext.sj ("AuthSecret"));
		}
		ok = StringSplitter.uz (ServiceContext.sj ("CallbackUrl"));
		if (!ok)
		{
			c.CC ("CallbackUrl", ServiceContext.sj ("CallbackUrl"));
		}
		OutputCollector.Clear ();
		request.vB (new TokenRequestProcedure (), c);
	}
	
	public string GetDescription ()
	{
		DescriptionBuilder builder = new DescriptionBuilder ();
		builder.uM ("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
		builder.uM ("<input name='*'               desc='Inputs may vary for various operations.' />");
		builder.uM ("<output name='id'             desc='Id of the returned entity.' />");
		builder.uM ("<output name='*'              desc='Entities may be returned with many values.' />");
		builder.uM ("</rsb:info>");
		string output = builder.ToString ();
		return output;
	}
	
	public OAuthAccessTokenProcedure ()
	{
	}
}

class OAuthAuthorizationUrlProcedure : OperationBase, ICommand
{
	public void Execute (IRequest request)
	{
		S (request);
		PrepareAuthorizationUrl (request);
	}
	
	/// <summary>
	/// Runs the same URL and client checks as the access-token command, but with no grant-type
	/// step, and tags its errors "GetOAuthAuthorizationURL".
	/// </summary>
	public void PrepareAuthorizationUrl (IRequest request)
	{
		bool ok = StringSplitter.uz (base.c.uR ("version"));
		if (!ok)
		{
			ok = !(base.c.uR ("version") == "1.0") || !StringSplitter.uz (base.c.uR ("OAuthRequestTokenUrl"));
			if (!ok)
			{
				throw ErrorFactory2.Q ("GetOAuthAuthorizationURL", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
			}
		}
		ok = !StringSplitter.uz (base.c.uR ("OAuthAccessTokenUrl"));
		if (!ok)
		{
			throw ErrorFactory2.Q ("GetOAuthAuthorizationURL", "The OAuthAccessTokenURL must be specified.");
		}
		ok = !StringSplitter.uz (base.c.uR ("OAuthClientID")) && !StringSplitter.uz (base.c.uR ("OAuthClientSecret"));
		if (!ok)
		{
			throw ErrorFactory2.Q ("GetOAuthAuthorizationURL", "The OAuthClientId and OAuthClientSecret values must be specified.");
		}
		ok = StringSplitter.uz (ServiceContext.sj ("CallbackUrl"));
		if (!ok)
		{
			base.c.CC ("CallbackUrl", ServiceContext.sj ("CallbackUrl"));
		}
		OutputCollector.Clear ();
		request.vB (new AuthorizationUrlProcedure (), base.c);
	}
	
	public string GetDescription ()
	{
		DescriptionBuilder builder = new DescriptionBuilder ();
		builder.uM ("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
		builder.uM ("<input name='*'               desc='Inputs may vary for various operations.' />");
		builder.uM ("<output name='id'             desc='Id of the returned entity.' />");
		builder.uM ("<output name='*'              desc='Entities may be returned with many values.' />");
		builder.uM ("</rsb:info>");
		string output = builder.ToString ();
		return output;
	}
	
	public OAuthAuthorizationUrlProcedure ()
	{
	}
}

class EntityListProcedure : OperationBase, ICommand, IExecutionHandler
{
	/// <summary>
	/// When false, a ConnectionRequest runs and rows come from "kind", "name" and "href". When
	/// true, a DataReaderProcedure runs, "entitykind" is read, and href is built from url plus
	/// "entityset".
	/// </summary>
	protected internal bool UseEntityKind = false;
	/// <summary>
	/// ListEntities never clears this list, so records from an earlier call on the same instance
	/// stay in it and are walked again.
	/// </summary>
	protected internal RecordList Records = new RecordList ();

	public void Execute (IRequest request)
	{
		S (request);
		ListEntities (request);
	}
	
	public void ListEntities (IRequest request)
	{
		ICommand command = new ConnectionRequest ();
		string url;
		int index;
		DataRecord record;
		string qbEntityType;
		bool skip = !UseEntityKind;
		if (!skip)
		{
			command = new DataReaderProcedure ();
		}
		// px runs before the loop, so the loop sees only what Records holds once it returns.
		request.px (command, c, this);
		url = c.uR ("url");
		// url must not be null here, because EndsWith is called on it. The slash is added once, so
		// "svc" and entity set "Orders" give "svc/Orders".
		skip = url.EndsWith ("/");
		if (!skip)
		{
			url += "/";
		}
		index = 0;
		while (index < Records.r())
		{
			record = (DataRecord) Records.k(index);
			qbEntityType = UseEntityKind ? record.uR ("entitykind") : record.uR ("kind");
			// Only kinds equal to exactly "EntitySet" or "Singleton" go on; any other kind, or a
			// value on which uz is true, is skipped.
			skip = StringSplitter.uz (qbEntityType) || !qbEntityType.Equals ("EntitySet") && !qbEntityType.Equals ("Singleton");
			if (!skip)
			{
				skip = !UseEntityKind;
				if (!skip)
				{
					AddEntityRow (record.uR ("entityset"), url + record.uR ("entityset"), qbEntityType);
				}
				else
				{
					AddEntityRow (record.uR ("name"), record.uR ("href"), qbEntityType);
				}
			}
			index++;
		}
	}
	
	public string GetDescription ()
	{
		DescriptionBuilder builder = new DescriptionBuilder ();
		builder.uM ("<rsb:info                     desc='Lists the entities in OData.'>");
		builder.uM ("<input name='*'               desc='There may be several inputs.' />");
		builder.uM ("<output name='name'     desc='The name of the item.' />");
		builder.uM ("<output name='href'     desc='The URL to the item.' />");
		builder.uM ("<output name='kind'     desc='The kind of item.' />");
		builder.uM ("</rsb:info>");
		string output = builder.ToString ();
		return output;
	}
	
	/// <summary>
	/// The three va calls set name, href and kind before sR is called.
	/// </summary>
	private void AddEntityRow (string entityName, string entityUrl, string entityKind)
	{
		ServiceContext.va ("name", entityName);
		ServiceContext.va ("href", entityUrl);
		ServiceContext.va ("kind", entityKind);
		ServiceContext.sR ();
	}
	
	/// <summary>
	/// Records are only stored here; ListEntities turns them into rows after px returns.
	/// </summary>
	public void AddRecord (DataRecord record)
	{
		Records.Add (record);
	}
	
	public EntityListProcedure ()
	{
	}
}

/// <summary>
/// Both overrides return whatever the single private DefaultNameProvider, created with each
/// instance, returns.
/// </summary>
class NameProviderDecorator : NameProvider
{
	private DefaultNameProvider defaultProvider = new DefaultNameProvider ();

	public override NameCollection<string> GetNameList ()
	{
		NameCollection<string> output = defaultProvider.GetNameList();
		return output;
	}
	
	public override string ResolveName (string name, OperationMetadata metadata)
	{
		string output = defaultProvider.ResolveName (name, metadata);
		return output;
	}
	
	public NameProviderDecorator ()
	{
	}
}
