/*
 * Decorates an IConnectionSettings instance, passing nearly every call to it unchanged, while
 * adding server failover. Comma-separated Server and Port settings with more than one entry are
 * kept in local lists and turn on cluster mode, after which GetClusterSetting answers Server and
 * Port from the entry at serverIndex. ShouldFailover decides from an exception chain, or from a
 * disconnect recorded by OnDisconnected, whether to move serverIndex. TrySwitchServer then walks
 * the other servers in ring order, testing the given provider at each until one answers. Other
 * listener callbacks do nothing, and GetHandleCount and GetDiagnostics return fixed values.
 */
using System;
using System.Reflection;
namespace QueryEngine
{
	internal class FailoverConnection : IConnectionSettings, AdapterOptions, IConnectionEvents, IConnectionListener
	{
		/// <summary>
		/// Target of every delegated call; members reached through an AdapterOptions cast need
		/// inner to implement that interface too, or the cast throws InvalidCastException.
		/// </summary>
		private IConnectionSettings inner;

		/// <summary>
		/// Index into servers and ports used by GetClusterSetting; starts at 0 and is changed only
		/// by TrySwitchServer.
		/// </summary>
		private int serverIndex;

		/// <summary>
		/// Becomes true when ApplyClusterSetting stores a Server or Port list; nothing in this
		/// class sets it back to false.
		/// </summary>
		private bool clusterEnabled;

		private TypedList<string> ports;

		private TypedList<string> servers;

		/// <summary>
		/// Set by OnDisconnected and cleared only after a successful switch, so a disconnect can
		/// still trigger failover on a later ShouldFailover call whose own exception would not.
		/// </summary>
		private Exception pendingException;

		public bool ShouldFailover(Exception b, BaseProvider c)
		{
			Exception exception;
			// Outside cluster mode no exception ever causes a switch.
			if (!clusterEnabled)
			{
				return false;
			}
			// Walks the InnerException chain, stopping at the first ServiceException or at a
			// ConnectionRefusedException whose lowercased message contains "actively refused"; a
			// non-null result means one was found. Example: a wrapper whose InnerException is a
			// ServiceException ends the walk at the inner one, so a switch is attempted.
			for (exception = b;
				exception != null && !(exception is ServiceException);
				exception = exception.InnerException)
			{
				if (exception is ConnectionRefusedException)
				{
					string text = exception.Message.ToLower();
					if (text.Contains("actively refused"))
					{
						break;
					}
				}
			}
			if (exception != null)
			{
				return TrySwitchServer(b, c);
			}
			// With no qualifying error in the chain, a disconnect recorded by OnDisconnected still
			// allows a switch and is logged as its cause.
			if (pendingException != null && pendingException is ServiceException)
			{
				return TrySwitchServer(pendingException, c);
			}
			return false;
		}

		/// <summary>
		/// From here on, members forward to inner and return its result unchanged unless noted.
		/// </summary>
		public string GetInstanceName()
		{
			string result = ((AdapterOptions)inner).GetInstanceName();
			return result;
		}

		public string GetDriverName()
		{
			string result = ((AdapterOptions)inner).GetDriverName();
			return result;
		}

		public TypedList<string> GetPropertyNames()
		{
			TypedList<string> result = ((AdapterOptions)inner).GetPropertyNames();
			return result;
		}

		public BaseProvider GetPrimaryConnection()
		{
			BaseProvider result = inner.GetPrimaryConnection();
			return result;
		}

		public BaseProvider GetSourceConnection()
		{
			BaseProvider result = inner.GetSourceConnection();
			return result;
		}

		public TransactionPool GetTransactionPool()
		{
			TransactionPool result = inner.GetTransactionPool();
			return result;
		}

		public ConnectionOptions2 GetConnectionFor(bool b)
		{
			ConnectionOptions2 result = inner.GetConnectionFor(b);
			return result;
		}

		public SchemaInfo GetMetadata()
		{
			SchemaInfo result = inner.GetMetadata();
			return result;
		}

		public string GetClusterSetting(string b)
		{
			string result;
			// Server and Port both return the entry at the same serverIndex, so the two lists are
			// read as parallel arrays indexed together; past the end of a shorter ports list, Port
			// comes from the inner settings.
			if (clusterEnabled && servers != null && StringUtil.Qn(b, "Server"))
			{
				result = servers.GetAt(serverIndex);
			}
			else if (clusterEnabled && ports != null && serverIndex < ports.CountItems() && StringUtil.Qn(b, "Port"))
			{
				result = ports.GetAt(serverIndex);
			}
			else
			{
				result = inner.GetClusterSetting(b);
			}
			return result;
		}

