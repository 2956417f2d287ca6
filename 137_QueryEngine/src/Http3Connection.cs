/*
 * Runs the client side of an HTTP/3 connection over the transport held in beg, with a
 * FieldSectionCodec encoding and decoding header blocks. OpenConnectionStreams must run first: it
 * opens our control, encoder and decoder streams and sends the initial settings. A request then
 * goes through OpenRequestStream, BuildRequestHeaders, SendHeaders and optionally SendRequestBody.
 * Incoming chunks enter ReceiveStreamData, which identifies peer streams, keeps a buffer per
 * stream id, and routes bytes to the codec or to DecodeFrame and ProcessFrame; these report
 * headers, body and completion to owner through X.
 */
using System;
using System.Collections;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;
using System.IO;

namespace QueryEngine
{
	internal sealed class Http3Connection : ConnectionHandler, IHttp3Connection
    {

		/// <summary>
		/// owner must be assigned before InitializeTransport, because that method casts owner to
		/// SessionBase to get the sync root for the transport.
		/// </summary>
		public Http3Connection(TransferCore owner)
		{
			this.owner = null;
			this.beg = null;
			this.codec = null;
			this.controlStreamId = -1L;
			this.peerControlStreamId = -1L;
			this.encoderStreamId = -1L;
			this.peerEncoderStreamId = -1L;
			this.decoderStreamId = -1L;
			this.peerDecoderStreamId = -1L;
			this.pushStreams = new Hashtable();
			this.maxFieldSectionSize = 2147483647L;
			// 1048576 is 1 MiB; this capacity and the 10 blocked streams below go into our
			// SettingsFrame and into the codec's own limits.
			this.qpackMaxTableCapacity = 1048576L;
			this.qpackMaxBlockedStreams = 10L;
			this.peerMaxFieldSectionSize = -1L;
			this.pushPromiseHeaders = new ExtensionList();
			this.streamBuffers = new Hashtable();
			this.requestStreams = new Hashtable();
			this.contentLength = -1L;
			this.qpackDynamicTableEnabled = false;
			this.owner = owner;
			this.InitializeTransport();
		}

		public long GetMaxFieldSectionSize()
		{
			return this.maxFieldSectionSize;
		}

		public bool IsQpackDynamicTableEnabled()
		{
			return this.qpackDynamicTableEnabled;
		}

		public void SetQpackDynamicTableEnabled(bool enabled)
		{
			this.qpackDynamicTableEnabled = enabled;
		}

		public string GetConnectionInfo()
		{
			string text = this.beg.Xj();
			return text;
		}

		public bool IsConnected()
		{
			return this.beg.IsEstablished();
		}

		public void SetOpen(bool open)
		{
			if (open)
			{
				this.OpenConnectionStreams();
			}
			else
			{
				this.CloseConnection();
			}
		}


		/// <summary>
		/// ResetState runs first so a reconnect starts with a fresh codec and empty stream tables.
		/// The control stream carries the settings, plus a MaxPushIdFrame holding
		/// maxFieldSectionSize while that value is positive. The encoder and decoder streams each
		/// open with one byte, 2 and 3, the same values ReceiveStreamData reads to recognise the
		/// peer's streams of those kinds.
		/// </summary>
		public void OpenConnectionStreams()
		{
			this.ResetState();
			this.beg.ApplyConfig("ConnectionTimeout=" + ((Connection)this.owner).V());
			((ThreadedSession)this.beg).TimeoutValue = ((ThreadedSession)this.owner).GetDbcsFlag();
			this.beg.Connect(this.owner.cW(), this.owner.cM());
			this.controlStreamId = this.beg.OpenUnidirectionalStream();
			ExtensionList frames = new ExtensionList();
			SettingsFrame xt = new SettingsFrame();
			xt.SetQpackMaxTableCapacity(this.qpackMaxTableCapacity);
			xt.SetQpackMaxBlockedStreams(this.qpackMaxBlockedStreams);
			frames.Add(xt);
			if (this.GetMaxFieldSectionSize() > 0L)
			{
				MaxPushIdFrame y = new MaxPushIdFrame();
				y.SetMaxPushId(this.GetMaxFieldSectionSize());
				frames.Add(y);
			}
			// seq 0 is passed to k ahead of the frames; EOF false keeps the control stream open.
			this.SendFrames(this.controlStreamId, frames, 0, false);
			this.encoderStreamId = this.beg.OpenUnidirectionalStream();
			this.beg.SendStreamData(this.encoderStreamId, new byte[]
			{
				2
			}, 0, 1);
			this.decoderStreamId = this.beg.OpenUnidirectionalStream();
			this.beg.SendStreamData(this.decoderStreamId, new byte[]
			{
				3
			}, 0, 1);
			this.Log(3, "Open Our Encoder Stream(id=" + this.encoderStreamId + ")", "Info");
			this.Log(3, "Open Our Decoder Stream(id=" + this.decoderStreamId + ")", "Info");
			// Our limits are applied with true here; ProcessFrame applies the peer's SettingsFrame
			// values with false.
			this.codec.SetLimits(true, this.qpackMaxTableCapacity, this.qpackMaxBlockedStreams);
		}

