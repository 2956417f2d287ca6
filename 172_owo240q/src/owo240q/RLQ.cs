/*
 * Builds the property set used to open connections for one query. Initialize stores the query
 * state, takes its schema and its "connection" object, and carries over two iterator keys. It then
 * applies JQ.Yd with two RLh values and runs INIT, which copies connection properties into that
 * schema. INIT copies named properties, the persisted session keys in RLD.w and parsed
 * SSOProperties entries, and adds fixed values. For the OAuth, PKCE and OAuthClient schemes it
 * also adds OAuth settings through RcO.K before passing schema and connection to hk.v. Subclasses
 * must call Initialize first, because schema, queryState and connection stay null until then.
 */
using System;
namespace owo240q
{
    /// <summary>
    /// Virtualization state information.
    /// </summary>
    internal class RLQ
    {
		/// <summary>
		/// Fallback that INIT writes to applicationname when the connection gives no value.
		/// </summary>
		private static readonly String EDITION = "EvdeFen_Software";
		
		/// <summary>
		/// Gets the current output schema source incorporating the query state.
		/// </summary>
		protected internal RGc schema = null;
		/// <summary>
		/// Set by Initialize; subclasses use it to run steps and to reach the query's own schema.
		/// </summary>
		protected internal RRk queryState = null;
		protected internal String info = null;
		/// <summary>
		/// Taken from the query state's "connection" object in Initialize; the cast throws
		/// InvalidCastException if that object is not a vc, and INIT reads every property from this
		/// field, so it must be set before INIT runs.
		/// </summary>
		protected internal vc connection = null;

		/// <summary>
		/// Creates and intializes the internal schema based on a query state and a data source connection.
		/// </summary>
		/// <param name="state">The query state.</param>
		protected internal void Initialize(RRk state) 
		{
			this.queryState = state;
			this.schema = state.eH();

			this.connection = (vc) state.jO("connection");

			// These two keys come from the query state rather than the connection, and each is
			// copied only when JQ.Wx returns false for it.
			if (!JQ.Wx(this.queryState.jC("iterator@key")))
			{
				schema.ts("iterator@key", this.queryState.jC("iterator@key"));
			}
			if (!JQ.Wx(this.queryState.jC("rows@next")))
			{
				schema.ts("rows@next", this.queryState.jC("rows@next"));
			}

			
			JQ.Yd(schema, RLh.o, RLh.P);

			// The url check follows INIT because INIT is what copies url from the connection; a
			// url that JQ.Wx still rejects raises fL in the CoreException category.
			INIT(); 
			if (JQ.Wx(schema.xQ("url"))) 
			{
				throw new fL("CoreException", JQ.Wg("The parameter '{0}' is missing from the connection properties.", new String[]{"url"}));
			}
		}
		
		/// <summary>
		/// Offline test mode is on when JQ.Wx returns false for either HTTPTestFile or
		/// GenerateHttpTestFile; createJwtToken in RLi uses this to pin the token tick.
		/// </summary>
		protected internal bool isOfflineTest(vc connection) {
			return !JQ.Wx(connection.dd("HTTPTestFile")) || !JQ.Wx(connection.dd("GenerateHttpTestFile"));
		}
		
