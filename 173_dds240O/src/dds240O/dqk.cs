using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;


namespace dds240O {
/// <summary>
/// 
/// The <code>dqk</code> is a subclass of <code>dqg</code> that makes DataInput
/// active to send or receive files.
/// </summary>
///
/// <seealso cref="dqg">
/// 
/// </seealso>
sealed class dqk : dqg
{
    /// <summary>
    /// The owner that is notified of the DI's events.
    /// </summary>
    private dqW owner = null;

    /// <summary>
    /// Data waiting to be sent.
    /// </summary>
    private byte[] pendingData = null;

    /// <summary>
    /// Source of the file being sent.
    /// </summary>
    private dmg sendSource = null;

    /// <summary>
    /// Target of the file being received.
    /// </summary>
    private dmg receiveTarget = null;

    /// <summary>
    /// true to wait for an incoming connection when started.
    /// </summary>
    private bool useListener = true;

    /// <summary>
    /// The ModeZ compressor, or null when ModeZ is not used.
    /// </summary>
    private Itg compressor = null;

    /// <summary>
    /// The worker thread.
    /// </summary>
    private Thread worker = null;

    /// <summary>
    /// The current state of the DI.
    /// </summary>
    private int state = 0;

    /// <summary>
    /// Number of bytes transferred so far.
    /// </summary>
    private long transferred = 0;

    /// <summary>
    /// Error code of the last transfer.
    /// </summary>
    private int errorCode = 0;

    /// <summary>
    /// Error message of the last transfer.
    /// </summary>
    private string errorMessage = "";

    /// <summary>
    /// Constructs a new instance of this class given its owner and sync lock object.
    /// </summary>
    public dqk (dqW ownerObj, Object syncLock) : base(syncLock) {
	this.owner = ownerObj;

	// The settings are applied here and applied again when ModeZ is enabled, so both paths start
	// from the same configuration.
	this.mv(false);

	this.KZ(Ozk.I);
	// 65536 matches the fallback send buffer size used in Run when pT() returns 0.
	this.ev(65536);

	this.B(100, 1);

	dyb.ptS(true);
    }

    /// <summary>
    /// if true, use ModeZ to compress/decompress data.
    /// </summary>
    private bool modeZ = false;

    /// <summary>
    /// set use ModeZ to compress/decompress data flag.
    /// </summary>
    /// <param name="enable">
    /// set to true to use ModeZ to compress/decompress data else not use ModeZ.
    /// </param>
    public void g(bool enable) {
	   modeZ = enable;

	   bool disabled = !enable;
	   if (!disabled) {
      compressor = new Itg();
      // The level runs from 0 to 9 and is scaled to 0 to 6 with truncation, so the default 7 gives
      // 7/9.0*6 = 4.67, which becomes 4, and 9 gives 6.
      compressor.x((int)(this.compressionLevel/9.0*6));
      this.mv(false);
	     this.KZ(Ozk.I);
	   } else {
      // Disabling releases the compressor; enabling always builds a new one, so enabling twice
      // drops the earlier instance without calling i() on it.
      bool noCompressor = compressor == null;
		   if (!noCompressor) {
         compressor.i();
         compressor = null;
      }
	   }

	}

	/// <summary>
	/// The ModeZ compression level.
	/// </summary>
    private int compressionLevel = 7;

	/// <summary>
	/// Return ModeZ level.
	/// </summary>
	/// <returns>
	/// the compression level.
	/// </returns>
	public int v() {
  int level = this.compressionLevel;
		return level;
	}

	/// <summary>
	/// Sets the compression level and applies it to the active compressor.
	/// </summary>
	/// <param name="level">
	/// the new compression Level.
	/// </param>
	public void d(int level) {
	  // The level is stored even with no compressor, and a later g(true) picks it up.
	  this.compressionLevel = level;

    bool noCompressor = compressor == null;
    if (!noCompressor) {
      compressor.x((int)(this.compressionLevel/9.0*6));
    }
	}

	/// <summary>
    /// the offset in the file we want to resume to send
    /// </summary>
    private long resumeOffset = 0;

	/// <summary>
    /// get the offset in the file we want to resume to send  
    /// </summary>
    /// <returns>
    /// the file offset pointer.
    /// </returns>
    public long d() {
long offset = resumeOffset;
	  	return offset;
	}

	/// <summary>
	/// set the offset in the file we want to resume to send, default to
	/// <code>0</code>.
	/// </summary>
	/// <param name="offset">
	/// the file offset pointer, if less or equal to <code>0</code>,
	/// resume to send is disabled.
	/// </param>
	public void k(long offset) {
	  resumeOffset = offset;
	}

