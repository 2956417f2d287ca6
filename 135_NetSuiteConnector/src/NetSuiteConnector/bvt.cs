/*
 * Works out how much of a parsed query can be run remotely (Full, Partial or None), sends search
 * request rows with added parameters and a connection id through a retrying request call, and
 * prepares OAuth refresh requests and the errors they raise. SchemaReader starts at Full and
 * lowers the level as checks fail, filling a SearchQueryBuilder with record metadata and record
 * types before it translates the statement. RequestSender needs its handler, serializer,
 * transport, timeout and parameters set through its setters before Execute runs.
 * OAuthAuthenticator fills an OAuth request from context values or connection properties, and
 * rebuilds errors with code and message pairs taken from a JSON error body.
 */
using System;
using System.Collections.Generic;


using EvdeFen.Core10.dnz12n;
using EvdeFen.Core10.dno16n;
using EvdeFen.Core10.dno17n;
using EvdeFen.Core10.dno18n;
using EvdeFen.Core10.dno19n;
using EvdeFen.Core10.dno20n;
using EvdeFen.Core10.dno21n;
using EvdeFen.Core10.dno22n;
using EvdeFen.Core10.dno23n;
using EvdeFen.Core10.dno24n;
using EvdeFen.Core10.dno25n;
using EvdeFen.Core10.dno26n;
using EvdeFen.Core10.dno27n;
using EvdeFen.Core10.dno28n;
using EvdeFen.Core10.dno29n;
using EvdeFen.Core10.dno30n;
using EvdeFen.Core10.dno31n;
using EvdeFen.Core10.dno32n;
using EvdeFen.Core10.dno33n;
using EvdeFen.Core10.dno34n;
using EvdeFen.Core10.dno35n;
using EvdeFen.Core10.dno36n;
using EvdeFen.Core10.dno37n;
using EvdeFen.Core10.dno38n;
using EvdeFen.Core10.dno39n;
using System.Data.Common;
using System.Data.SqlTypes;

using EvdeFen.Core10.dnz12n;