		public void CloseConnection()
		{
			this.beg.DisconnectIfConnected();
		}

		public void AbortConnection()
		{
			this.beg.WaitRemaining();
		}

		public string GetConnectionSetting(AttributeSource setting)
		{
			return this.beg.ReadParameter(setting);
		}

		public ExtensionList BuildRequestHeaders(string scheme, string method, string path)
		{
			ExtensionList jG = new ExtensionList();
			jG.Add(":method");
			jG.Add(method.ToUpper(CultureInfo.InvariantCulture));
			jG.Add(":scheme");
			jG.Add(scheme);
			jG.Add(":path");
			jG.Add(path);
			jG.Add(":authority");
			jG.Add(this.owner.Rq() + ":" + this.owner.Ro());
			string[] array = ByteStringHelper.H(this.owner.u(method, false), "\r\n");
			int i = 0;
			while (i < array.Length)
			{
				string text = array[i];
				int colon = text.IndexOf(":", StringComparison.Ordinal);
				if (colon >= 0)
				{
					string text2 = ByteStringHelper.k(text, 0, colon).Trim();
					string text3 = ByteStringHelper.CU(text, colon + 1).Trim();
					if (!ByteStringHelper.CD(text2, "Host") && !ByteStringHelper.CD(text2, "Connection"))
					{
						jG.Add(text2);
						jG.Add(text3);
					}
				}
				i++;
			}
			return jG;
		}

		/// <summary>
		/// Registering the id in requestStreams is what lets ReceiveStreamData decode frames on it.
		/// contentLength is reset so a previous response's length cannot mark this one complete.
		/// </summary>
		public long OpenRequestStream()
		{
			long num = this.beg.OpenNextStreamId();
			SystemUtils.SyncSet(this.requestStreams, num, num);
			this.contentLength = -1L;
			return num;
		}

		/// <summary>
		/// The codec fills two cursors. ni2 holds instructions that are sent first on our encoder
		/// stream when not empty, and ni holds the field section that becomes the HEADERS payload.
		/// </summary>
		public void SendHeaders(long id, ExtensionList i, bool EOF)
		{
			IBufferCursor ni = new IBufferCursor();
			IBufferCursor ni2 = new IBufferCursor();
			this.codec.EncodeHeaders(i, ni2, ni);
			if (ni2.C() > 0)
			{
				this.beg.SendStreamData(this.encoderStreamId, ni2.Q(), 0, ni2.C());
			}
			HeadersFrame xO = new HeadersFrame();
			xO.SetEncodedFieldSection(ni.Q());
			this.Log(3, new StringBuilder().Append("==> stream id: ").Append(id).Append(", frame: ").Append(xO.ToString()).ToString(), "Frame");
			QuicBuffer kz = new QuicBuffer();
			xO.WriteTo(kz);
			// EOF true ends the stream right after the headers; when a body follows, pass false
			// and let SendRequestBody end it.
			this.beg.QueueStreamSend(id, kz.Q(), 0, ((IBufferCursor)kz).C(), EOF);
		}