	/// <summary>
	/// Starts the worker thread of the DI, either listening for a connection
	/// or connecting directly.
	/// </summary>
    /// <param name="listen">
    /// true to listen for an incoming connection.
    /// </param>
	public void F (bool listen) {
	  // The state is set to 1 before the thread exists, so if starting fails the state stays 1
	  // while worker is cleared.
	  useListener = listen;
		state = 1;

		try {
			worker = new Thread(new ThreadStart(this.Run));
			worker.IsBackground = false;
			bool direct = !useListener;
			if (!direct) {
				// Receiving is switched off until a transfer begins; StartReceiving turns it back
				// on.
				this.yO(false);
				this.It(true);
			} else {
				this.yO(false);
				w(true, false);
			}
			worker.Start();
		} catch (WIk ex) {
			worker = null;

			throw ex;
		}
	}

	/// <summary>
	/// Sets the data to be sent.
	/// </summary>
    /// <param name="data">
    /// the data to send.
    /// </param>
	public override void Gf (byte[] data) {
    pendingData = data;
	  // If the connection is already up (state 3), the state goes straight to sending (5).
	  // Otherwise 4 marks the send as pending until jW connects.
	  state = state != 3 ? 4 : 5;
	}

	/// <summary>
	/// Prepares the DI to receive data; starts receiving at once if connected.
	/// </summary>
	public void T () {
	  // The same pattern applies: 7 when already connected, else 6 until jW promotes it.
	  state = state != 3 ? 6 : 7;

	  bool notReceiving = !(state == 7);
		 if (!notReceiving) {
			this.StartReceiving();
		}
	}

	/// <summary>
	/// Destroy the instance of the DI.
	/// <p>Stop listening, close the local streams and detach from the owner.</p>
	/// </summary>
	public void F  ()
	{
		System.Exception ex;
		// Once owner is null a repeat call does nothing, so destroying more than once is harmless
		// and callbacks stop reaching the owner.
		bool noOwner = this.owner == null;
		if (!noOwner) {
			this.LogDebug("Destroying the DI immediately. Closing input and output stream.");

			bool notListening = !E();
			if (!notListening) {
				this.It(false);

				this.LogDebug("Destroying the DI immediately. Stop listening for DI.");
			}

            this.owner = null;

			// The state is set to 8 before the sources are closed, so the Run loop sees the
			// disconnect and leaves.
			state = 8;
			this.yX(false);

			bool noSource = sendSource == null;
			if (!noSource) {
				// Close errors are caught and ignored so that both source and target are always
				// released.
				try {
					sendSource.zq();
				} catch (System.Exception closeError) {
					ex = closeError;
				} finally {
					sendSource = null;
				}
			}

			bool noTarget = receiveTarget == null;
			if (!noTarget) {
				try {
					receiveTarget.zq();
				} catch (System.Exception closeError) {
					ex = closeError;
				} finally {
					receiveTarget = null;
				}
			}
        }
	}


	/// <summary>
	/// Check if the DI is idle.
	/// </summary>
    /// <returns>
    /// true if the DI is idle.
    /// </returns>
  public bool C  () {
bool idle = state == 0;
		return idle;
	}

	/// <summary>
    /// Check the DI is connected or waiting for a connection.
    /// </summary>
	/// <returns>
    /// true if the DI is in state 2 or 3.
    /// </returns>
    public bool U  () {
bool busy = state == 3 || state == 2;
		return busy;
	}

	/// <summary>
	/// Check the DI is sending data.
	/// </summary>
    /// <returns>
	/// true if the DI is sending data.
    /// </returns>
    public bool x () {
bool sending = state == 5;
		return sending;
	}

	/// <summary>
	/// Set the local storage providing the file to send.
	/// </summary>
    /// <param name="source">
    /// providing readFile.
    /// </param>
	public void C (dmg source) {
	  sendSource = source;
	}

	/// <summary>
	/// Set the local storage receiving the file.
	/// </summary>
    /// <param name="target">
    /// providing writeFile.
    /// </param>
	public void B (dmg target) {
	  receiveTarget = target;
	}


	/// <summary>
	/// Callback. Called when an accept is made.
	/// </summary>
    /// <param name="error">
    /// the error, or null on success.
    /// </param>
	public override void yb(WIk error) {
base.yb(error);

bool hasError = !(error == null);
if (!hasError) {
	// On a successful accept, waiters on dxd are woken so the worker can re-check the state.
	lock (dxd) {
		IIL.h(dxd);

		IIL.T(dxd, 1);
	}
}
}



