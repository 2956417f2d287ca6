/*
 * Gateway layer that prepares the Couchbase connection and retries metadata and query calls across
 * several servers. The constructor never throws. Problems such as cloud mode with a
 * comma-separated server list, or a failed cloud lookup, are kept in initializationException,
 * which GetTables, GetColumns, ExecuteQuery and TestConnection rethrow before doing anything else.
 * With several servers, a call that fails with an error processGeneralException accepts moves on
 * to the next server. That server is written into the _activeServer session value, its connection
 * is tested and the call is repeated; a success makes it the new starting point.
 */
using System;
using System.Text;

namespace MelmeTro.CouchbaseADOOps
{
	internal class CouchbaseCloudConnection : DotRosGateway
	{
		private DRConnection config;
		private bool      allowJSONParameters;
		private bool      validateJSONParameters;
		private bool      useAnalytics;
		private bool      multipleHosts;
		private string[] managementNodeStrings;
		/// <summary>
		/// Index of the server that last served a call. Failover starts after it and stops when the
		/// index wraps back round to it.
		/// </summary>
		private int       activeServerIx;
		/// <summary>
		/// Index of the server currently being tried; it names the server in failure messages.
		/// </summary>
		private int       ixToUse;
		/// <summary>
		/// Message from the last retryable failure of testConnection, copied into the failure
		/// report.
		/// </summary>
		private string    testConnectionResult;

		private Exception initializationException;