		/// <summary>
		/// Any failure while reading or sending is wrapped in a CertificateException with code 151.
		/// The finally block still closes the body when closeBody is set, ignoring IOException, and
		/// logs completion either way.
		/// </summary>
		public void SendRequestBody(long id, DataStream body, bool closeBody)
		{
			try
			{
				try
				{
					this.owner.k("Sending Body", "Info");
					int count = 0;
					// Reads up to 5 MiB at a time; an empty DATA frame after the loop carries EOF,
					// so every body length, including zero, ends the stream.
					byte[] buffer = new byte[5242880];
					while ((count = body.b(buffer, 0, buffer.Length)) > 0)
					{
						if (this.owner.E() >= 3)
						{
							this.owner.Q(ByteStringHelper.Ak(ByteStringHelper.R(8, buffer, 0, count, true)), "RequestBody");
						}
						DataFrame frame = new DataFrame();
						// A read that fills the buffer sends the whole array; a shorter read sends
						// p(buffer, 0, count) instead. If every read fills the buffer, a 12 MiB
						// body goes out as 5, 5 and 2 MiB DATA frames, then the empty EOF frame.
						frame.SetPayload(count == buffer.Length ? buffer : ByteStringHelper.p(buffer, 0, count));
						this.SendFrame(id, frame, -1, false);
					}
					DataFrame endFrame = new DataFrame();
					endFrame.SetPayload(new byte[0]);
					this.SendFrame(id, endFrame, -1, true);
				}
				catch (Exception ex)
				{
					string message = "Failed to send body: " + CertificateException.T(ex);
					throw new CertificateException(ex, 151, message);
				}
			}
			finally
			{
				if (closeBody)
				{
					try
					{
						body.lf();
					}
					catch (IOException)
					{
					}
				}
				this.owner.k("Finished sending body", "Info");
			}
		}

		/// <summary>
		/// Removing the id from requestStreams means later data on it is logged as coming from an
		/// unknown stream instead of being decoded.
		/// </summary>
		public void ResetStream(long id)
		{
			this.beg.ResetStream(id, 256L);
			this.requestStreams.Remove(id);
		}

		public void InitializeTransport()
		{
			this.beg = new ForwardingHandler(this, ((SessionBase)this.owner).GetSyncRoot());
			this.beg.ApplyConfig("KeepAlive=true");
			this.beg.SetServerName("h3");
			this.beg.ApplyConfig("MaxCloseDelay=0");
			this.ResetState();
		}

		public void Release()
		{
			this.owner = null;
		}

		/// <summary>
		/// A new codec replaces the old one, so no codec state carries over between connections.
		/// Transport logging gets owner.E() only while the QPACK dynamic table flag is on;
		/// otherwise the level is 0.
		/// </summary>
		private void ResetState()
		{
			this.codec = new FieldSectionCodec(this);
			this.beg.SetLogLevel(this.qpackDynamicTableEnabled ? this.owner.E() : 0);
			this.controlStreamId = -1L;
			this.peerControlStreamId = -1L;
			this.encoderStreamId = -1L;
			this.peerEncoderStreamId = -1L;
			this.decoderStreamId = -1L;
			this.peerDecoderStreamId = -1L;
			this.pushStreams.Clear();
			this.streamBuffers.Clear();
			this.requestStreams.Clear();
			this.contentLength = -1L;
		}

		/// <summary>
		/// All frames are written into one QuicBuffer and queued as a single send with one combined
		/// log entry. SendFrame does the same for one frame and logs the stream and the frame
		/// separately.
		/// </summary>
		private void SendFrames(long id, ExtensionList i, int seq, bool EOF)
		{
			QuicBuffer kz = new QuicBuffer();
			if (seq >= 0)
			{
				kz.k(seq);
			}
			StringBuilder stringBuilder = new StringBuilder();
			for (int j = 0; j < i.Count; j++)
			{
				Http3Frame xD = (Http3Frame)i[j];
				xD.WriteTo(kz);
				if (j > 0)
				{
					stringBuilder.Append("\r\n");
				}
				stringBuilder.Append(string.Concat(new object[]
				{
					"Sending (StreamId:",
					id,
					", StreamName:",
					this.GetStreamName(id),
					")\r\n==> ",
					xD.ToString()
				}));
			}
			this.beg.QueueStreamSend(id, kz.Q(), 0, ((IBufferCursor)kz).C(), EOF);
			this.Log(3, stringBuilder.ToString(), "Info");
		}

		private void SendFrame(long id, Http3Frame frame, int seq, bool EOF)
		{
			QuicBuffer kz = new QuicBuffer();
			if (seq >= 0)
			{
				kz.k(seq);
			}
			frame.WriteTo(kz);
			this.beg.QueueStreamSend(id, kz.Q(), 0, ((IBufferCursor)kz).C(), EOF);
			this.Log(3, string.Concat(new object[]{
				"Sending (StreamId:",
				id,
				", StreamName:",
				this.GetStreamName(id),
				")"
			}), "Info");
			this.Log(3, "==> " + frame.ToString(), "Frame");
		}

