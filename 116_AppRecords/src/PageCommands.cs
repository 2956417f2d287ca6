using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Data.Common; 
using System.ComponentModel.Design;
using System.Text.RegularExpressions;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Microsoft.ReportingServices.QueryDesigners;

namespace App.Records {
	class RetryingExecutor : IRequestExecutor {
		private IConnectionContext connection;
		private int attempts;
		private int waitTime;
		private int maxRetries;
		private IRequestExecutor inner;
		private ItemList<RetryableException> errors;
		
		public RetryingExecutor(IConnectionContext connection, IRequestExecutor inner) {
			this.connection = connection;
			this.inner = inner;
			errors = new ItemList<RetryableException>();
			attempts = 0;
			waitTime = this.ComputeWaitTime();
			maxRetries = this.ComputeMaxRetries();
		}
	
		/// <summary>
		/// Runs the inner request until it succeeds or the retry budget is spent. When every
		/// attempt fails, the method returns without throwing; callers find out through
		/// GetRetryErrors, which then holds one exception per failed attempt.
		/// </summary>
		public void Execute() {
			
			/* 
			 * Retry until success or no more retries... whichever comes first, 
			 * but on a failure then add it to our list
			 * 
			 */
			bool ok = false;
			while (!this.IsMaxed()) {
				try {
					
					/* Try it */
					inner.Execute();
					ok = true;
					
				} catch (RetryableException ex) {
					
					/* Sleep for a while */
					System.Threading.Thread.Sleep(waitTime);
					RecordRetry(ex);
					
					/* And try again! */
					continue;
				}
				
				/* Success, stop retrying */
				break;
					
			} // while loop
			
			/* If we were successful, then clean the slate */
			if (ok) {
				
				errors.Clear();
			}
				
				
		} // end method Execute()
		
		public void ExecuteInner() {
			
			/* Just pass it through */
			inner.Execute();
		} // end method ExecuteInner()
		
		/// <summary>
		/// Same retry loop as Execute, but a failed fetch runs the inner request again before the
		/// next fetch attempt. If every attempt fails, null is returned, not an empty list.
		/// </summary>
		public ItemList<ColumnInfo> FetchResults() {
			ItemList<ColumnInfo> ret = null;
			
			/* Retry until success or no more retries... whichever comes first, 
			* but on a failure then add it to our list
			* 
			*/
			bool ok = false;
			bool rerunInner = false;
			while (!this.IsMaxed()) {
				try {
					if (rerunInner) {
						this.ExecuteInner();
						rerunInner = false;
					}
					ret = inner.FetchResults();
					ok = true;
				
				} catch (RetryableException ex) {
					
					/* Sleep for a while */
					System.Threading.Thread.Sleep(waitTime);
					RecordRetry(ex);
						
					/* Execute the request again. */				
					rerunInner = true;
					
					continue;
				}
				
				/* Success, stop retrying */
				break;
			} // while loop
			
			/* If we were successful, then clean the slate */
			if (ok) {
				
				errors.Clear();
			}
			
			
			return ret;
		}
		
		
		public ItemList<RetryableException> GetRetryErrors() {
			return errors;
		}
		
		/*
		 * Should we continue attempting requests, or have we maxed out?
		 * 
		 */
		private bool IsMaxed() {
			return (attempts >= maxRetries);
		} // end method IsMaxed()
		
