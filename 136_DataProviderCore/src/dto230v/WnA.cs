/*
 * Sends one DNS query per call and turns the reply into three record lists (answers, authority,
 * additional), then raises a completion event on the owning component. Query builds the
 * wire-format request and sends it through one of three paths: the inherited datagram methods, a
 * pluggable transport object chosen by m, or the companion TCP connection. Replies come back
 * through bj, either as raw DNS bytes or, for transport mode 3 with DoH method 2, as JSON. All of
 * this runs under the lock on base.O, and firingEvent keeps a new query from clearing results
 * while the completion event is still being raised.
 */
using System;

namespace dto230v
{
	/// <summary>
	/// Fields below hold both the settings, which ResetState restores, and the results of the last
	/// query, which ClearResults wipes before each new one.
	/// </summary>
	internal sealed class WnA : Wnv
	{
		private string domain = "";
		private int queryType = 1;
		private bool recursive = true;
		private int queryState = 1;
		private int idCounter = 0;
		private int responseCode = 0;
		private string responseText = "";
		private bool responseTruncated = false;
		private tLb responseBuffer = new tLb();
		/// <summary>
		/// Index 0 holds answers, 1 authority records and 2 additional records; both reply parsers
		/// and the K record callback depend on this order.
		/// </summary>
		private WbW[] records = new WbW[3];
		private bool firingEvent = false;
		private bool protocolLogEnabled = false;
		private tWc protocolLog = new tWc();
		private WMj component = null;
		private WnM tcpConnection = null;
		private bool useTcp = false;
		private int connectionMode = 1;
		private int transportMode = 0;
		private Wnz transport = null;
		private string dohUrl = "";
		private int dohMethod = 0;
		private bool useDnsApi = false;
		private bool useIdns = false;
		//constructor
		public WnA(object properties, object parent) : base(properties, parent)
		{
			if (properties is WMj)
				component = (WMj)(properties);
			ResetState();
		}
		public override void ZN()
		{
			ResetState();
		}
		/// <summary>
		/// Restores every setting and result to its default and builds a new TCP connection object,
		/// so anything still attached to the old connection is dropped.
		/// </summary>
		private void ResetState()
		{
			domain = "";
			queryType = 1;
			recursive = true;
			queryState = 1;
			idCounter = 0;
			responseCode = 0;
			responseText = "";
			responseBuffer = new tLb();
			records = new WbW[3];
			firingEvent = false;
			protocolLogEnabled = false;
			protocolLog = new tWc();
			tcpConnection = null;
			useTcp = false;
			connectionMode = 1;
			// Mode 0 sets transport to null, so every transport helper falls back to the inherited
			// datagram methods.
			m(0);
			dohUrl = "";
			dohMethod = 0;
			useIdns = false;
			// Must come after records is re-created and before ClearResults, which calls Clear on
			// every slot of the array.
			tcpConnection = new WnM(base.O, this);
			{
				int index = 0;
				while (index < records.Length)
				{
					records[index] = new WbW();
					index++;
				}
			}
			A(true);
			ClearResults();
			// Any OLS thrown by L(true) during reset is ignored, so a reset always finishes.
			try
			{
				L(true);
			}
			catch (OLS)
			{
			}
		}
		/// <summary>
		/// Called at the start of each query; the protocol log text is emptied only while logging
		/// is enabled.
		/// </summary>
		private void ClearResults()
		{
			responseCode = 0;
			responseText = "";
			queryState = 1;
			responseTruncated = false;
			{
				int index = 0;
				while (index < records.Length)
				{
					records[index].Clear();
					index++;
				}
			}
			if (protocolLogEnabled)
			{
				protocolLog.T(0);
			}
		}
		public override void tx(string value)
		{
			if (ZP())
			{
				td(false);
			}
			if (!(tLh.TT(value) || (!(value.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("https://", System.StringComparison.Ordinal)))))
			{
				dohUrl = value;
			}

			else
			{
				base.tx(value);
			}
		}
		public int e()
		{
			int result = queryType;
			return result;
		}
		public string A()
		{
			string result = domain;
			return result;
		}
		public void A(bool value)
		{
			recursive = value; 
		}
		public override int Zw()
		{
			int result = responseCode;
			return result;
		}
		public override string ZU()
		{
			string result = responseText;
			return result;
		}
		/// <summary>
		/// Chooses the transport object: 0 means none (inherited datagram calls), 3 means WQX, and
		/// any other value means WQE; changing the mode replaces the previous transport object.
		/// </summary>
		public void m(int mode)
		{
			transportMode = mode;
			switch (mode) 
			{
				case 0:
					transport = null;
					break;
				case 3:
					transport = new WQX(component, base.O, this);
					break;
				default:
					transport = new WQE(component, base.O, this);
					break;
			}
		}
		public int u()
		{
			int result = transportMode;
			return result;
		}
		public string X()
		{
			string result = dohUrl;
			return result;
		}
		public int g()
		{
			int result = dohMethod;
			return result;
		}
		/// <summary>
		/// The TCP connection is only pumped when TCP is in use and qM() reports it active, so
		/// UDP-only use never touches it.
		/// </summary>
		public override void jx()
		{
			ResetTransport();
			if (useTcp && tcpConnection.qM())
			{
				tcpConnection.jx();
			}
		}
		internal override void vj(int value)
		{
			base.vj(value);
			tcpConnection.vj(value);
		}
		/// <summary>
		/// These wrappers send each transport operation either to the transport object or to the
		/// inherited methods when transport is null, which keeps Query independent of the mode.
		/// </summary>
		private bool IsTransportConnected()
		{
			bool connected = false;
			if (transport != null)
			{
				connected = transport.ZC();
			}
			else
			{
				connected = ZP();
			}
			return connected;
		}
		private void SetTransportConnected(bool connected)
		{
			if (transport != null)
			{
				transport.tZ(connected);
			}
			else
			{
				td(connected);
			}
		}
		private void SendDatagram(byte[] packet)
		{
			if (transport != null)
			{
				transport.dN(packet);
			}
			else
			{
				u(packet);
			}
		}
		private void DoTransportEvents()
		{
			if (transport != null)
			{
				transport.Zs();
			}
			else
			{
				qP();
			}
		}
		private void PrepareTransport()
		{
			if (transport != null)
			{
				transport.Za();
			}
			else
			{
				this.cM();
			}
		}
		private void ResetTransport()
		{
			if (transport != null)
			{
				transport.ZG();
			}
			else
			{
				jZ();
			}
		}
		/// <summary>
		/// With TCP on, the connection is configured from jt(), yc() and ym() and then opened only
		/// if qM() is false; otherwise the current transport is connected unless it already is.
		/// </summary>
		private void Connect()
		{
			K("Connect to DNS Server: " + yc() + ":" + ym(), "Info");
			tcpConnection.vr(null);
			if (useTcp)
			{
				p("UseTCP is enabled", "Info");
				if (!(tcpConnection.qM()))
				{
					tcpConnection.vk(jt());
					tcpConnection.jF(yc());
					tcpConnection.cP(ym());
					tcpConnection.Q(true, true);
				}

				else
				{
					p("Already connected", "Info");
				}
			}
			
			else
			{
                if (!(IsTransportConnected()))
				{
					SetTransportConnected(true);
				}
				else
				{
					p("Already connected", "Info");
				}
			}
		}
		private void Disconnect()
		{
			SetTransportConnected(false);
			tcpConnection.Q(false, true);
		}
		/// <summary>
		/// Builds and sends one query and returns once it is sent, or, when jt() is positive, once
		/// a reply has set responseText.
		/// </summary>
		private void Query(string name)
		{
			lock (base.O)
			{
				// Waits for a completion event still being raised from bj to finish, so its
				// results are not cleared underneath the handler.
				while (firingEvent)
				{
					DoTransportEvents();
				}
				ClearResults();
				domain = tLh.D(name);
				// The DNSAPI path skips the wire protocol; the K record callback fills the lists
				// and the result depends only on whether any list got a record.
				if (useDnsApi)
				{
					// Type 100 is rejected here because the reverse-name conversion below runs
					// only on the wire path.
					if (queryType == 100)
					{
						throw new OLS(223, "Invalid QueryType.");
					}
					try
					{
						OWE.R(name, queryType, new nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback(K));
					}
					catch (System.Exception ex)
					{
						responseCode = 100;
						responseText = "Internal error: " + ex.Message;
					}
					if (records[0].Count > 0 || records[1].Count > 0 || records[2].Count > 0)
					{
						responseCode = 0;
						responseText = "OK";
					}
					else
					{
						responseCode = 100;
						responseText = "No records were found.";
					}
					return;
				}
				// An empty name disconnects and returns quietly instead of raising an error.
				if (domain.Length == 0)
				{
					Disconnect();
					return;
				}
				if (f().Length == 0)
				{
					string message = "Could not determine DNS Server address. Please supply in DNSServer property.";
					throw new OLS(224, message);
				}
				Connect();
				int type = queryType;
				switch (type) 
				{
					// Type 100 asks for a reverse lookup: the address is rewritten as a reverse
					// domain and sent as type 12, which RecordTypeName shows as PTR.
					case 100:
						domain = ToReverseDomain(domain);
						type = 12;
						break;
				}
				if (transportMode == 3)
				{
					// In transport mode 3 the request id is always zero.
					frh = 0;
				}
				// Twelve header bytes: a two-byte id, a flags byte whose low bit carries the
				// recursion-desired flag, a zero byte, a question count of 1 and zero answer,
				// authority and additional counts.
				tLb packet = new tLb();
				packet.i((byte)((frh & 65280) >> 8));
				packet.i((byte)(frh & 255));
				packet.i((byte)(recursive ? 1 : 0));
				packet.i(0);
				packet.i(0);
				packet.i(1);
				packet.i(0);
				packet.i(0);
				packet.i(0);
				packet.i(0);
				packet.i(0);
				packet.i(0);
				p("Request: id = " + frh + ", recursive = " + recursive + ", domain: " + name, "Info");
				byte end = 0;
				byte[] nameBytes = tLh.Dv(domain);
				if (useIdns && !tLh.TA(domain))
				{
					nameBytes = tLh.Dv(tLh.u(domain));
				}
				while (end < nameBytes.Length)
				{
					byte start = end;
					while (end < nameBytes.Length && nameBytes[end] != 46)
					{
						end++;
					}
					packet.i((byte)(end - start));
					packet.A(nameBytes, start, end);
					// Skips the dot, so a trailing dot never produces an empty label before the
					// terminating zero.
					if (end < nameBytes.Length)
					{
						end++;
					}
				}
				// Ends the name, then writes the two-byte type and class 1 (IN).
				packet.i(0);
				packet.i(0);
				packet.i((byte)type);
				packet.i(0);
				packet.i(1);
				// The id increases after each request and wraps within 15 bits, so 32767 is
				// followed by 0.
				frh++;
				frh &= 32767;
				PrepareTransport();
				// Both the chosen transport and the TCP connection are prepared before sending,
				// whichever of them sendQuery will use.
				tcpConnection.cM();
				SendQuery(packet.f());
				if (jt() > 0)
				{
					// A blocking query also waits while the completion event is being raised, not
					// only until responseText is set.
					while (responseText.Length == 0 || firingEvent)
					{
						DoTransportEvents();
					}
				}
			}
		}
		/// <summary>
		/// Record callback used by the DNSAPI path; a section that matches none of the three names
		/// goes to the additional list.
		/// </summary>
		public void K(string name, int type, int ttl, int length, string section, string value1, string value2, System.Collections.ArrayList fields)
		{
			int list = 2;
			if (tLh.Dj("additional", section))
			{
				list = 2;
			}
			else if (tLh.Dj("authority", section))
			{
				list = 1;
			}
			else if (tLh.Dj("answer", section))
			{
				list = 0;
			}
			records[list].Add(new WQL(fields, length, name, ttl, type));
		}
		private void SendQuery(byte[] packet)
		{
			if (useTcp)
			{
				tcpConnection.tZ(packet);
			}
				
			else
			{
				SendDatagram(packet);
			}
		}
		private string ToReverseDomain(string address)
		{
			tWE tokens = new tWE(address, ".");
			string result = "";
			try
			{
				int index = 0;
				while (index < 4)
				{
					int part = tLh.z(tokens.T());
					result = part + "." + result;
					index++;
				}
					result = result + "in-addr.arpa";
			}
			catch (System.Exception)
			{
				result = "";
			}
			if (result.Length == 0)
			{
				string[] blocks = tLh.h(address, ":", true, true);
				try
				{
					// The number of non-empty blocks tells how many all-zero blocks an interior
					// empty block stands for, since eight blocks make a full address.
					int filledBlocks = 0;
					{
						int index = 0;
                        while (index < blocks.Length)
                        {
                            if (blocks[index].Length > 0)
                            {
                                filledBlocks++;
                            }
                            index++;
                        }
					}
					{
						int index = 0;
						while (index < blocks.Length)
						{
							string block = blocks[index];
							if (block.Length == 0)
							{
								// Only an empty block that is neither first nor last expands; each
								// missing block adds four zero nibbles.
								if (index != 0 && index < blocks.Length - 1)
								{
									int count = 0;
									while (count < 8 - filledBlocks)
									{
										result = "0.0.0.0." + result;
										count++;
									}
								}
							}
							else
							{
								// Each block is left-padded to four hex digits and its digits are
								// prepended one at a time, so nibbles come out reversed: "db8"
								// adds "8.b.d.0." before what came earlier.
								int count = 4 - block.Length;
								while (count > 0)
								{
									result = "0." + result;
									count--;
								}
								
								count = 0;
								while (count < block.Length)
								{
									result = block[count] + "." + result;
									count++;
								}
							}
							index++;
						}
					}
					result = result + "ip6.arpa";
				}
				catch (System.Exception)
				{
					result = "";
				}
			}
			// An address that neither branch converts raises error 225.
			if (result.Length == 0)
			{
				throw new OLS(225, "Could not parse address <" + address + ">.");
			}
			return result;
		}
		/// <summary>
		/// Reads a JSON value only when the path exists; any text other than "true" counts as
		/// false.
		/// </summary>
		private bool ReadFlag(WSr json, string path)
		{
			bool result;
			if (json.Wj(path))
			{
				result = json.Y().Equals("true");
			}
			else 
			{
				result = false;
			}
			return result;
		}
		private WSM ReadList(WSr json, string path)
		{
			WSM result;
			if (json.Wj(path))
			{
				result = json.g();
			}
			else 
			{
				result = new WSM();
			}
			return result;
		}
		/// <summary>
		/// Adds DoH JSON records to the list chosen by the section label and logs each one when the
		/// protocol log is on or fqs is 3 or more.
		/// </summary>
		private void ParseJsonRecords(WSM list, string section)
		{
			if (list.z() <= 0)
			{
				return;
			}
			LogLine("\t" + section + ":");
            {
                int index = 0;
                while (index < list.z())
                {
                    WSM item = list.f(index);
                    int ttl = (int)(tLh.Di(item.S("TTL").WW()));
                    int type = (int)(tLh.Di(item.S("type").WW()));
                    WQL record = new WQL(tLh.Df(item.S("name").WW(), new char[] { '.' }), type, ttl, item.S("data").WW());
                    if (section.Equals("ANSWERS"))
                    {
                        records[0].Add(record);
                    }
                    else if (section.Equals("AUTHORITY RECORDS"))
                    {
                        records[1].Add(record);
                    }
                    else if (section.Equals("ADDITIONAL RECORDS"))
                    {
                        records[2].Add(record);
                    }
                    if (protocolLogEnabled || !(fqs < 3))
                    {
                        LogRecord(record);
                    }
                    index++;
                }
            }

        }
		/// <summary>
		/// Receives a complete reply from the datagram path, the transport or the TCP framing in
		/// WnM, and decodes it as JSON or as the binary DNS format.
		/// </summary>
		public override void bj(byte[] data, string source, int port)
		{
			if (transportMode == 3 && (dohMethod == 2))
			{
				WSr json = new WSr(this, base.O);
				json.W(tLh.Dr(data));
				json.R(true);
				json.WW(1);
				json.XX();
				json.z("/json/Status");
				// Status from the JSON body becomes the response code; int.Parse throws when it is
				// not a number.
				responseCode = int.Parse(json.Y());
				LogLine("Go answer:");
				LogLine("\tHEADER:");
				LogLine("rcode = " + ResponseCodeText(responseCode));
				string line = "\t\theader flags: response";
				if (ReadFlag(json, "/json/AD"))
				{
					line = line + ", answer was verified with DNSSEC";
				}
				if (ReadFlag(json, "/json/TC"))
				{
					line = line + ", response truncated";
				}
				if (ReadFlag(json, "/json/RD"))
				{
					line = line + ", recursion desired";
				}
				if (ReadFlag(json, "/json/RA"))
				{
					line = line + ", recursion available";
				}
				LogLine(line + ".");
				WSM questions = ReadList(json, "/json/Question");
				// The node type read right after the Question lookup decides below whether the
				// question is one object or an array.
				int questionNodeType = json.n();
				WSM answers = ReadList(json, "/json/Answer");
				WSM additional = ReadList(json, "/json/Additional");
				WSM authority = ReadList(json, "/json/Authority");
				line = "\t\tquestions = " + questions.z();
				line = line + ", answers = " + answers.z();
				line = line + ", authority records = " + authority.z();
				line = line + ", additional = " + additional.z();
				string name = "";
				if (questionNodeType == 0)
				{
					name = tLh.Df(questions.S("name").WW(), new char[] { '.' });
					line = line + "\t\t" + name + ", type = " + questions.S("type").WW();
					LogLine(line);
					line = "";
				}
				
				else
				{
					{
						int index = 0;
						while (index < questions.z())
						{
							if (index == 0)
							{
								LogLine(line + "\tQUESTIONS:");
								line = "";
							}
							WSM question = questions.f(index);
							name = tLh.Df(question.S("name").WW(), new char[] { '.' });
							line = line + "\t\t" + name + ", type = " + question.S("type").WW();
							LogLine(line);
							line = "";
							index++;
						}
					}
				}
				if (responseCode != 0)
				{
					responseText = ResponseCodeText(responseCode);
				}
				// In the JSON path, "No records were found." depends on answers plus additional
				// records, with authority records not counted.
				if (answers.z() + additional.z() == 0)
				{
					responseCode = 100;
					responseText = "No records were found.";
				}
				ParseJsonRecords(answers, "ANSWERS");
				ParseJsonRecords(authority, "AUTHORITY RECORDS");
				ParseJsonRecords(additional, "ADDITIONAL RECORDS");
				if (json.Wj("/json/Comment"))
				{
					LogLine("\tComment: " + json.Y());
				}
				// Any reply without an error text reports "OK" before the completion event is
				// raised.
				if (tLh.TT(responseText))
				{
					responseText = "OK";
				}
				// firingEvent stays true while the event runs, so Query waits on it.
				firingEvent = true;
				K(frh, name, responseCode, responseText, false);
				firingEvent = false;
			}
			
			else
			{
				try
				{
					tLb questionName = new tLb();
					int pos = 0;
					// Replies shorter than a 12-byte header are dropped without an event; the
					// finally block below still runs.
					if (data.Length < 12)
					{
						return;
					}
					LogLine("Got answer:");
					LogLine("\tHEADER:");
					int id = (data[pos++] & 255) * 256 + (data[pos++] & 255);
					int flags = (data[pos++] & 255) * 256 + (data[pos++] & 255);
					// From the two flag bytes: bit 10 is the authoritative flag, bit 9 marks
					// truncation and the low four bits are the response code.
					int authoritative = (flags & 1024) >> 10;
					responseCode = flags & 15;
					responseTruncated = ((flags & 512) == 512);
					// Connection mode 0 follows the truncation flag: a truncated reply turns TCP
					// on and a full one turns it off, and the finally block then repeats the query
					// over TCP.
					if (connectionMode == 0)
					{
						if ((flags & 512) != 0)
						{
							useTcp = true;
						}
						else
						{
							useTcp = false;
						}
					}
					LogLine("\t\topcode = " + OpCodeName((flags & 30720) >> 16) + ", id = " + id + ", rcode = " + ResponseCodeText(responseCode));
					LogLine("\t\theader flags: " + HeaderFlagsText(flags));
					int questionCount = (data[pos++] & 255) * 256 + (data[pos++] & 255);
					int answerCount = (data[pos++] & 255) * 256 + (data[pos++] & 255);
					int authorityCount = (data[pos++] & 255) * 256 + (data[pos++] & 255);
					int additionalCount = (data[pos++] & 255) * 256 + (data[pos++] & 255);
					LogLine("\t\tquestions = " + questionCount + ", answers = " + answerCount + ", authority records = " + authorityCount + ", additional = " + additionalCount + "\r\n");
					// The reply is copied into responseBuffer so ReadName can follow compression
					// pointers across the whole message.
					responseBuffer.o(data, data.Length);
					{
						int index = 0;
						while (index < questionCount)
						{
							pos = ReadName(responseBuffer, pos, questionName);
							int type = (data[pos++] & 255) * 256 + (data[pos++] & 255);
							int recordClass = (data[pos++] & 255) * 256 + (data[pos++] & 255);
							if (index == 0)
							{
								LogLine("\tQUESTIONS:");
							}
							LogLine("\t\t" + questionName.p() + ", type = " + RecordTypeName(type) + ", class = " + RecordClassName(recordClass));
							index++;
						}
					}
					if (responseCode != 0)
					{
						responseText = ResponseCodeText(responseCode);
					}
					// In the wire path, "No records were found." depends on answer plus authority
					// records, with additional records not counted.
					if (answerCount + authorityCount == 0)
					{
						responseCode = 100;
						responseText = "No records were found.";
					}
					{
						int index = 0;
						int list = 0;
						while (index < answerCount + authorityCount + additionalCount)
						{
							// At most 256 records are read, whatever the header counts say.
							if (index >= 256)
							{
								break;
							}
							tLb recordName = new tLb();
							pos = ReadName(responseBuffer, pos, recordName);
							int type = (data[pos++] & 255) * 256 + (data[pos++] & 255);
							int recordClass = (data[pos++] & 255) * 256 + (data[pos++] & 255);
							int ttl = (data[pos++] & 255) * 256 * 256 * 256 + (data[pos++] & 255) * 256 * 256 + (data[pos++] & 255) * 256 + (data[pos++] & 255);
							int length = (data[pos++] & 255) * 256 + (data[pos++] & 255);
							// Record position decides the list: the first answerCount go to
							// answers, the next authorityCount to authority and the rest to
							// additional.
							if (index < answerCount)
							{
								list = 0;
							}
							else if (index < answerCount + authorityCount)
							{
								list = 1;
							}
							else if (index < answerCount + authorityCount + additionalCount)
							{
								list = 2;
							}
							records[list].Add(new WQL(data, pos, length, recordName.p(), ttl, type));
							// Moves past the record data using the length given in the record.
							pos += length;
							index++;
						}
					}
					{
						int index = 0;
						// Records are logged only when the protocol log is on or fqs is 3 or more.
						while (index < 3 && (protocolLogEnabled || !(fqs < 3)))
						{
							if (records[index].Count > 0)
							{
								if (index == 0)
								{
									LogLine("\tANSWERS:");
								}
								else if (index == 1)
								{
									LogLine("\tAUTHORITY RECORDS:");
								}
								else if (index == 2)
								{
									LogLine("\tADDITIONAL RECORDS:");
								}
								{
									int item = 0;
									while (item < records[index].Count)
									{
										LogRecord((WQL)(records[index][item]));
										item++;
									}
								}
							}
							index++;
						}
					}
					if (tLh.TT(responseText))
					{
						responseText = "OK";
					}
					firingEvent = true;
					K(id, questionName.p(), responseCode, responseText, ((authoritative == 0) ? false : true));
				}
				finally
				{
					// After a reply carrying a result text, the connection is closed when F is
					// positive, and errors from the close are ignored.
					if (this.F > 0 && responseText.Length > 0)
					{
						try
						{
							Disconnect();
						}
						catch (OLS)
						{
						}
					}
					firingEvent = false;
					// Repeats the query over TCP after a truncated reply in connection mode 0; an
					// error from that query is passed to vr instead of being thrown.
					if (connectionMode == 0 && useTcp)
					{
						try
						{
							Query(domain);
						}
						catch (OLS ex)
						{
							vr(ex);
						}
					}
					tLg.f(base.O);
				}
			}
		}
		/// <summary>
		/// Clears the output name and returns the offset just past the name at the original
		/// position.
		/// </summary>
		private int ReadName(tLb buffer, int position, tLb name)
		{
			name.c();
			int next = ReadNameCore(buffer, position, name);
			return next;
		}
		/// <summary>
		/// Follows labels and compression pointers from the given offset. next keeps the offset
		/// after the first pointer, because reading resumes there rather than at the pointer's
		/// target. Running off the buffer end returns the buffer length.
		/// </summary>
		private int ReadNameCore(tLb buffer, int position, tLb name)
		{
			byte[] bytes = buffer.f();
			int length = buffer.X();
			int next = -1;
			int limit = position;
			while (true)
			{
				if (position >= length)
				{
					return (next < 0) ? length : next;
				}
				if (bytes[position] == 0)
				{
					return (next < 0) ? position + 1 : next;
				}
				// Either of the top two bits set marks a two-byte pointer whose remaining 14 bits
				// give an offset into the message.
				if ((bytes[position] & 192) != 0)
				{
					if (position + 1 >= length)
					{
						return (next < 0) ? length : next;
					}
					int pointer = 256 * (bytes[position] & 63) + (bytes[position + 1] & 255);
					if (next < 0)
					{
						next = position + 2;
					}
					// compression pointers must refer to data that precedes the name being read
					if (pointer >= limit)
					{
						return next;
					}
					limit = pointer;
					position = pointer;
					continue;
				}
				// Labels after the first are joined with '.'.
				if (name.X() > 0)
				{
					name.i(46);
				}
				name.A(bytes, position + 1, position + 1 + bytes[position]);
				position = position + 1 + (bytes[position] & 255);
			}
		}
		public void K(int id, string name, int code, string text, bool authoritative)
		{
			if (component != null)
			{
				component.Pq(id, name, code, text, authoritative);
			}
		}
		public override void C(int code, string message)
		{
			if (component != null)
			{
				component.st(code, message);
			}
		}
		public void bd(int level, string category, string message)
		{
			if (component != null)
			{
				component.UE(level, category, message);
			}
		}
		/// <summary>
		/// Handles this class's named settings; when request.h() reports a read it returns the
		/// current value, otherwise it stores the new one, and unknown names go to the base class.
		/// </summary>
		protected internal override string vl(tLU request)
		{
			if (request.h("DNSProtocolLog"))
			{
				if (request.h())
				{
					return protocolLog.D();
				}
				protocolLogEnabled = request.A();
			}

			else if (request.h("ConnectionMode"))
			{
				if (request.h())
				{
					return "" + connectionMode;
				}
				connectionMode = request.D();
			}

			else if (request.h("DoHMethod"))
			{
				if (request.h())
				{
					return "" + dohMethod;
				}
				dohMethod = request.D();
			}
			
			else if (request.h("ResponseTruncated") && request.h())
			{
				return "" + responseTruncated;
			}
			
			else if (request.h("UseIDNs"))
			{
				if (request.h())
				{
					return "" + useIdns;
				}
				useIdns = request.A();
			}
			
			else if (request.h("UseDNSAPIDLL"))
			{
				if (request.h())
				{
					return "" + useDnsApi;
				}
				// Turning UseDNSAPIDLL on is refused with error 702 when Lvi.Q() is false; turning
				// it off is always accepted.
				if (!Lvi.Q() && request.A())
				{
					throw new OLS(702, "UseDNSAPIDLL is not supported on this operating system.");
				}
				useDnsApi = request.A();
			}
			
			else 
			{
				return base.vl(request);
			}
			return "";
		}
		/// <summary>
		/// Each line goes to the protocol log when enabled and is always also sent at level 3
		/// through p.
		/// </summary>
		private void LogLine(string line)
		{
			if (protocolLogEnabled)
			{
				protocolLog.PCb(line + "\r\n");
			}
			p(line, "Info");
		}
		/// <summary>
		/// Messages above level fqs are dropped before they reach the component.
		/// </summary>
		public void bx(int level, string category, string message)
		{
			if (level > fqs)
			{
				return;
			}
			bd(level, category, message);
		}
		public void K(string message, string category)
		{
			bx(1, message, category);
		}
		public void p(string message, string category)
		{
			bx(3, message, category);
		}
		/// <summary>
		/// Logs a record's header and then each of its fields, using o to select each field before
		/// reading its name and value.
		/// </summary>
		private WnA LogRecord(WQL record)
		{
			LogLine("\t->\t" + record.R());
			LogLine("\t\ttype\t= " + record.A());
			LogLine("\t\tttl\t= " + record.L());
			{
				int index = 0;
				while (index < record.D())
				{
					record.o(index);
					LogLine("\t\t" + record.B() + "\t= " + record.u());
					index++;
				}
			}
			return this;
		}
		private static string OpCodeName(int opCode)
		{
			switch (opCode) 
			{
				case 0:
					return "QUERY";
				case 1:
					return "IQUERY";
				case 2:
					return "STATUS";
			}
			return "UNKNOWN";
		}
		private static string ResponseCodeText(int code)
		{
			switch (code) 
			{
				case 0:
					return "No error";
				case 1:
					return "Format error";
				case 2:
					return "Server failure";
				case 3:
					return "Name error";
				case 4:
					return "Not implemented";
				case 5:
					return "Refused";
			}
			return "Unknown Error";
		}
		/// <summary>
		/// Builds readable text from the flag word: 32768 chooses query or response, and 1024, 512,
		/// 256 and 128 add the authoritative, truncated, recursion-desired and recursion-available
		/// notes.
		/// </summary>
		private static string HeaderFlagsText(int flags)
		{
			string text = ((flags & 32768) != 0) ? "query" : "response";
			if ((flags & 1024) != 0)
			{
				text = text + ", authoritative answer";
			}
			if ((flags & 512) != 0)
			{
				text = text + ", response truncated";
			}
			if ((flags & 256) != 0)
			{
				text = text + ", recursion desired";
			}
			if ((flags & 128) != 0)
			{
				text = text + ", recursion available";
			}
			return text + ".";
		}
		private static string RecordTypeName(int type)
		{
			switch (type) 
			{
				case 1:
					return "A";
				case 2:
					return "NS";
				case 3:
					return "MD";
				case 4:
					return "MF";
				case 5:
					return "CNAME";
				case 6:
					return "SOA";
				case 7:
					return "MB";
				case 8:
					return "MG";
				case 9:
					return "MR";
				case 10:
					return "NULL";
				case 11:
					return "WKS";
				case 12:
					return "PTR";
				case 13:
					return "HINFO";
				case 14:
					return "MINFO";
				case 15:
					return "MX";
				case 16:
					return "TXT";
				case 17:
					return "RP";
				case 18:
					return "AFSDB";
				case 19:
					return "X25";
				case 20:
					return "ISDN";
				case 21:
					return "RT";
				case 28:
					return "AAAA";
				case 33:
					return "SRV";
				case 35:
					return "NAPTR";
				case 37:
					return "CERT";
				case 38:
					return "A6";
				case 39:
					return "DNAME";
				case 252:
					return "AXFR";
				case 253:
					return "MAILB";
				case 254:
					return "MAILA";
				case 255:
					return "*";
			}
			return "UNKNOWN";
		}
		private static string RecordClassName(int recordClass)
		{
			switch (recordClass) 
			{
				case 1:
					return "IN";
				case 2:
					return "CS";
				case 3:
					return "CH";
				case 4:
					return "HS";
				case 255:
					return "*";
			}
			return "UNKNOWN";
		}
	}
}
