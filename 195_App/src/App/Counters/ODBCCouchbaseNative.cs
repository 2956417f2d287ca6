/*
 * Gathers connection-side helpers. ParseParameters turns quoted name/operator/value text into
 * QueryParameter lists, and PageExchange hands pages from one writer thread to one reader thread.
 * ClientConnection owns a SecureTransport and forwards settings to it. SecureTransport delivers
 * incoming data either to a page sink or to an IKvListener; ClientConnection may wrap that
 * listener in a LoggingStream so ConnectionLogger sees each chunk first. PlainSaslClient builds a
 * PLAIN exchange, ValueParser reads integer and boolean settings, and Crc32 computes a
 * table-driven checksum. PageExchange callers must pair AcquireWriteBuffer with CommitWrite and
 * AcquireReadBuffer with ReleaseReadBuffer.
 */
using System;
using System.Text;
using System.Collections;
using System.Threading;


namespace App.Counters
{
	internal sealed class QueryParameter
	{
		public readonly string Name;

		public readonly string Type;

		public readonly string Value;

		public QueryParameter(string name, string type, string value)
		{
			this.Name = name;
			this.Type = type;
			this.Value = value;
		}

		public string ResolveValue()
		{
			// Value is passed to RestRequestBase.UnquoteValue with a null second argument; the
			// stored Value itself is left as it is.
			string str = RestRequestBase.UnquoteValue(this.Value, null);

			return str;
		}

		public override string ToString()
		{
			string str;

			// Only the name gets backticks, e.g. Name "a", Type "=", Value "1" gives "`a` = 1".
			str = string.Concat(new string[] { "`", this.Name, "` ", this.Type, " ", this.Value });

			return str;
		}

		public static string SelectCommonName(ItemList<ItemList<QueryParameter>> groups)
		{
			// Keyed by parameter name; each occurrence in every group is visited once through the
			// ContainsKey branch below.
			KeyValueMap<string, int> counts = new KeyValueMap<string,int>();
			using (var groupIterator = groups.GetIterator())
			{
				while (groupIterator.MoveNext())
				{
					ItemList<QueryParameter> group = groupIterator.Current;
					using (var parameterIterator = group.GetIterator())
					{
						while (parameterIterator.MoveNext())
						{
							QueryParameter parameter = parameterIterator.Current;
							string name = parameter.Name;
							if (!counts.ContainsKey(name))
							{
								counts.g(name, 1);
							}
							else
							{
								counts.g(name, counts.r(name) + 1);
							}
						}
					}
				}
			}
			// Keys tied at the highest value seen so far gather in candidates; a strictly higher
			// value empties the list and restarts it.
			int maxCount = 0;
			ItemList<string> candidates = new ItemList<string>();
			KeyEnumerator keys = counts.S();
			while (keys.UM())
			{
				string key = (string)keys.Ub();
				int count = counts.r(key);
				if (count > maxCount)
				{
					candidates.Clear();
					candidates.Add(key);
					maxCount = count;
				}
				else if (count == maxCount)
				{
					candidates.Add(key);
				}
			}
			string selected = null;
			// A single leader that appears more than once is taken directly. With no parameters at
			// all maxCount stays 0 and the list is empty, so the result is null.
			if (maxCount != 1 && candidates.GetCount() <= 1)
			{
				selected = candidates.GetCount() > 0 ? candidates.ItemAt(0) : null;
			}
			else
			{
				// Reached on a tie, or when the top value is 1. A candidate passing
				// StringHelper.tw against "type" wins; otherwise the first entry of the array from
				// StringHelper.lO is used.
				bool found = false;
				using (var candidateIterator = candidates.GetIterator())
				{
					while (candidateIterator.MoveNext())
					{
						string candidate = candidateIterator.Current;
						if (StringHelper.tw(candidate, "type"))
						{
							selected = candidate;
							found = true;
							break;
						}
					}
				}
				if (!found)
				{
					string[] names = candidates.ToArray();
					string[] sorted = StringHelper.lO(names, true);
					selected = sorted[0];
				}
			}
			return selected;
		}

		/// <summary>
		/// Returns the first parameter whose name matches exactly, using ordinal, case-sensitive
		/// string.Equals, or null when none does.
		/// </summary>
		public static QueryParameter FindByName(ItemList<QueryParameter> parameters, string name)
		{
			using (var iterator = parameters.GetIterator())
			{
				while (iterator.MoveNext())
				{
					QueryParameter parameter = iterator.Current;
					if (parameter.Name.Equals(name))
					{
						return parameter;
					}
				}
			}
			QueryParameter result = null;
			return result;
		}