		/* 
		 * After an exception, wait and record the exception
		 */
		private void RecordRetry(RetryableException error) {
			
			/* We want to count the attempts */
			attempts = (attempts + 1);
			
			/* Double the wait time */
			waitTime = (waitTime * 2);
			
			/* Record it */
			errors.Add(error);
			
			/* If we are in debugging mode, admit our failure. */
			if (connection is CacheHost) {
				
				/* 
				 * Log it. 
				 */
				CacheHost cast = ((CacheHost) connection);
				cast.Log(StringFormatter.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempts, DataHelper.GetMessage(error) }), 2);
			}
			
		} // end method RecordRetry(RetryableException error)
		
		
		/* 
		 * Find out from the user what the wait time it shound be
		 * Return in milliseconds how long to wait before retrying after a
		 * 'Too much information' error
		 * 
		 */
		private int ComputeWaitTime() {
			/* Output */
			int cast = 0;
			
			try {
				// A property value that cannot be parsed is treated the same as an unset one.
				cast = DataHelper.ParseInt(connection.GetProperty("RetryWaitTime"), - 1);
			} catch (DataAccessException ex) {
				cast = - 1;
			}
			
			/* Check for a 'set at design time' property */
			int ret = - 1;
			if (cast > - 1) {
				ret = cast;
			} else /* Global properties. */ if (ConfigurationHelper.Instance.GetInt(ColumnType.RetryWaitTime) > - 1) {
				ret = ConfigurationHelper.Instance.GetInt(ColumnType.RetryWaitTime);
			} else {
				/* If set at design time and the global are null then use the default. */
				ret = 2000;
			}
			
			/* send back the computed value */
			return ret;
		} // end method ComputeWaitTime
		
		
		/* Find out how many attempts are allowed */
		private int ComputeMaxRetries() {
			/* Output */
			int cast = 0;
			
			try {
				cast = DataHelper.ParseInt(connection.GetProperty("MaximumRequestRetries"), - 1);
			} catch (DataAccessException ex) {
				cast = - 1;
			}
			

			/* Check for a 'set at design time' property */
			int ret = - 1;
			if (cast > - 1) {
				ret = cast;
			} else /* Global properties. */ if (ConfigurationHelper.Instance.GetInt(ColumnType.MaximumRequestRetries) > - 1) {
				ret = ConfigurationHelper.Instance.GetInt(ColumnType.MaximumRequestRetries);
			} else {
				/* If set at design time and the global are null then use the default. */
				ret = 4;
			}
					/*
					 * If they input 0 or a negative number, then we would never try at all,
					 * so at least try once. If they want more attempts let them try.
					 */
					 if (ret <= 0) {
						ret = 1;
					 }
			
			/* send back the computed value */
			return ret;
		} // end method ComputeMaxRetries
		
	} // end class RetryingExecutor
	
	
	abstract class PageCommandBase : IRequestExecutor {

		protected internal IDataSession session;
		protected internal IObjectResolver resolver;
		protected internal CacheStatementBase statement;
		protected internal CacheHost connection;
		protected internal IDataAccess dataAccess;
		protected internal object objectName;
		protected internal int behavior;
		
		protected internal CommandInfo commandInfo;
		protected internal ConnectionSettings requestOptions;
		protected internal CommandParameters parameters;
		
		internal CachedDefinition cachedObject;
		
		protected internal int httpMethod;
		protected internal CacheBehavior cacheBehavior;
		
		
		public abstract void Execute();
		public abstract ItemList<ColumnInfo> FetchResults();
		
		public PageCommandBase(IDataSession session, CacheHost connection, CacheStatementBase statement, IObjectResolver resolver, CommandInfo commandInfo, CommandParameters parameters, int behavior, object objectName, int httpMethod, CacheBehavior cacheBehavior, ConnectionSettings requestOptions, IDataAccess dataAccess) {
			this.session = session;
			this.connection = connection;
			this.statement = statement;
			this.resolver = resolver;
			this.commandInfo = commandInfo;
			this.parameters = parameters;
			this.behavior = behavior;
			this.objectName = objectName;
			this.httpMethod = httpMethod;
			this.cacheBehavior = cacheBehavior;
			this.requestOptions = requestOptions;
			this.dataAccess = dataAccess;
		}
		
		public CacheHost GetConnection() {
			return connection;
		}
		
		protected internal void LoadCachedObject() {
			
			/* Look up a cached definition for the requested object */
			cachedObject = null;
			if ((ConfigurationHelper.Definitions != null) && (ConfigurationHelper.Definitions.ContainsKey(objectName))) {
				
				/* 
				 * Restore the definition stored for this object
				 */
			
				cachedObject = ((CachedDefinition) CacheUtil.Restore(ConfigurationHelper.Definitions.Get((string) objectName)));
			}
		}
		
		protected internal void PrepareRequest(CommandInfo info, CommandParameters commandParameters, CacheCommand command, int behaviorValue, ConnectionSettings options, int method, ResultHolder results) {
			// A null CommandInfo passes an empty query id.
			this.UpdateContext(connection, command, commandParameters, behaviorValue, info == null ? "" : info.GetId());
			
			/* Attach the data collection */
			if (results != null) {
				session.SetFilter((IRequestFilter) results);
			}
			
			// Only methods 0 to 4 set "@x-http-method". Any other value leaves whatever the
			// options already held.
			switch (method) {
				
				/* FEEDBEHAVIOUR_HTTP_GET */
				case 0:
					options.Set("@x-http-method", "GET");
					break;
					
				/* FEEDBEHAVIOUR_HTTP_POST */
				case 1:
					options.Set("@x-http-method", "POST");
					break;
				
				/* FEEDBEHAVIOUR_HTTP_MERGE */
				case 2:
					options.Set("@x-http-method", "MERGE");
					break;
					
				/* FEEDBEHAVIOUR_HTTP_DELETE */
				case 3:
					options.Set("@x-http-method", "DELETE");
					break;
					
				/* FEEDBEHAVIOUR_HTTP_GETDELETED */
				case 4:
					options.Set("@x-http-method", "GETDELETED");
					break;
			} // switch
			
			this.session.ApplyOptions(options);
		} // end method PrepareRequest
		
		
		private void UpdateContext(CacheHost host, CacheCommand command, CommandParameters commandParameters, int behaviorValue, string queryId) {
			
			/* See the connectors most recent query context. */
			((IScopedRequestEx) this.session.GetRequest()).GetSettings().State.Modified = true;
			((IScopedRequestEx) this.session.GetRequest()).GetSettings().State.Enabled = true;
			
			/* Add some relevant 'Update Query Context' information */
			this.session.GetRequest().SetValue("query", command);
			this.session.GetRequest().SetValue("parameters", commandParameters);
			this.session.GetRequest().SetValue("behavior", (object) behaviorValue);
			this.session.GetRequest().SetValue("connection", host);
			this.session.GetRequest().SetValue("queryid", queryId);
			this.session.GetRequest().SetValue("dataaccess", dataAccess);
			this.session.GetRequest().SetValue("logger", host.GetLogger());

			this.session.AddParts(new IRequestPart[] { new ConnectionPart(host), new QueryPart(command, commandParameters, behaviorValue) });

			/* If they passed a custom query, then create the extra info holder */
			if (statement != null) {
				this.session.GetRequest().SetValue("statement", this.statement);
			}
		}
		
	}


	/* Runs the request directly and collects the columns it returns */
	sealed class DirectPageCommand : PageCommandBase {
		
		private ResultHolder results;
		
		// Constructor
		public DirectPageCommand(IDataSession session, CacheHost connection, CacheStatementBase statement, IObjectResolver resolver, CommandInfo commandInfo, CommandParameters parameters, int behavior, object objectName, int httpMethod, CacheBehavior cacheBehavior, ConnectionSettings requestOptions, IDataAccess dataAccess) : base (session, connection, statement, resolver, commandInfo, parameters, behavior, objectName, httpMethod, cacheBehavior, requestOptions, dataAccess) {
		}
		
		public override void Execute() {
			
			/* Look up a cached definition */
			this.LoadCachedObject();

			CacheCommand command;
			string basePath, servicePath, tableName, fullPath, resolved, label, schema;
			
			/* reset if reused */
			if (this.requestOptions == null) {this.requestOptions = new ConnectionSettings();}
			
			/* Let's make a new result holder for them! */
			results = new ResultHolder();
				
			/* Build the command */
			command = commandInfo == null ? null : commandInfo.GetCommand();
				
							
			/* Let's add it to the query */
			this.PrepareRequest(commandInfo, this.parameters, command, behavior, this.requestOptions, httpMethod, results);
				
			/* 
			 * if a cached definition exists, then run it directly.
			 */
			 if (cachedObject != null) {
				this.session.RunCached(cachedObject);
				return;
			 }

			/* 
			 * We need the scheme, host and path to contruct the path. If we don't have
			 * one of them, then take the request as far as you can
			 */
			basePath = connection.BuildPath(connection.GetBaseUrl(), false);
				
			/* find the service path inside the table name */
			servicePath = DataHelper.GetServicePath(this.session.GetRequest(), (string) objectName);
				
			/* name of the table to select out of it */
			tableName = DataHelper.GetTableName(this.session.GetRequest(), (string) objectName);
				
			/* The complete path*/
			fullPath = DataHelper.CombinePath(basePath, servicePath);

			if (DataHelper.IsAbsolute(fullPath)) {
					
				/* Just use what we have. */
				this.ExecutePath(fullPath);
				return;
			}
				
				
			/* let's see if the user specified a file for that... */
			resolved = resolver.Resolve(servicePath);
			// An unresolved name is logged at level 2 as schema.table, or just the table name when
			// there is no schema, and nothing is executed. FetchResults then returns whatever the
			// holder collected, or an empty list.
			if (DataHelper.IsNullOrEmpty(resolved)) {
				label = tableName;
				schema = connection.GetSchema();
					
				if (schema != null && schema.Length > 0 ) {
					label = schema + "."  +  label;
				}
					
				connection.Log(StringFormatter.Format("Invalid object name '{0}'.", new object[] { label }), 2);
				return;
			}
				
			this.ExecuteSelect(resolved, servicePath, basePath);
			
		} // end method Execute
		
		
		
		//Override Base Class(PageCommandBase) method
		public override ItemList<ColumnInfo> FetchResults() {
			ItemList<ColumnInfo> ret = this.results.GetColumns();
			// Never returns null: no columns gives an empty list.
			if (ret == null) {
				return new ItemList<ColumnInfo>();
			}
			
			return ret;
		} // end override method FetchResults
		

		
	
		private void ExecutePath(string path) {
		
			/* Execute the request against the path */
			IScopedRequest request = this.session.GetRequest();
			((IScopedRequestEx) request).ExecutePath(path);
			
		}

		
		
		/* 
		 * This is execution in the context of specific file. Therefore the service and path has to be specified.
		 */
		private void ExecuteSelect(string resolved, string servicePath, string basePath) {
			
		
			/* Get a handle to the underlying request */
			IScopedRequest request = this.session.GetRequest();
			IRequestSettings settings = ((IScopedRequestEx) request).GetSettings();
			QueryBuilder builder = new QueryBuilder((string) null);

			
			/* Now we need to attach a query context, which we can assume to by SQL... */
			settings.GetQueryContext().IsSql = true;
			settings.GetQueryContext().Dialect = connection.GetDialect();


			/* 
			 * Tell the underlying request the fully qualified path,
			 * which would be PATH + SERVICE and the resolved object
			 */
			builder.SetTarget(basePath, servicePath, resolved, null, null);


			/* 
			 * Attach the query to the request settings
			 */
			 builder.Attach(settings);
			
		} // end method ExecuteSelect
		
	} // end class DirectPageCommand


	/* Reads the results page by page, limiting the pages in flight per user connection */
	sealed class ThrottledPageCommand : PageCommandBase {
		
		private PageSource pageSource;
		private PageReader reader;
		private string queryId;
		private int slot;
		
		public ThrottledPageCommand(IDataSession session, CacheHost connection, CacheStatementBase statement, IObjectResolver resolver, CommandInfo commandInfo, CommandParameters parameters, int behavior, object objectName, int httpMethod, CacheBehavior cacheBehavior, ConnectionSettings requestOptions, PageSource pageSource, IDataAccess dataAccess) : base(session, connection, statement, resolver, commandInfo, parameters, behavior, objectName, httpMethod, cacheBehavior, requestOptions, dataAccess) {
			// A null CommandInfo gives the empty query id, so all such commands of one user share
			// a single semaphore.
			this.pageSource = pageSource;
			
			/* Identify the query for the throttles */
			if (commandInfo != null) {
				queryId = commandInfo.GetId();
			} else {
				queryId = "";
			}
		}
		
		/// <summary>
		/// The slot taken here is given back in FetchResults' finally block, or here if Execute
		/// fails, so every successful Execute must be followed by FetchResults. This holds even when
		/// the method returns early after logging an invalid object name.
		/// </summary>
		public override void Execute() {
			
			/* reset if reused */
			if (base.requestOptions == null) {base.requestOptions = new ConnectionSettings();}
			
			/* Capture a slot for this connection */
			slot = AcquireSlot(connection, queryId, this.requestOptions);
			try {
				
			/* Look up a cached definition */
			this.LoadCachedObject();
			
			CacheCommand command;


			/* Build the command */
			command = commandInfo == null ? null : commandInfo.GetCommand();
				
			/* Let's add it to the query */
			this.PrepareRequest(commandInfo, base.parameters, command, behavior, base.requestOptions, httpMethod, null);
				
			/* 
			 * if a cached definition exists, then read it directly.
			 */
			if (cachedObject != null) {
				reader = this.CreateQueryReader(cachedObject, this.requestOptions, pageSource);
			} else {
			
				/* which table to select? */
				string name = (string) objectName;

				// When cacheBehavior is 0 or the name is already absolute, the name is used as the
				// query itself, and path resolution is skipped.
				if (cacheBehavior == 0 || DataHelper.IsAbsolute(name)) {
					reader = this.CreateQueryReader(name, this.requestOptions, pageSource);
				} else {

					/* 
					 * We need the scheme, host and path to contruct the path. If we don't have
					 * one of them, then take the request as far as you can
					 */
					string basePath = connection.BuildPath(connection.GetBaseUrl(), false);
						
					/* find the service path inside the table name */
					string servicePath = DataHelper.GetServicePath(this.session.GetRequest(), name);
						
					/* name of the table to select out of it */
					string tableName = DataHelper.GetTableName(this.session.GetRequest(), name);
						
					/* The complete path*/
					string fullPath = DataHelper.CombinePath(basePath, servicePath);

					if (DataHelper.IsAbsolute(fullPath)) {
							
						/* Just use what we have. */
						reader = this.CreatePathReader(fullPath, base.requestOptions);
					} else {
						
						/* let's see if the user specified a file for that... */
						string resolved = resolver.Resolve(servicePath);
						if (DataHelper.IsNullOrEmpty(resolved)) {
							string label = tableName;
							string schema = connection.GetSchema();
								
							if (schema != null && schema.Length > 0 ) {
								label = schema + "."  +  label;
							}
								
							// No reader is created here, so FetchResults returns an empty list but
							// still releases the slot.
							connection.Log(StringFormatter.Format("Invalid object name '{0}'.", new object[] { label }), 2);
							return;
						}
							
						reader = this.CreateSelectReader(resolved, servicePath, basePath, base.requestOptions, pageSource);
					}
				}
			}
			
			/* at this point, lets do a initial request */
			if (reader != null) {
				
				/* Just read it. */
				reader.Start(1);
					
				reader.Prefetch(-1);
					
				/* Pass on the paging hint if there is one */
				if (pageSource is IPagingHint) {
					reader.ApplyHint((IPagingHint) pageSource);
				}
			}
			} catch {
				ReleaseSlot(connection, queryId, slot);
				throw;
			}
		} // end method Execute()
		
		
		/* Read all rows, then give the slot back */
		public override ItemList<ColumnInfo> FetchResults() {
			
			/* What we are returning. */
			ItemList<ColumnInfo> ret;
			try {
				ret = new ItemList<ColumnInfo>();
				
				if (reader == null) {
					return ret;
				}
				
				// Rows are read until the reader reports done or Read returns false, whichever
				// comes first.
				while (!reader.IsDone() && reader.Read(-1)) {
					ret.Add(reader.GetRow());
				}
				
				
				return ret;
			} finally {
				// This release runs even when there is no reader or reading throws, so the slot
				// and the semaphore count are always given back.
				ReleaseSlot(connection, queryId, slot);
			}
		} // end method FetchResults()
		
	
		
		/* 
		 * Reads the results of a request against a complete path.
		 */
		private PageReader CreatePathReader(string path, ConnectionSettings options) {
			
			IScopedRequestEx request = (IScopedRequestEx) this.session.GetRequest();
			
			/* Get a handle to the underlying request */
			IRequestSettings settings = request.GetSettings();
			QueryBuilder builder = new QueryBuilder(path);

			
			/* Now we need to attach a query context, which we can assume to by SQL... */
			settings.GetQueryContext().IsSql = true;
			settings.GetQueryContext().Dialect = connection.GetDialect();

			builder.Parse();
			
			/* Create a reader for the query */
			PageReader created = PageReader.Create(request, builder, null, options, null, true);
			
			/* And read the results */
			return created;
		}
		
		/* Declaring a custom query */
		private PageReader CreateQueryReader(object query, ConnectionSettings options, PageSource source) {
			
			IScopedRequestEx request = (IScopedRequestEx) this.session.GetRequest();
			
			/* Create a reader for the query */
			PageReader created = PageReader.Create(request, query, null, options, source, true);
			
			/* Send back the reader */
			return created;
		}
		
		
		/* 
		 * This is execution in the context of specific file. Therefore the service and path has to be specified.
		 */
		private PageReader CreateSelectReader(string resolved, string servicePath, string basePath, ConnectionSettings options, PageSource source) {
			
			/* Get a handle to the underlying request */
			IScopedRequestEx request = (IScopedRequestEx) this.session.GetRequest();
			IRequestSettings settings = request.GetSettings();
			QueryBuilder builder = new QueryBuilder((string) null);

			
			/* Now we need to attach a query context, which we can assume to by SQL... */
			settings.GetQueryContext().IsSql = true;
			settings.GetQueryContext().Dialect = connection.GetDialect();


			/* 
			 * Tell the underlying request the fully qualified path,
			 * which would be PATH + SERVICE and the resolved object
			 */
			builder.SetTarget(basePath, servicePath, resolved, null, null);


			/* 
			 * Create a reader for the query
			 */
			PageReader created = PageReader.Create(request, builder, null, options, source, true);
			
			/* Send back the reader */
			return created;
		} // end method CreateSelectReader
		
		/* 
		 * Read the maximum number of threads for a connection.
		 */
		private static int GetMaxThreads(IConnectionContext context) {
			
			/* Output */
			int count = 5;

			/* Might fail due to an invalid value */			
			string value = context.GetProperty("MaxThreads");
			try {
				// The default is 5 in-flight pages, used both when the property is unset and when
				// it cannot be parsed.
				count = DataHelper.ParseInt(value, 5);
			} catch (DataAccessException ex) {
				count = 5;
			}
			
			return count;
		}
			
		/* 
		 * Indicates the thread is beginning to perform work. Will block if no page is available.
		 */
		private static int AcquireSlot(IConnectionContext context, string queryId, ConnectionSettings options) {
			
			/* The "page" we will work on */
			int page = 0;
			
			/* User level query-wide throttles */
			System.Threading.Semaphore semaphore = null;
			
			/* User level query / dataset wide throttles */
			string user = context.GetProperty("_userconnection");
			
			/* Throw an exception if no user connection were found */
			if (DataHelper.IsNullOrEmpty(user)) {
				throw new DataAccessException("mirorel:pageresult:acquire page", "Unknown connection.  Shouldn't happen!");
			}
			
			
			int count;
			lock(semaphores) {
				
				/* Check whether a throttle exists for the query. */
				if (! semaphores.ContainsKey(user + ":" + queryId)) {
					
					/* Identify thread count */
					count = GetMaxThreads(context);
					
					/* Declare a semaphore */
					semaphore = new System.Threading.Semaphore(count, count);
					
					semaphores.Put(user + ":" + queryId, semaphore);
				} else { // if cached
					semaphore = semaphores.Get(user + ":" + queryId);
				}
			}
			
			/* manage the allowed pages in-flight */
			ConnectionSlotPool pool;
			lock(slotPools) {
				
				pool = null;
				
				/* Check whether a pool exists for the connection. */
				if (! slotPools.ContainsKey(user)) {
					
					/* Identify thread count */
					count = GetMaxThreads(context);
					
					pool = new ConnectionSlotPool(count);
					
					/* Store it */
					slotPools.Put(user, pool);
				} else { // if cached
					pool = slotPools.Get(user);
				}
			}

			/* the next page to fetch... */
			page = pool.Acquire();
			options.Set("iterator@key", "" + page);
			
			/* Wait for the semaphore */
			try {
				// A timeout, or any failure while waiting, turns into a DataAccessException. The
				// page taken from the pool above is given back first.
				if (!semaphore.WaitOne(120000)) {
					throw new DataAccessException("mirorel:iterator", "Timeout.");
				}
			} catch (Exception e) {
				pool.Release(page);
				throw new DataAccessException("mirorel:iterator", "semaphore acquire failed.");
			}
			lock(heldSemaphores) {
				heldSemaphores.Put(user + ":" + page, semaphore);
			}
			
			
			
			/* Send back the page */
			return page;
		} // end method AcquireSlot()
		
		
		/* 
		 * Indicates the thread is completed its work on the page passed in. 
		 */
		private static void ReleaseSlot(IConnectionContext context, string queryId, int page) {
			
			/* User level query-wide throttles */
			System.Threading.Semaphore semaphore = null;
			
			/* User level query / dataset wide throttles */
			string user = context.GetProperty("_userconnection");
			
			/* 
			 * The thread count keeper
			 */
			lock(heldSemaphores) {
				if (heldSemaphores.ContainsKey(user + ":" + page)) {
					semaphore = heldSemaphores.Get(user + ":" + page);
					heldSemaphores.Remove(user + ":" + page);
				}
			}
			
			/* Give the page back to the pool */
			lock(slotPools) {
				if (slotPools.ContainsKey(user)) {
					ConnectionSlotPool pool = slotPools.Get(user);
					pool.Release(page);
				}
			}
			
			/* Finish by releasing the semaphores */
			if (semaphore != null) {
				semaphore.Release(1);
			}
		}
			
		
		/* 
		 * Drops all throttles of the user connection. 
		 */
		public static void ResetConnection(IConnectionContext context) {
			
			/* User level query / dataset wide throttles */
			string user = context.GetProperty("_userconnection");
			
			/* 
			 * The thread count keeper
			 */
			lock(semaphores) {
				ObjectEnumerator keys = semaphores.GetKeys();
				while (keys.MoveNext()) {
					string key = (string) keys.GetCurrent();
					// Keys have the form "user:queryId", so this prefix matches every query of
					// this user.
					if (key.StartsWith(user + ":")) {
						semaphores.Remove(key);
					}
				}
			}
			
			/* Free all pages of the user */
			lock(slotPools) {
				if (slotPools.ContainsKey(user)) {
					
					ConnectionSlotPool pool = slotPools.Get(user);
					pool.ReleaseAll();
				}
			}
		}
			
		
		/* 
		 * Drops the throttle of one query of the user connection. 
		 */
		public static void ResetSlots(IConnectionContext context, string queryId) {
			
			/* User level query / dataset wide throttles */
			string user = context.GetProperty("_userconnection");
			
			/* 
			 * The thread count keeper
			 */
			lock(semaphores) {
				if (semaphores.ContainsKey(user + ":" + queryId)) {
					semaphores.Remove(user + ":" + queryId);
				}
			}
			
			/* Free all pages of the user */
			lock(slotPools) {
				// This frees every page of the user, including pages held by other queries still
				// running.
				if (slotPools.ContainsKey(user)) {
					
					ConnectionSlotPool pool = slotPools.Get(user);
					pool.ReleaseAll();
				}
			}
		}
		
		/* global pages... */
		private static KeyedMap<string, ConnectionSlotPool> slotPools = new KeyedMap<string, ConnectionSlotPool>();
		private static KeyedMap<string, System.Threading.Semaphore> semaphores = new KeyedMap<string, System.Threading.Semaphore>();
		private static KeyedMap<string, System.Threading.Semaphore> heldSemaphores = new KeyedMap<string, System.Threading.Semaphore>();

	} // end class ThrottledPageCommand
	
	
	/* helper class to manage distribution of work to threads. */
	sealed class ConnectionSlotPool {
		
		private bool[] slots = null;
		/// <summary>
		/// syncRoot is static, so every pool in the process shares one lock. A Release in one pool
		/// pulses a waiter of any pool, which is why waiters also wake on their own every 20 ms and
		/// check again.
		/// </summary>
		private static object syncRoot = new object();
		public ConnectionSlotPool(int count) {
			slots = new bool[count];
		}
		
		/* Acquire a page to work on, block if no page is available */
		public int Acquire() {
			int ret = - 1;
			
			lock(syncRoot) {
				
				/* Wait until a page is available */
				while (! HasFreeSlot()) {
					// ret stays -1 for as long as the loop runs, so this condition always holds
					// and the wait always happens.
					if (ret < 0) {
						CacheUtil.Wait(syncRoot, 20);
					}
				}
				
				/* Take the one that is still open */
				ret = FindFreeSlot();
				
				/* Mark as busy. */
				slots[ret] = true;
				
			}
			
			/* Send back the page number */
			return ret;
		}
		
		
		
		/* Recycle the page */
		public void Release(int page) {
			lock(syncRoot) {
				
				// The index is taken modulo the pool size. With 5 slots, page 7 frees slot 2.
				int i = page % this.slots.Length;
				this.slots[i] = false;
				
				// let computations proceed
				System.Threading.Monitor.Pulse(syncRoot);
			}
		}
		
		
		/* Reset! */
		public void ReleaseAll() {
			lock(syncRoot) {
				
				/* Drop all items out*/
				for (int i = 0; i < this.slots.Length; i++) {
					this.slots[i] = false;
				}
			}
		}
		
		/* Get a page to work on, must be fully synchornized. */
		private int FindFreeSlot() {
			
			/* Output */
			int ret = - 1;
			
			/* Page to acquire */
			int i = 0;
			while (i < this.slots.Length) {
				if (!this.slots[i]) {
					ret = i;
					break;
				}
				i++;
			}
			
			return ret;
		}
		
		/* Check if any page is still free */
		private bool HasFreeSlot() {
			
			/* Keep track of our place in the acquisition */
			int i = 0;
			while (i < this.slots.Length) {
				if (!this.slots[i]) {
					return true;
				}
				i++;
			}
			
			/* Send back whether a page is available or not */
			return false;
		}
	}

	
	/* 
	 * Orders the keys of a hashtable by the integer values stored for them.
	 */
	sealed class HashtableKeyComparer : OrderedListBase<string> {
		
		private System.Collections.Hashtable values = null;
		
		// Constructor
		public HashtableKeyComparer(System.Collections.Hashtable values) : base(new String[0]) {
			foreach (string key in values.Keys) {
				this.Items.Add(key);
			}
			this.values = values;
		} // end constructor
		
		
		/// <summary>
		/// Orders keys in ascending order of their stored values. Every value must be a boxed int:
		/// any other type throws InvalidCastException, and a missing key throws when null is
		/// unboxed.
		/// </summary>
		public override int Compare(string a, string b) {
			int first = ((int) this.values[a]);
			int second = ((int) this.values[b]);
			if (first > second) {
				return 1;
			} else {
				if (first < second) {
					return - 1;
				} else {
					return 0;
				}
			}
		} // end override method Compare
	
		protected internal override string NormalizeKey(string key) {
			return null;
		} // end override method NormalizeKey
	} // end class HashtableKeyComparer



} // end namespace App.Records
