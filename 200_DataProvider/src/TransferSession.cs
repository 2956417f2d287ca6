/*
 * Runs one data-channel transfer as a state machine driven by two sources: a dedicated thread and
 * connection callbacks. StartConnection records whether to listen, makes setup calls that differ
 * by that flag, and starts run on a foreground thread. run holds the lock on P and, depending on
 * state, sends pendingData once, streams the reader's file out in chunks, or waits while
 * OnDataReceived writes incoming bytes to the writer. SetPendingData and BeginSend queue work
 * before or after the connection completes, and OnConnectResult promotes it. Disconnect closes
 * both streams and detaches the session, and run finally resets state and resumeOffset.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace DataProvider;

internal sealed class TransferSession : PassiveDataConnection {
	/// <summary>
	/// Lifecycle: UNCONNECTED, then CONNECTING from StartConnection, CONNECT_DONE from OnConnected,
	/// and CONNECTED after a successful OnConnectResult. WITH_DATA and WITH_FILE hold work queued
	/// before the connection finished; they are promoted to SENDING_DATA or RECEIVING_FILE. DESTROY
	/// ends the run loop.
	/// </summary>
	private const int L_DI_STATE_UNCONNECTED = 0;
	private const int L_DI_STATE_CONNECTING = 1;
	private const int L_DI_STATE_CONNECT_DONE = 2;
	private const int L_DI_STATE_CONNECTED = 3;
	private const int L_DI_STATE_CONNECTED_WITH_DATA = 4;
	private const int L_DI_STATE_SENDING_DATA = 5;
	private const int L_DI_STATE_CONNECTED_WITH_FILE = 6;
	private const int L_DI_STATE_RECEIVING_FILE = 7;
	private const int L_DI_STATE_DESTROY = 8;

	private const int L_NO_ERROR = 0;
	/// <summary>
	/// TRANSFER_IN and TRANSFER_OUT tag the direction passed to NotifyReceiveStart, NotifyData and
	/// NotifyComplete; TRANSFER_IN shares the value 0 with L_NO_ERROR.
	/// </summary>
	private const int L_TRANSFER_IN = 0;
	private const int L_TRANSFER_OUT = 1;
	private const int L_DTINFO_ACTION_SEND = 3;
	private const int L_DTINFO_ERRCODE_DISCONNECTED = 211;

	/// <summary>
	/// Levels passed to Log by info, verb and dump respectively.
	/// </summary>
	private const int L_DEBUG_INFO = 1;
	private const int L_DEBUG_VERB = 2;
	private const int L_DEBUG_DUMP = 3;

	private FtpSession2 session = null;
	private byte[] pendingData = null;
	private StreamWrapper reader = null; // Stream of the file to send
	private StreamWrapper writer = null; // Stream of the file to receive

	private bool listen = true;
	private bool modeZEnabled = false;

	/// <summary>
	/// Default compression level; the inflater receives (int)(level / 9.0 * 6), so 7 becomes 4 and
	/// 9 becomes 6.
	/// </summary>
	private int modeZLevel = 7;
	private Inflater inflater = null;

	private Thread thread = null; // Thread executing run()

	private int state = L_DI_STATE_UNCONNECTED;

	/// <summary>
	/// Running byte count reported through NotifyData; run seeds it from resumeOffset, so a
	/// transfer resumed at 1000 that moves 500 more bytes reports 1500.
	/// </summary>
	private long filePosition = 0L;
	private long resumeOffset = 0L;

	/// <summary>
	/// Set by the sending and receiving paths and handed to NotifyComplete; only the file-send path
	/// resets them before starting.
	/// </summary>
	private int errorCode = 0;// Result Error Code 
	private string errorText = "";// Result Error Text

	public TransferSession(FtpSession2 di, object attachment)
		: base(attachment) {
		this.session = di;
		this.SH(false);
		this.vt(ByteConstants.DefaultKey);
		this.vp(65535 + 1);
		this.yc(100, 1);
		Diagnostics2.bRG(true);
	}

	/// <summary>
	/// Enabling creates a new inflater at the scaled level and repeats two of the constructor's
	/// setup calls; disabling releases any existing inflater. Bytes go through inflater.r on
	/// receive and inflater.K on send only while an inflater exists.
	/// </summary>
	public void SetModeZEnabled(bool enabled) {
		modeZEnabled = enabled;
		if (enabled) {
			inflater = new Inflater();
			inflater.I((int)(modeZLevel / 9.0 * 6));
			this.SH(false);
			this.vt(ByteConstants.DefaultKey);
		}
		else if (inflater != null) {
			inflater.d();
			inflater = null;
		}
	}
	public int GetModeZLevel() {
		return modeZLevel;
	}
	/// <summary>
	/// Applies at once only while Mode Z is on; otherwise the stored level is used by the next
	/// SetModeZEnabled(true).
	/// </summary>
	public void SetModeZLevel(int level) {
		modeZLevel = level;
		if (inflater != null)
			inflater.I((int)(modeZLevel / 9.0 * 6));
	}

	public long GetResumeOffset() {
		return resumeOffset;
	}
	/// <summary>
	/// Read by run when it starts and cleared to 0 when run exits, so it must be set again before
	/// each StartConnection that should resume.
	/// </summary>
	public void SetResumeOffset(long offset) {
		resumeOffset = offset;
	}

	/// <summary>
	/// The thread is not a background thread, so it keeps the process alive until run exits. If a
	/// setup call throws ArchiveException, thread is cleared before rethrowing, while state stays
	/// CONNECTING.
	/// </summary>
	public void StartConnection(bool listenForConnection) {
		listen = listenForConnection;
		state = L_DI_STATE_CONNECTING;
		try {
			thread = new Thread(this.run);
			thread.IsBackground = (false);
			if (listen) {
				this.fV(false);
				this.bue(true);
			}
			else {
				this.fV(false);
				this.yZ(true, false);
			}
			thread.Start();
		}
		catch (ArchiveException e) {
			thread = null;
			throw e;
		}
	}

	/// <summary>
	/// If already CONNECTED, the data goes straight to SENDING_DATA. Otherwise WITH_DATA waits for
	/// OnConnectResult to promote it, and run sends it once and then disconnects.
	/// </summary>
	public override void SetPendingData(byte[] bytes) {
		pendingData = bytes;
		state = state == L_DI_STATE_CONNECTED ? L_DI_STATE_SENDING_DATA : L_DI_STATE_CONNECTED_WITH_DATA;
	}
	/// <summary>
	/// Queues the receiving-file path the way SetPendingData queues data. When CONNECTED, receiving
	/// starts at once; otherwise OnConnectResult starts it after promoting WITH_FILE.
	/// </summary>
	public void BeginSend() {
		state = state == L_DI_STATE_CONNECTED ? L_DI_STATE_RECEIVING_FILE : L_DI_STATE_CONNECTED_WITH_FILE;
		if (state == L_DI_STATE_RECEIVING_FILE)
			this.startReceiving();
	}

	/// <summary>
	/// Clearing session first means the body runs only once, even though OnDisconnected and run
	/// call this again; it also stops later callbacks from forwarding to the session. Both streams
	/// are dropped even when closing them fails.
	/// </summary>
	public void Disconnect() {
		if (this.session != null) {
			this.dump("Destroying the DI immediately. Closing input and output stream.");
			if (this.n()) {
				this.bue(false);
				this.dump("Destroying the DI immediately. Stop listening for DI.");
			}
			this.session = null;

			state = L_DI_STATE_DESTROY;
			this.fR(false);
			if (reader != null) {
				try {
					reader.CloseStream();
				}
				catch (Exception) {
				}
				finally {
					reader = null;
				}
			}
			if (this.writer != null) {
				try {
					this.writer.CloseStream();
				}
				catch (Exception) {
				}
				finally {
					this.writer = null;
				}
			}
		}
	}

	public bool IsIdle() {
		return state == L_DI_STATE_UNCONNECTED;
	}
	public bool IsSending() {
		return state == L_DI_STATE_CONNECTED || state == L_DI_STATE_CONNECT_DONE;
	}
	public bool IsReceiving() {
		return state == L_DI_STATE_SENDING_DATA;
	}
	public void SetLocalReader(StreamWrapper s) {
		this.reader = s;
	}
	public void SetLocalWriter(StreamWrapper s) {
		this.writer = s;
	}

	/// <summary>
	/// With a null exception, wakes every thread waiting on P, then waits on P with argument 1
	/// while holding the lock.
	/// </summary>
	public override void OnError(ArchiveException e) {
		base.OnError(e);
		if (e == null) {
			lock (((ByteConstants)this).P) {
				SystemUtils.PulseAll(((ByteConstants)this).P);
				SystemUtils.WaitMonitor(((ByteConstants)this).P, 1);
			}
		}
	}

	public override void OnException(Exception e) {
		if (e != null && this.session != null) {
			this.session.ct(e);
		}
	}

	protected internal override bool IsNotConnected() {
		return !this.Sb();
	}

	/// <summary>
	/// When the socket's address equals session.NE(), differs from session.Su() and session.g() is
	/// true, Su() is recorded instead of the socket's address. The port and socket are then stored,
	/// and the method returns true.
	/// </summary>
	protected internal override bool RegisterSocket(Socket socket) {
		this.dump("Begin registerSocket");

		bool result;
		string remoteIP = SystemUtils.GetRemoteAddressText(socket);
		if (remoteIP.Equals(this.session.NE()) && !remoteIP.Equals(this.session.Su()) && this.session.g())
			this.fD(this.session.Su());
		else
			this.fD(remoteIP);

		this.vf(SystemUtils.GetRemotePort(socket));
		this.d(false);
		this.vH(socket);
		this.yZ(true, false);

		this.dump("End registerSocket");

		result = true;
		return result;
	}

	/// <summary>
	/// Leaves a queued WITH_DATA or WITH_FILE state alone so OnConnectResult can still promote the
	/// pending work.
	/// </summary>
	protected internal override void OnConnected(object msg) {
		if (state != L_DI_STATE_CONNECTED_WITH_DATA && state != L_DI_STATE_CONNECTED_WITH_FILE)
			state = L_DI_STATE_CONNECT_DONE;
	}

	/// <summary>
	/// On success, the queued state picks the next one. Receiving starts here because run never
	/// calls startReceiving, and then waiters on P are woken so run sees the new state. On failure,
	/// DESTROY ends the run loop.
	/// </summary>
	public override void OnConnectResult(int status, string description) {
		if (status == L_NO_ERROR) {
			if (state == L_DI_STATE_CONNECTED_WITH_FILE)
				state = L_DI_STATE_RECEIVING_FILE;
			else if (state == L_DI_STATE_CONNECTED_WITH_DATA)
				state = L_DI_STATE_SENDING_DATA;
			else
				state = L_DI_STATE_CONNECTED;
			this.verb("DI connected.");
			if (state == L_DI_STATE_RECEIVING_FILE)
				this.startReceiving();
			lock (((ByteConstants)this).P) {
				SystemUtils.PulseAll(((ByteConstants)this).P);
			}
		}
		else {
			this.verb("DI failed to connect. " + description);
			state = L_DI_STATE_DESTROY;
		}
	}

	/// <summary>
	/// Releases the inflater. If a file was being received, it closes the writer and reports
	/// completion with the current errorCode and errorText, so a receive with no recorded error
	/// reports 0. Then it forces DESTROY, detaches through Disconnect and wakes waiters on P.
	/// </summary>
	public override void OnDisconnected(int status, string description) {
		if (inflater != null) {
			inflater.d();
			inflater = null;
		}
		if (state == L_DI_STATE_RECEIVING_FILE) {
			try {
				if (writer != null)
					writer.CloseStream();
			}
			catch (IOException) {
				this.ReportError(305, "Filed to close receiving file stream.");
			}
			writer = null;
			this.NotifyComplete(L_TRANSFER_IN, errorCode, errorText);
		}

		state = L_DI_STATE_DESTROY;
		this.verb("DI disconnected.");
		this.Disconnect();

		lock (((ByteConstants)this).P) {
			SystemUtils.PulseAll(((ByteConstants)this).P);
		}
	}

	/// <summary>
	/// Ignored unless a file is being received. With Mode Z the bytes are replaced by inflater.r's
	/// output first, so filePosition counts written bytes: if 100 received bytes yield 400, it
	/// advances by 400.
	/// </summary>
	public override void OnDataReceived(byte[] bytes, bool aborted) {
		if (state == L_DI_STATE_RECEIVING_FILE) {
			// For Mode Z
			if (inflater != null) {
				bytes = inflater.r(bytes, 0, bytes.Length);
			}

			filePosition += bytes.Length;
			try {
				this.writer.WriteRange(bytes, 0, bytes.Length);
				this.NotifyData(L_TRANSFER_IN, filePosition, bytes);
			}
			catch (IOException e) {
				string message = "Can't write to LocalFile: " + ArchiveException.A(e);
				errorCode = 206;
				errorText = "Error on receiving data: " + message;
				this.ReportError(errorCode, errorText);
			}
			finally {
				if (errorCode != L_NO_ERROR) {
					try {
						this.writer.CloseStream();
					}
					catch (IOException) {
						this.ReportError(305, "Filed to close receiving file stream.");
					}
					this.writer = null;
					this.NotifyComplete(L_TRANSFER_IN, errorCode, errorText);
					this.Disconnect();
				}
			}
		}
	}

	public override void ReportError(int status, string description) {
		if (status != 10053) // Software caused connection abort
        {
			if (this.session != null)
				this.session.p(this, status, description);
		}
		else
			this.info(description);
	}

	public override void OnProgress(int stage) {
		base.OnProgress(stage);
		if (this.session != null)
			this.session.E(this, stage);
	}

	public override void OnStatus(string data) {
		if (this.session != null)
			this.session.H(this, data);
	}

	/// <summary>
	/// Every log line is forwarded to the session, so logging stops once Disconnect has cleared it.
	/// </summary>
	public override void Log(int mode, string debugMessage, string debugFormat) {
		if (this.session != null)
			this.session.q(this, mode, debugMessage, debugFormat);
	}

	public void NotifyReceiveStart(int s) {
		if (this.session != null)
			this.session.x(s);
	}

	public void NotifyData(int origin, long count, byte[] bytes) {
		if (this.session != null)
			this.session.C(origin, count, bytes);
	}

	public void NotifyComplete(int origin, int resultErrorCode, string resultErrorText) {
		if (this.session != null)
			this.session.U(origin, resultErrorCode, resultErrorText);
	}

	private void info(string description) {
		this.Log(L_DEBUG_INFO, description, "Info");
	}
	private void verb(string description) {
		this.Log(L_DEBUG_VERB, description, "Verb");
	}
	private void dump(string description) {
		this.Log(L_DEBUG_DUMP, description, "Debug");
	}

	/// <summary>
	/// Reports an inbound start to the session, then calls fV(true), where StartConnection had
	/// called fV(false).
	/// </summary>
	private void startReceiving() {
		this.verb("DI starting to receive data.");
		if (inflater != null) {
			this.dump("DI ModeZ enabled for receiving file. ModeZLevel = " + this.GetModeZLevel());
		}
		this.NotifyReceiveStart(L_TRANSFER_IN);
		this.fV(true);
	}

	///<summary>
	/// The main thread.
	///</summary>
	private void run() {
		// The whole loop holds the lock on P, the same object the callbacks pulse after changing
		// state.
		lock (((ByteConstants)this).P) {
			this.dump("DI starting connection...");

			if (resumeOffset > 0)
				filePosition = resumeOffset;

			// Repeats until state is DESTROY, session has been cleared, or session.Sb() is false.
			do {
				switch (state) {
					case L_DI_STATE_DESTROY:
						break;
					case L_DI_STATE_SENDING_DATA:
						// Data takes precedence: if both pendingData and reader are set, only the
						// data is sent, and the Disconnect in finally closes the unused reader.
						if (this.pendingData != null) {
							// sending data:
							try {
								this.verb("DI starting to send data. data is " + this.pendingData.Length + " bytes");
								this.dump("DI send data:\r\n" + StringHelper.rO(this.pendingData));

								// For Mode Z
								if (inflater != null) {
									this.dump("DI ModeZ enabled for sending data. ModeZLevel = " + this.GetModeZLevel());
									// The compressed bytes are sent in place of the raw data; the
									// dump above logs the uncompressed bytes.
									byte[] data = inflater.K(this.pendingData, 0, this.pendingData.Length);
									this.q(data, 0, data.Length, L_DTINFO_ACTION_SEND);
								} else {
									this.q(pendingData, 0, pendingData.Length, L_DTINFO_ACTION_SEND);
								}

								this.dump("DI finished sending data.");
							}
							catch (Exception e) {
								errorCode = 204;
								errorText = "Error on sending data: " + ArchiveException.A(e);
								this.ReportError(errorCode, errorText);
							} finally {
								pendingData = null;
								this.Disconnect();
							}
						}
						else if (this.reader != null) {
							// sending file:
							errorCode = L_NO_ERROR;
							errorText = "";
							try {
								// Chunk size comes from fW(), or 65536 when that returns 0.
								byte[] buffer = new byte[fW() == 0 ? (65535 + 1) : fW()];
								int count = 0;
								this.NotifyReceiveStart(L_TRANSFER_OUT);
								this.verb("DI starting to send file.");

								// For Mode Z
								if (inflater != null) {
									this.dump("DI ModeZ enabled for sending file. ModeZLevel = " + this.GetModeZLevel());
								}

								// Stops when ReadInto returns 0 or less, or when Disconnect has
								// nulled reader.
								while ((null != this.reader) && (0 < (count = this.reader.ReadInto(buffer, 0, buffer.Length)))) {
									// If Sb() is false, the loop ends with 204 before the chunk
									// just read is sent.
									if (!this.Sb()) {
										errorCode = 204;
										errorText = "Connection closed before the file was sent.";
										break;
									}
									// For Mode Z
									if (inflater != null) {
										// The compressed result is kept apart from buffer, so the
										// next read always uses the full buffer size.
										byte[] packed = inflater.K(buffer, 0, count);
										this.q(packed, 0, packed.Length, L_DTINFO_ACTION_SEND);
									} else {
										this.q(buffer, 0, count, L_DTINFO_ACTION_SEND);
									}
									// Counts file bytes before compression, unlike the receive
									// side, which counts inflated output; ByteConstants.DefaultKey
									// is passed instead of the chunk.
									filePosition += count;
									this.NotifyData(L_TRANSFER_OUT, filePosition, ByteConstants.DefaultKey);
								}
							}
							catch (ArchiveException e) {
								// Keeps an error already recorded inside the loop rather than
								// overwriting it with the exception's code.
								if (errorCode == L_NO_ERROR) {
									errorCode = e.U();
									errorText = e.A();
								}
							}
							catch (IOException e) {
								errorCode = 303;
								errorText = "Could not read LocalFile: " + ArchiveException.A(e);
							}
							catch (Exception e) {
								errorCode = 204;
								errorText = "Could not read LocalFile: " + ArchiveException.A(e);
							} finally {
								// Runs on success and failure alike: it reports any error, closes
								// and drops the reader, reports completion and disconnects. As a
								// result, one run sends at most one file.
								if (errorCode != L_NO_ERROR) {
									this.ReportError(errorCode, errorText);
								}
								this.verb("DI finished sending file." + ((errorCode == L_NO_ERROR) ? "" : ("Error: " + errorText)));
								try {
									if (this.reader != null) {
										this.reader.CloseStream();
									}
								}
								catch (IOException) {
									this.ReportError(305, "Failed to close sending file stream.");
								}
								this.reader = null;
								this.NotifyComplete(L_TRANSFER_OUT, errorCode, errorText);
								this.Disconnect();
							}
						}
						else {
							// Waiting for any connected DIMsg
							this.fy();
						}
						break;
					case L_DI_STATE_RECEIVING_FILE:
						// Waiting for any connected DIMsg
						while (state == L_DI_STATE_RECEIVING_FILE) {
							this.fy();
						}
						break;
					default:
						// Waiting for any connected DIMsg
						this.fy();
						break;
				}
			} while (state != L_DI_STATE_DESTROY && this.session != null && this.session.Sb());

			// Leaving the loop without DESTROY means the session was cleared or Sb() turned false,
			// which is recorded as 211.
			if (state != L_DI_STATE_DESTROY) {
				errorCode = L_DTINFO_ERRCODE_DISCONNECTED;
				errorText = "PI disconnected";
			}

			this.verb("DI exit.");
			this.Disconnect();
			// Resetting state and resumeOffset makes IsIdle report true and keeps an old offset
			// from carrying into the next connection.
			thread = null;
			state = L_DI_STATE_UNCONNECTED;
			resumeOffset = 0L;
		}
	}
}
