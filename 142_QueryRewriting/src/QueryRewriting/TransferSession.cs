using System;
using System.Threading;
using System.IO;
using System.Net.Sockets;


namespace QueryRewriting
{
	/// <summary>
	/// Data Indicator.
	/// </summary>
	internal sealed class TransferSession : TransferConnection
	{
		/// <summary>
		/// The parent (PI).
		/// </summary>
		private ITransferListener listener = null;
		/// <summary>
		/// Data to be sent.
		/// </summary>
		private byte[] sendData = null;
		/// <summary>
		/// File to be sent.
		/// </summary>
		private OutputStream sendStream = null;
		/// <summary>
		/// File to receive data.
		/// </summary>
		private OutputStream receiveStream = null;
		/// <summary>
		/// <b>True</b> to listen for the data link, <b>false</b> to connect to it.
		/// </summary>
		private bool listenMode = true;
		/// <summary>
		/// <b>True</b> to use ModeZ, <b>false</b> otherwise.
		/// </summary>
		private bool modeZ = false;
		/// <summary>
		/// ModeZ level used for link.
		/// </summary>
		private int modeZLevel = 7;
		/// <summary>
		/// The ModeZ wrapper.
		/// </summary>
		private ModeZCompressor compressor = null;
		/// <summary>
		/// Data processing thread.
		/// </summary>
		private Thread worker = null;
		/// <summary>
		/// Process step.
		/// 
		///     case 0: idle;
		///     case 1: started;
		///     case 2: setting up data connection;
		///     case 3: connected, nothing requested yet;
		///     case 4: waiting for the connection to send data;
		///     case 5: connected to send data;
		///     case 6: waiting for the connection to receive data;
		///     case 7: connected to receive data; or
		///     case 8: connection canceled.
		/// </summary>
		private int step = 0;
		/// <summary>
		/// Total data sent/received.
		/// </summary>
		private long transferred = 0;
		/// <summary>
		/// The start offset (in bytes) for both sending and receiving.
		/// </summary>
		private long resumeOffset = 0;
		/// <summary>
		/// DI exit status.
		/// </summary>
		private int exitStatus = 0;
		/// <summary>
		/// DI exit status description.
		/// </summary>
		private string exitDescription = "";
		/// <summary>
		/// Initializes a new instance of the TransferSession class.
		/// </summary>
		/// <param name="listener">The PI itself or it's sub-class object.</param>
		/// <param name="signal">Specify the object on which the current thread
		/// waits or suspends for signaling DI event listener to notify.</param>
		public TransferSession(ITransferListener listener, object signal)
			: base(signal)
		{
			this.listener = listener;
			this.Qp(false);
			this.pQ(StringUtil.E);
			this.pv(65536);
			this.b(100, 1);
			this.ela.Efu(true);
		}
		/// <summary>
		/// Sets whether to use ModeZ.
		/// </summary>
		/// <param name="enabled">ModeZ mode.</param>
		public void SetModeZ(bool enabled)
		{
			this.modeZ = enabled;
			if (enabled == true)
			{
				this.compressor = new ModeZCompressor();
				// Maps the 0-9 level onto 0-6 and truncates, so the default 7 gives 4 and level 9
				// gives 6.
				this.compressor.R((int)((double)this.modeZLevel / 9.0 * 6.0));
				this.Qp(false);
				this.pQ(StringUtil.E);
			}
			else
			{
				if (this.compressor != null)
				{
					// The compressor is released and dropped so a later SetModeZ(true) starts with
					// a new one.
					this.compressor.P();
					this.compressor = null;
				}
			}
		}
		/// <summary>
		/// Gets the ModeZ level.
		/// </summary>
		/// <returns>0-9.</returns>
		public int GetModeZLevel()
		{
			int result = this.modeZLevel;
			return result;
		}
		/// <summary>
		/// Sets the ModeZ level.
		/// </summary>
		/// <param name="level">0-9.</param>
		public void SetModeZLevel(int level)
		{
			this.modeZLevel = level;
			if (this.compressor != null)
			{
				// Takes effect only while a compressor exists; otherwise the level is stored and
				// applied when ModeZ is next enabled.
				this.compressor.R((int)((double)this.modeZLevel / 9.0 * 6.0));
			}
		}
		/// <summary>
		/// Gets the offset of remote socket to resume file transfer.
		/// </summary>
		/// <returns>The first byte to be processed.</returns>
		public long GetResumeOffset()
		{
			long result = this.resumeOffset;
			return result;
		}
		/// <summary>
		/// Sets the offset of remote socket to resume file transfer.
		/// </summary>
		/// <param name="offset">The first byte to be processed.</param>
		public void SetResumeOffset(long offset)
		{
			this.resumeOffset = offset;
		}
		/// <summary>
		/// Connects data tunnel, begins to do the data transfer.
		/// </summary>
		/// <param name="listen">True to listen for the data link, false to connect to it.</param>
		public void Start(bool listen)
		{
			// The step must be 1 before the worker starts, because Run loops until the step
			// becomes 8.
			this.listenMode = listen;
			this.step = 1;
			try
			{
				this.worker = new Thread(new ThreadStart(this.Run));
				this.worker.IsBackground = false;
				if (this.listenMode == true)
				{
					this.lp(false);
					this.Jk(true);
				}
				else
				{
					this.lp(false);
					this.g(true, false);
				}
				// The worker starts only after listening or connecting has begun; if that throws,
				// the worker is cleared and the exception is rethrown.
				this.worker.Start();
			}
			catch (InteropException error)
			{
				this.worker = null;
				throw error;
			}
		}
		/// <summary>
		/// Assigns the data to be sent.
		/// </summary>
		/// <param name="data">Binary data.</param>
		public override void Send(byte[] data)
		{
			this.sendData = data;
			// When the tunnel is already connected (step 3) the send is ready at once (5);
			// otherwise it waits (4) and OnConnectResult moves it to 5.
			this.step = ((this.step != 3) ? 4 : 5);
		}
		/// <summary>
		/// Requests receiving data; starts at once if the data tunnel is already connected.
		/// </summary>
		public void Proceed()
		{
			// Like Send: connected goes straight to receiving (7); otherwise it waits (6) for
			// OnConnectResult.
			this.step = ((this.step != 3) ? 6 : 7);
			if (this.step == 7)
			{
				this.BeginReceive();
			}
		}
		/// <summary>
		/// Destroys this object properly.
		/// </summary>
        public void Destroy()
        {
            // The null listener acts as a marker, so only the first call tears down; later calls,
            // such as from Run's exit path, do nothing.
            if(this.listener != null)
			{
				this.LogDebug("Destroying the DI immediately. Closing input and output stream.");
				if (this.T() == true)
				{
					this.Jk(false);
					this.LogDebug("Destroying the DI immediately. Stop listening for DI.");
				}
				// The listener is cleared before the streams close, so later notifications are not
				// delivered to it.
				this.listener = null;
				this.step = 8;
				this.lW(false);
				if (this.sendStream != null)
				{
					// Close errors are ignored here; the stream reference is cleared either way so
					// it is never closed twice.
					try
					{
						this.sendStream.Close();
					}
					catch (Exception)
					{
					}
					finally
					{
						this.sendStream = null;
					}
				}
				if (this.receiveStream != null)
				{
					try
					{
						this.receiveStream.Close();
					}
					catch (Exception)
					{
					}
					finally
					{
						this.receiveStream = null;
					}
				}
			}
		}
		/// <summary>
		/// Asks whether the DI is idle.
		/// </summary>
		public bool IsIdle()
		{
			bool result = this.step == 0;
			return result;
		}
		/// <summary>
		/// Asks whether the data tunnel is being set up or is connected.
		/// </summary>
		public bool IsTransferring()
		{
			bool result = this.step == 3 || this.step == 2;
			return result;
		}
		/// <summary>
		/// Asks whether the DI is connected to send data.
		/// </summary>
		public bool IsSending()
		{
			bool result = this.step == 5;
			return result;
		}
		/// <summary>
		/// Assigns the object to send a file.
		/// </summary>
		/// <param name="stream">A file stream. The DI closes it when done.</param>
		public void SetSendStream(OutputStream stream)
		{
			this.sendStream = stream;
		}
		/// <summary>
		/// Assigns the object to receive a file.
		/// </summary>
		/// <param name="stream">A file stream. The DI closes it when done.</param>
		public void SetReceiveStream(OutputStream stream)
		{
			this.receiveStream = stream;
		}
		/// <summary>
		/// Handles a transfer error notification; wakes waiting threads when no error is given.
		/// </summary>
		/// <param name="error">The error, or null.</param>
		public override void OnTransferError(InteropException error)
		{
			base.OnTransferError(error);
			if (error == null)
			{
				object lockObject = default(object);
				bool lockTaken = false;
				try
				{
					// Pulses under the lock on the shared signal object, which wakes threads
					// waiting on it, including Run.
					Monitor.Enter(lockObject = this.c, ref lockTaken);
					ArrayHelper.L(this.c);
					ArrayHelper.L(this.c, 1);
				}
				finally
				{
					if (lockTaken == true)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
		}
		/// <summary>
		/// Passes close reason to the PI.
		/// </summary>
		/// <param name="error">Error close reason.</param>
		public override void OnException(Exception error)
		{
			if (error != null && this.listener != null)
			{
				this.listener.lu(error);
			}
		}
		protected internal override bool IsDisconnected()
		{
			bool result = this.Ys() == false;
			return result;
		}
		/// <summary>
		/// Registers a socket as the data tunnel.
		/// </summary>
		protected internal override bool RegisterSocket(Socket socket)
		{
			this.LogDebug("Begin registerSocket");
			string address = ArrayHelper.y(socket);
			// When the peer address equals Oe but not Yt and g is true, Yt is recorded instead of
			// the socket's own address.
			if (address.Equals(this.listener.Oe()) == true && address.Equals(this.listener.Yt()) == false && this.listener.g() == true)
			{
				this.lk(this.listener.Yt());
			}
			else
			{
				this.lk(address);
			}
			this.ML(ArrayHelper.S(socket));
			this.g(false);
			this.MT(socket);
			this.g(true, false);
			this.LogDebug("End registerSocket");
			bool result = true;
			return result;
		}
		/// <summary>
		/// Marks the data connection as being set up.
		/// </summary>
		protected internal override void OnHandshake(object data)
		{
			if (this.step != 4 && this.step != 6)
			{
				this.step = 2;
			}
		}
		/// <summary>
		/// Gets the notification that a DI was connected.
		/// </summary>
		/// <param name="code">0 indicate successfully connected.</param>
		/// <param name="description">Description.</param>
		public override void OnConnectResult(int code, string description)
		{
			if (code == 0)
			{
				// Turns a pending request into its connected form: 6 becomes 7, 4 becomes 5, and
				// no request gives 3.
				if (this.step == 6)
				{
					this.step = 7;
				}
				else
				{
					if (this.step == 4)
					{
						this.step = 5;
					}
					else
					{
						this.step = 3;
					}
				}
				this.LogVerbose("DI connected.");
				if (this.step == 7)
				{
					this.BeginReceive();
				}
				object lockObject = default(object);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = this.c, ref lockTaken);
					ArrayHelper.L(this.c);
				}
				finally
				{
					if (lockTaken == true)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			else
			{
				// A failed connect sets step 8, which ends Run's loop.
				this.LogVerbose("DI failed to connect. " + description);
				this.step = 8;
			}
		}
		/// <summary>
		/// Gets the notification that the data tunnel was disconnected.
		/// </summary>
		/// <param name="code">0 indicate no error on socket.</param>
		/// <param name="description">Description.</param>
		public override void OnDisconnected(int code, string description)
		{
			// Done first so that later calls find no compressor.
			if (this.compressor != null)
			{
				this.compressor.P();
				this.compressor = null;
			}
			// Only a receive in progress reports completion here; a finished send reports from
			// Run.
			if (this.step == 7)
			{
				try
				{
					if (this.receiveStream != null)
					{
						this.receiveStream.Close();
					}
				}
				catch (IOException)
				{
					this.OnError(305, "Filed to close receiving file stream.");
				}
				this.receiveStream = null;
				this.NotifyCompleted(0, this.exitStatus, this.exitDescription);
			}
			this.step = 8;
			this.LogVerbose("DI disconnected.");
			// Destroy runs before the pulse, so a woken Run sees step 8 and a cleared listener and
			// leaves its loop.
			this.Destroy();
			object lockObject = default(object);
			bool lockTaken = false;
			try
			{
				Monitor.Enter(lockObject = this.c, ref lockTaken);
				ArrayHelper.L(this.c);
			}
			finally
			{
				if (lockTaken == true)
				{
					Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// Gets the notification that data has been read from DI link.
		/// </summary>
		/// <param name="data">A buffer stored the data.</param>
		/// <param name="flag">Not used.</param>
		public override void OnDataReceived(byte[] data, bool flag)
		{
			if (this.step == 7)
			{
				if (this.compressor != null)
				{
					// Incoming chunks are decompressed first, so transferred counts the bytes
					// after decompression, which are the ones written to the file.
					data = this.compressor.L(data, 0, data.Length);
				}
				this.transferred += (long)data.Length;
				try
				{
					this.receiveStream.Write(data, 0, data.Length);
					this.NotifyChunk(0, this.transferred, data);
				}
				catch (IOException error)
				{
					string message = "Can't write to LocalFile: " + InteropException.GetFullMessage(error);
					this.exitStatus = 206;
					this.exitDescription = "Error on receiving data: " + message;
					this.OnError(this.exitStatus, this.exitDescription);
				}
				finally
				{
					// exitStatus is non-zero after a write failure or a failure recorded earlier;
					// in either case the file is closed, completion is reported once, and the
					// session is torn down.
					if (this.exitStatus != 0)
					{
						try
						{
							this.receiveStream.Close();
						}
						catch (IOException)
						{
							this.OnError(305, "Filed to close receiving file stream.");
						}
						this.receiveStream = null;
						this.NotifyCompleted(0, this.exitStatus, this.exitDescription);
						this.Destroy();
					}
				}
			}
		}
		/// <summary>
		/// Notification for any exception.
		/// </summary>
		/// <param name="code">Error code.</param>
		/// <param name="description">Description.</param>
		public override void OnError(int code, string description)
		{
			// 10053 is logged only, not reported to the listener as an error.
			if (code == 10053)
			{
				this.LogInfo(description);
			}
			else
			{
				if (this.listener != null)
				{
					this.listener.i(this, code, description);
				}
			}
		}
		/// <summary>
		/// Gets the percentage of data connection process.
		/// </summary>
		/// <param name="percent">From 0 to 100.</param>
		public override void OnProgress(int percent)
		{
			base.OnProgress(percent);
			if (this.listener != null)
			{
				this.listener.m(this, percent);
			}
		}
		/// <summary>
		/// Gets a debug/error message.
		/// </summary>
		/// <param name="message">Debug/error message.</param>
		public override void OnMessage(string message)
		{
			if (this.listener != null)
			{
				this.listener.h(this, message);
			}
		}
		/// <summary>
		/// Passes a log message to the PI.
		/// </summary>
		public override void OnLog(int level, string message, string category)
		{
			if (this.listener != null)
			{
				this.listener.y(this, level, message, category);
			}
		}
		/// <summary>
		/// Notifies that an operation has started.
		/// </summary>
		/// <param name="operation">0 for receiving, 1 for sending.</param>
		public void NotifyStatus(int operation)
		{
			if (this.listener != null)
			{
				this.listener.CS(operation);
			}
		}
		/// <summary>
		/// Notifies the transfer progress.
		/// </summary>
		/// <param name="operation">0 for receiving, 1 for sending.</param>
		/// <param name="total">Total data sent/received.</param>
		/// <param name="data">Received data.</param>
		public void NotifyChunk(int operation, long total, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.e(operation, total, data);
			}
		}
		/// <summary>
		/// Notifies that the send/receive file was done.
		/// </summary>
		/// <param name="operation">Operation.</param>
		/// <param name="status">Exit status. 0 if no error.</param>
		/// <param name="description">Exit description. Empty if no error.</param>
		public void NotifyCompleted(int operation, int status, string description)
		{
			if (this.listener != null)
			{
				this.listener.b(operation, status, description);
			}
		}
		/// <summary>
		/// Logs an info message.
		/// </summary>
		/// <param name="message">Message.</param>
		private void LogInfo(string message)
		{
			this.OnLog(1, message, "Info");
		}
		/// <summary>
		/// Logs a verbose message.
		/// </summary>
		/// <param name="message">Message.</param>
		private void LogVerbose(string message)
		{
			this.OnLog(2, message, "Verb");
		}
		/// <summary>
		/// Logs a debug message.
		/// </summary>
		/// <param name="message">Message.</param>
		private void LogDebug(string message)
		{
			this.OnLog(3, message, "Debug");
		}
		/// <summary>
		/// Starts to receive data.
		/// </summary>
		private void BeginReceive()
		{
			this.LogVerbose("DI starting to receive data.");
			if (this.compressor != null)
			{
				this.LogDebug("DI ModeZ enabled for receiving file. ModeZLevel = " + this.GetModeZLevel());
			}
			this.NotifyStatus(0);
			this.lp(true);
		}
		/// <summary>
		/// The core process.
		/// </summary>
		private void Run()
		{
			object lockObject = default(object);
			bool lockTaken = false;
			try
			{
				Monitor.Enter(lockObject = this.c, ref lockTaken);
				this.LogDebug("DI starting connection...");
				// On a resume the count starts at the offset, so progress shows the total file
				// position and not only this session's bytes.
				if (this.resumeOffset > 0)
				{
					this.transferred = this.resumeOffset;
				}
				// The signal lock is held for the whole loop; HI is assumed to wait on it and
				// release it so that callbacks can pulse.
				do
				{
					if(this.step == 5)
					{
						if(this.sendData != null)
						{
							byte[] compressed = null;
							try
							{
								this.LogVerbose("DI starting to send data. data is " + this.sendData.Length + " bytes");
								this.LogDebug("DI send data:\r\n" + StringHelper2.ih(this.sendData));
								if (this.compressor == null)
								{
									this.L(this.sendData, 0, this.sendData.Length, 3);
								}
								else
								{
									this.LogDebug("DI ModeZ enabled for sending data. ModeZLevel = " + this.GetModeZLevel());
									compressed = this.compressor.i(this.sendData, 0, this.sendData.Length);
									this.L(compressed, 0, compressed.Length, 3);
								}
								this.LogDebug("DI finished sending data.");
							}
							catch (Exception error)
							{
								this.exitStatus = 204;
								this.exitDescription = "Error on sending data: " + InteropException.GetFullMessage(error);
								this.OnError(this.exitStatus, this.exitDescription);
							}
							finally
							{
								// Buffered data is sent once; the session is destroyed whether or
								// not the send succeeded.
								this.sendData = null;
								this.Destroy();
							}
						}
						else
						{
							if (this.sendStream != null)
							{
								this.exitStatus = 0;
								this.exitDescription = "";
								try
								{
									// The chunk size is UO() when set and 65536 when UO() is 0.
									byte[] buffer = (this.UO() == 0 ? new byte[65536] : new byte[this.UO()]);
									int read = 0;
									this.NotifyStatus(1);
									this.LogVerbose("DI starting to send file.");
									if (this.compressor != null)
									{
										this.LogDebug("DI ModeZ enabled for sending file. ModeZLevel = " + this.GetModeZLevel());
									}
									while (this.sendStream != null && (read = this.sendStream.oE(buffer, 0, buffer.Length)) > 0)
									{
										// Stops early with an error status when the link is down.
										if (this.Ys() == false)
										{
											this.exitStatus = 204;
											this.exitDescription = "Connection closed before the file was sent.";
											break;
										}
										if (this.compressor == null)
										{
											this.L(buffer, 0, read, 3);
										}
										else
										{
											byte[] compressed = this.compressor.i(buffer, 0, read);
											this.L(compressed, 0, compressed.Length, 3);
										}
										// Counts bytes read from the file, not compressed bytes
										// sent, so progress follows the source file.
										this.transferred += (long)read;
										this.NotifyChunk(1, this.transferred, StringUtil.E);
									}
								}
								catch (InteropException error)
								{
									// Only the first error is kept; a later InteropException does
									// not overwrite a status already set.
									if (this.exitStatus == 0)
									{
										this.exitStatus = error.ErrorCode();
										this.exitDescription = error.GetMessageText();
									}
								}
								catch (IOException error)
								{
									this.exitStatus = 303;
									this.exitDescription = "Could not read LocalFile: " + InteropException.GetFullMessage(error);
								}
								catch (Exception error)
								{
									this.exitStatus = 204;
									this.exitDescription = "Could not read LocalFile: " + InteropException.GetFullMessage(error);
								}
								finally
								{
									if (this.exitStatus != 0)
									{
										this.OnError(this.exitStatus, this.exitDescription);
									}
									this.LogVerbose("DI finished sending file." + ((this.exitStatus == 0) ? "" : "Error: " + this.exitDescription));
									try
									{
										if (this.sendStream != null)
										{
											this.sendStream.Close();
										}
									}
									catch (IOException)
									{
										this.OnError(305, "Failed to close sending file stream.");
									}								
									this.sendStream = null;
									// Completion is always reported, with status 0 on success, and
									// then the session is destroyed.
									this.NotifyCompleted(1, this.exitStatus, this.exitDescription);
									this.Destroy();
								}
							}
							else
							{
								this.HI();
							}
						}
					}
					else if (this.step == 7)
					{
						// While receiving, all work happens in OnDataReceived on other threads;
						// this thread only waits until the step changes.
						while (this.step == 7)
						{
							this.HI();
						}
					}
					else if (this.step != 8)
					{
						this.HI();
					}
				}
				while (this.step != 8 && this.listener != null && this.listener.Ys() == true);
				// Leaving the loop without step 8 means the listener was cleared or reports Ys as
				// false, which is recorded as 211.
				if (this.step != 8)
				{
					this.exitStatus = 211;
					this.exitDescription = "PI disconnected";
				}
				this.LogVerbose("DI exit.");
				this.Destroy();
				this.worker = null;
				// Resets to idle and clears the resume offset so the next Start begins at 0 unless
				// SetResumeOffset is called again.
				this.step = 0;
				this.resumeOffset = 0L;
			}
			finally
			{
				if (lockTaken == true)
				{
					Monitor.Exit(lockObject);
				}
			}
		}
	}
}
