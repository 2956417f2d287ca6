/*
 * Decorates a ConnectionBase2 with its own lists of servers and ports and an index into them, so
 * that failover can move between hosts. SetHostList keeps a list only when a Server or Port value
 * yields more than one entry, and doing so turns cluster mode on. GetSetting then answers Server
 * and Port from those lists at hostIndex. ShouldFailover decides whether a failure justifies a
 * switch and calls TrySwitchHost, which advances hostIndex round-robin and probes each candidate.
 * Nearly every other member forwards to inner unchanged.
 */
using System;
using System.Data.Common;
namespace QueryRewriting
{
	class HostListRouter : ConnectionBase2, IClusterContext, IFailoverHandler
	{
		private ConnectionBase2 inner;
		private string currentHost;
		/// <summary>
		/// Starts at 0 and is changed only by TrySwitchHost, which sets it to a value modulo
		/// servers.sC().
		/// </summary>
		private int hostIndex;
		/// <summary>
		/// Set only by SetHostList and never cleared. While it is false, ShouldFailover returns
		/// false and GetSetting forwards every key.
		/// </summary>
		private bool clusterEnabled;
		private ItemList<string> ports;
		private ItemList<string> servers;
		/// <summary>
		/// Set by OnDisconnected, read by ShouldFailover, and cleared only after a successful
		/// switch.
		/// </summary>
		private System.Exception lastError;
		/// <summary>
		/// Fails over on a ConnectionException anywhere in the inner-exception chain, or a refused
		/// connection whose own message says "actively refused"; otherwise only when a disconnect
		/// was recorded earlier.
		/// </summary>
		public bool ShouldFailover(System.Exception arg0, IBaseConnection arg1)
		{
			bool result;
			if (!this.clusterEnabled)
			{
				result = false;
			}
			else
			{
				System.Exception ex = arg0;
				// ex ends non-null only when the chain holds a ConnectionException, or a
				// ConnectionRefusedException whose lowercased message contains "actively refused".
				while (ex != null && !(ex is ConnectionException))
				{
					// The text check is on the ConnectionRefusedException found in the chain.
					if (ex is ConnectionRefusedException && ex.Message.ToLower().Contains("actively refused"))
					{
						break;
					}
					ex = ex.InnerException;
				}
				if (ex != null)
				{
					// The caller's top-level exception is passed on, not the matched inner one,
					// and it is what appears in the switch log.
					result = this.TrySwitchHost(arg0, arg1);
				}
				else
				{
					// With no match in the chain, a recorded disconnect still allows a switch, and
					// that stored exception is logged as the cause.
					if (this.lastError != null && this.lastError is ConnectionException)
					{
						result = this.TrySwitchHost(this.lastError, arg1);
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
		public string GetUser()
		{
			string result = this.inner.GetUser();
			return result;
		}
		public string GetPassword()
		{
			string result = this.inner.GetPassword();
			return result;
		}
		public ItemList<string> GetHostList()
		{
			ItemList<string> result = this.inner.GetHostList();
			return result;
		}
		public IBaseConnection GetInnerConnection()
		{
			IBaseConnection result = this.inner.GetInnerConnection();
			return result;
		}
		public IBaseConnection GetUnderlyingConnection()
		{
			IBaseConnection result = this.inner.GetUnderlyingConnection();
			return result;
		}
		public IMetadataProvider GetMetadata()
		{
			IMetadataProvider result = this.inner.GetMetadata();
			return result;
		}
		public ICatalog GetCatalog(bool arg0)
		{
			ICatalog result = this.inner.GetCatalog(arg0);
			return result;
		}
		public IConnectionTimer GetTransaction()
		{
			IConnectionTimer result = this.inner.GetTransaction();
			return result;
		}
		/// <summary>
		/// Server and Port take the entry at hostIndex; past the end of a shorter ports list, Port
		/// comes from the inner settings.
		/// </summary>
		public string GetSetting(string arg0)
		{
			string result;
			// Server needs no bounds check, because hostIndex only moves modulo servers.sC().
			if (this.clusterEnabled && this.servers != null && ImportHelpers.Cr(arg0, "Server"))
			{
				result = this.servers.tk(this.hostIndex);
			}
			else
			{
				if (this.clusterEnabled && this.ports != null && this.hostIndex < this.ports.sC()
					&& ImportHelpers.Cr(arg0, "Port"))
				{
					result = this.ports.tk(this.hostIndex);
				}
				else
				{
					result = this.inner.GetSetting(arg0);
				}
			}
			return result;
		}
		public object GetProperty(ConnectionFeature arg0)
		{
			object result = this.inner.GetProperty(arg0);
			return result;
		}
		public bool GetBoolSetting(string arg0, bool arg1)
		{
			bool result = this.inner.GetBoolSetting(arg0, arg1);
			return result;
		}
		public int GetIntSetting(string arg0, int arg1)
		{
			int result = this.inner.GetIntSetting(arg0, arg1);
			return result;
		}
		public string GetStringSetting(ConnectionFeature arg0, string arg1)
		{
			string result = this.inner.GetStringSetting(arg0, arg1);
			return result;
		}
		public bool GetBoolProperty(ConnectionFeature arg0, bool arg1)
		{
			bool result = this.inner.GetBoolProperty(arg0, arg1);
			return result;
		}
		public int GetIntProperty(ConnectionFeature arg0, int arg1)
		{
			int result = this.inner.GetIntProperty(arg0, arg1);
			return result;
		}
		public string GetCurrentHost()
		{
			string result = this.currentHost;
			return result;
		}
		/// <summary>
		/// currentHost is only stored and returned; hostIndex and GetSetting ignore it.
		/// </summary>
		public void SetCurrentHost(string arg0)
		{
			this.currentHost = arg0;
		}
		public bool HasSetting(string arg0)
		{
			bool result = this.inner.HasSetting(arg0);
			return result;
		}
		public string GetCharset()
		{
			string result = this.inner.GetCharset();
			return result;
		}
		public string[] GetSettingList(ConnectionFeature arg0, string[] arg1)
		{
			string[] result = this.inner.GetSettingList(arg0, arg1);
			return result;
		}
		public IStreamReader GetOptions()
		{
			IStreamReader result = this.inner.GetOptions();
			return result;
		}
		public ICredentials GetCredentials()
		{
			ICredentials result = this.inner.GetCredentials();
			return result;
		}
		public ICredentials GetCredentialsSource()
		{
			ICredentials result = this.inner.GetCredentialsSource();
			return result;
		}
		public ICredentials GetAuthentication()
		{
			ICredentials result = this.inner.GetAuthentication();
			return result;
		}
		/// <summary>
		/// A Server or Port value for which bX returns more than one entry replaces the whole local
		/// list and enables cluster mode. A single entry, or any other key, goes to
		/// inner.SetHostList instead, and any earlier local list stays in place.
		/// </summary>
		public void SetHostList(string arg0, string arg1)
		{
			string[] values;
			if (ImportHelpers.Cr(arg0, "Server"))
			{
				values = ImportHelpers.bX(arg1, true, ",");
				if (values.Length > 1)
				{
					this.servers = new ItemList<string>();
					for (int i = 0; i < values.Length; i++)
					{
						this.servers.Add(values[i]);
					}
					if (!this.clusterEnabled && this.servers.sC() > 0)
					{
						this.clusterEnabled = true;
					}
					return;
				}
			}
			else
			{
				if (ImportHelpers.Cr(arg0, "Port"))
				{
					values = ImportHelpers.bX(arg1, true, ",");
					if (values.Length > 1)
					{
						this.ports = new ItemList<string>();
						for (int i = 0; i < values.Length; i++)
						{
							this.ports.Add(values[i]);
						}
						if (!this.clusterEnabled && this.ports.sC() > 0)
						{
							this.clusterEnabled = true;
						}
						return;
					}
				}
			}
			this.inner.SetHostList(arg0, arg1);
		}
		public ColumnInfo[] GetColumnTypes()
		{
			ColumnInfo[] result = this.inner.GetColumnTypes();
			return result;
		}
		public TableInfo[] GetMetadataFor(string arg0)
		{
			// These casts to IClusterContext throw InvalidCastException if inner does not
			// implement that interface.
			TableInfo[] result = ((IClusterContext)this.inner).GetMetadataFor(arg0);
			return result;
		}
		public IndexInfo[] IsReadyFor(string arg0, string arg1, string arg2)
		{
			IndexInfo[] result = this.inner.IsReadyFor(arg0, arg1, arg2);
			return result;
		}
		public IndexInfo[] GetColumnsFor(string arg0, string arg1, string arg2)
		{
			IndexInfo[] result = this.inner.GetColumnsFor(arg0, arg1, arg2);
			return result;
		}
		public ProcedureInfo[] CommitFor(string arg0, string arg1, string arg2)
		{
			ProcedureInfo[] result = this.inner.CommitFor(arg0, arg1, arg2);
			return result;
		}
		public TriggerInfo[] ConnectFor(string arg0, string arg1, string arg2)
		{
			TriggerInfo[] result = this.inner.ConnectFor(arg0, arg1, arg2);
			return result;
		}
		public ParameterMetadata[] DisconnectFor(string arg0, string arg1, string arg2)
		{
			ParameterMetadata[] result = this.inner.DisconnectFor(arg0, arg1, arg2);
			return result;
		}
		public object GetTransactionFor(ConnectionFeature arg0)
		{
			object result = ((IClusterContext)this.inner).GetTransactionFor(arg0);
			return result;
		}
		public ICommandBuilder GetPool()
		{
			ICommandBuilder result = this.inner.GetPool();
			return result;
		}
		public IConnectionOptions GetDataSource()
		{
			IConnectionOptions result = this.inner.GetDataSource();
			return result;
		}
		public ITypeMap GetTypeMap()
		{
			ITypeMap result = this.inner.GetTypeMap();
			return result;
		}
		public void SetEventSink(FunctionDefinition arg0)
		{
			((IClusterContext)this.inner).SetEventSink(arg0);
		}
		public IParameterSet GetPropertyValue(ConnectionProperty arg0)
		{
			IParameterSet result = this.inner.GetPropertyValue(arg0);
			return result;
		}
		public IBlobStore GetStatementCache()
		{
			IBlobStore result = this.inner.GetStatementCache();
			return result;
		}
		public IConnectionSource GetBlobStore()
		{
			IConnectionSource result = this.inner.GetBlobStore();
			return result;
		}
		public object GetServiceObject(System.Type arg0)
		{
			object result = this.inner.GetServiceObject(arg0);
			return result;
		}
		public void LogEvent(int arg0, LogCategory arg1, string arg2, params object[] arg3)
		{
			this.inner.LogEvent(arg0, arg1, arg2, arg3);
		}
		/// <summary>
		/// Reset, CancelFor and Close do nothing and are not forwarded to inner.
		/// </summary>
		public void Reset()
		{
		}
		public void CancelFor(string arg0, string arg1, string arg2)
		{
		}
		public ContextVariableDictionary<string, SettingValue> GetSettingsMap(ConnectionProperty arg0)
		{
			ContextVariableDictionary<string, SettingValue> result = this.inner.GetSettingsMap(arg0);
			return result;
		}
		public ILocaleSettings GetLocale()
		{
			ILocaleSettings result = this.inner.GetLocale();
			return result;
		}
		/// <summary>
		/// Always 0; inner is not consulted.
		/// </summary>
		public uint GetTimeoutSeconds()
		{
			uint result = 0u;
			return result;
		}
		public ConnectionCore GetStreamReader()
		{
			ConnectionCore result = this.inner.GetStreamReader();
			return result;
		}
		public void Close()
		{
		}
		/// <summary>
		/// Always null.
		/// </summary>
		public IDataSource GetTransactionState()
		{
			IDataSource result = null;
			return result;
		}
		public ItemList<string> GetItemList(string arg0)
		{
			ItemList<string> result = this.inner.GetItemList(arg0);
			return result;
		}
		public ILogger GetLogger()
		{
			ILogger result = this.inner.GetLogger();
			return result;
		}
		/// <summary>
		/// Of the event callbacks, only OnDisconnected has an effect; the others ignore their
		/// arguments.
		/// </summary>
		public void OnWarning(int arg0, string arg1)
		{
		}
		public void OnStatus(string arg0, int arg1, string arg2)
		{
		}
		public void OnData(byte[] arg0, bool arg1)
		{
		}
		public void OnDisconnected(int arg0, string arg1)
		{
			// Code and message are ignored. A ConnectionException is stored so that
			// ShouldFailover's fallback branch applies to the next failure.
			this.lastError = new ConnectionException("ClusterConnection", "Connection disconnected.");
		}
		public void OnError(int arg0, string arg1)
		{
		}
		public void Flush()
		{
		}
		public void OnPacket(byte[] arg0, string arg1, string arg2, string arg3, bool[] arg4)
		{
		}
		public void OnMessage(string arg0)
		{
		}
		/// <summary>
		/// Tries each other host once, starting after hostIndex and wrapping around, and stops at
		/// the first probe that succeeds. Trace with servers.sC() at 3 and hostIndex 1: index 2 is
		/// probed, then index 0, and then next is 4, where 4 % 3 equals 1 % 3, so host 1 is not
		/// tried again. With a single server or no list the loop never runs and false is returned.
		/// </summary>
		private bool TrySwitchHost(System.Exception arg0, IBaseConnection arg1)
		{
			bool switched = false;
			int start = this.hostIndex;
			int next = start + 1;
			while (this.servers != null && next % this.servers.sC() != start % this.servers.sC())
			{
				// hostIndex moves before each probe, so if every probe fails it is left on the
				// last host tried (0 in the trace above), not on the starting one.
				this.hostIndex = next % this.servers.sC();
				next++;
				try
				{
					// The probe is arg1.Commit(); any exception just moves on to the next host.
					arg1.Commit();
				}
				catch (System.Exception)
				{
					continue;
				}
				switched = true;
				string server = this.servers.tk(this.hostIndex);
				// A ports list shorter than the servers list gives the inner Port setting here.
				string port = this.GetSetting("Port");
				ILogger logger = this.inner.GetLogger();
				if (logger != null)
				{
					logger.s(2, LogCategories.b.ql("Cluster"), "Switch to Server [{0}:{1}], caused by [{2}]", new object[]
					{
						server,
						port,
						ImportHelpers.oV(arg0)
					});
				}
				break;
			}
			if (switched)
			{
				// Clearing lastError on success keeps an old disconnect from causing another
				// switch.
				this.lastError = null;
			}
			return switched;
		}
	}
}