		public CouchbaseCloudConnection(DRConnection config, Gateway transformer) : base(config,transformer) 
		{
			this.config = config;
			this.initializationException = null;

			String server = StaticHelper.getString(config.GetConfig("Server"), "");
			try
			{
				this.allowJSONParameters   = StaticHelper.getBool(config.GetConfig("AllowJSONParameters"), false);
				this.validateJSONParameters = StaticHelper.getBool(config.GetConfig("ValidateJSONParameters"), false);


				this.useAnalytics = StaticHelper.stringEquals(config.GetConfig("CouchbaseService"), "Analytics");
				// Any comma in Server means a list of servers, and each of them becomes a failover
				// candidate.
				this.multipleHosts = server.Contains(",");

				bool isCloud = StaticHelper.stringEquals(config.GetConfig("ConnectionMode"),"cloud");

				if (isCloud && this.multipleHosts)
				{
					this.initializationException = new CNException("Couchbase","Multiple servers cannot be used with Cloud connections");
					return;
				}

				// Failover starts at the first listed server, which is also placed in the
				// _activeServer session value.
				if(this.multipleHosts)
				{
					this.managementNodeStrings = StaticHelper.split(server, ',');
					this.activeServerIx = 0;
					this.ixToUse = 0;
					config.SetSessionValue("_activeServer", this.managementNodeStrings[0]);
				}
				else
				{

					// A single non-cloud server sets no session values here.
					if (isCloud)
					{
						try
						{
							//we get the active server port from within
							this.getCloudInformation(server);
						}
						catch(Exception e)
						{
							this.initializationException = new CNException("Couchbase", "Failed to get cloud connection: "+StaticHelper.getExceptionMessage(e),e);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors while reading settings are stored unwrapped, unlike the wrapped cloud
				// lookup failure above.
				this.initializationException = ex;
			}
		}

		/// <summary>
		/// Resolves the cloud nodes for server. It stores the first usable host, with its protocol
		/// prefix, and its service port in the _activeServer and _activePort session values, or
		/// throws.
		/// </summary>
		private void getCloudInformation(String server)
		{
			//Figure out if use SSL due to how the user provided the server IP address.
			bool useSSL = StaticHelper.getBool(config.GetConfig("UseSSL"), false);
			if(server.StartsWith("https://"))
			{
				server = server.Substring(8);
				useSSL = true;
			}
			else if (server.StartsWith("http://"))
			{
				server = server.Substring(7);
			}

			String dnsServer = config.GetConfig("DNSServer");

			if(StaticHelper.isNullOrEmpty(dnsServer))
			{
				throw new CNException("Couchbase", "A DNSServer must be provided when making a Cloud connection");
			}


			//We should have a list of hosts now

			Collection<String> cloudHosts;
			try
			{
				// Lookup failures are rethrown as a CNException that carries only their message.
				cloudHosts = CouchbaseCloudUtils.determineCouchbaseCloudServices(server, useSSL, dnsServer);
			}
			catch (Exception ex)
			{
				throw new CNException("Couchbase", StaticHelper.getExceptionMessage(ex));
			}

			if(cloudHosts.size() == 0)
			{
				throw new CNException("Couchbase", "Could not find any cloud nodes. Please check your Server setting.");
			}


			String activeServer = null;
			String activePort = null;
			String user = ((IConnectionUser)config).getUsername();
			HttpCredentials api_credentials = config.getHTTPCredentials();
			Exception lastError = null;
			
			// Hosts are tried in order, and the loop stops at the first one whose node list yields
			// a port. lastError is cleared once a host's address is set, so the error finally
			// thrown comes from the latest host that got that far; otherwise an earlier failure is
			// kept.
			foreach (String hostPort in cloudHosts)
			{
				CouchbaseHTTPConnection cbhc = null;
				String[] hostAndPort = StaticHelper.split(hostPort,':');

				//we are going to get the nodes/self so we search with a different port
				try
				{
					cbhc = new CouchbaseHTTPConnection(user,api_credentials);
					// Each entry must have the host:port form. A missing port makes the index fail
					// and is caught below; an unparsable port becomes -1.
					cbhc.trySetHostAndPort(hostAndPort[0], StaticHelper.getInt(hostAndPort[1],-1), useSSL, config);
					lastError = null;

					cbhc.TestConnection(config);	
					Collection<CouchbaseNode> cbns = cbhc.getNodes();
					String[] hostPorts = this.findRelevantPorts(cbns,useSSL);

					cbhc.Disconnect();

					if (hostPorts != null)
					{
						activeServer = hostPorts[0];
						activePort = hostPorts[1];
						break;
					}
					else
					{
						lastError = new CNException("Couchbase", "Could not find any nodes configured for " + (this.useAnalytics ?  "Analytics" : "N1QL"));
					}
				}
				catch(Exception e)
				{
					if (lastError == null)
						lastError = e;
				}
				finally
				{
					// Close runs for every host, whether or not Disconnect was reached.
					if (cbhc != null)
						cbhc.Close();
				}
			}

			if(!StaticHelper.isNullOrEmpty(activeServer))
			{
				String proto = useSSL ? "https://" : "http://";
				config.SetSessionValue("_activeServer", proto + activeServer);
				config.SetSessionValue("_activePort", activePort);
			}
			else
			{
				if(lastError != null)
					throw lastError;
				else
				throw new CNException("Couchbase", "Could not retrieve cloud connection information for unknown reason");
			}
		}

		/// <summary>
		/// Returns the host and port of the first node that reports a port for the active service,
		/// or null when no node has one. Analytics uses the KV ports and everything else the query
		/// service ports, each in its SSL or plain form.
		/// </summary>
		private String[] findRelevantPorts(Collection<CouchbaseNode> cbns, bool useSSL)
		{
			foreach(CouchbaseNode cbn in cbns)
			{
				String relevantPort;
				if (this.useAnalytics)
				{
					if (useSSL)
						relevantPort = cbn.KV_Port_SSL;
					else
						relevantPort = cbn.KV_Port;
				}
				else
				{
					if (useSSL)
						relevantPort = cbn.Query_Service_SSL;
					else
						relevantPort = cbn.Query_Service;
				}
				if(!StaticHelper.isNullOrEmpty(relevantPort))
				{
					return new String[]{cbn.hostName, relevantPort};
				}
			}
			return null;
		}


		/// <summary>
		/// Returns true for connection-level failures, which the failover loops treat as a reason
		/// to try the next server. These are timeouts, refused, closed or unanswered connections,
		/// invalid JSON markup, and HTTP 502, 504 or 418 errors. Any other message stops failover.
		/// </summary>
		private bool processGeneralException(Exception e)
		{
			String msg = StaticHelper.getExceptionMessage(e);
			if (msg.Contains("Timeout."))
			{
				return true;
			}
			else if (msg.Contains("No connection could be made because the target machine actively refused it"))
			{
				return true;
			}
			else if (msg.Contains("Invalid JSON markup"))
			{
				return true;
			}
			else if (msg.Equals("Action impossible while not connected."))
			{
				return true;
			}
			else if (msg.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
			{
				return true;
			}
			else if (msg.StartsWith("Connection failed: An existing connection was forcibly closed"))
			{
				return true;
			}
			else if (msg.StartsWith("Connection Closed"))
			{
				return true;
			}
			else if (msg.StartsWith("HTTP protocol error. 504"))
			{
				return true;
			}
			else if (msg.StartsWith("HTTP protocol error. 502"))
			{
				return true;
			}
			else if (msg.StartsWith("HTTP protocol error. 418"))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns false and records the message for a retryable failure; other exceptions are
		/// rethrown.
		/// </summary>
		private bool testConnection()
		{
			try
			{
				base.TestConnection();
				return true;
			}
			catch (Exception ex)
			{
				bool retry = this.processGeneralException(ex);
				if (!retry)
					throw ex;

				this.testConnectionResult = StaticHelper.getExceptionMessage(ex);
				return false;
			}
		}

		/// <summary>
		/// Picks the server after the active one, wrapping around: with three servers and active
		/// index 2, the next is 0. It also blanks the session's discovered-service value.
		/// </summary>
		private void advanceServerToUse()
		{
			this.ixToUse = (this.activeServerIx + 1) % this.managementNodeStrings.Length;
			config.SetSessionValue(CouchbaseConnectionProperties.sessionConfig_discoveredService, "");
		}

		private Exception createFailMultipleServersException(Exception ex)
		{
			Exception wrap = new Exception("When connected to server " + this.managementNodeStrings[this.ixToUse] +  ": " + StaticHelper.getExceptionMessage(ex), ex);
			return wrap;
		}

		public override DRTable[] GetTables(string dbName, string schemaPattern, string tableNamePattern, string[] tableTypeFilter)
		{
			if (this.initializationException != null)
			{
				throw this.initializationException;
			}

			StringBuilder failMsg;

			// With a single server any error passes through unchanged. With several, a
			// non-retryable error is rethrown wrapped with the server name.
			try
			{
				return base.GetTables(dbName, schemaPattern, tableNamePattern, tableTypeFilter);
			}
			catch (Exception ex)
			{
				if (!this.multipleHosts)
				{
					throw ex;
				}

				bool retry = this.processGeneralException(ex);
				if (!retry)
				{
					throw this.createFailMultipleServersException(ex);
				}

				failMsg = new StringBuilder();
				failMsg.Append("\n").Append(this.managementNodeStrings[ixToUse]).Append(": ").Append(StaticHelper.getExceptionMessage(ex));
				// The loop visits every other server once: with three servers and active index 0
				// it tries 1, then 2, and stops on reaching 0. It then throws a CNException that
				// lists each server's failure.
				this.advanceServerToUse();
				while (this.ixToUse != this.activeServerIx)
				{

					config.SetSessionValue("_activeServer", this.managementNodeStrings[ixToUse]);
					// A retryable test failure skips the call on that server. A non-retryable test
					// failure is thrown out of the loop.
					bool success = this.testConnection();

					if(success)
					{
						try
						{
							DRTable[] successfulResult = base.GetTables(dbName, schemaPattern, tableNamePattern, tableTypeFilter);
							// Only a successful call moves the failover starting point.
							this.activeServerIx = ixToUse;

							return successfulResult;
						}
						catch (Exception ex2)
						{
							bool retry2 = this.processGeneralException(ex2);
							if (!retry2)
							{
								throw this.createFailMultipleServersException(ex2);
							}
							failMsg.Append("\n").Append(this.managementNodeStrings[ixToUse]).Append(": ").Append(StaticHelper.getExceptionMessage(ex2));
						}
					}
					else
					{
						failMsg.Append("\n").Append(this.managementNodeStrings[ixToUse]).Append(": In connection test: ").Append(testConnectionResult);
					}

					this.ixToUse = (this.ixToUse + 1) % this.managementNodeStrings.Length;
				}
				throw new CNException("Couchbase", "Could not get tables, all servers failed: " + failMsg.ToString(), ex);
			}
		}

		/// <summary>
		/// Same failover sequence as GetTables, applied to column retrieval.
		/// </summary>
		public override DRField[] GetColumns(string dbName, string schemaName, string tableName)
		{
			if (this.initializationException != null)
			{
				throw this.initializationException;
			}
			StringBuilder failMsg;

			try
			{
				return base.GetColumns(dbName, schemaName, tableName);
			}
			catch (Exception ex)
			{
				if (!this.multipleHosts)
				{
					throw ex;
				}

				bool retry = this.processGeneralException(ex);
				if (!retry)
				{
					throw this.createFailMultipleServersException(ex);
				}

				failMsg = new StringBuilder();
				failMsg.Append("\n").Append(this.managementNodeStrings[ixToUse]).Append(": ").Append(StaticHelper.getExceptionMessage(ex));
				this.advanceServerToUse();
				while (this.ixToUse != this.activeServerIx)
				{

					config.SetSessionValue("_activeServer", this.managementNodeStrings[ixToUse]);
					bool success = this.testConnection();

					if(success)
					{
						try
						{
							DRField[] successfulResult = base.GetColumns(dbName, schemaName, tableName);
							this.activeServerIx = ixToUse;

							return successfulResult;
						}
						catch (Exception ex2)
						{
							bool retry2 = this.processGeneralException(ex2);
							if (!retry2)
							{
								throw this.createFailMultipleServersException(ex2);
							}
							failMsg.Append("\n").Append(this.managementNodeStrings[ixToUse]).Append(": ").Append(StaticHelper.getExceptionMessage(ex2));
						}
					}
					else
					{
						failMsg.Append("\n").Append(this.managementNodeStrings[ixToUse]).Append(": In connection test: ").Append(testConnectionResult);
					}

					this.ixToUse = (this.ixToUse + 1) % this.managementNodeStrings.Length;
				}
				throw new CNException("Couchbase", "Could not get columns, all servers failed: " + failMsg.ToString(), ex);
			}
		}

		public override DRFlow_QueryResult ExecuteQuery(DRFromClause fromClause, SqlFlavor flavor, int remainingRows)
		{
			if (this.initializationException != null)
			{
				throw this.initializationException;
			}

			ProvidedQueryData context = fromClause.getContext();

			// For a table source, CouchbaseQueryTransformer turns the relative path into query
			// text. The context is then replaced by a free-SQL table over that text, keeping its
			// filter, remaining-column and writing flags. Because this happens before the try,
			// every retry reuses the rewritten clause.
			if(fromClause.isTable())
			{
				String relativeName = context.getTable().getRelativePath();
				CouchbaseQueryTransformer tx = new CouchbaseQueryTransformer(relativeName, flavor);
				tx.setAllowJSONParameters(this.allowJSONParameters);
				tx.setValidateJSONParameters(this.validateJSONParameters);
				tx.useAnalytics(this.useAnalytics);
				relativeName = tx.transformQuery();
				DRFreeSqlSource source = new DRFreeSqlSource(new DRFreeSqlText(relativeName), null);
				DRFreeSqlTable2 fsqa2 = new DRFreeSqlTable2(relativeName, source, DRTableKind.Default);
				ProvidedQueryData ptd = new ProvidedQueryData(fsqa2, context.getCanModifyFilter(),context.getRemainingColumns(), context.isWriting());
				fromClause.setDone_setContext(ptd);
			}
			StringBuilder failMsg;
			try
			{
				return base.ExecuteQuery(fromClause, flavor, remainingRows);
			}
			catch (Exception ex)
			{
				if (!this.multipleHosts)
				{
					throw ex;
				}

				bool retry = this.processGeneralException(ex);
				if (!retry)
				{
					throw this.createFailMultipleServersException(ex);
				}

				failMsg = new StringBuilder();
				failMsg.Append("\n").Append(this.managementNodeStrings[ixToUse]).Append(": ").Append(StaticHelper.getExceptionMessage(ex));
				this.advanceServerToUse();
				while (this.ixToUse != this.activeServerIx)
				{

					config.SetSessionValue("_activeServer", this.managementNodeStrings[ixToUse]);
					bool success = this.testConnection();

					if(success)
					{
						try
						{
							DRFlow_QueryResult successfulResult = base.ExecuteQuery(fromClause, flavor, remainingRows);
							this.activeServerIx = ixToUse;

							return successfulResult;
						}
						catch (Exception ex2)
						{
							bool retry2 = this.processGeneralException(ex2);
							if (!retry2)
							{
								throw this.createFailMultipleServersException(ex2);
							}
							failMsg.Append("\n").Append(this.managementNodeStrings[ixToUse]).Append(": ").Append(StaticHelper.getExceptionMessage(ex2));
						}
					}
					else
					{
						failMsg.Append("\n").Append(this.managementNodeStrings[ixToUse]).Append(": In connection test: ").Append(testConnectionResult);
					}

					this.ixToUse = (this.ixToUse + 1) % this.managementNodeStrings.Length;
				}
				throw new CNException("Couchbase", "Could not execute query, all servers failed: " + failMsg.ToString(), ex);
			}
		}

		/// <summary>
		/// Rethrows the stored constructor error before testing the connection.
		/// </summary>
		public override void TestConnection()
		{
			if (this.initializationException != null)
			{
				throw this.initializationException;
			}
			base.TestConnection();
		}
	}
}