		/// <summary>
		/// DATA hands its payload to owner with code 2. HEADERS are decoded, :status is moved
		/// first, each pair is reported with code 0, content-length is recorded, and code 1
		/// follows. Either may then be followed by code 3 when IsResponseComplete is true. Types 3,
		/// 7 and 13 are accepted and ignored.
		/// </summary>
		private void ProcessFrame(long id, Http3Frame frame)
		{
			this.Log(3, string.Concat(new object[]{
				"Receiving (StreamId:",
				id,
				", StreamName:",
				this.GetStreamName(id),
				")"
			}), "Info");
			this.Log(3, "<== " + frame.ToString(), "Frame");
			switch ((int)frame.GetFrameType())
			{
			case 0:
				this.owner.X(2, ((DataFrame)frame).GetPayload());
				if (this.IsResponseComplete(id))
				{
					this.owner.X(3, "");
				}
				break;
			case 1:
			{
				ExtensionList jG = new ExtensionList();
				QuicBuffer kz = new QuicBuffer();
				// Decoding can produce bytes for our decoder stream in kz; these are sent
				// synchronously before the headers are reported.
				this.codec.DecodeFieldSection(((HeadersFrame)frame).GetFrameType(), jG, id, kz);
				if (((IBufferCursor)kz).C() > 0)
				{
					this.beg.SendStreamDataSynchronously(this.decoderStreamId, kz.Q(), 0, ((IBufferCursor)kz).C(), false);
				}
				this.MoveStatusToFront(jG);
				ExtensionList jG2 = new ExtensionList();
				// jG alternates name and value, so stepping by two with one reused two-item list
				// reports one pair per call.
				for (int i = 0; i < jG.Count; i += 2)
				{
					jG2.Clear();
					jG2.Add(jG[i]);
					jG2.Add(jG[i + 1]);
					this.owner.X(0, jG2);
				}
				this.ReadContentLength(jG);
				this.owner.X(1, "");
				if (this.IsResponseComplete(id))
				{
					this.owner.X(3, "");
				}
				break;
			}
			case 3:
				break;
			case 4:
			{
				SettingsFrame xt = (SettingsFrame)frame;
				this.peerMaxFieldSectionSize = xt.GetMaxFieldSectionSize();
				this.codec.SetLimits(false, xt.GetQpackMaxTableCapacity(), xt.GetQpackMaxBlockedStreams());
				break;
			}
			case 5:
			{
				// Only the latest push promise's headers are kept: the list is cleared, then
				// refilled by decoding. They are not reported to owner.
				this.pushPromiseHeaders.Clear();
				QuicBuffer kz2 = new QuicBuffer();
				this.codec.DecodeFieldSection(((PushPromiseFrame)frame).GetEncodedFieldSection(), this.pushPromiseHeaders, id, kz2);
				if (((IBufferCursor)kz2).C() > 0)
				{
					this.beg.SendStreamDataSynchronously(this.decoderStreamId, kz2.Q(), 0, ((IBufferCursor)kz2).C(), false);
				}
				break;
			}
			case 7:
				break;
			case 13:
				break;
			}
		}

		private QuicStream FindStream(long id)
		{
			ExtensionList jG = this.beg.GetPendingStreams();
			for (int i = 0; i < jG.Count; i++)
			{
				QuicStream hr = (QuicStream)jG[i];
				if (hr.GetStreamId() == id)
				{
					return hr;
				}
			}
			return null;
		}

