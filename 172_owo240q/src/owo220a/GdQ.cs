/*
 * Opens a login session for a connection and saves the result on it. cS returns at once when a
 * session token is already saved. Otherwise it parses the user's sessionparameters, then runs
 * either GFk (when CanRenewWithMasterToken allows it) or GoG through the context. The first
 * response row goes to StoreSession, which copies tokens, session info and known server parameters
 * into _persist_ keys on the connection. When an MFA passcode is set, WriteCredentials also writes
 * these values into the context's output row. Errors surface as an Ad of type CoreException.
 */
using System;

namespace owo220a
{
	internal class GdQ : mI
	{
		private VTd context;
		/// <summary>
		/// These are the user-given session parameters, filled by cS. They let the user's
		/// CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ value win over the server's.
		/// </summary>
		private VBG<string, string> sessionParameters = new VBG<string, string>();

		public string PB()
		{
			return null;
		}

		public void cS(VTd executionContext)
		{
			context = executionContext;
			LU connection = (LU)executionContext.Hn("connection");
			// A saved session token means this connection is already logged in, so no request is
			// made.
			if (!IF.Uq(connection.XH("_persist_sessiontoken")))
			{
				return;
			}
			string parameters = connection.XH("sessionparameters");
			if (!IF.Uq(parameters))
			{
				// sessionparameters is a ';'-separated list of name=value pairs, e.g.
				// "TIMEZONE=UTC;QUERY_TAG=x". Entries that do not split into exactly two non-empty
				// parts are ignored.
				string[] pairs = IF.Uc(parameters, true, ";");
				for (int index = 0; index < pairs.Length; index++)
				{
					string[] pair = IF.Uc(pairs[index], true, "=");
					if (pair.Length == 2 && !IF.Uq(pair[0]) && !IF.Uq(pair[1]))
					{
						sessionParameters.cu(pair[0], pair[1]);
					}
				}
			}
			CE result = new CE();
			VWX request = XBF.F();
			mI operation;
			// GFk is used while the saved master token still has enough life; otherwise GoG is
			// used.
			if (CanRenewWithMasterToken(connection))
			{
				operation = new GFk();
			}
			else
			{
				operation = new GoG();
			}
			FY.U(request, connection);
			context.fY(operation, request, result);
			// An empty result leaves the connection unchanged and raises no error.
			if (result.D().WQ() > 0)
			{
				try
				{
					VWX response = result.D().nu(0);
					StoreSession(response, connection);
					// StoreSession has already run at this point, so WriteCredentials sees the
					// binding threshold just saved on the connection.
					if (!IF.Uq(connection.XH("mfapasscode")))
					{
						WriteCredentials(result.D().nu(0), connection);
					}
				}
				catch (Exception ex)
				{
					// Any failure, including the Ad thrown for an unsuccessful response, is
					// wrapped again as a CoreException Ad that keeps the original as its inner
					// exception.
					throw new Ad("CoreException", IF.nW(ex), ex);
				}
			}
		}

		/// <summary>
		/// Both the master validity and the issue timestamp are required; if either is missing,
		/// there is no renewal. long.Parse throws on a non-numeric value.
		/// </summary>
		private bool CanRenewWithMasterToken(LU connection)
		{
			string validity = connection.XH("_persist_mastervalidityinseconds");
			string timestamp = connection.XH("_persist_credentials_timestamp");
			if (IF.Uq(validity) || IF.Uq(timestamp))
			{
				return false;
			}
			long validitySeconds = long.Parse(validity);
			long issuedAt = long.Parse(timestamp);
			long now = VCk.a();
			// elapsed is compared against milliseconds. Example: a validity of 14400 s gives
			// 14,400,000 ms. Renewal is then allowed up to 12,960,000 ms elapsed (90%), and only
			// while at least 10,000 ms remain.
			long elapsed = now - issuedAt;
			long validityMillis = validitySeconds * 1000L;
			return !(elapsed > validityMillis * 0.9) && !(validityMillis - elapsed < 10000L);
		}