	/// <summary>
	/// Callback. Called by Listener when an fatal exception occured.
	/// Call back to notify the owner.
	/// </summary>
    /// <param name="error">
    /// the exception.
    /// </param>
	public override void GS(System.Exception error) {
bool skip = error == null || this.owner == null;
	if (!skip) {
		this.owner.GS(error);
	}
	  	}


	/// <summary>
    /// called by Registrar and provides a port to the listender.
    /// </summary>
	/// <returns>
    /// true to register a port with the listender.
    /// </returns>
	protected internal override bool pHr   () {
bool register = !Vc();
		return register;
	}

	/// <summary>
	/// Callback. Called by Registrar when a port is registered sucessfully.
	/// Sets the local address and port of the data socket.
	/// </summary>
    /// <param name="socket">
    /// the data socket.
    /// </param>
	/// <returns>
    /// true on success.
    /// </returns>
	protected internal override bool IX   (System.Net.Sockets.Socket socket) {

this.LogDebug("Begin registerSocket");

 	string localAddress = IIL.l(socket);

	bool result;

	// The owner's VS() address is used only when the socket's local address equals the owner's
	// ar() address, differs from VS(), and owner.s() is true. In every other case the socket's own
	// address is used.
	bool useOwnAddress = !localAddress.Equals(this.owner.ar()) || localAddress.Equals(this.owner.VS()) || !this.owner.s();
if (!useOwnAddress) {
	this.yt(this.owner.VS());
} else {
	this.yt(localAddress); // Set IP Address of local interface.
}

	Kx(IIL.T(socket));

	U(false);

	Kw(socket);

	w(true, false);

	this.LogDebug("End registerSocket");

	result = true;
	return result;

}

	/// <summary>
	/// Callback. Called by Registrar when the registration fails time out.
	/// </summary>
    /// <param name="context">
    /// 
    /// </param>
	protected internal override void yS(System.Object context) {
  // When registration times out the state goes to 2, which U() counts as busy, unless a
  // send or receive (4 or 6) is already pending.
  if (state != 4 && state != 6) {
    state = 2;
  }
	}

	/// <summary>
    /// Callback. Called when the DI is connected or failed to connect.
	/// </summary>
    /// <param name="code">
    /// 0 on success.
    /// </param>
    /// <param name="message">
    /// the error message.
    /// </param>
	public override void jW(int code, string message) {

bool failed = !(code == 0);
if (!failed) {
	// A connect while a receive is pending (6) moves to receiving (7). A pending send (4) moves to
	// sending (5). Anything else becomes connected (3).
	if (state == 6) {
		state = 7;
	} else {
		state = state != 4 ? 3 : 5;
	}

	LogVerbose("DI connected.");

	bool notReceiving = !(state == 7);
	if (!notReceiving) {
		this.StartReceiving();
	}

	// The notify wakes the worker, which waits on dxd inside yf(), so it re-reads the new state.
	lock (dxd) {
    IIL.h(dxd);
	}
} else {
	LogVerbose("DI failed to connect. " + message);
	state = 8;
}
}
    /// <summary>
    /// Callback. Called when the connection is closed.
    /// </summary>
    /// <param name="code">
    /// 
    /// </param>
    /// <param name="message">
    /// 
    /// </param>
	public override void jy(int code, string message) {
  bool noCompressor = compressor == null;
		if (!noCompressor) {
			compressor.i();
			compressor = null;
		}

		// Completion is reported only for an active receive; a disconnect during sending is
		// reported by the Run loop instead.
		bool notReceiving = !(state == 7);
		if (!notReceiving) {
			try {
				bool noTarget = receiveTarget == null;
				if (!noTarget) {
					receiveTarget.zq();
				}
			} catch (System.IO.IOException) {
				K(305, "Filed to close receiving file stream.");
			}

			receiveTarget = null;
		
			Y(0, errorCode, errorMessage);
		}
		state = 8;

		LogVerbose("DI disconnected.");

		this.F();

		lock (dxd) {
			IIL.h(dxd);
		}
	}