namespace NetSuiteConnector 
{
	internal class SchemaReader : dkL {
		private DataConnection connection;
public dkH ReadSchema(ExecutionContext context) {
		RecordDefinition definition = context.mm();
		// Starts at Full, and the checks below lower it. Each later block runs only while the
		// level is still Full.
		dkC result = new dkC(ktE.Full);
		kYt statement;
		if (definition != null && definition.C().f() != null) {
			statement = definition.C().f();
			// The else-if chain stops at the first match: kYF statements, or those with a non-null
			// tg().N(), get None, and the next four conditions each give Partial.
			if (statement is kYF || statement.tg().N() != null) {
				result.f(ktE.None);
			} else if (statement.vD().H() > 0) {
				result.f(ktE.Partial);
			} else if (statement.vW().H() > 0) {
				result.f(ktE.Partial);
			} else if (statement.u()) {
				result.f(ktE.Partial);
			} else if (statement.A() > 0) {
				result.f(ktE.Partial);
			}
			SearchQueryBuilder builder = new SearchQueryBuilder();
			builder.LoadSettings(connection);
			RecordMetadata metadata = null;
			// Metadata is looked up only while still Full, so it stays null whenever an earlier
			// check lowered the level.
			if (result.RF() == ktE.Full) {
				try {
					metadata = TypeMapper.h((Connection)connection, (string)null, (string)null, ((StatementMetadata)statement).C(), true, true);
					if (statement.to()) {
						// When to() is true, the main record and each join are registered. Joins
						// use a lowercased name for search metadata but the original name for the
						// record type.
						builder.RegisterSearchMetadata(statement.tg().b(), TypeMapper.h((Connection)connection, (string)null, (string)null, ((StatementMetadata)statement).C(), true, true));
						builder.RegisterRecordType(statement.tg().b(), TypeMapper.r((Connection)connection, ((StatementMetadata)statement).C()));
						ColumnEnumerator<dZd> joins = statement.va().K();
						try {
							while (joins.MoveNext()) {
								dZd join = joins.Current;
								// A join with a non-null J().N() gives Partial and ends the loop,
								// so later joins are not registered.
								if (join.J().N() != null) {
									result.f(ktE.Partial);
									break;
								}
								RecordMetadata joinMetadata = TypeMapper.h((Connection)connection, (string)null, (string)null, join.A(), true, true);
								builder.RegisterSearchMetadata(join.J().b().ToLower(), joinMetadata);
								builder.RegisterRecordType(join.J().b(), TypeMapper.r((Connection)connection, join.A()));
							}
						} finally {
							if (joins != null) {
								((IDisposable)joins).Dispose();
							}
						}
					} else {
						// A record without a namespace URI drops support to Partial, so the driver
						// finishes the query locally.
						if (StringUtil.Ot(metadata.go("other:namespaceuri"))) {
							result.f(ktE.Partial);
						} else if (statement.tv() != null && !StringUtil.Ot(metadata.go("other:searchname")) && ("GetAll".Equals(metadata.go("other:searchname")))) {
							result.f(ktE.None);
						}
						builder.RegisterSearchMetadata(statement.tg().b().ToLower(), metadata);
						builder.RegisterRecordType(statement.tg().b(), TypeMapper.r((Connection)connection, ((StatementMetadata)statement).C()));
						// The count mode must be set before GetCountMode is read on the next line.
						// A count mode together with a list name on the record gives Partial.
						builder.SetCountMode(statement);
						if (result.RF() == ktE.Full && !StringUtil.Ot(builder.GetCountMode()) && !StringUtil.Ot(metadata.go("other:listname"))) {
							result.f(ktE.Partial);
						}
					}
				} catch (System.Exception ex) {
					// Login and session errors are rethrown so the caller sees them. Any other
					// failure sets None instead of propagating.
					string message = StringUtil.kl(ex);
					if (message.Contains("INVALID_LOGIN_CREDENTIALS") || message.Contains("WS_CONCUR_SESSION_DISALLWD") || message.Contains("WS_REQUEST_BLOCKED") || message.Contains("Invalid login attempt")) {
						throw;
					}
					result.f(ktE.None);
				}
			}
			if (result.RF() == ktE.Full) {
				// The translation result replaces the level, so it can differ from the Full that
				// was checked.
				result.f(builder.Translate((StatementMetadata)statement));
			}
			// With no joins, the level drops to Partial when y() > 0 on a record with a list name,
			// or when the record has no custom-table flag.
			if (result.RF() == ktE.Full && (statement.va() == null || statement.va().H() == 0) && ((statement.y() > 0 && !StringUtil.Ot(metadata.go("other:listname"))) || StringUtil.Ot(metadata.go("other:iscustomtable")))) {
				result.f(ktE.Partial);
			}
			// List-name records whose statement has a non-null tv() drop to Partial.
			if (result.RF() == ktE.Full && metadata != null && !StringUtil.Ot(metadata.go("other:listname")) && definition.C().f().tv() != null) {
				result.f(ktE.Partial);
			}
		} else {
			// A missing definition, or one without a statement, gives None.
			result.f(ktE.None);
		}
		return result;
}

public dkH CreateEmptyResult(RecordDefinition definition) {
		return new dkC(ktE.None);
	}
public Connection GetConnection(){
            return connection;
        }

public void SetConnection(Connection value){
            // The cast throws InvalidCastException for a Connection that is not a DataConnection.
            connection = (DataConnection)value;
        }
	}
internal class RequestSender : IRecordHandler
    {
        /// <summary>
        /// Copies data into the row under a lock, adds parameters in AddParameter order, adds the
        /// connection id, then sends the row through ExecuteWithRetry with the stored handler,
        /// serializer, transport and timeout.
        /// </summary>
        public void Execute(ConfigSource context)
        {
            SearchRow row = context.Pq();

            // syncLock is static, so this copy step runs one at a time across every RequestSender
            // instance.
            lock (syncLock)
            {
                StringUtil.mD(context.Pm(), row, true);
            }

            // ADD QUERY PARAMETERS
            ItemEnumerator<QueryParameter> enumerator = parameters.C();
            try
            {
                while (enumerator.MoveNext())
                {
                    QueryParameter parameter = enumerator.Current;
                    row.qU(parameter.name, parameter.value);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // The connection id is added after the user parameters.
            row.qB("connectionid", connectionId);

            NetSuiteRequest.ExecuteWithRetry(innerHandler, context, row, this.serializer, 0, false, transport, timeout, (DataConnection) context.nB("connection"));
        }

        public void SetConnectionId(string value){
            connectionId = value;
        }

        public void SetInnerHandler(IRecordHandler value){
            innerHandler = value;
        }

        public void SetSerializer(IResultSink value){
            this.serializer = value;
        }

        public void SetTransport(NetSuiteSessionPool value){
            transport = value;
        }

        public void SetTimeout(int value){
            timeout = value;
        }

        public void AddParameter(string name, string value)
        {
             parameters.Add(new QueryParameter(name, value));
        }

        public string GetBlank()
        {
            string blank = "";
            return blank;
        }

        private IRecordHandler innerHandler = null;
        private IResultSink serializer = null;
        private NetSuiteSessionPool transport = null;
        private string connectionId = "";
        private int timeout = 5;
        /// <summary>
        /// Nothing shown removes entries, so every Execute sends all parameters added so far.
        /// </summary>
        private ItemList<QueryParameter> parameters = new ItemList<QueryParameter> ();
        internal static object syncLock = new object ();

        internal sealed class QueryParameter
        {
            public string name;
            public string value;

            public QueryParameter(string name, string value)
            {
                this.name = name;
                this.value = value;
            }
        }
	}
internal class OAuthAuthenticator : tSi {
/// <summary>
/// Resolves the OAuth version from the connection. Only version "2.0" gets the extra setup, while
/// the "state" removal at the end applies to every version.
/// </summary>
public override void Configure(ConfigSource context, OAuthRequest request) {
	Connection connection = (Connection)context.nB("connection");
	string version = NetSuiteOAuth.ResolveOAuthVersion(connection);
	request.C(version);
	if (StringUtil.yW(version, "2.0")) {
		// OAuth 2.0 is refused for the schema name checked here.
		if (StringUtil.yW(connection.GetSchemaName(), "SuiteTalk")) { throw new ConnectorException2("OAuth", "OAuth 2.0 is not available for the SuiteTalk schema."); }
		request.Mg("useBasicAuthToGetToken");
		// With no client id configured, a fixed endpoint is set on the request.
		if (StringUtil.Ot(connection.GetStringProperty("oauthclientid"))) { request.FM("https://oauth.vendor.example/oauth/"); }
		// A refresh token from the context wins over the connection property. If both are empty,
		// the call throws.
		if (StringUtil.Ot(context.nn("oauthrefreshtoken"))) {
			if (StringUtil.Ot(connection.GetStringProperty("oauthrefreshtoken"))) { throw new ConnectorException2("OAuth", "attribute oauthrefreshtoken is required to generate RefreshOAuthAccessToken"); }
			request.MI(connection.GetStringProperty("oauthrefreshtoken"));
			request.OW().J("refresh_token", connection.GetStringProperty("oauthrefreshtoken"));
		} else {
			request.MI(context.nn("oauthrefreshtoken"));
			request.OW().J("refresh_token", context.nn("oauthrefreshtoken"));
		}
		if (!StringUtil.Ot(context.nn("authtoken"))) { request.Fb(context.nn("authtoken")); }
		request.FC("HMAC-SHA256");
	}
	// The "state" entry is removed whenever present, whatever the version.
	if (request.OW().ContainsKey("state")) { request.OW().Remove("state"); }
}
public override void Initialize(ConfigSource context, OAuthRequest request) {
		base.Initialize(context, request);
	}
public override void RaiseError(ConnectorException2 error) {
	// When J.Oq() is non-empty, each entry under /json/error adds "code - message" after the
	// original message. For example, a message "Failed" with one entry of code E1 and message Bad
	// becomes "Failed E1 - Bad". In every case the error is thrown.
	string body = J.Oq();
	if (!StringUtil.Ot(body)) {
		JsonDocument json = new JsonDocument(J.CR());
		json.J(J.Oq(), "/json/error");
		PathTracker messages = new PathTracker();
		for (int i = 0; i < json.b(); i++) {
			messages.FX(json.p().qP(i).Fa("code")).FX(" - ").FX(json.p().qP(i).Fa("message"));
		}
		error = new ConnectorException2(error.r(), error.O() + " " + messages, error.y());
	}
	throw error;
}
	}
}