		private string GetStreamName(long id)
		{
			string result;
			if (id == this.controlStreamId)
			{
				result = "Our Control Stream";
			}
			else
			{
				if (id == this.peerControlStreamId)
				{
					result = "Peer Control Stream";
				}
				else
				{
					if (id == this.encoderStreamId)
					{
						result = "Our Encoder Stream";
					}
					else
					{
						if (id == this.peerEncoderStreamId)
						{
							result = "Peer Encoder Stream";
						}
						else
						{
							if (id == this.decoderStreamId)
							{
								result = "Our Decoder Stream";
							}
							else
							{
								if (id == this.peerDecoderStreamId)
								{
									result = "Peer Decoder Stream";
								}
								else
								{
									if (this.requestStreams.ContainsKey(id))
									{
										result = "Request/Response Stream";
									}
									else
									{
										if (this.pushStreams.ContainsKey(id))
										{
											result = "Push Stream";
										}
										else
										{
											result = "Unknown stream";
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// num &gt; 0 skips the move when :status is already first or is absent. The value is
		/// removed before the name so that index num still points at the name during the second
		/// removal.
		/// </summary>
		private void MoveStatusToFront(ExtensionList headers)
		{
			int num = headers.IndexOf(":status");
			if (num > 0)
			{
				string item = (string)headers[num + 1];
				headers.RemoveAt(num + 1);
				headers.RemoveAt(num);
				headers.H(":status", 0);
				headers.H(item, 1);
			}
		}

		/// <summary>
		/// If content-length appears more than once, the last value wins.
		/// </summary>
		private void ReadContentLength(ExtensionList headers)
		{
			for (int i = 0; i < headers.Count; i += 2)
			{
				string text = (string)headers[i];
				if (ByteStringHelper.CD(text, "content-length"))
				{
					this.contentLength = ByteStringHelper.AM((string)headers[i + 1]);
				}
			}
		}

		/// <summary>
		/// The checks run in order. A stream missing from FindStream counts as complete. A stream
		/// buffer whose C() is above 0 means frames may still be pending. A final-frame flag ends
		/// it. Otherwise a positive contentLength is compared with owner.AG(): for example, 1000
		/// against 1000 gives true, while -1 never completes by length.
		/// </summary>
		private bool IsResponseComplete(long id)
		{
			QuicStream hr = this.FindStream(id);
			bool result;
			if (hr == null)
			{
				result = true;
			}
			else
			{
				QuicBuffer kz = (QuicBuffer)SystemUtils.SyncGet(this.streamBuffers, id);
				if (kz != null && ((IBufferCursor)kz).C() > 0)
				{
					result = false;
				}
				else
				{
					if (hr.GetIsFinalFrame())
					{
						result = true;
					}
					else
					{
						if (this.contentLength > 0L && this.owner.AG() >= this.contentLength)
						{
							result = true;
						}
						else
						{
							result = false;
						}
					}
				}
			}
			return result;
		}

		public void Log(int level, string message, string category)
		{
			this.owner.a(level, message, category);
		}

		public void OnStreamReadable(long id)
		{
		}

		/// <summary>
		/// Exceptions are logged and passed to owner.k instead of propagating to the transport.
		/// </summary>
		public void ReceiveStreamData(long id, byte[] buf, int offset, int cnt)
		{
			try
			{
				QuicBuffer kz = (QuicBuffer)SystemUtils.SyncGet(this.streamBuffers, id);
				// Only the first chunk on a stream finds no buffer, so the stream type is read
				// once; afterwards the buffer kept in streamBuffers takes every chunk.
				if (kz == null)
				{
					QuicStream hr = this.FindStream(id);
					// Only streams whose GetStreamType() is 3 begin with a type byte; any other
					// stream goes straight to buffering.
					if (hr.GetStreamType() == 3)
					{
						byte b2 = buf[0];
						if (b2 == 0)
						{
							this.Log(3, "Peer Control Stream opened(id=" + id + ")", "Info");
							this.peerControlStreamId = id;
						}
						else
						{
							if (b2 == 1)
							{
								// On a push stream the push id varint follows the type byte, and
								// offset and cnt are also moved by kz2.W(). For example, leading
								// bytes 01 05 record push id 5.
								QuicBuffer kz2 = new QuicBuffer(ByteStringHelper.p(buf, 1, buf.Length - 1));
								long num = kz2.ReadVarInt();
								SystemUtils.SyncSet(this.pushStreams, id, num);
								this.Log(3, "Peer Push Stream opened(id=" + id + ", push id=" + num + ")", "Info");
								offset += ((IBufferCursor)kz2).W();
								cnt -= ((IBufferCursor)kz2).W();
							}
							else
							{
								if (b2 == 2)
								{
									this.Log(3, "Peer Encoder Stream opened(id=" + id + ")", "Info");
									this.peerEncoderStreamId = id;
								}
								else
								{
									if (b2 == 3)
									{
										this.Log(3, "Peer Decoder Stream opened(id=" + id + ")", "Info");
										this.peerDecoderStreamId = id;
									}
									else
									{
										this.Log(3, string.Concat(new object[]
										{
											"Unknown Server Initiated Unidirectional Stream: ",
											id,
											", ignore the data: ",
											ByteStringHelper.As(buf)
										}), "Info");
										// An unknown stream type is logged and its data is ignored.
									}
								}
							}
						}
						// The type byte is consumed for every stream of type 3, including unknown
						// kinds.
						offset++;
						cnt--;
					}
					kz = new QuicBuffer();
					SystemUtils.SyncSet(this.streamBuffers, id, kz);
				}
				kz.g(((IBufferCursor)kz).C());
				kz.e(buf, offset, cnt);
				// When C() is 0, for example after a first chunk that held only the type byte,
				// there is nothing to decode yet.
				if (((IBufferCursor)kz).C() == 0)
				{
					return;
				}
				kz.F();
				if (id == this.peerEncoderStreamId)
				{
					QuicBuffer kz3 = new QuicBuffer();
					this.codec.ProcessEncoderInstructions(kz, kz3);
					if (((IBufferCursor)kz3).C() > 0)
					{
						this.beg.SendStreamDataSynchronously(this.decoderStreamId, kz3.Q(), 0, ((IBufferCursor)kz3).C(), false);
					}
				}
				else
				{
					if (id == this.peerDecoderStreamId)
					{
						this.codec.ProcessDecoderInstructions(kz);
					}
					else
					{
						// Data on a stream not recorded as the peer control stream, a push stream
						// or a request stream is logged and dropped; this includes ids removed by
						// ResetStream or HandleStreamClosed.
						if (id != this.peerControlStreamId && !this.pushStreams.ContainsKey(id) && !this.requestStreams.ContainsKey(id))
						{
							this.Log(3, "Unknown stream(id=" + id + "), ignore the data", "Info");
						}
						else
						{
							// DecodeFrame returns null on an incomplete frame, which ends the
							// loop; the buffer stays in streamBuffers for the next chunk.
							while (kz.M() > 0L)
							{
								Http3Frame xD = Http3Frame.DecodeFrame(kz);
								if (xD == null)
								{
									break;
								}
								this.ProcessFrame(id, xD);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.Log(1, "Error: " + CertificateException.T(ex), "Info");
				this.owner.k(ex);
			}
		}

		/// <summary>
		/// Clears the id from the request, buffer and push tables; the fixed control, encoder and
		/// decoder ids are left unchanged.
		/// </summary>
		public void HandleStreamClosed(long id)
		{
			this.Log(3, this.GetStreamName(id) + " is close(id=" + id + ")", "Info");
			if (this.requestStreams.ContainsKey(id))
			{
				this.requestStreams.Remove(id);
			}
			if (this.streamBuffers.ContainsKey(id))
			{
				this.streamBuffers.Remove(id);
			}
			if (this.pushStreams.ContainsKey(id))
			{
				this.pushStreams.Remove(id);
			}
		}

		public void ReportMessage(string message)
		{
			this.owner.CX(message);
		}

		public void ForwardPacket(byte[] data, string source, string url, string api, bool[] flags)
		{
			this.owner.u(data, source, url, api, flags);
		}

		public void NotifyFault(int code, string description)
		{
			this.owner.l(code, description);
		}

		public void LogEvent(string name, int level, string message)
		{
			this.owner.a(name, level, message, "");
		}

		/// <summary>
		/// Codes 0 and below, and 256, which is the code ResetStream sends, do not raise an
		/// exception. Every code still reaches owner.s.
		/// </summary>
		public void CloseWithError(int code, string description)
		{
			if (code > 0 && code != 256)
			{
				this.owner.k(new CertificateException(code, description));
			}
			this.owner.s(code, description);
		}

		public void LogError(int code, string message)
		{
			this.owner.a(code, message);
		}

		public void LogQuicMessage(int level, string message, string category)
		{
			this.owner.a(level, "[QUIC]" + message, category);
		}

		public void OnStreamFinished(long id)
		{
		}

		private TransferCore owner;
		private FieldSectionCodec codec;
		private long controlStreamId;
		private long peerControlStreamId;
		private long encoderStreamId;
		private long peerEncoderStreamId;
		private long decoderStreamId;
		private long peerDecoderStreamId;
		private Hashtable pushStreams;
		private long maxFieldSectionSize;
		private long qpackMaxTableCapacity;
		private long qpackMaxBlockedStreams;
		private long peerMaxFieldSectionSize;
		private ExtensionList pushPromiseHeaders;
		/// <summary>
		/// Maps a stream id to its QuicBuffer. Whether an entry exists also records that the
		/// stream's leading type byte has already been handled.
		/// </summary>
		private Hashtable streamBuffers;
		private Hashtable requestStreams;
		private long contentLength;
		private bool qpackDynamicTableEnabled;
	}
}