	/// <summary>
	/// Callback. Called when real data arrive.
	/// </summary>
	/// <param name="data">
	/// Data from a socket.
	/// </param>
	/// <param name="flag">
	/// 
	/// </param>
	public override void je(byte[] data, bool flag)
	{
		  string reason;
bool notReceiving = !(state == 7);

		if (!notReceiving) {
bool noCompressor = compressor == null;
			if (!noCompressor) {
				// Incoming chunks are decompressed before counting, so transferred counts
				// decompressed bytes.
				data = compressor.i(data, 0, data.Length);
			}

			transferred += data.Length;

			try {

				receiveTarget.DH(data, 0, data.Length);

				m(0, transferred, data);
			} catch (System.IO.IOException ex) {
				reason = "Can't write to LocalFile: " + WIk.C(ex);
				
				errorCode = 206;
				errorMessage = "Error on receiving data: " + reason;

				K(errorCode, errorMessage);
			} finally {
// errorCode is not reset before a receive, so once any error is set, every later chunk also closes
// and reports.
bool ok = errorCode == 0;
				if (!ok) {
					try {
						receiveTarget.zq();
					} catch (System.IO.IOException) {
						K(305, "Filed to close receiving file stream.");
					}

					receiveTarget = null;

					Y(0, errorCode, errorMessage);

					this.F();
				}
			}
		}
	}

	public override void K(int code, string message) {
 // 10053 is logged as information and not forwarded to the owner as an error.
 bool notAborted = !(code == 10053);
if (!notAborted) {
	LogInfo(message);
} else {
bool noOwner = this.owner == null;
    if (!noOwner) {
        this.owner.l(this, code, message);
    }
}
	}

	/// <summary>
	/// Callback. Called when the send buffer become idle. 
	/// Call back to notify the owner.
	/// </summary>
	/// <param name="code">
	/// index of response in response table
	/// </param>
	public override void Gq(int code) {
base.Gq(code);

bool noOwner = this.owner == null;
if (!noOwner) {
	this.owner.n(this, code);
}
	}

	/// <summary>
	/// Callback. Call back to notify the owner.
	/// </summary>
	/// <param name="message">
	/// message to be sent.
	/// </param>
	public override void M(string message) {
bool noOwner = this.owner == null;

if (!noOwner) {
	this.owner.s(this, message);
}
}
    /// <summary>
    /// Callback. Forwards a log message to the owner.
    /// </summary>
    /// <param name="level">
    /// 
    /// </param>
    /// <param name="message">
    /// 
    /// </param>
    /// <param name="category">
    /// 
    /// </param>
	public override void LM(int level, string message, string category) {
bool noOwner = this.owner == null;

if (!noOwner) {
	this.owner.F(this, level, message, category);
}
}
    /// <summary>
    /// Notifies the owner that a transfer starts.
    /// </summary>
    /// <param name="direction">
    /// 
    /// </param>
	public void R (int direction) {

bool noOwner = this.owner == null;

if (!noOwner) {
	this.owner.Q(direction);
}
}
    /// <summary>
    /// Notifies the owner of the transfer progress.
    /// </summary>
    /// <param name="direction">
    /// 
    /// </param>
    /// <param name="total">
    /// 
    /// </param>
    /// <param name="data">
    /// 
    /// </param>
	public void m (int direction, long total, byte[] data) {

bool noOwner = this.owner == null;

if (!noOwner) {
	this.owner.B(direction, total, data);
}
}
    /// <summary>
    /// Notifies the owner that a transfer is completed.
    /// </summary>
    /// <param name="direction">
    /// 
    /// </param>
    /// <param name="code">
    /// 
    /// </param>
    /// <param name="message">
    /// 
    /// </param>
	public void Y (int direction, int code, string message) {

bool noOwner = this.owner == null;

if (!noOwner) {
	this.owner.v(direction, code, message);
}
}
    /// <summary>
    /// Called by DI to send log message to Session.
    /// </summary>
    /// <param name="message">
    /// 
    /// </param>
	private void LogInfo (string message) {
  LM(1, message, "Info");
	}
    /// <summary>
    /// Called by DI to send log message to Session.
    /// </summary>
    /// <param name="message">
    /// 
    /// </param>
	private void LogVerbose (string message) {
  LM(2, message, "Verb");
	}
    /// <summary>
    /// Called by DI to send log message to Session.
    /// </summary>
    /// <param name="message">
    /// 
    /// </param>
	private void LogDebug (string message) {
  LM(3, message, "Debug");
	}

		/// <summary>
		/// Starts receiving data.
		/// </summary>
		private void StartReceiving()
		{
LogVerbose("DI starting to receive data.");

bool noCompressor = compressor == null;
if (!noCompressor) {
	this.LogDebug("DI ModeZ enabled for receiving file. ModeZLevel = " + v());
}

	R(0);
	yO(true);
		}