		public object GetSourceProperty(SettingKey b)
		{
			object result = inner.GetSourceProperty(b);
			return result;
		}

		public bool GetBoolSetting(string b, bool c)
		{
			bool result = inner.GetBoolSetting(b, c);
			return result;
		}

		public int GetIntSetting(string b, int c)
		{
			int result = inner.GetIntSetting(b, c);
			return result;
		}

		public string GetStringProperty(SettingKey b, string c)
		{
			string result = inner.GetStringProperty(b, c);
			return result;
		}

		public bool GetBoolProperty(SettingKey b, bool c)
		{
			bool result = inner.GetBoolProperty(b, c);
			return result;
		}

		public int GetIntProperty(SettingKey b, int c)
		{
			int result = inner.GetIntProperty(b, c);
			return result;
		}

		public bool HasOption(string b)
		{
			bool result = inner.HasOption(b);
			return result;
		}

		public string GetServerVersion()
		{
			string result = inner.GetServerVersion();
			return result;
		}

		public string[] GetStringArrayProperty(SettingKey b, string[] c)
		{
			string[] result = inner.GetStringArrayProperty(b, c);
			return result;
		}

		public ConnectionInfo GetConnectionInfo()
		{
			ConnectionInfo result = inner.GetConnectionInfo();
			return result;
		}

		public DataValueConverter GetLogSettings()
		{
			DataValueConverter result = inner.GetLogSettings();
			return result;
		}

		public DataValueConverter GetTraceSettings()
		{
			DataValueConverter result = inner.GetTraceSettings();
			return result;
		}

		public void ApplyClusterSetting(string b, string c)
		{
			// A Server or Port value whose FV result has more than one element replaces the
			// matching local list and enables cluster mode, and inner never receives it. A
			// single-element value, or any other key, goes to inner, and a list stored earlier
			// stays in place. Because lists are built only from two or more elements, servers is
			// never empty when set.
			if (StringUtil.Qn(b, "Server"))
			{
				string[] array = StringUtil.FV(c, true, ",");
				if (array.Length > 1)
				{
					servers = new TypedList<string>();
					for (int i = 0; i < array.Length; i++)
					{
						servers.Add(array[i]);
					}
					if (!clusterEnabled && servers.CountItems() > 0)
					{
						clusterEnabled = true;
					}
					return;
				}
			}
			else if (StringUtil.Qn(b, "Port"))
			{
				string[] array = StringUtil.FV(c, true, ",");
				if (array.Length > 1)
				{
					ports = new TypedList<string>();
					for (int i = 0; i < array.Length; i++)
					{
						ports.Add(array[i]);
					}
					if (!clusterEnabled && ports.CountItems() > 0)
					{
						clusterEnabled = true;
					}
					return;
				}
			}
			inner.ApplyClusterSetting(b, c);
		}

		public TypeNameKey[] GetTables()
		{
			TypeNameKey[] result = ((AdapterOptions)inner).GetTables();
			return result;
		}

		public NamedDescriptor[] GetColumns(string b)
		{
			NamedDescriptor[] result = ((AdapterOptions)inner).GetColumns(b);
			return result;
		}

		public CacheKey[] QueryIndexes(string b, string c, string d)
		{
			CacheKey[] result = inner.QueryIndexes(b, c, d);
			return result;
		}

		public CacheKey[] QueryForeignKeys(string b, string c, string d)
		{
			CacheKey[] result = inner.QueryForeignKeys(b, c, d);
			return result;
		}

		public ColumnMetadata[] QueryProcedures(string b, string c, string d)
		{
			ColumnMetadata[] result = inner.QueryProcedures(b, c, d);
			return result;
		}

		public ModuleDescriptor[] QuerySequences(string b, string c, string d)
		{
			ModuleDescriptor[] result = inner.QuerySequences(b, c, d);
			return result;
		}

		public ScanSettings[] QuerySynonyms(string b, string c, string d)
		{
			ScanSettings[] result = inner.QuerySynonyms(b, c, d);
			return result;
		}

		public object GetPropertyValue(SettingKey b)
		{
			object result = ((AdapterOptions)inner).GetPropertyValue(b);
			return result;
		}

		public EvaluationContext GetStatistics()
		{
			EvaluationContext result = inner.GetStatistics();
			return result;
		}

		public Configuration GetConfiguration()
		{
			Configuration result = inner.GetConfiguration();
			return result;
		}

