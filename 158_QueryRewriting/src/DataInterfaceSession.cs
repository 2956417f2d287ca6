using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace QueryRewriting
{
	/// <summary>
	/// The class DataInterfaceSession provides the methods for a data connection, which sends
	/// data or files to PI and receives data from PI.
	/// </summary>
	internal sealed class DataInterfaceSession : ConnectionBase2
	{
		/// <summary>
		/// The listener which holds this data session object.
		/// </summary>
		private SessionListener listener = null;

		/// <summary>
		/// The data to be sent.
		/// </summary>
		private byte[] pendingData = null;

		/// <summary>
		/// The stream to be sent.
		/// </summary>
		private CipherStream sendStream = null;

		/// <summary>
		/// The stream to receive data.
		/// </summary>
		private CipherStream receiveStream = null;

		/// <summary>
		/// If the data connection listens for the incoming connection.
		/// </summary>
		private bool listenForConnection = true;

		/// <summary>
		/// If compression (Mode Z) is turned on or off.
		/// </summary>
		private bool compressionEnabled = false;

		/// <summary>
		/// Holds the mode Z level in ModeZ mode. The value is 7 by default.
		/// </summary>
		private int compressionLevel = 7;

		/// <summary>
		/// The compressor used in ModeZ mode.
		/// </summary>
		private Compressor compressor = null;

		/// <summary>
		/// The thread of the DI, for connecting to PI and sending data/file.
		/// </summary>
		private Thread thread = null;

		/// <summary>
		/// The status of the DI.
		/// </summary>
		private int state = 0;

		/// <summary>
		/// The number of bytes transferred so far, counted from the resume offset.
		/// </summary>
		private long transferredBytes = 0;

		/// <summary>
		/// The current request start position, means that the DI uploads or
		/// downloads file from the specified position.
		/// </summary>
		private long resumeOffset = 0;

		/// <summary>
		/// The final status of the file transfer.
		/// </summary>
		private int errorCode = 0;

		/// <summary>
		/// The final error description of the file transfer.
		/// </summary>
		private String errorMessage = "";

		/// <summary>
		/// Constructs a DataInterfaceSession object.
		/// </summary>
		/// <param name="dcc">The listener which holds this data session object.</param>
		/// <param name="lock">The monitor of the listener.</param>
		public DataInterfaceSession(SessionListener dcc, Object @lock)
			: base(@lock)
		{
			listener = dcc;
			SetRFC959(false);
			SetProtectionBuffer(EmptyArrays.EmptyBytes);
			SetBlockSize(65536);
			SetTimeout(100, 1);
			dataBuffer.SetReuse(true);
		}

		/// <summary>
		/// Turns compression (Mode Z) on or off.
		/// </summary>
		/// <param name="enabled">If compression is turned on.</param>
		public void SetCompression(bool enabled)
		{
			compressionEnabled = enabled;
			if(enabled)
			{
				compressor = new Compressor();
				// The level on a 0 to 9 scale is mapped to 0 to 6 and truncated; the default 7
				// gives 7/9*6 = 4.67, so 4.
				compressor.Init((int)(compressionLevel/9.0*6.0));
				// Compression requires these protection settings to be reset so compressed data is
				// not further wrapped.
				SetRFC959(false);
				SetProtectionBuffer(EmptyArrays.EmptyBytes);
			}
			else
			{
				if(compressor != null)
				{
					compressor.Release();
					compressor = null;
				}
			}
		}

		/// <summary>
		/// Gets the Mode Z level.
		/// </summary>
		/// <returns>the Mode Z level.</returns>
		public int GetCompressionLevel()
		{
			int zl = compressionLevel;
			return zl;
		}

		/// <summary>
		/// Sets the Mode Z level.
		/// </summary>
		/// <param name="zl">the Mode Z level to set.</param>
		public void SetCompressionLevel(int zl)
		{
			compressionLevel = zl;
			if(compressor != null)
			{
				// Re-initialising only when a compressor exists means a level set before
				// SetCompression is applied later, when the compressor is created.
				compressor.Init((int)(compressionLevel/9.0*6.0));
			}
		}

		/// <summary>
		/// Gets the cursor (index) of the position where the uploaded/downloaded file will
		/// resume file transfer from.
		/// A zero value means that files transfer start at the very beginning (index 0) of the file,
		/// which is the default (new) mode.
		/// Other positive numbers mean that the specified number of bytes (positive) of the file have
		/// been downloaded or uploaded already.
		/// </summary>
		/// <returns> the position where file transfer at.</returns>
		public long GetResumeOffset()
		{
			long pos = resumeOffset;
			return pos;
		}

		/// <summary>
		/// Sets the cursor (index) of the position where the uploaded/downloaded file will
		/// resume file transfer from.
		/// A zero value means that files transfer start at the very beginning (index 0) of the file,
		/// which is the default (new) mode.
		/// Other positive numbers mean that the specified number of bytes (positive) of the file have
		/// been downloaded or uploaded already.
		/// After the transfer thread exits, the value is reset to zero.
		/// </summary>
		/// <param name="pos">the position where file transfer at.</param>
		public void SetResumeOffset(long pos)
		{
			resumeOffset = pos;
		}

		/// <summary>
		/// Starts the thread of the data connection to PI.
		/// This method must only be invoked once.
		/// </summary>
		/// <param name="listen">If the data connection listens for the incoming connection.</param>
		public void StartThread(bool listen)
		{
			listenForConnection = listen;
			// State 1 means waiting for the connection; the other values used are 0 idle, 2 ready,
			// 3 connected, 4/5 data pending before/after connecting, 6/7 receive requested
			// before/after connecting, and 8 closing.
			state = 1; // waiting connecting to PI
			// start the thread of asynchronous data connection
			try
			{
				thread = new Thread(new ThreadStart(Run));
				// A foreground thread keeps the process alive until the transfer loop exits.
				thread.IsBackground = false;
				if(listenForConnection)
				{
					SetDataTransferActive(false);
					SetListening(true);
				}
				else
				{
					SetDataTransferActive(false);
					SetPassiveMode(true, false);
				}
				// The mode must be configured before the thread starts, since Run reads the state
				// immediately.
				thread.Start();
			}
			catch(As4Exception e)
			{
				// The thread field is cleared on failure so IsIdle-style checks do not see a
				// thread that never ran.
				thread = null;
				throw e;
			}
		} // open

		/// <summary>
		/// Sets the data to be sent.
		/// </summary>
		/// <param name="data">The data to be sent.</param>
		public override void SetPendingData(byte[] data)
		{
			pendingData = data;
			// If already connected (3) the data is ready to send at once (5); otherwise it waits
			// for the connection (4).
			state = (state != 3)? 4: 5;
		}

		/// <summary>
		/// Informs the thread to start receiving data.
		/// This method must only be invoked once.
		/// </summary>
		public void BeginReceive()
		{
			// Receiving starts here only when already connected; otherwise OnConnectResult moves 6
			// to 7 and starts it.
			state = (state != 3)? 6: 7;
			if(state == 7)
			{
				this.StartReceiving();
			}
		}

		/// <summary>
		/// Destroys the connection and release all resource occupied by this DataInterfaceSession object.
		/// </summary>
		public void Destroy()
		{
			if(listener != null)
			{
				Log("Destroying the DI immediately. Closing input and output stream.");

				if(IsListening())
				{
					SetListening(false);
					Log("Destroying the DI immediately. Stop listening for DI.");
				}

				// Clearing the listener first makes a repeated Destroy a no-op and stops further
				// events being posted.
				listener = null;
				state = 8; // mark dc to close.
				SetStatus(false);

				if(sendStream != null)
				{
					try
					{
						// Close failures are ignored so that both streams are always released.
						sendStream.Close();
					}
					catch(Exception)
					{
					}
					finally
					{
						sendStream = null;
					}
				}
				if(receiveStream != null)
				{
					try
					{
						receiveStream.Close();
					}
					catch(Exception)
					{
					}
					finally
					{
						receiveStream = null;
					}
				}
			}
		} // destroy

		/// <summary>
		/// Returns if the DI is idle.
		/// </summary>
		/// <returns>true if the DI is idle; false otherwise.</returns>
		public bool IsIdle()
		{
			bool b = (state == 0);
			return b;
		}

		/// <summary>
		/// Returns if the DI is connected.
		/// </summary>
		/// <returns>true if the DI is connected; false otherwise.</returns>
		public bool IsTransmitting()
		{
			bool b = (state == 3 || state == 2);
			return b;
		}

		/// <summary>
		/// Returns if the DI has prepared data and waiting to send.
		/// </summary>
		/// <returns>true if the DI has prepared data and waiting to send; false otherwise.</returns>
		public bool IsSendingData()
		{
			bool b = (state == 5);
			return b;
		}

		/// <summary>
		/// Sets the stream to send data from.
		/// </summary>
		/// <param name="in">The stream to send data to PI.</param>
		public void SetSendStream(CipherStream @in)
		{
			sendStream = @in;
		}

		/// <summary>
		/// Sets the stream to receive data from PI.
		/// </summary>
		/// <param name="out_Renamed">The stream to receive data from PI.</param>
		public void SetReceiveStream(CipherStream out_Renamed)
		{
			receiveStream = out_Renamed;
		}

		/// <summary>
		/// Overrides method OnClosed of class ConnectionBase2. Wakes up waiting
		/// threads when closed without an exception.
		/// </summary>
		/// <param name="e">The exception which closed the connection, or null.</param>
		public override void OnClosed(As4Exception e)
		{
			base.OnClosed(e);
			if(e == null)
			{
				// Both notifications are issued under the monitor so any thread waiting on it
				// wakes after a clean close.
				Object lock_Renamed = this.syncRoot;
				lock (lock_Renamed)
				{
					DictionaryHelper.Notify(this.syncRoot);
					DictionaryHelper.Notify(this.syncRoot, 1);
				}
			}
		} // OnClosed

		/// <summary>
		/// Overrides method ReportException of ConnectionBase2. Posts an exception to the listener.
		/// </summary>
		/// <param name="e">The exception thrown.</param>
		public override void ReportException(Exception e)
		{
			if(e != null && listener != null)
			{
				listener.PostException(e);
			}
		}

		/// <summary>
		/// Overrides method IsPeerDisconnected of ConnectionBase2.
		/// </summary>
		/// <returns>true if the connection is not connected; false otherwise.</returns>
		protected internal override bool IsPeerDisconnected()
		{
			bool b = ! IsConnected();
			return b;
		}

		/// <summary>
		/// Registers the data connection socket.
		/// </summary>
		/// <param name="s">The new data socket.</param>
		protected internal override bool RegisterSocket(Socket s)
		{
			Log("Begin registerSocket");
			String addr = DictionaryHelper.GetRemoteAddress(s);
			// With failover enabled, a connection arriving from the backup server is recorded
			// under the primary address.
			if(addr.Equals(listener.GetBackupServerAddress()) && !addr.Equals(listener.GetServerAddress()) && listener.IsFailoverBySocketOn())
			{
				SetRemoteAddress(listener.GetServerAddress());
			}
			else
			{
				SetRemoteAddress(addr);
			}
			SetRemotePort(DictionaryHelper.GetRemotePort(s));
			this.SetBlocking(false);

			AttachSocket(s);
			SetPassiveMode(true, false);
			Log("End registerSocket");
			bool _yRetVal = true;
			return _yRetVal;
		} // registerSocket

		/// <summary>
		/// Overrides the method OnConnectionReady of ConnectionBase2.
		/// </summary>
		/// <param name="obj">the shared (user) object.</param>
		protected internal override void OnConnectionReady(Object obj)
		{
			if (state != 4 && state != 6)
				state = 2;
		}

		/// <summary>
		/// Overrides method OnConnectResult of ConnectionBase2. Called when
		/// a connection to PI is made or failed.
		/// </summary>
		public override void OnConnectResult(int rc, String str)
		{
			if(rc == 0) // connect PI successfully
			{
				// A pending request made before connecting is promoted to its active state;
				// otherwise the session is just connected.
				if(state == 6)
				{
					state = 7;
				}
				else if(state == 4)
				{
					state = 5;
				}
				else
				{
					state = 3;
				}
				LogVerbose("DI connected.");
				if(state == 7)
				{
					this.StartReceiving();
				}
				lock (syncRoot)
				{
					DictionaryHelper.Notify(this.syncRoot);
				}
			}
			else
			{
				LogVerbose("DI failed to connect. "+str);
				// State 8 makes the Run loop exit on its next check.
				state = 8; // mark dc to close.
			}
		} // OnConnectResult

		/// <summary>
		/// Overrides method OnDisconnect of ConnectionBase2. Called when the data
		/// connection is closed.
		/// </summary>
		public override void OnDisconnect(int rc, String str)
		{
			if(compressor != null)
			{
				compressor.Release();
				compressor = null;
			}

			// Completion is reported on disconnect only for a receive, because the end of the data
			// stream marks the end of the file.
			if(state == 7)
			{
				// try to close file EVEN if exception occurs.
				try
				{
					if(receiveStream != null)
					{
						receiveStream.Close();
					}
				}
				catch(IOException)
				{
					// A close failure is reported separately and does not change the transfer's
					// own error code.
					ReportError(305, "Filed to close receiving file stream.");
				}
				receiveStream = null;
				NotifyComplete(0, errorCode, errorMessage);
			}
			state = 8;
			LogVerbose("DI disconnected.");

			// destroy
			this.Destroy();

			// notify current action thread that the operation is done
			lock (syncRoot)
			{
				DictionaryHelper.Notify(this.syncRoot);
			}
		} // OnDisconnect

		/// <summary>
		/// Overrides method OnDataReceived of ConnectionBase2. Called when data is received.
		/// </summary>
		/// <param name="data">the data received.</param>
		/// <param name="ascii">if the data is ascii.</param>
		public override void OnDataReceived(byte[] data, bool ascii)
		{
			if(state == 7)
			{
				if(compressor != null)
				{
					// Each received chunk is decompressed on its own before counting, so
					// transferredBytes counts uncompressed bytes.
					data = compressor.Decompress(data, 0, data.Length);
				}

				// transferredBytes starts at the resume offset, so progress reports the absolute
				// position in the file.
				transferredBytes += data.Length;
				try
				{
					receiveStream.Write(data, 0, data.Length);
					NotifyDataChunk(0, transferredBytes, data);
				}
				catch(IOException e)
				{
					string emsg = "Can't write to LocalFile: " + As4Exception.Describe(e);
					errorCode = 206;
					errorMessage = "Error on receiving data: " + emsg;
					ReportError(errorCode,errorMessage);
					// destroy this DI but not here
				}
				finally
				{
					// errorCode stays zero unless the write failed, so cleanup runs only after an
					// error.
					if(errorCode != 0)
					{
						// try to close EVEN if exception occurs.
						try
						{
							receiveStream.Close();
						}
						catch(IOException)
						{
							ReportError(305, "Filed to close receiving file stream.");
						}
						receiveStream = null;

						NotifyComplete(0, errorCode, errorMessage);
						// destroy this DI now
						this.Destroy();
					}
				}
			}
		} // OnDataReceived

		/// <summary>
		/// Overrides method ReportError of ConnectionBase2. Posts an error information to the listener.
		/// </summary>
		/// <param name="errCode">The error code.</param>
		/// <param name="errDesc">The description of the error.</param>
		public override void ReportError(int errCode, String errDesc)
		{
			// Error 10053 is only logged as information and never posted to the listener as an
			// error.
			if(errCode == 10053)
			{
				Warn(errDesc);
			}
			else
			{
				if(listener != null)
				{
					listener.PostErrorInformation(this, errCode, errDesc);
				}
			}
		}

		/// <summary>
		/// Overrides method OnProgress of ConnectionBase2. Posts the progress to the listener.
		/// </summary>
		/// <param name="progress">The progress value.</param>
		public override void OnProgress(int progress)
		{
			base.OnProgress(progress);
			if(listener != null)
			{
				listener.ReportProgress(this, progress);
			}
		}

		/// <summary>
		/// Overrides method OnMessage of ConnectionBase2. Posts a message to the user.
		/// </summary>
		/// <param name="msg">The details of the message.</param>
		public override void OnMessage(String msg)
		{
			if(listener != null)
			{
				listener.PostMessage(this, msg);
			}
		}

		/// <summary>
		/// Overrides method RaiseLog of ConnectionBase2. Posts a status message to the user.
		/// </summary>
		/// <param name="code">The status code.</param>
		/// <param name="msg">The details of the message.</param>
		/// <param name="severity">The severity of the message.</param>
		public override void RaiseLog(int code, String msg, String severity)
		{
			if(listener != null)
			{
				listener.PostStatusMessage(this, code, msg, severity);
			}
		}

		/// <summary>
		/// Posts the start of a file transfer.
		/// </summary>
		/// <param name="sendOrRecv">The operation for which to post the file transfer start:
		/// zero for receiving; one for sending.</param>
		public void NotifyTransferStart(int sendOrRecv)
		{
			if(listener != null)
			{
				listener.ReportResumeFileStartPosition(sendOrRecv);
			}
		}

		/// <summary>
		/// Posts the file transfer progress when a chunk of data has been transferred.
		/// </summary>
		/// <param name="sendOrRecv">The operation for which to post the file transfer progress:
		/// zero for receiving; one for sending.</param>
		/// <param name="length">The total counted length in the current file.</param>
		/// <param name="data">The data of the current chunk.</param>
		public void NotifyDataChunk(int sendOrRecv, long length, byte[] data)
		{
			if(listener != null)
			{
				listener.ReportFileTransferPercent(sendOrRecv, length, data);
			}
		}

		/// <summary>
		/// Posts the completion event of a transfer to the user.
		/// </summary>
		/// <param name="sendOrRecv">The operation for which to post the completion event:
		/// zero for receiving; one for sending.</param>
		/// <param name="errCode">The error code.</param>
		/// <param name="errMsg">The details of the error.</param>
		public void NotifyComplete(int sendOrRecv, int errCode, String errMsg)
		{
			if(listener != null)
			{
				listener.PostTransmissionSuccessEvent(sendOrRecv, errCode, errMsg);
			}
		} // NotifyComplete

		/// <summary>
		/// Sends a string with the "Info" severity.
		/// </summary>
		/// <param name="info">The information to record.</param>
		private void Warn(String info)
		{
			RaiseLog(1, info, "Info");
		}

		/// <summary>
		/// Sends a string with the "Verb" severity.
		/// </summary>
		/// <param name="info">The information to record.</param>
		private void LogVerbose(String info)
		{
			RaiseLog(2, info, "Verb");
		}

		/// <summary>
		/// Sends a string with the "Debug" severity.
		/// </summary>
		/// <param name="info">The information to record.</param>
		private void Log(String info)
		{
			RaiseLog(3, info, "Debug");
		}

		/// <summary>
		/// Starts receiving data from PI.
		/// </summary>
		private void StartReceiving()
		{
			LogVerbose("DI starting to receive data.");
			if(compressor != null)
			{
				Log("DI ModeZ enabled for receiving file. ModeZLevel = "+this.GetCompressionLevel());
			}

			NotifyTransferStart(0);
			SetDataTransferActive(true);
		} // StartReceiving

		/// <summary>
		/// Runs the data connection and sends data.
		/// </summary>
		private void Run()
		{
			lock (syncRoot)
			{
				byte[] data; // buffer for Mode Z
				Log("DI starting connection...");
				if(resumeOffset > 0)
				{
					// Starting the counter at the offset makes reports absolute; resuming at 1000
					// and sending 500 reports 1500.
					transferredBytes = resumeOffset;
				}
				while(true)
				{
					switch(state)
					{
						case 8:
							// This break leaves only the switch; the check after it ends the loop.
							break;
						case 5:
							if(pendingData != null)
							{
								try
								{
									LogVerbose("DI starting to send data. data is "+pendingData.Length+" bytes");
									Log("DI send data:\r\n" + StringHelper.ToPrintable(pendingData));
									if(compressor != null)
									{
										Log("DI ModeZ enabled for sending data. ModeZLevel = "+this.GetCompressionLevel());
										data = compressor.Compress(pendingData, 0, pendingData.Length);
										// Data is compressed as one block and written in one call.
										WriteData(data, 0, data.Length, 3);
									}
									else
									{
										WriteData(pendingData, 0, pendingData.Length, 3);
									}
									Log("DI finished sending data.");
								}
								catch(Exception e)
								{
									errorCode = 204;
									errorMessage = "Error on sending data: " + As4Exception.Describe(e);
									ReportError(errorCode,errorMessage);
								}
								finally
								{
									pendingData = null;
									// A single data send ends the session whether it succeeded or
									// failed.
									this.Destroy();
								}
							}
							else if(sendStream != null)
							{
								errorCode = 0;
								errorMessage = "";
								try
								{
									// A block size of zero falls back to 64 KiB.
									data = new byte[GetBlockSize()==0?65536: GetBlockSize()];
									int pos = 0;
									NotifyTransferStart(1);
									LogVerbose("DI starting to send file."); // record event for this file transfer
									if(compressor != null)
									{
										Log("DI ModeZ enabled for sending file. ModeZLevel = "+this.GetCompressionLevel());
									}
									while(sendStream != null)
									{
										pos = sendStream.ReadData(data, 0, data.Length);
										if(pos <= 0) // eof reached
										{
											break;
										}
										// The loop stops with an error when the connection drops.
										if (!IsConnected())
										{
											errorCode = 204;
											errorMessage = "Connection closed before the file was sent.";
											break;
										}
										if(compressor != null)
										{
											// The compressed result is kept apart from the read
											// buffer, so the next read always uses its full size.
											byte[] packed = compressor.Compress(data, 0, pos);
											WriteData(packed, 0, packed.Length, 3);
										}
										else
										{
											WriteData(data, 0, pos, 3);
										}
										// Progress counts bytes read from the file, not compressed
										// bytes sent.
										transferredBytes += pos;
										NotifyDataChunk(1, transferredBytes, EmptyArrays.EmptyBytes);
									}
								}
								catch(As4Exception e)
								{
									// The first recorded error is kept; a later exception does not
									// overwrite it.
									if(errorCode == 0)
									{
										errorCode = e.GetErrorCode();
										errorMessage = e.GetDescription();
									}
								}
								catch(IOException e)
								{
									errorCode = 303;
									errorMessage = "Could not read LocalFile: " + As4Exception.Describe(e);
								}
								catch(Exception e)
								{
									errorCode = 204;
									errorMessage = "Could not read LocalFile: " + As4Exception.Describe(e);
								}
								finally
								{
									if(errorCode != 0)
									{
										ReportError(errorCode,errorMessage);
									}
									LogVerbose("DI finished sending file."+((errorCode==0)?"":("Error: "+errorMessage)));

									// try to close EVEN if exception occurs
									try
									{
										if(sendStream != null)
										{
											sendStream.Close();
										}
									}
									catch(IOException)
									{
										ReportError(305, "Failed to close sending file stream.");
									}
									sendStream = null;
									// Completion is posted after the stream is closed, with the
									// error code from the transfer.
									NotifyComplete(1, errorCode, errorMessage);
									// destroy this DI
									this.Destroy();
								}
							}
							else
							{
								this.WaitForData();
							}
							break;
						case 7:
							// While receiving, the thread only waits; data arrives through
							// OnDataReceived.
							while(state == 7)
							{
								this.WaitForData();
							}
							break;
						default:
							this.WaitForData();
							break;
					}

					// The loop also ends when the owning session disconnects, recording error 211
					// unless closing was already requested.
					if(state == 8 || listener==null || !listener.IsConnected())
					{
						if(state != 8)
						{
							errorCode = 211;
							errorMessage = "PI disconnected";
						}
						break;
					}
				} // while(true)
				LogVerbose("DI exit.");

				// destroy
				this.Destroy();
				thread = null;
				// Resetting to idle and clearing the offset lets the next transfer start from the
				// beginning.
				state = 0;
				resumeOffset = 0;
			} // lock
		} // run
	} // class DataInterfaceSession
}