        /// <summary>
        /// Character state machine. States 0-2 read an optional opening quote and a bare or
        /// backtick-quoted name. State 3 collects operator characters. States 4-6 read a quoted or
        /// bare value, and state 7 emits the entry. For example "a = 1, b &gt; 2" yields (a,=,1)
        /// and (b,&gt;,2).
        /// </summary>
        public static ItemList<QueryParameter> ParseParameters(string input)
        {
            ItemList<QueryParameter> result = new ItemList<QueryParameter>();
            SqlBuilder nameBuilder = new SqlBuilder();
            SqlBuilder operatorBuilder = new SqlBuilder();
            SqlBuilder valueBuilder = new SqlBuilder();
            // The exact two-character input of an empty quoted string produces no parameters.
            if (input.Equals("\"\""))
            {
                return result;
            }

            bool escaped = false;
            int state = 0;
            int index = 0;
            while (index < input.Length)
            {
                char ch = input[index];
                // A backslash that is not itself marked is dropped and only marks the next
                // character. That character still runs through the states below; the mark only
                // stops a second backslash from being dropped.
                if (ch == '\\' && !escaped)
                {
                    escaped = true;
                }
                else
                {
                    switch (state)
                    {
                        case 0:
                            if (ch == '"')
                            {
                                state = 1;
                            }
                            else if (ch != ' ')
                            {
                                // Stepping back one index lets the loop's index++ revisit this
                                // character in the next state, so the first name character is not
                                // lost.
                                index--;
                                state = 1;
                            }
                            break;
                        case 1:
                            if (ch == '`')
                            {
                                state = 2;
                            }
                            else if (ch == ' ')
                            {
                                state = 3;
                            }
                            else
                            {
                                nameBuilder.Ti(ch);
                            }
                            break;
                        case 2:
                            if (ch == '`')
                            {
                                state = 3;
                            }
                            else
                            {
                                nameBuilder.Ti(ch);
                            }
                            break;
                        case 3:
                        {
                            // Spaces are skipped here and any run of !, =, < and > becomes the
                            // operator, so ">=" is kept whole; the first other character is
                            // revisited as the start of the value.
                            bool isOperator = ch == '!' || ch == '=' || ch == '<' || ch == '>';
                            if (ch != ' ' && !isOperator)
                            {
                                index--;
                                state = 4;
                            }
                            else if (ch != ' ')
                            {
                                operatorBuilder.Ti(ch);
                            }
                            break;
                        }
                        case 4:
                            // The value's first character decides its form: a double quote starts
                            // a quoted value (state 5) that keeps its quotes, and anything else
                            // starts a bare value (state 6).
                            valueBuilder.Ti(ch);
                            if (ch == '"')
                            {
                                state = 5;
                            }
                            else
                            {
                                state = 6;
                            }
                            break;
                        case 6:
                            // A comma or quote ends a bare value and is revisited in state 7, so a
                            // comma also moves the parser back to state 0.
                            if (ch == ',' || ch == '"')
                            {
                                index--;
                                state = 7;
                            }
                            else
                            {
                                valueBuilder.Ti(ch);
                            }
                            break;
                        case 5:
                            valueBuilder.Ti(ch);
                            if (ch == '"')
                            {
                                state = 7;
                            }
                            break;
                        case 7:
                            if (ch == ',')
                            {
                                state = 0;
                            }
                            // An entry is only emitted when a state-7 character is seen. A quoted
                            // value that ends the input with no following character is therefore
                            // dropped. Values ending in ..." are also skipped, but the builders
                            // are still given y(0).
                            if (nameBuilder.y() > 0)
                            {
                                string text = valueBuilder.ToString();
                                if (!text.EndsWith("...\""))
                                {
                                    result.Add(new QueryParameter(nameBuilder.ToString(), operatorBuilder.ToString(), text));
                                }
                                nameBuilder.y(0);
                                operatorBuilder.y(0);
                                valueBuilder.y(0);
                            }
                            break;
                    }
                    escaped = false;
                }
                index++;
            }
            return result;
        }

	}

    internal class QualifiedIdentifier
	{
		public readonly string Schema;

		public readonly string Name;

		public readonly int Length;

		public readonly bool UseSchema;

		public QualifiedIdentifier(bool useSchema, string schema, string name, int length)
		{
			UseSchema = useSchema;
			Schema = schema;
			this.Name = name;
			this.Length = length;
		}

		/// <summary>
		/// Prefixes the schema only when it is non-null, non-empty and UseSchema is true, e.g.
		/// ("s","t") gives "s.t"; otherwise only Name is returned.
		/// </summary>
		public string QualifiedName()
		{
			string str;
			if (this.Schema == null)
			{
				str = this.Name;
			}
			else
			{
				if (!this.Schema.Equals("") && UseSchema)
				{
					str = this.Schema + "." + this.Name;
				}
				else
				{
					str = this.Name;
				}
			}
			return str;
		}
	}