		/// <summary>
		/// Transfers the connection properties to the output schema with which to create connections.
		/// </summary>
		private void INIT() 
		{
		    // Each connection property is copied under its own name only when JQ.Wx returns false
		    // for it, so an absent property leaves the schema's value as it was.
		    if (!JQ.Wx(this.connection.dd("user")))
		    {
		    	schema.ts("user", this.connection.dd("user"));
		    }
		    if (!JQ.Wx(this.connection.dd("password")))
		    {
		    	schema.ts("password", this.connection.dd("password"));
		    }
			if (!JQ.Wx(this.connection.dd("rolename")))
			{
			  	schema.ts("rolename", this.connection.dd("rolename"));
			}
			// The value stored under the empty key is written to the schema as authscheme; the
			// OAuth check at the end of this method reads the same key.
			if (!JQ.Wx(this.connection.dd("")))
			{
				schema.ts("authscheme", this.connection.dd(""));
			}
			if (!JQ.Wx(this.connection.dd("url"))) {
				schema.ts("url", this.connection.dd("url"));
			}
			if (!JQ.Wx(this.connection.dd("account"))) {
				schema.ts("account", this.connection.dd("account"));
			}
		  	// applicationname is always set: to the connection's value when present, otherwise to
		  	// EDITION.
		  	if (!JQ.Wx(this.connection.dd("applicationname"))) 
		  	{
		  		schema.ts("applicationname", this.connection.dd("applicationname"));
		  	} else {
				schema.ts("applicationname", EDITION);
		  	}
			if (!JQ.Wx(this.connection.dd("warehouse"))) 
			{
				schema.ts("warehouse", this.connection.dd("warehouse"));
			}
			if (!JQ.Wx(this.connection.dd("database"))) 
			{
				schema.ts("database", this.connection.dd("database"));
			}
			if (!JQ.Wx(this.connection.dd("schema"))) 
			{
				schema.ts("schema", this.connection.dd("schema"));
			}
			if (!JQ.Wx(this.connection.dd("mfapasscode"))) 
			{
				schema.ts("mfapasscode", this.connection.dd("mfapasscode"));
			}
			if (!JQ.Wx(this.connection.dd("privatekey"))) 
			{
				schema.ts("privatekey", this.connection.dd("privatekey"));
			}
			if (!JQ.Wx(this.connection.dd("privatekeytype"))) 
			{
				schema.ts("privatekeytype", this.connection.dd("privatekeytype"));
			}
			if (!JQ.Wx(this.connection.dd("privatekeypassword"))) 
			{
				schema.ts("privatekeypassword", this.connection.dd("privatekeypassword"));
			}
			if (!JQ.Wx(this.connection.dd("privatekeysubject"))) 
			{
				schema.ts("privatekeysubject", this.connection.dd("privatekeysubject"));
			}
			if (!JQ.Wx(this.connection.dd("ignorecase"))) 
			{
				schema.ts("ignorecase", this.connection.dd("ignorecase"));
			}
			if (!JQ.Wx(this.connection.dd("asyncquerytimeout"))) 
			{
				schema.ts("asyncquerytimeout", this.connection.dd("asyncquerytimeout"));
			}
			if (!JQ.Wx(this.connection.dd("PageBufferSize"))) 
			{
				schema.ts("PageBufferSize", this.connection.dd("PageBufferSize"));
			}
			if (!JQ.Wx(this.connection.dd("PageSize"))) 
			{
				schema.ts("PageSize", this.connection.dd("PageSize"));
			}
			// These two values are written unconditionally, replacing whatever the schema held for
			// these keys.
			schema.ts("snowflakeversion", "3.22.0");
			schema.ts("appname", "JDBC");
			if (!JQ.Wx(this.connection.dd("ReplaceInvalidUTF8Chars"))) 
			{
				schema.ts("ReplaceInvalidUTF8Chars", this.connection.dd("ReplaceInvalidUTF8Chars"));
			}
			if (!JQ.Wx(this.connection.dd("RetryOnS3Timeout"))) 
			{
				schema.ts("RetryOnS3Timeout", this.connection.dd("RetryOnS3Timeout"));
			}
			if (!JQ.Wx(this.connection.dd("parallellevel"))) 
			{
				schema.ts("parallellevel", this.connection.dd("parallellevel"));
			}
			if (!JQ.Wx(this.connection.dd("UseVirtualHosting"))) 
			{
				schema.ts("UseVirtualHosting", this.connection.dd("UseVirtualHosting"));
			}
			if (!JQ.Wx(this.connection.dd("MaxThreads"))) 
			{
				schema.ts("MaxThreads", this.connection.dd("MaxThreads"));
			}
			if (!JQ.Wx(this.connection.dd("proofkey"))) 
			{
				schema.ts("proofkey", this.connection.dd("proofkey"));
			}
			if (!JQ.Wx(this.connection.dd("externaltoken"))) 
			{
				schema.ts("externaltoken", this.connection.dd("externaltoken"));
			}
			if (!JQ.Wx(this.connection.dd("sessionparameters"))) 
			{
				schema.ts("sessionparameters", this.connection.dd("sessionparameters"));
			}
			if (!JQ.Wx(this.connection.dd("oauthauthenticator")))
			{
				schema.ts("oauthauthenticator", this.connection.dd("oauthauthenticator"));
			}
			if (!JQ.Wx(this.connection.dd("state")))
			{
				schema.ts("state", this.connection.dd("state"));
			}
			if (!JQ.Wx(this.connection.dd("PKCEVerifier")))
			{
				schema.ts("PKCEVerifier", this.connection.dd("PKCEVerifier"));
			}
			// Persisted session keys from RLD.w are copied by the same rule, so session values
			// held on the connection reach the new schema.
			foreach (String p in RLD.w)
			{
				if (!JQ.Wx(this.connection.dd(p))) 
				{
					schema.ts(p, this.connection.dd(p));
				}
			}
			
			// SSOProperties is parsed with LG, and each Yz entry is written with n as the key and
			// m as the value until T returns null; any exception raised while parsing is rethrown
			// as fL CoreException wrapping the original.
			if (!JQ.Wx(this.connection.dd("SSOProperties"))) 
			{
				try 
				{
					LG tokenizer = new LG(this.connection.dd("SSOProperties"));
					Yz entry; 
					
					while ((entry = tokenizer.T()) != null) 
					{
						schema.ts(entry.n, entry.m);
					}
				} 
				catch (System.Exception e) 
				{
					throw new fL("CoreException", JQ.Pl(e), e);
				}
			}
			
			// For OAuth, PKCE and OAuthClient the schema gets OAuthVersion 2.0 and, when the app
			// property equals CloudHub, a callback flag set to True; RcO.K then runs on the
			// connection and schema.
			String authScheme = this.connection.dd("");
			if (JQ.IM(authScheme, "OAuth") || JQ.IM(authScheme, "PKCE") || JQ.IM(authScheme, "OAuthClient"))
			{
				schema.ts("OAuthVersion", "2.0");
				if (JQ.IM(this.connection.dd("EvdeFenApp"), "CloudHub"))
				{
					schema.ts("UseEvdeFenCallback", "True");
				}
				RcO.K(this.connection, schema, null, null, RcO.I);
			}
			// hk.v runs last, so it sees the schema after every copy above.
			hk.v(schema, this.connection);
		}
	}
}
