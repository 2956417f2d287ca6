/*
 * Drives the client side of an HTTP/3 connection through a ForwardingHandler held in fup.
 * OpenConnection resets state, sends SETTINGS and MAX_PUSH_ID on a new control stream, and opens
 * the QPACK encoder and decoder streams. Requests go through OpenRequestStream, SendHeaders and
 * SendBody, with header blocks encoded by fieldCodec. Incoming bytes reach OnStreamData, which
 * reads the type byte of each peer unidirectional stream and buffers data per stream in
 * streamBuffers. It then routes that data either to the codec or through Http3Frame.ParseFrame to
 * HandleFrame, which passes decoded headers and body to owner.B.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

namespace ConnectionProperties
{
	internal sealed class Http3Connection : Http3ConnectionBase, IBlockWriter
	{
		/// <summary>
		/// Logging, decoded responses and errors all go up to owner. Dispose sets it to null, so
		/// calls that use it belong before Dispose.
		/// </summary>
		private FeedWriterBase owner;
		private IFieldSectionCodec fieldCodec;
		/// <summary>
		/// Every stream id starts at -1, meaning not opened yet. GetStreamName compares against
		/// these ids in order, and OnStreamData routes peer data by them.
		/// </summary>
		private long controlStreamId;
		private long peerControlStreamId;
		private long encoderStreamId;
		private long peerEncoderStreamId;
		private long decoderStreamId;
		private long peerDecoderStreamId;
		/// <summary>
		/// Maps a peer push stream id to the push id read from that stream's header in
		/// OnStreamData.
		/// </summary>
		private Hashtable pushStreams;
		/// <summary>
		/// Defaults to 2147483647. GetMaxFieldSectionSize returns this value, and OpenConnection
		/// sends it in MAX_PUSH_ID.
		/// </summary>
		private long maxPushId;
		/// <summary>
		/// These local QPACK limits are advertised in our SETTINGS and given to fieldCodec.y along
		/// with true.
		/// </summary>
		private long qpackMaxTableCapacity;
		private long qpackBlockedStreams;
		/// <summary>
		/// Taken from the peer's SETTINGS, and left at -1 if the peer sent no identifier 6.
		/// </summary>
		private long peerMaxFieldSectionSize;
		/// <summary>
		/// Reused for every PUSH_PROMISE. Each one clears it before decoding, so only the latest
		/// promise's headers remain.
		/// </summary>
		private NodeList pushPromiseHeaders;
		/// <summary>
		/// Holds one FrameBuffer per stream with bytes not yet consumed, so a frame split across
		/// OnStreamData calls is parsed once it is complete. An entry's presence also marks that
		/// the stream's first bytes were already handled.
		/// </summary>
		private Hashtable streamBuffers;
		private Hashtable requestStreams;
		/// <summary>
		/// Content-length of the current response, or -1 when unknown. It is reset for each request
		/// stream and read by IsResponseComplete.
		/// </summary>
		private long contentLength;
		private bool earlyDataEnabled;

		/// <summary>
		/// Fields get their defaults before owner is assigned, and InitializeConnection runs last
		/// because it needs owner to build the handler.
		/// </summary>
		public Http3Connection(FeedWriterBase owner)
		{
			this.owner = null;
			this.fup = null;
			this.fieldCodec = null;
			this.controlStreamId = -1L;
			this.peerControlStreamId = -1L;
			this.encoderStreamId = -1L;
			this.peerEncoderStreamId = -1L;
			this.decoderStreamId = -1L;
			this.peerDecoderStreamId = -1L;
			this.pushStreams = new Hashtable();
			this.maxPushId = 2147483647L;
			this.qpackMaxTableCapacity = 1048576L;
			this.qpackBlockedStreams = 10L;
			this.peerMaxFieldSectionSize = -1L;
			this.pushPromiseHeaders = new NodeList();
			this.streamBuffers = new Hashtable();
			this.requestStreams = new Hashtable();
			this.contentLength = -1L;
			this.earlyDataEnabled = false;
			this.owner = owner;
			this.InitializeConnection();
		}

		public long GetMaxFieldSectionSize()
		{
			long result = this.maxPushId;
			return result;
		}

		public bool IsEarlyDataEnabled()
		{
			bool result = this.earlyDataEnabled;
			return result;
		}

		public void SetEarlyDataEnabled(bool enabled)
		{
			this.earlyDataEnabled = enabled;
		}

		public string GetRemoteAddress()
		{
			string result = this.fup.OL();
			return result;
		}

		public bool IsConnected()
		{
			bool result = this.fup.N();
			return result;
		}

		public void SetConnectionState(bool connected)
		{
			if (connected)
			{
				this.OpenConnection();
			}
			else
			{
				this.CloseConnection();
			}
		}

		public void OpenConnection()
		{
			// Reset comes first so a reopened connection starts with a new field codec and no
			// stream ids from the previous one.
			this.Reset();
			this.fup.TE("ConnectionTimeout=" + this.owner.EA());
			this.fup.E = this.owner.EK();
			this.fup.Q(this.owner.cx(), this.owner.hP());
			// The control stream has to exist before SETTINGS is sent. SendFrames receives stream
			// type 0, which it hands to the buffer ahead of any frame.
			this.controlStreamId = this.fup.r();
			NodeList frames = new NodeList();
			SettingsFrame settings = new SettingsFrame();
			settings.SetQpackMaxTableCapacity(this.qpackMaxTableCapacity);
			settings.SetQpackBlockedStreams(this.qpackBlockedStreams);
			frames.Add(settings);
			// With the default 2147483647 this test passes, so MAX_PUSH_ID follows SETTINGS in the
			// same write.
			if (this.GetMaxFieldSectionSize() > 0L)
			{
				MaxPushIdFrame maxPushIdFrame = new MaxPushIdFrame();
				maxPushIdFrame.SetMaxPushId(this.GetMaxFieldSectionSize());
				frames.Add(maxPushIdFrame);
			}
			this.SendFrames(this.controlStreamId, frames, 0, false);
			this.encoderStreamId = this.fup.r();
			// Each QPACK stream starts with one type byte: 2 for the encoder stream and 3 for the
			// decoder stream, the same values OnStreamData reads from peer streams.
			this.fup.k(this.encoderStreamId, new byte[1] { 2 }, 0, 1);
			this.decoderStreamId = this.fup.r();
			this.fup.k(this.decoderStreamId, new byte[1] { 3 }, 0, 1);
			this.Log(3, "Open Our Encoder Stream(id=" + this.encoderStreamId + ")", "Info");
			this.Log(3, "Open Our Decoder Stream(id=" + this.decoderStreamId + ")", "Info");
			// Our limits go to the codec with true here; the peer's limits arrive later from its
			// SETTINGS with false.
			this.fieldCodec.y(true, this.qpackMaxTableCapacity, this.qpackBlockedStreams);
		}

		public void CloseConnection()
		{
			this.fup.D();
		}

		public void Abort()
		{
			this.fup.EP();
		}

		public string ApplyConfiguration(ChannelRequest request)
		{
			string result = this.fup.TE(request);
			return result;
		}

		/// <summary>
		/// Returns a flat list that alternates name and value: the four pseudo-headers first, then
		/// each line from owner.G, split at its first colon and trimmed. For example, "Accept: a:b"
		/// gives "Accept" and "a:b". Lines without a colon are dropped, as are names that
		/// StringUtil.Ai matches to Host or Connection.
		/// </summary>
		public NodeList BuildRequestHeaders(string scheme, string method, string path)
		{
			NodeList headers = new NodeList();
			headers.Add(":method");
			// Upper-cases with the invariant culture, so "get" becomes "GET" whatever the current
			// culture is.
			headers.Add(method.ToUpper(CultureInfo.InvariantCulture));
			headers.Add(":scheme");
			headers.Add(scheme);
			headers.Add(":path");
			headers.Add(path);
			headers.Add(":authority");
			headers.Add(this.owner.QY() + ":" + this.owner.Qb());
			string[] lines = StringUtil.su(this.owner.G(method, false), "\r\n");
			int num = 0;
			while (num < lines.Length)
			{
				string text = lines[num];
				int colon = text.IndexOf(":", StringComparison.Ordinal);
				if (colon >= 0)
				{
					string name = StringUtil.k(text, 0, colon).Trim();
					string value = StringUtil.AF(text, colon + 1).Trim();
					if (!(StringUtil.Ai(name, "Host") || StringUtil.Ai(name, "Connection")))
					{
						headers.Add(name);
						headers.Add(value);
					}
				}
				num++;
			}
			return headers;
		}

		public long OpenRequestStream()
		{
			long streamId = this.fup.l();
			CollectionUtil.G(this.requestStreams, streamId, streamId);
			// Resetting contentLength here stops the previous response's length from ending this
			// one early in IsResponseComplete.
			this.contentLength = -1L;
			return streamId;
		}

		public void SendHeaders(long streamId, NodeList headers, bool endStream)
		{
			ByteBuffer encoded = new ByteBuffer();
			ByteBuffer encoderInstructions = new ByteBuffer();
			// Encoding may produce encoder instructions. These go out on our encoder stream before
			// the HEADERS frame that can depend on them, and nothing is sent there when there are
			// none.
			this.fieldCodec.i(headers, encoderInstructions, encoded);
			if (encoderInstructions.N() > 0)
			{
				this.fup.k(this.encoderStreamId, encoderInstructions.F(), 0, encoderInstructions.N());
			}
			HeadersFrame headersFrame = new HeadersFrame();
			headersFrame.SetEncodedFieldSection(encoded.F());
			this.Log(3, "==> stream id: " + streamId + ", frame: " + headersFrame.ToString(), "Frame");
			FrameBuffer output = new FrameBuffer();
			headersFrame.WriteTo(output);
			this.fup.j(streamId, output.F(), 0, output.N(), endStream);
		}

		public void SendBody(long streamId, ByteStream body, bool closeBody)
		{
			try
			{
				this.owner.e("Sending Body", "Info");
				int num = 0;
				byte[] array = null;
				// 5242880 bytes is 5 MiB. Each read becomes one DATA frame, so a 12 MiB body whose
				// reads fill the buffer goes out as 5, 5 and 2 MiB frames plus the empty closing
				// frame.
				array = new byte[5242880];
				while ((num = body.MU(array, 0, array.Length)) > 0)
				{
					if (this.owner.EI() >= 3)
					{
						this.owner.k(StringUtil.kX(StringUtil.w(8, array, 0, num, true)), "RequestBody");
					}
					DataFrame dataFrame = new DataFrame();
					dataFrame.SetData((num == array.Length) ? array : StringUtil.V(array, 0, num));
					// A short read does not end the stream; the end flag goes on an empty DATA frame
					// sent after the last read, so every body length, including zero, ends it.
					this.SendFrame(streamId, dataFrame, -1, false);
				}
				DataFrame endFrame = new DataFrame();
				endFrame.SetData(new byte[0]);
				this.SendFrame(streamId, endFrame, -1, true);
			}
			catch (Exception ex)
			{
				// Any failure, including one from reading the body, is rethrown as EdiException
				// code 151 wrapping the original exception.
				string text = "Failed to send body: " + EdiException.G(ex);
				throw new EdiException(ex, 151, text);
			}
			finally
			{
				// When closeBody is set, the body is closed even after a failure. An IOException
				// from closing is swallowed so it cannot replace the original error.
				if (closeBody)
				{
					try
					{
						body.ZL();
					}
					catch (IOException)
					{
					}
				}
				this.owner.e("Finished sending body", "Info");
			}
		}

		public void CloseRequestStream(long streamId)
		{
			// Passes code 256 to fup.p and drops the id from requestStreams, so later data on this
			// stream is logged as coming from an unknown stream.
			this.fup.p(streamId, 256L);
			this.requestStreams.Remove(streamId);
		}

		public void InitializeConnection()
		{
			// The handler receives this connection as its callback target. Keep-alive, the "h3"
			// value and MaxCloseDelay=0 are set before Reset runs.
			this.fup = new ForwardingHandler(this, ((EmptyBytes)this.owner).u());
			this.fup.TE("KeepAlive=true");
			this.fup.G("h3");
			this.fup.TE("MaxCloseDelay=0");
			this.Reset();
		}

		public void Dispose()
		{
			this.owner = null;
		}

		private void Reset()
		{
			// A fresh field codec drops all QPACK state, stream ids return to -1 and the three
			// tables are emptied. fup.Th gets owner.EI() only when early data is enabled,
			// otherwise 0.
			this.fieldCodec = new IFieldSectionCodec(this);
			this.fup.Th(this.earlyDataEnabled ? this.owner.EI() : 0);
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
		/// All frames go into one buffer and out in a single send call, and the frames are then
		/// logged together with entries separated by CRLF. A negative streamType adds nothing
		/// before the frames.
		/// </summary>
		private void SendFrames(long streamId, NodeList frames, int streamType, bool endStream)
		{
			FrameBuffer buffer = new FrameBuffer();
			if (streamType >= 0)
			{
				((ByteBuffer)buffer).j(streamType);
			}
			StringBuilder stringBuilder = new StringBuilder();
			int num = 0;
			while (num < frames.Count)
			{
				Http3Frame frame = (Http3Frame)frames[num];
				frame.WriteTo(buffer);
				if (num > 0)
				{
					stringBuilder.Append("\r\n");
				}
				stringBuilder.Append("Sending (StreamId:" + streamId + ", StreamName:" + this.GetStreamName(streamId) + ")\r\n==> " + frame.ToString());
				num++;
			}
			this.fup.j(streamId, buffer.F(), 0, buffer.N(), endStream);
			this.Log(3, stringBuilder.ToString(), "Info");
		}

		/// <summary>
		/// Single-frame form of SendFrames. SendBody passes -1 because request streams get no type
		/// prefix.
		/// </summary>
		private void SendFrame(long streamId, Http3Frame frame, int streamType, bool endStream)
		{
			FrameBuffer buffer = new FrameBuffer();
			if (streamType >= 0)
			{
				((ByteBuffer)buffer).j(streamType);
			}
			frame.WriteTo(buffer);
			this.fup.j(streamId, buffer.F(), 0, buffer.N(), endStream);
			this.Log(3, "Sending (StreamId:" + streamId + ", StreamName:" + this.GetStreamName(streamId) + ")", "Info");
			this.Log(3, "==> " + frame.ToString(), "Frame");
		}

		private void HandleFrame(long streamId, Http3Frame frame)
		{
			this.Log(3, "Receiving (StreamId:" + streamId + ", StreamName:" + this.GetStreamName(streamId) + ")", "Info");
			this.Log(3, "<== " + frame.ToString(), "Frame");
			// Frame types 3, 13, 2, 7 and 6 are only logged. ParseFrame never builds type 2 or 6.
			switch ((int)frame.GetFrameType())
			{
			case 5:
			{
				this.pushPromiseHeaders.Clear();
				FrameBuffer decoderInstructions = new FrameBuffer();
				// Decoding can produce decoder instructions, which are sent on our decoder stream.
				this.fieldCodec.p(((PushPromiseFrame)frame).GetFieldSection(), this.pushPromiseHeaders, streamId, decoderInstructions);
				if (decoderInstructions.N() > 0)
				{
					this.fup.H(this.decoderStreamId, decoderInstructions.F(), 0, decoderInstructions.N(), false);
				}
				break;
			}
			case 1:
			{
				NodeList headers = new NodeList();
				FrameBuffer decoderInstructions = new FrameBuffer();
				this.fieldCodec.p(((HeadersFrame)frame).GetEncodedFieldSection(), headers, streamId, decoderInstructions);
				if (decoderInstructions.N() > 0)
				{
					this.fup.H(this.decoderStreamId, decoderInstructions.F(), 0, decoderInstructions.N(), false);
				}
				// The decoded list alternates name and value. Moving :status to the front lets the
				// owner see it first.
				this.MoveStatusToFront(headers);
				NodeList header = new NodeList();
				int num = 0;
				while (num < headers.Count)
				{
					header.Clear();
					header.Add(headers[num]);
					header.Add(headers[num + 1]);
					// Each name and value pair goes to owner.B with 0, reusing one list. After
					// that, owner.B gets 1, and then 3 if IsResponseComplete already holds.
					this.owner.B(0, header);
					num += 2;
				}
				this.ReadContentLength(headers);
				this.owner.B(1, "");
				if (this.IsResponseComplete(streamId))
				{
					this.owner.B(3, "");
				}
				break;
			}
			case 4:
			{
				SettingsFrame settings = (SettingsFrame)frame;
				// A peer that omits identifier 7 is applied to the codec as 0 blocked streams,
				// unless its SETTINGS payload is empty.
				this.peerMaxFieldSectionSize = settings.GetMaxFieldSectionSize();
				this.fieldCodec.y(false, settings.GetQpackMaxTableCapacity(), settings.GetQpackBlockedStreams());
				break;
			}
			case 3:
				break;
			case 13:
				break;
			case 2:
				break;
			case 7:
				break;
			case 6:
				break;
			case 0:
				// Completion is checked after every DATA frame, so a body with a content-length
				// ends on the frame that reaches that length.
				this.owner.B(2, ((DataFrame)frame).GetPayload());
				if (this.IsResponseComplete(streamId))
				{
					this.owner.B(3, "");
				}
				break;
			}
		}

		private IRequestStream FindStream(long streamId)
		{
			// Searches the fup.k() list in order for the entry whose w() equals streamId, and
			// returns null when none matches.
			NodeList streams = this.fup.k();
			int num = 0;
			while (num < streams.Count)
			{
				IRequestStream stream = (IRequestStream)streams[num];
				if (stream.w() == streamId)
				{
					return stream;
				}
				num++;
			}
			return null;
		}

		private string GetStreamName(long streamId)
		{
			string result;
			if (streamId == this.controlStreamId)
			{
				result = "Our Control Stream";
			}
			else if (streamId == this.peerControlStreamId)
			{
				result = "Peer Control Stream";
			}
			else if (streamId == this.encoderStreamId)
			{
				result = "Our Encoder Stream";
			}
			else if (streamId == this.peerEncoderStreamId)
			{
				result = "Peer Encoder Stream";
			}
			else if (streamId == this.decoderStreamId)
			{
				result = "Our Decoder Stream";
			}
			else if (streamId == this.peerDecoderStreamId)
			{
				result = "Peer Decoder Stream";
			}
			else if (this.requestStreams.ContainsKey(streamId))
			{
				result = "Request/Response Stream";
			}
			else if (this.pushStreams.ContainsKey(streamId))
			{
				result = "Push Stream";
			}
			else
			{
				result = "Unknown stream";
			}
			return result;
		}

		private void MoveStatusToFront(NodeList headers)
		{
			// For example, [content-type, text/html, :status, 200] becomes [:status, 200,
			// content-type, text/html]. Nothing changes when :status is absent or already at index
			// 0.
			int num = headers.IndexOf(":status");
			if (num > 0)
			{
				string text = (string)headers[num + 1];
				headers.RemoveAt(num + 1);
				headers.RemoveAt(num);
				headers.InsertItem(":status", 0);
				headers.InsertItem(text, 1);
			}
		}

		private void ReadContentLength(NodeList headers)
		{
			// Checks names at even positions only. When several content-length fields appear, the
			// last one wins.
			for (int i = 0; i < headers.Count; i += 2)
			{
				string name = (string)headers[i];
				if (StringUtil.Ai(name, "content-length"))
				{
					this.contentLength = StringUtil.kB((string)headers[i + 1]);
				}
			}
		}

		private bool IsResponseComplete(long streamId)
		{
			// An unknown stream counts as complete, and bytes still buffered for the stream mean
			// not complete. Otherwise stream.Qa() decides, or owner.Ym() reaching a positive
			// contentLength, e.g. 1000 of 1000. A contentLength of 0 or -1 never completes by
			// count.
			IRequestStream stream = this.FindStream(streamId);
			if (stream == null)
			{
				return true;
			}
			FrameBuffer pending = (FrameBuffer)CollectionUtil.G(this.streamBuffers, streamId);
			if (pending != null && pending.N() > 0)
			{
				return false;
			}
			if (stream.Qa())
			{
				return true;
			}
			return this.contentLength > 0L && this.owner.Ym() >= this.contentLength;
		}

		public void Log(int level, string message, string category)
		{
			this.owner.MJ(level, message, category);
		}

		public void OnStreamReset(long streamId)
		{
		}

		public void OnStreamData(long streamId, byte[] data, int offset, int count)
		{
			try
			{
				FrameBuffer buffer = (FrameBuffer)CollectionUtil.G(this.streamBuffers, streamId);
				// With no buffer yet, this is the stream's first data. For a stream whose j() is
				// 3, the first byte is a type: 0 control, 1 push, 2 encoder, 3 decoder, and
				// anything else is logged.
				if (buffer == null)
				{
					IRequestStream stream = this.FindStream(streamId);
					if (stream.j() == 3)
					{
						byte b = data[0];
						if (b == 0)
						{
							this.Log(3, "Peer Control Stream opened(id=" + streamId + ")", "Info");
							this.peerControlStreamId = streamId;
						}
						else if (b == 1)
						{
							// A push stream also carries its push id after the type byte. offset
							// and count move past it by header.Q(), then by one more for the type
							// byte.
							FrameBuffer header = new FrameBuffer(StringUtil.V(data, 1, data.Length - 1));
							long pushId = header.ReadVarInt();
							CollectionUtil.G(this.pushStreams, streamId, pushId);
							this.Log(3, "Peer Push Stream opened(id=" + streamId + ", push id=" + pushId + ")", "Info");
							offset += header.Q();
							count -= header.Q();
						}
						else if (b == 2)
						{
							this.Log(3, "Peer Encoder Stream opened(id=" + streamId + ")", "Info");
							this.peerEncoderStreamId = streamId;
						}
						else if (b == 3)
						{
							this.Log(3, "Peer Decoder Stream opened(id=" + streamId + ")", "Info");
							this.peerDecoderStreamId = streamId;
						}
						else
						{
							// An unknown stream type is logged and its data is ignored.
							this.Log(3, "Unknown Server Initiated Unidirectional Stream: " + streamId
								+ ", ignore the data: " + StringUtil.kQ(data), "Info");
						}
						offset++;
						count--;
					}
					buffer = new FrameBuffer();
					CollectionUtil.G(this.streamBuffers, streamId, buffer);
				}
				// The new bytes join this stream's buffer, which stays in streamBuffers between
				// calls.
				buffer.u(buffer.N());
				buffer.e(data, offset, count);
				if (buffer.N() == 0)
				{
					return;
				}
				buffer.m();
				if (streamId == this.peerEncoderStreamId)
				{
					FrameBuffer decoderInstructions = new FrameBuffer();
					this.fieldCodec.m(buffer, decoderInstructions);
					if (decoderInstructions.N() > 0)
					{
						this.fup.H(this.decoderStreamId, decoderInstructions.F(), 0, decoderInstructions.N(), false);
					}
				}
				else if (streamId == this.peerDecoderStreamId)
				{
					this.fieldCodec.m(buffer);
				}
				else if (streamId == this.peerControlStreamId || this.pushStreams.ContainsKey(streamId) || this.requestStreams.ContainsKey(streamId))
				{
					// Parsing stops when the buffer is empty or when ParseFrame returns null for a
					// partial frame. The remaining bytes wait for the next call.
					while (buffer.D() > 0)
					{
						Http3Frame frame = Http3Frame.ParseFrame(buffer);
						if (frame == null)
						{
							break;
						}
						this.HandleFrame(streamId, frame);
					}
				}
				else
				{
					this.Log(3, "Unknown stream(id=" + streamId + "), ignore the data", "Info");
				}
			}
			catch (Exception ex)
			{
				// Failures are logged at level 1 and handed to owner.Tn instead of being thrown to
				// the caller.
				this.Log(1, "Error: " + EdiException.G(ex), "Info");
				this.owner.Tn(ex);
			}
		}

		public void OnStreamClosed(long streamId)
		{
			// Removing the buffer discards any bytes on this stream that were never parsed.
			this.Log(3, this.GetStreamName(streamId) + " is close(id=" + streamId + ")", "Info");
			if (this.requestStreams.ContainsKey(streamId))
			{
				this.requestStreams.Remove(streamId);
			}
			if (this.streamBuffers.ContainsKey(streamId))
			{
				this.streamBuffers.Remove(streamId);
			}
			if (this.pushStreams.ContainsKey(streamId))
			{
				this.pushStreams.Remove(streamId);
			}
		}

		public void WriteHeader(string header)
		{
			this.owner.eY(header);
		}

		public void WriteBody(byte[] data, string contentType, string encoding, string name, bool[] flags)
		{
			this.owner.m(data, contentType, encoding, name, flags);
		}

		public void LogError(int code, string message)
		{
			this.owner.fv(code, message);
		}

		public void LogEvent(string eventName, int code, string message)
		{
			this.owner.Jn(eventName, code, message, "");
		}

		public void ReportFailure(int code, string message)
		{
			// A positive code other than 256 is also raised to owner.Tn as an EdiException. Every
			// code, including 0 and 256, reaches owner.fg.
			if (code > 0 && code != 256)
			{
				this.owner.Tn(new EdiException(code, message));
			}
			this.owner.fg(code, message);
		}

		public void CloseConnectionWithError(int code, string message)
		{
			this.owner.L(code, message);
		}

		public void LogQuicEvent(int level, string message, string category)
		{
			// Works like Log, with "[QUIC]" prefixed to the message.
			this.owner.MJ(level, "[QUIC]" + message, category);
		}

		public void OnStreamAbort(long streamId)
		{
		}
	}
}