		public Session GetSession()
		{
			Session result = inner.GetSession();
			return result;
		}

		public void SetListener(FunctionDefinition b)
		{
			((AdapterOptions)inner).SetListener(b);
		}

		public Lookup GetLookup(IQueryNode b)
		{
			Lookup result = inner.GetLookup(b);
			return result;
		}

		public IScopeProvider GetDatabaseMetadata()
		{
			IScopeProvider result = inner.GetDatabaseMetadata();
			return result;
		}

		public ExtraProperties GetExtraProperties()
		{
			ExtraProperties result = inner.GetExtraProperties();
			return result;
		}

		public object GetServiceOf(Type b)
		{
			object result = inner.GetServiceOf(b);
			return result;
		}

		public void ReportEvent(string b, int c, string d, string e)
		{
			inner.ReportEvent(b, c, d, e);
		}

		/// <summary>
		/// The listener callbacks do nothing, apart from OnDisconnected.
		/// </summary>
		public void OnConnected()
		{
		}

		public void OnWarning(string b, string c, string d)
		{
		}

		public SynchronizedTable<string, ColumnCollection2> GetObjectMap(IQueryNode b)
		{
			SynchronizedTable<string, ColumnCollection2> result = inner.GetObjectMap(b);
			return result;
		}

		public ConnectionEvents GetEvents()
		{
			ConnectionEvents result = inner.GetEvents();
			return result;
		}

		public uint GetHandleCount()
		{
			// Reports zero handles without asking inner.
			uint result = 0u;
			return result;
		}

		public DataConnection GetRetryPolicy()
		{
			DataConnection result = inner.GetRetryPolicy();
			return result;
		}

		public void OnClosed()
		{
		}

		public Diagnostics2 GetDiagnostics()
		{
			// No diagnostics object is provided; callers receive null.
			Diagnostics2 result = null;
			return result;
		}

		public TypedList<string> GetNamedList(string b)
		{
			TypedList<string> result = inner.GetNamedList(b);
			return result;
		}

		public ILogSink GetLogger()
		{
			ILogSink result = ((AdapterOptions)inner).GetLogger();
			return result;
		}

		public void OnMessage(int b, string c)
		{
		}

		public void OnStatus(string b, int c, string d)
		{
		}

		public void OnData(byte[] b, bool c)
		{
		}

		public void OnDisconnected(int b, string c)
		{
			// Only recorded here; ShouldFailover acts on it at its next call.
			pendingException = new ServiceException("ClusterConnection", "Connection disconnected.");
		}

		public void OnError(int b, string c)
		{
		}

		public void OnReset()
		{
		}

		public void OnBatch(byte[] b, string c, string d, string e, bool[] f)
		{
		}

		public void OnNotify(string b)
		{
		}

		private bool TrySwitchServer(Exception b, BaseProvider c)
		{
			bool flag = false;
			// Tries each other server once in ring order, setting serverIndex before
			// c.TestConnection so GetClusterSetting already answers with the candidate. Example: 3
			// servers, serverIndex 1: tries 2, then 0, and stops at num 4 because 4 % 3 equals 1,
			// so the current server is not retested. If every test fails, serverIndex stays at the
			// last candidate and false is returned; a null servers list skips the loop.
			int start = serverIndex;
			for (int num = start + 1; servers != null && num % servers.CountItems() != start % servers.CountItems(); num++)
			{
				serverIndex = num % servers.CountItems();
				try
				{
					c.TestConnection();
				}
				catch (Exception)
				{
					continue;
				}
				flag = true;
				TextBuilder builder = new TextBuilder();
				string value = servers.GetAt(serverIndex);
				// Port goes through GetClusterSetting, so it comes from the ports list at the new
				// index when that list is long enough, and from inner otherwise.
				string value2 = GetClusterSetting("Port");
				builder.NV("Switch to Server [").NV(value).NV(":")
					.NV(value2)
					.NV("], caused by [")
					.NV(StringUtil.vb(b))
					.NV("]");
				// The switch still counts as successful when inner has no logger.
				ILogSink logger = ((AdapterOptions)inner).GetLogger();
				if (logger != null)
				{
					logger.LogDetail(2, "[ |Q-Id]\t[INFO|Connec] Cluster", builder.ToString(), "INFO", "Connec");
				}
				break;
			}
			// Only a successful switch clears the recorded disconnect.
			if (flag)
			{
				pendingException = null;
			}
			return flag;
		}

		public void OnRetry(string b, int c)
		{
		}

		public void OnFailure(Exception b, int c)
		{
		}
	}
}