	/// <summary>
	/// Two pages alternate between a writer and a reader. filledPages (0 to 2) counts committed
	/// pages, and sequences holds each page's commit number, with NoSequence marking a free page.
	/// writeIndex and readIndex are single fields, so each side must finish its acquire/commit or
	/// acquire/release pair before its next acquire.
	/// </summary>
	internal class PageExchange : CachedObject
	{
		public Hashtable PageTable;

		private ItemList<ArrayList> firstPage;

		private ItemList<ArrayList> secondPage;

		private int filledPages;

		private int readIndex;

		private int writeIndex;

		private long nextSequence;

		private object syncRoot;

		private int timeout;

		private int pageSize;

		public static long NoSequence;

		/// <summary>
		/// Instance initializers run after the static constructor has set NoSequence to -1, so both
		/// slots start out free.
		/// </summary>
		private long[] sequences = new long[]
		{
			PageExchange.NoSequence,
			PageExchange.NoSequence
		};

        static PageExchange()
        {
            PageExchange.NoSequence = -1L;
        }

		public PageExchange(int size, int timeoutSeconds)
		{
			pageSize = size;
			this.firstPage = new ItemList<ArrayList>(size);
			secondPage = new ItemList<ArrayList>(size);
			filledPages = 0;
			syncRoot = new object();
			// A negative value becomes -1 and zero stays 0; since the wait loops only time out
			// when timeout > 0, both mean waiting without limit. E.g. 30 seconds becomes 30000.
			timeout = ((timeoutSeconds < 0) ? -1 : (timeoutSeconds * 1000));
		}

		public int GetPageSize()
		{
			int size = pageSize;
			return size;
		}

		public ItemList<ArrayList> AcquireWriteBuffer()
		{
			object o;
			Monitor.Enter(o = syncRoot);

			ItemList<ArrayList> buffer;
			
			try
			{
				long waited = 0L;
				// Monitor.Wait releases syncRoot for up to 20 ms per pass, so the reader can
				// release a page. waited sums the differences between Clock.C() readings and is
				// compared with timeout.
				while (filledPages == 2)
				{
					long start = Clock.C();
					Wait(20);
					long end = Clock.C();
					waited += end - start;
					if (timeout > 0 && waited > timeout)
					{
						throw new CouchbaseException("Couchbase", "Timed out waiting for reader to consume page");
					}
				}
				ItemList<ArrayList> page;
				// Slot 0 is reused whenever it is free; otherwise slot 1 must be free, because the
				// loop above left at most one page filled.
				if (sequences[0] == PageExchange.NoSequence)
				{
					writeIndex = 0;
					page = this.firstPage;
				}
				else
				{
					writeIndex = 1;
					page = secondPage;
				}
				// The page is cleared before it is handed out, so nothing from the reader's
				// previous use stays in it.
				page.Clear();
				page.SetCapacity(pageSize);
				buffer = page;
			}
			finally
			{
				Monitor.Exit(o);
			}

			return buffer;
		}

		public void CommitWrite()
		{
			object o;
			Monitor.Enter(o = syncRoot);

			try
			{
				// Commit numbers rise from 0. They let the reader take the older page first when
				// both are full.
				sequences[writeIndex] = nextSequence;
				nextSequence++;
				filledPages++;
				Signal();
			}
			finally
			{
				Monitor.Exit(o);
			}
		}

		public ItemList<ArrayList> AcquireReadBuffer()
		{
			object o;
			Monitor.Enter(o = syncRoot);

			ItemList<ArrayList> buffer;
			
			try
			{
				long waited = 0L;
				while (filledPages == 0)
				{
					long start = Clock.C();
					Wait(20);
					long end = Clock.C();
					waited += end - start;
					if (timeout > 0 && waited > timeout)
					{
						throw new CouchbaseException("Couchbase", "Timed out waiting for writer to produce page");
					}
				}
				// With one filled page, the slot whose sequence is set is the filled one. With
				// two, the lower sequence is older, e.g. sequences {5,4} reads slot 1 first.
				if (filledPages == 1)
				{
					if (sequences[0] != PageExchange.NoSequence)
					{
						readIndex = 0;
						buffer = this.firstPage;
					}
					else
					{
						readIndex = 1;
						buffer = secondPage;
					}
				}
				else
				{
					if (sequences[0] < sequences[1])
					{
						readIndex = 0;
						buffer = this.firstPage;
					}
					else
					{
						readIndex = 1;
						buffer = secondPage;
					}
				}
			}
			finally
			{
				Monitor.Exit(o);
			}
			return buffer;
		}