		private void StoreSession(VWX response, LU connection)
		{
			// A response whose success is not true stops here with "[code] message". IF.Us is
			// given false as its fallback.
			if (!IF.Us(response.HH("success"), false))
			{
				string[] details = new string[2];
				details[0] = response.HH("code");
				details[1] = response.HH("message");
				throw new Ad("CoreException", IF.sf("[{0}] {1}", details));
			}
			// Validity defaults to 3600 seconds when the value cannot be read.
			int validity = IF.z(response.HH("data.validityinseconds"), 3600);
			connection.mK("credentialsexpiresin", IF.UK(validity));
			// CanRenewWithMasterToken later measures elapsed time from the timestamp saved here.
			connection.mK("_persist_credentials_timestamp", IF.Ur(VCk.a()));
			connection.mK("_persist_sessiontoken", response.HH("data.token"));
			connection.mK("_persist_mastertoken", response.HH("data.mastertoken"));
			connection.mK("_persist_sessionidentifier", GFI.p(connection));
			connection.mK("_persist_mastervalidityinseconds", response.HH("data.masterValidityInSeconds"));
			// Warehouse, database and schema are saved only when non-empty, so earlier values
			// survive an empty reply.
			if (!IF.Uq(response.HH("data.sessioninfo.warehousename")))
			{
				connection.mK("_persist_sessionwarehouse", response.HH("data.sessioninfo.warehousename"));
			}
			if (!IF.Uq(response.HH("data.sessioninfo.databasename")))
			{
				connection.mK("_persist_sessiondatabase", response.HH("data.sessioninfo.databasename"));
			}
			if (!IF.Uq(response.HH("data.sessioninfo.schemaname")))
			{
				connection.mK("_persist_sessionschema", response.HH("data.sessioninfo.schemaname"));
			}
			// The name and value lists are read in parallel by position. Names not matched below
			// are ignored.
			int count = response.HA("data.parameters.name");
			for (int index = 0; index < count; index++)
			{
				string name = response.nP("data.parameters.name", index);
				string value = response.nP("data.parameters.value", index);
				if (IF.Uj(name, "JDBC_TREAT_DECIMAL_AS_INT"))
				{
					connection.mK("_persist_jdbc_treat_decimal_as_int", value);
				}
				else if (IF.Uj(name, "CLIENT_TIMESTAMP_TYPE_MAPPING"))
				{
					connection.mK("_persist_client_timestamp_mapping", value);
				}
				else if (IF.Uj(name, "CLIENT_STAGE_ARRAY_BINDING_THRESHOLD"))
				{
					// An existing threshold on the connection is kept by writing it back; the
					// server value is used only when none is set.
					if (IF.Uq(connection.XH("_persist_client_binding_threshold")))
					{
						connection.mK("_persist_client_binding_threshold", value);
					}
					else
					{
						connection.mK("_persist_client_binding_threshold", connection.XH("_persist_client_binding_threshold"));
					}
				}
				else if (IF.Uj(name, "CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"))
				{
					// A user-supplied value for this parameter wins over the server's.
					if (sessionParameters.ContainsKey("CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"))
					{
						connection.mK("_persist_hornorclientz2ntz", sessionParameters.C("CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"));
					}
					else
					{
						connection.mK("_persist_hornorclientz2ntz", value);
					}
				}
				else if (IF.Uj(name, "TIMEZONE"))
				{
					connection.mK("_persist_timezone", value);
				}
				else if (IF.Uj(name, "DATE_OUTPUT_FORMAT"))
				{
					connection.mK("_persist_dateformat", value);
				}
				else if (IF.Uj(name, "TIME_OUTPUT_FORMAT"))
				{
					connection.mK("_persist_timeformat", value);
				}
				else if (IF.Uj(name, "TIMESTAMP_OUTPUT_FORMAT"))
				{
					connection.mK("_persist_timestampformat", value);
				}
				else if (IF.Uj(name, "TIMESTAMP_LTZ_OUTPUT_FORMAT"))
				{
					connection.mK("_persist_timestampltzformat", value);
				}
				else if (IF.Uj(name, "TIMESTAMP_NTZ_OUTPUT_FORMAT"))
				{
					connection.mK("_persist_timestampntzformat", value);
				}
				else if (IF.Uj(name, "TIMESTAMP_TZ_OUTPUT_FORMAT"))
				{
					connection.mK("_persist_timestamptzformat", value);
				}
			}
			// User session parameters are saved last, under "_persist_" plus their own name. For
			// example, QUERY_TAG=x becomes _persist_QUERY_TAG=x.
			string parameters = connection.XH("sessionparameters");
			if (!IF.Uq(parameters))
			{
				string[] pairs = IF.Uc(parameters, true, ";");
				for (int index = 0; index < pairs.Length; index++)
				{
					string[] pair = IF.Uc(pairs[index], true, "=");
					if (pair.Length == 2 && !IF.Uq(pair[0]) && !IF.Uq(pair[1]))
					{
						connection.mK("_persist_" + pair[0], pair[1]);
					}
				}
			}
		}