		/// <summary>
		/// Thread body. 
		/// 	Behaviour of sending file and receiving file are quite different.
		/// </summary>
        private void Run()
		{

// The whole worker body holds dxd; yf() must release it while waiting, or the callbacks that lock
// dxd would block.
lock (dxd) {


this.LogDebug("DI starting connection...");

// A positive resume offset only seeds the progress counter; this class does not seek the source to
// it.
bool noResume = resumeOffset <= 0;
		if (!noResume) {
			transferred = resumeOffset;
		}

		while (true) {
			switch (state) {
			// This break leaves only the switch; the running check below is what ends the loop.
			case 8 : // DISCONNECTED
				break;

			case 5 :
				bool noData = pendingData == null;
				if (!noData) {
					try 
					{
						LogVerbose("DI starting to send data. data is " + pendingData.Length + " bytes");
      this.LogDebug("DI send data:\r\n" + IWz.Jl(pendingData));
						bool plainData = compressor == null;
						if (!plainData) {
							this.LogDebug("DI ModeZ enabled for sending data. ModeZLevel = " + v());
							byte[] objData = compressor.x(pendingData, 0, pendingData.Length);

							T(objData, 0, objData.Length, 3);
						} else {
							T(pendingData, 0, pendingData.Length, 3);
						}
						this.LogDebug("DI finished sending data.");
					}
					catch (System.Exception ex)
					{
						errorCode = 204;
						errorMessage = "Error on sending data: " + WIk.C(ex);

						K(errorCode, errorMessage);
					}
					finally
					{
						pendingData = null;
					 
						this.F();
					}
				} else {
					bool noSource = sendSource == null;
					if (!noSource) {
						errorCode = 0;
						errorMessage = "";

						try 
						{
        // pT() == 0 falls back to a 64 KiB buffer.
        System.Byte[] buffer = new byte[pT() == 0 ? 65536 : pT()];
							int read = 0;

							R(1);

							LogVerbose("DI starting to send file.");
							bool plainFile = compressor == null;
							if (!plainFile) {
this.LogDebug("DI ModeZ enabled for sending file. ModeZLevel = " + v());
							}
							// sendSource is re-checked each pass because F() can null it from
							// another thread.
							while (sendSource != null && (read = sendSource.Lz(buffer, 0, buffer.Length)) > 0) {
								
bool connected = Vc();
								if (!connected) {
									errorCode = 204;
									errorMessage = "Connection closed before the file was sent.";
									break;
								}

								bool plainChunk = compressor == null;
								if (!plainChunk) {
	    // The compressed output is kept apart from buffer, so the next read always uses the
	    // full buffer size.
	    System.Byte[] packed = compressor.x(buffer, 0, read);

									T(packed, 0, packed.Length, 3);
								} else {
									T(buffer, 0, read, 3);
								}
    // Progress counts uncompressed bytes read from the file, not bytes put on the wire.
    transferred += read;
    m(1, transferred, Ozk.I);
							}
						}
						catch (WIk ex)
						{
							// A WIk keeps an error code that was set earlier and only records its
							// own when none exists.
							bool hasError = !(errorCode == 0);
							if (!hasError) {
								errorCode = ex.E();
								errorMessage = ex.v();
							}
						}
						catch (System.IO.IOException ex)
						{
							errorCode = 303;
							errorMessage = "Could not read LocalFile: " + WIk.C(ex);
						}
						catch (System.Exception ex)
						{
							errorCode = 204;
							errorMessage = "Could not read LocalFile: " + WIk.C(ex);
						}
						finally
						{
							bool ok = errorCode == 0;
							if (!ok) {
								K(errorCode, errorMessage);
							}
							LogVerbose("DI finished sending file." + (errorCode == 0 ? "" : "Error: " + errorMessage));

							try
							{
								bool sourceClosed = sendSource == null;
								if (!sourceClosed) {
									sendSource.zq();
								}
							}
							catch (System.IO.IOException)
							{
								K(305, "Failed to close sending file stream.");
							}
							sendSource = null;
						
							Y(1, errorCode, errorMessage);
						
							this.F();
						}
					} else {
						// With neither data nor a file set, the worker waits instead of looping
						// tightly.
						yf();
					}
				}
				break;


			case 7 :
				// While receiving, the worker only waits, because data arrives through je
				// callbacks.
				while (state == 7) {
					yf();
				}
				break;

			default :
				yf();
				break;
			}

		// The worker also stops when the owner is gone or the owner's Vc() reports false. That
		// case is recorded as error 211 unless the DI was already disconnected.
		bool running = state != 8 && this.owner != null && this.owner.Vc();
		if (!running) {
			bool disconnected = state == 8;
			if (!disconnected) {
				errorCode = 211;
				errorMessage = "PI disconnected";
			}
			break;
		}
		}

		LogVerbose("DI exit.");

		this.F();

		worker = null;
		// Resetting to idle (0) and clearing the resume offset let the instance be started again
		// with F(bool).
		state = 0;
		resumeOffset = 0;

} // locked
		}

}

}