		public void ReleaseReadBuffer()
		{
			object o;
			Monitor.Enter(o = syncRoot);
			
			try
			{
				// Marking the slot free and pulsing lets a writer blocked on two full pages
				// continue.
				sequences[readIndex] = PageExchange.NoSequence;
				filledPages--;
				Signal();
			}
			finally
			{
				Monitor.Exit(o);
			}
		}

		public void Close()
		{
		}

		private void Wait(int milliseconds)
		{
			Monitor.Wait(syncRoot, milliseconds);
		}

		private void Signal()
		{
			Monitor.Pulse(syncRoot);
		}

        
	}


	internal class ClientConnection
	{
		private ioY transport;

		private string host;

		private int port;

		private ioh logger;

		public ClientConnection(string hostName, int portNumber)
		{
			host = hostName;
			this.port = portNumber;
			// The connection always builds its own SecureTransport; every setter below forwards to
			// it.
			transport = new SecureTransport(hostName, portNumber);
			logger = new ConnectionLogger();
		}

		public void ApplySslOptions(ConnectionSettings2 settings)
		{

            // Options are only applied for ProviderHost settings. The list from
            // ConnectionSettings.KV is applied first, then the fixed certificate-chain option,
            // then the validator from rn.F, so the fixed option follows the listed ones.
            if (settings is ProviderHost)
            {
				ItemList<string> options = ConnectionSettings.KV((ProviderHost)settings);
				using (var iterator = options.GetIterator())
				{
					while (iterator.MoveNext())
					{
						transport.ApplyOption(iterator.Current);
					}
				}
				transport.ApplyOption("SSLIncludeCertChain=true");
				transport.SetCertificateValidator(rn.F(settings));
			}
		}

		public string GetOption(string option)
		{
			// Returns whatever transport.ApplyOption returns for the given option text.
			string str = transport.ApplyOption(option);
			return str;
		}

		public void SetIntOption(int value)
		{
			transport.SetInterval(value);
		}

		public void SetServerCertificate(string certificate)
		{
			transport.SetServerCertificate(certificate);
		}

		/// <summary>
		/// The sink goes both to the transport and to the current logger, which SetDataStream may
		/// have replaced with the listener.
		/// </summary>
		public void SetLogger(ILogger sink)
		{
			transport.SetLogger(sink);
			if (logger != null)
			{
				logger.SetLogSink(sink);
			}
		}

		public void SetConnectionName(string name)
		{
			transport.SetConnectionName(name);
			if (logger != null)
			{
				logger.SetLogName(name);
			}
		}

		public void SetDataStream(IKvListener listener)
		{
            // A listener that is also an ioh becomes the logger itself and receives data directly.
            // Any other listener is wrapped in a LoggingStream holding the current logger.
            if (listener is ioh)
            {
				logger = (ioh)listener;
				transport.SetDataTarget(listener);
				return;
			}
			transport.SetDataTarget(new LoggingStream(listener, logger));
		}

		public void SendBytes(byte[] data)
		{
			// The payload is handed to the logger before it goes to the transport; null data is
			// not logged.
			if (logger != null && data != null)
			{
				logger.LogSendBegin(data, 0, data.Length);
			}
			transport.SendBytes(data);
		}

		public void SetStringOption(string value)
		{
			transport.SetStringOption(value);
		}

		public void SetOptionText(string value)
		{
			transport.SetOptionText(value);
		}

		public void SetIntValue(int value)
		{
			transport.SetIntValue(value);
		}

		public void SetTextValue(string value)
		{
			transport.SetTextValue(value);
		}

		public void SetAuxValue(string value)
		{
			transport.SetAuxValue(value);
		}

		public void SetCounter(int value)
		{
			transport.SetCounter(value);
		}

		public bool IsReady()
		{
			bool flag = transport.IsReady();
			return flag;
		}

		public void Connect(bool value)
		{
			try
			{
				transport.Connect(value);
			}
			catch (JsonException ex)
			{
				// If the message text from StringHelper.Mq already names host:port, the exception
				// is rethrown unchanged. Otherwise it is wrapped with the address, e.g. host node1
				// and port 1234 give "Unable to connect to node1:1234: " followed by the original
				// text.
				string text = StringHelper.Mq(ex);
				if (text.Contains(string.Concat(new object[]
				{
					this.host,
					":",
					this.port
				})))
				{
					throw;
				}
				text = string.Concat(new object[]
				{
					"Unable to connect to ",
					this.host,
					":",
					this.port,
					": ",
					text
				});
				throw new JsonException(text, ex);
			}
		}

		public void Initialize()
		{
			transport.Initialize();
		}

		public void Flush()
		{
			transport.Reset();
		}

		public void Shutdown()
		{
			transport.Shutdown();
		}

		public void Close()
		{
			transport.Close();
		}
	}

	internal sealed class LoggingStream : IKvListener
	{
		private IKvListener inner;