		/// <summary>
		/// Mirrors StoreSession but writes into the context's output row, then calls context.Ef.
		/// </summary>
		private void WriteCredentials(VWX response, LU connection)
		{
			VWX output = context.Em();
			output.HQ(false);
			if (!IF.Us(response.HH("success"), false))
			{
				string[] details = new string[2];
				details[0] = response.HH("code");
				details[1] = response.HH("message");
				throw new Ad("CoreException", IF.sf("[{0}] {1}", details));
			}
			int validity = IF.z(response.HH("data.validityinseconds"), 3600);
			// credentialstoken packs both tokens as
			// "_persist_sessiontoken=T;_persist_mastertoken=M;".
			string[] tokens = new string[4];
			tokens[0] = "_persist_sessiontoken";
			tokens[1] = response.HH("data.token");
			tokens[2] = "_persist_mastertoken";
			tokens[3] = response.HH("data.mastertoken");
			output.nT("credentialstoken", IF.sf("{0}={1};{2}={3};", tokens));
			output.nT("credentialsexpiresin", IF.UK(validity));
			// The timestamp and the NTZ flag go to the connection, not to the output row.
			connection.mK("_persist_credentials_timestamp", IF.Ur(VCk.a()));
			output.nT("_persist_sessionidentifier", GFI.p(connection));
			output.nT("_persist_mastervalidityinseconds", response.HH("data.masterValidityInSeconds"));
			// Session info is written here even when empty, unlike in StoreSession.
			output.nT("_persist_sessionwarehouse", response.HH("data.sessioninfo.warehousename"));
			output.nT("_persist_sessiondatabase", response.HH("data.sessioninfo.databasename"));
			output.nT("_persist_sessionschema", response.HH("data.sessioninfo.schemaname"));
			int count = response.HA("data.parameters.name");
			for (int index = 0; index < count; index++)
			{
				string name = response.nP("data.parameters.name", index);
				string value = response.nP("data.parameters.value", index);
				if (IF.Uj(name, "JDBC_TREAT_DECIMAL_AS_INT"))
				{
					output.nT("_persist_jdbc_treat_decimal_as_int", value);
				}
				else if (IF.Uj(name, "CLIENT_TIMESTAMP_TYPE_MAPPING"))
				{
					output.nT("_persist_client_timestamp_mapping", value);
				}
				else if (IF.Uj(name, "CLIENT_STAGE_ARRAY_BINDING_THRESHOLD"))
				{
					if (IF.Uq(connection.XH("_persist_client_binding_threshold")))
					{
						output.nT("_persist_client_binding_threshold", value);
					}
					else
					{
						output.nT("_persist_client_binding_threshold", connection.XH("_persist_client_binding_threshold"));
					}
				}
				else if (IF.Uj(name, "CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"))
				{
					if (sessionParameters.ContainsKey("CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"))
					{
						connection.mK("_persist_hornorclientz2ntz", sessionParameters.C("CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"));
					}
					else
					{
						connection.mK("_persist_hornorclientz2ntz", value);
					}
				}
				else if (IF.Uj(name, "TIMEZONE"))
				{
					output.nT("_persist_timezone", value);
				}
				else if (IF.Uj(name, "DATE_OUTPUT_FORMAT"))
				{
					output.nT("_persist_dateformat", value);
				}
				else if (IF.Uj(name, "TIME_OUTPUT_FORMAT"))
				{
					output.nT("_persist_timeformat", value);
				}
				else if (IF.Uj(name, "TIMESTAMP_OUTPUT_FORMAT"))
				{
					output.nT("_persist_timestampformat", value);
				}
				else if (IF.Uj(name, "TIMESTAMP_LTZ_OUTPUT_FORMAT"))
				{
					output.nT("_persist_timestampltzformat", value);
				}
				else if (IF.Uj(name, "TIMESTAMP_NTZ_OUTPUT_FORMAT"))
				{
					output.nT("_persist_timestampntzformat", value);
				}
				else if (IF.Uj(name, "TIMESTAMP_TZ_OUTPUT_FORMAT"))
				{
					output.nT("_persist_timestamptzformat", value);
				}
			}
			string parameters = connection.XH("sessionparameters");
			if (!IF.Uq(parameters))
			{
				string[] pairs = IF.Uc(parameters, true, ";");
				for (int index = 0; index < pairs.Length; index++)
				{
					string[] pair = IF.Uc(pairs[index], true, "=");
					if (pair.Length == 2 && !IF.Uq(pair[0]) && !IF.Uq(pair[1]))
					{
						output.nT("_persist_" + pair[0], pair[1]);
					}
				}
			}
			context.Ef();
		}
	}
}