		private ioh logger;

		public LoggingStream(IKvListener target, ioh connectionLogger)
		{
			inner = target;
			logger = connectionLogger;
		}

		/// <summary>
		/// Logs each chunk first, then returns the inner listener's result unchanged.
		/// </summary>
		public bool Write(byte[] buffer, int offset, int count)
		{
			logger.LogDataIn(buffer, offset, count);
			bool flag = inner.Write(buffer, offset, count);
			return flag;
		}
	}

	internal class SocketAdapter : iUU
	{
		private iol source;

		public override void Release()
		{
			source.r();
		}

		public override void Acquire()
		{
			source.A();
		}

		public override void Advance(int count)
		{
			source.Y(count);
		}

		public override int GetAvailable()
		{
			int available = source.O();
			return available;
		}

		public override bool HasData()
		{
			// True only when source.O() is positive.
			bool hasData = source.O() > 0;
			return hasData;
		}

		public override void ReceiveBuffer(int size)
		{
			byte[] buffer = new byte[size];
			source.X(buffer, size);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int read = source.y(buffer, offset, count);
			return read;
		}
	}

	internal sealed class ConnectionLogger : ioh
	{
		private ILogger logger = null;

		private string name = null;

		public void LogDataIn(byte[] buffer, int offset, int count)
		{
			// Both log methods do nothing until SetLogSink has given a sink; name is passed to
			// LogCategory.PK for each entry.
			if (logger != null)
			{
				logger.w(3, LogCategory.kV.PK(this.name), "DataIn, Length: " + count, new object[0]);
				logger.x(5, LogCategory.kV.PK(this.name), buffer, 0, count);
			}
		}

		public void LogSendBegin(byte[] buffer, int offset, int count)
		{
			if (logger != null)
			{
				logger.w(3, LogCategory.km.PK(this.name), "Send Begin - Length: " + count, new object[0]);
				logger.x(5, LogCategory.km.PK(this.name), buffer, offset, count);
			}
		}

		public void SetLogSink(ILogger sink)
		{
			logger = sink;
		}

		public void SetLogName(string logName)
		{
			this.name = logName;
		}
	}

	internal sealed class SecureTransport : bA, ioY
	{
		private string serverCertificate;

		private string description;

		private int bufferSize;

		private int pendingCount;

		private ion pageSink;

		private IKvListener dataListener;

		private string displayName;

		private string connectionName;

		private bA eventHandler;

		private readonly bC component;

		private CouchbaseException lastError;

		private ILogger logger = null;

		private rr certificateValidator = rf.V;

		public SecureTransport(string host, int port)
		{
			component = new bC(this);
			component.T("MaxLineLength=65536");
			component.T("InBufferSize=0x40000");
			// Any colon in the host, as in a literal like "::1", turns on UseIPv6; plain names
			// such as "node1" and a null host leave it off.
			if (host != null && host.IndexOf(":") > -1)
			{
				component.T("UseIPv6=true");
			}
			else
			{
				component.T("UseIPv6=false");
			}
			component.T("SSLIncludeCertChain=1");
			component.V(false);
			component.e(host);
			component.U(port);
			component.n("NONE");
			bufferSize = 40960;
			pendingCount = 0;
			displayName = "ClientPort";
		}

		public string ApplyOption(string option)
		{
			string result = component.T(option);
			return result;
		}

		public void SetFlag(bool value)
		{
			component.V(value);
		}

		public void SetInterval(int value)
		{
			// Zero leaves the component's current setting in place.
			if (value == 0)
			{
				return;
			}
			component.L(value);
		}

		public void Execute(int code, string first, string second, string third)
		{
			component.q(code, first, second, third);
		}

		public void SetServerCertificate(string certificate)
		{
			this.serverCertificate = certificate;
			bool flag = false;
			string text = null;
			// If StringHelper.q accepts the text, it is first handed to component.k, and a success
			// here skips the later component.s call. Failures are logged and rethrown as a plain
			// Exception.
			if (StringHelper.q(certificate))
			{
				try
				{
					component.k(certificate);
					flag = true;
				}
				catch (Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.w(4, LogCategory.kg.PK(connectionName).PT("SSLServerCert File"), StringHelper.Mq(ex), new object[0]);
					}
					throw new Exception("Set SSL server certificate failed: " + ex);
				}
			}
			text = StringHelper.tx(certificate, false);
			if (!StringHelper.ji(text))
			{
				// Text containing "-----BEGIN" must also contain "-----END" after it, or the
				// certificate is rejected before it reaches the component.
				int num = text.IndexOf("-----BEGIN");
				if (num != -1)
				{
					int num2 = text.IndexOf("-----END", num + 5);
					if (num2 == -1)
					{
						throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
					}
				}
			}
			if (!flag && text != null && text.Length > 0)
			{
				try
				{
					component.s(9, text, "", "*");
				}
				catch (Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.w(4, LogCategory.kg.PK(connectionName).PT("SSLServerCert Encoded"), StringHelper.Mq(ex), new object[0]);
					}
					throw new Exception("Set SSL server certificate failed: " + ex);
				}
			}
			// Unlike the steps above, a failure here is only logged and does not stop the call.
			try
			{
				if (text != null && text.Length > 0)
				{
					component.T("SSLServerCACerts=" + text);
				}
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.w(4, LogCategory.kg.PK(connectionName).PT("SSLServerCACert"), StringHelper.Mq(ex), new object[0]);
				}
			}
		}

		public void SetLogger(ILogger sink)
		{
			logger = sink;
		}

		public void SetCertificateValidator(rr validator)
		{
			certificateValidator = validator;
		}

		public void SetDescription(string value)
		{
			description = value;
		}

		public void SetConnectionName(string name)
		{
			// A null name keeps the earlier connection name and display name.
			if (name != null)
			{
				connectionName = name;
				displayName = "[Connection: " + name + "]";
			}
		}

		public void SetDataTarget(ion sink)
		{
			pageSink = sink;
		}

		public void SetDataTarget(IKvListener listener)
		{
			this.dataListener = listener;
		}

		public void SendBytes(byte[] data)
		{
			WriteData(data, 0, data.Length);
		}

		public void SetStringOption(string value)
		{
			component.n(value);
		}

		public void SetIntOption(int value)
		{
			component.D(value);
		}

		public void SetOptionText(string value)
		{
			component.G(value);
		}

		public void SetIntValue(int value)
		{
			component.B(value);
		}

		public void SetTextValue(string value)
		{
			component.a(value);
		}

		public void SetAuxValue(string value)
		{
			component.F(value);
		}

		public void SetCounter(int value)
		{
			component.S(value);
		}

		public bool IsReady()
		{
			bool flag = component.f();
			return flag;
		}

		public void Connect(bool value)
		{
			component.C(value);
		}

		public void Initialize()
		{
			component.S();
		}

		public int GetBufferCount()
		{
			int count = component.U();
			return count;
		}

		public void Reset()
		{
			component.g();
		}

		public void WakeWaiters()
		{
			// PulseAll must be called while holding the component's monitor, hence the lock.
			lock (component)
			{
				Monitor.PulseAll(component);
			}
		}

		public void SetHostName(string host)
		{
			component.e(host);
		}

		public void SetPort(int port)
		{
			component.U(port);
		}

		public void Shutdown()
		{
			component.C();
		}

		public void Prepare()
		{
		}

		public int GetTimeout()
		{
			int timeout = component.y();
			return timeout;
		}

		public void Close()
		{
			component.Dispose();
		}

		public string GetStatus()
		{
			string status = component.T();
			return status;
		}

		public CouchbaseException GetLastError()
		{
			CouchbaseException error = lastError;
			return error;
		}

		public void WriteData(byte[] buffer, int offset, int count)
		{
			// A null buffer or zero count returns without calling the component or logging "Send
			// End.".
			if (buffer == null || count == 0)
			{
				return;
			}
			component.V(buffer, offset, count);
			if (this.logger != null)
			{
				this.logger.w(3, LogCategory.km.PK(connectionName), "Send End.", new object[0]);
			}
		}

		public void OnConnected(int code, string message)
		{
			if (this.logger != null)
			{
				this.logger.w(2, LogCategory.kV.PK(connectionName), "Connected (" + code + " - " + message + ")", new object[0]);
			}
		}

		public void OnServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			// accept is a one-element array passed in and out. When certificateValidator.a() is
			// false and the certificate is not yet accepted, rd.d decides using the stored server
			// certificate. Its exceptions are logged and leave accept as it was.
			// certificateValidator.h is always called last.
			if (!certificateValidator.a() && !accept[0])
			{
				try
				{
					accept[0] = rd.d(this.connectionName, StringHelper.ia(this.serverCertificate), this.logger, certificate, accept[0]);
				}
				catch (Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.w(0, LogCategory.kg.PK(connectionName), ExceptionFormatter.k(ex), new object[0]);
					}
				}
			}
			if (this.logger != null)
			{
				this.logger.w(2, LogCategory.kg.PK(connectionName), "SSLServerAuthentication", new object[0]);
				this.logger.w(3, LogCategory.kg.PK(connectionName), "CertEncoded: ", new object[0]);
				this.logger.x(3, LogCategory.kg.PK(connectionName), certificate, 0, certificate.Length);
				this.logger.w(3, LogCategory.kg.PK(connectionName), "Subject: " + subject, new object[0]);
				this.logger.w(3, LogCategory.kg.PK(connectionName), "Issuer: " + issuer, new object[0]);
				this.logger.w(3, LogCategory.kg.PK(connectionName), "Status: " + status, new object[0]);
				this.logger.w(3, LogCategory.kg.PK(connectionName), "Accept: " + (accept[0] ? "true" : "false"), new object[0]);
			}
			certificateValidator.h(this.logger, certificate, this.component, accept);
		}

		public void OnDataIn(byte[] data, bool endOfLine)
		{
			if (data == null)
			{
				return;
			}
			int length = data.Length;
			if (this.dataListener != null)
			{
				length = component.E();
			}
			// The page sink takes precedence, so a listener set alongside it receives nothing.
			// Exceptions from either target are not rethrown; they are kept in lastError for
			// GetLastError, and other types are wrapped in CouchbaseException.
			if (pageSink != null)
			{
				try
				{
					this.pageSink.M(data);
				}
				catch (Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.w(0, LogCategory.kV.PK(connectionName), iUx.r(ex), new object[0]);
					}
					if (ex is CouchbaseException)
					{
						lastError = (CouchbaseException)ex;
					}
					else
					{
						lastError = new CouchbaseException(null, StringHelper.Mq(ex), ex);
					}
				}
			}
			else if (this.dataListener != null)
			{
				try
				{
					// The count passed is component.E(), not data.Length.
					this.dataListener.Write(data, 0, component.E());
				}
				catch (Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.w(0, LogCategory.kV.PK(connectionName), iUx.r(ex), new object[0]);
					}
					if (ex is CouchbaseException)
					{
						lastError = (CouchbaseException)ex;
					}
					else
					{
						lastError = new CouchbaseException(null, StringHelper.Mq(ex), ex);
					}
				}
			}
		}

		public void OnConnectionStatus(string eventName, int code, string description)
		{
			if (this.logger != null)
			{
				this.logger.w(2, LogCategory.kg.PK(connectionName), string.Concat(new object[]
				{
					"ConnectionStatus: ",
					eventName,
					" (",
					code,
					" - ",
					description,
					")"
				}), new object[0]);
			}
		}

		public void OnDisconnected(int code, string message)
		{
			// Errors from the handler are logged and swallowed so the disconnect is still logged.
			try
			{
				if (eventHandler != null)
				{
					eventHandler.OnDisconnected(code, message);
				}
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.w(0, LogCategory.kg.PK(connectionName), iUx.r(ex), new object[0]);
				}
			}
			if (this.logger != null)
			{
				this.logger.w(2, LogCategory.kg.PK(connectionName), "Disconnected (" + code + " - " + message + ")", new object[0]);
			}
		}

		public void OnSocketError(int code, string message)
		{
			if (this.logger != null)
			{
				logger.w(0, LogCategory.kg.PK(connectionName), "Socket Error (" + code + " - " + message + ")", new object[0]);
			}
		}

		public void OnIdle()
		{
		}

		public void OnSslStatus(string message)
		{
			if (this.logger != null)
			{
				this.logger.w(3, LogCategory.kg.PK(connectionName), "SSLStatus: " + message, new object[0]);
			}
		}
	}

	internal class SaslStep
	{
		private byte step;

		public SaslStep(byte value)
		{
			step = value;
		}

		public byte GetStep()
		{
			byte value = step;
			return value;
		}
		public static SaslStep ForStep(byte value)
		{
			SaslStep result = new SaslStep(value);
			return result;
		}
	}

    /// <summary>
    /// Client side of the PLAIN exchange. The initial response is the UTF-8 mechanism name. The
    /// first challenge produces the credential bytes and moves to step 5; a later challenge empties
    /// the response, which makes IsComplete true.
    /// </summary>
    internal class PlainSaslClient : ISaslMechanism
	{
		private string userName;

		private string password;

		private SaslStep step;

		private byte[] response;

		public PlainSaslClient(string user, string secret)
		{
			userName = user;
			password = secret;
			response = Encoding.UTF8.GetBytes(GetMechanismName());
			step = SaslStep.ForStep(1);
		}

		public virtual string GetMechanismName()
		{
			string name = "PLAIN";
			return name;
		}

		public virtual void ProcessChallenge(byte[] challenge)
		{
			switch (step.GetStep())
			{
			case 1:
				response = BuildResponse(challenge);
				step = SaslStep.ForStep(5);
				break;
			case 5:
				response = new byte[0];
				break;
			}
		}

		public virtual bool IsComplete()
		{
			bool flag;
			if (step.GetStep() == 5 && response.Length == 0)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			return flag;
		}

		public virtual byte[] GetResponse()
		{
			byte[] result = response;
			return result;
		}

		public virtual void SetSecurityLayer(bool enabled)
		{
		}

		public byte[] Wrap(byte[] buffer, int offset, int count)
		{
			throw new CouchbaseException("SASL", "PLAIN supports neither integrity nor privacy");
		}

		public byte[] Unwrap(byte[] buffer, int offset, int count)
		{
			throw new CouchbaseException("SASL", "PLAIN supports neither integrity nor privacy");
		}

		private byte[] BuildResponse(byte[] challenge)
		{
			ItemList<byte> bytes = new ItemList<byte>();
			
			try
			{
				// An empty challenge produces the PLAIN layout with an empty first field: 0, user
				// bytes, 0, password bytes. User "u" and password "p" give 4 bytes: 0, 0x75, 0,
				// 0x70. A non-empty challenge is copied back as the response.
				if (challenge.Length == 0)
				{
					bytes.Add(0);
					byte[] array = Encoding.UTF8.GetBytes(userName);
					byte[] array2 = array;

					for (int i = 0; i < array2.Length; i++)
					{
						byte c = array2[i];
						bytes.Add(c);
					}
					bytes.Add(0);
					array = Encoding.UTF8.GetBytes(password);
					array2 = array;

					for (int i = 0; i < array2.Length; i++)
					{
						byte c = array2[i];
						bytes.Add(c);
					}
				}
				else
				{
					byte[] array = challenge;

					for (int i = 0; i < array.Length; i++)
					{
						byte c = array[i];
						bytes.Add(c);
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while building the bytes surfaces as ExceptionFormatter.
				throw new ExceptionFormatter(ex);
			}
			int num = 0;

			byte[] array3 = new byte[bytes.GetCount()];

			using (var iterator = bytes.GetIterator())
			{
				while (iterator.MoveNext())
				{
					byte c = iterator.Current;
					array3[num++] = c;
				}
			}
			byte[] result = array3;
			return result;
		}
	}

	internal class CancellationFlag
	{
		/// <summary>
		/// volatile so that a Cancel on one thread is seen by reads on other threads.
		/// </summary>
		private volatile bool cancelled = false;

		public void Cancel()
		{
			cancelled = true;
		}
	}


    internal class ValueParser
	{
		/// <summary>
		/// Null yields 0. Other text is trimmed and parsed, so " 42 " gives 42, while "4.2" or a
		/// value beyond the int range raises CouchbaseException.
		/// </summary>
		public static int ParseInteger(string value)
		{
			int result;

			if (value == null)
			{
				result = 0;
			}
			else
			{
				try
				{
					result = int.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new CouchbaseException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}

		public static bool ParseBoolean(string value)
		{
			bool result;
			if (value == null)
			{
				result = false;
			}
			else
			{
				value = value.Trim();

				// "1" and "0" must match exactly. yes/true and no/false match in any case after
				// trimming, and anything else, such as "on", raises CouchbaseException.
				if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
				{
					result = true;
				}
				else
				{
					if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
					{
						result = false;
					}
					else
					{
						throw new CouchbaseException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
				}
			}
			return result;
		}
	}

	internal sealed class Crc32
	{
		public static readonly uint[] Table;

		/// <summary>
		/// Builds one entry per byte value by eight right-shift steps, XORing in the constant when
		/// the low bit is set; entry 0 stays 0.
		/// </summary>
		static Crc32()
		{
			Table = new uint[256];
			uint num = 0u;

			while (num < 256u)
			{
				uint num2 = num;

				for (int i = 0; i < 8; i++)
				{
					if ((num2 & 1u) != 0u)
					{
						num2 = (num2 >> 1 ^ 3988292384u);
					}
					else
					{
						num2 >>= 1;
					}
				}
				Crc32.Table[(int)num] = num2;
				num += 1u;
			}
		}
		public void Reset()
		{
			crc = uint.MaxValue;
		}

		public void Update(byte[] buffer, uint offset, uint count)
		{
			uint num = 0u;
			while (num < count)
			{
				// The low byte of crc XOR the input byte selects a table entry, which is XORed
				// with crc shifted right by 8. The int overload below does the same for int
				// offsets.
				crc = (Crc32.Table[(byte)crc ^ buffer[offset + num]] ^ crc >> 8);
				num += 1u;
			}
		}

		public void Update(byte[] buffer, int offset, int count)
		{
			uint num = 0u;
			while (num < count)
			{
				crc = (Crc32.Table[(byte)crc ^ buffer[offset + (int)num]] ^ crc >> 8);
				num += 1u;
			}
		}

		public uint GetValue()
		{
			// The register starts at all ones and is inverted on output, so with no bytes fed the
			// value is 0. A fresh instance needs no Reset; Reset is for reuse.
			uint result = this.crc ^ uint.MaxValue;
			return result;
		}
		private uint crc = uint.MaxValue;
	}
}
