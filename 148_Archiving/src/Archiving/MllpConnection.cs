/*
 * Runs one MLLP connection: it frames outgoing data between the server's start-block byte and its
 * end-block and EOL bytes, and parses incoming bytes with a four-state machine held in
 * receiveState. SendData writes a block and, under protocol version 2, waits until
 * ProcessReceivedData sees an ACK or NAK packet and sets a flag. HandleIncomingData passes each
 * received chunk to ProcessReceivedData under the shared eeo lock. Received payload goes to the
 * output stream, a per-block file or the outputData buffer. MllpServer.CheckTimeouts reads
 * timeoutDeadline and calls ResetState once a block stalls.
 */
using System;
using System.Net.Sockets;

namespace Archiving
{
	internal sealed class MllpConnection : ConnectionBase
	{
		#region Internal Methods
		internal MllpConnection(MllpServer clientProtocol, Socket socket, object mutex, string remoteHost)
			: base(clientProtocol, socket, mutex, remoteHost)
		{
			this.server = clientProtocol;
		}
		/// <summary>
		/// Throws 1117 when po() reports false, 1120 if po() turns false while waiting for a
		/// version 2 commit reply, and 670 when that reply is a NAK.
		/// </summary>
		public void SendData()
		{
			if (this.po() == false)
			{
				throw new EdiException(1117, "Action impossible while not connected.");
			}

			// Cleared before each send so a reply left over from an earlier block cannot end this
			// block's wait.
			this.ackReceived = this.nakReceived = false;

			lock (base.eeo)
			{
				this.packetBuffer.dSm();

				this.server.LogInfo(this.ddg(), "Beginning outgoing data transfer.");

				// Write the start block character.
				base.wH(new Byte[] { this.server.GetStartBlockChar() });

				// The input source is picked in order: a set input stream, then a non-empty input
				// file path, then the inputData bytes, which may be empty.
				if (this.GetInputStream() != null)
				{
					this.server.LogVerbose(this.ddg(), "Sending data from the input stream.");
					base.wD(this.GetInputStream());
				}
				else if (this.GetInputFilePath().Length > 0)
				{
					this.server.LogVerbose(this.ddg(), "Sending data from the input file \"" + this.GetInputFilePath() + "\".");
					base.dWi(this.GetInputFilePath());
				}
				else
				{
					this.server.LogVerbose(this.ddg(), "Sending data from InputData (" + this.inputData.Length + " bytes).");
					base.wH(this.GetInputData());
				}

				// Write the end block character and the EOL character.
				base.wH(new Byte[] { this.server.GetEndBlockChar(), this.server.GetEolChar() });

				if (this.server.IsVersion2() == true)
				{
					this.server.LogInfo(this.ddg(), "MLLP version 2 protocol in use; must wait for a commit acknowledgement.");

					// The flags are set only by ProcessReceivedData state 1, when an incoming
					// four-byte ACK or NAK packet is recognised; pk() runs on each pass until one
					// flag is set.
					while (this.ackReceived == false && this.nakReceived == false)
					{
						if (this.po() == false)
						{
							throw new EdiException(1120, "Connection dropped by remote host.");
						}
						this.pk();
					}

					this.server.LogInfo(this.ddg(),
						(this.ackReceived == true) ?
							"Received a positive commit acknowledgement (ACK)." :
							"Received a negative commit acknowledgement (NAK).");
					// A NAK becomes an exception, so the caller sees the remote side's rejection
					// as a failed send.
					if (this.nakReceived == true)
					{
						throw new EdiException(670, "Negative commit acknowledgement (NAK) received from client.");
					}
				}

				this.server.LogInfo(this.ddg(), "Sent data successfully.");
			}
		}
		#endregion

		#region ChannelCore Overrides
		/// <summary>
		/// The base handler runs first; each chunk then restarts the receive deadline when
		/// ReceiveTimeout is positive, so the timeout counts from the latest chunk, not from the
		/// block's start.
		/// </summary>
		public override void HandleIncomingData(byte[] data, bool satisfiesReadRequest)
		{
			lock (base.eeo)
			{
				base.HandleIncomingData(data, satisfiesReadRequest);

				try
				{
					if (this.server.GetReceiveTimeout() > 0)
					{
						this.SetTimeout((long)this.server.GetReceiveTimeout());
					}

					this.ProcessReceivedData(data);
				}
				catch (Exception e)
				{
					// Errors from parsing or writing are handed to ddS and do not propagate out of
					// this handler.
					this.ddS(e);
				}
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// States: 0 seeks the start-block byte, 1 tells a four-byte ACK/NAK packet from a data
		/// block, 2 copies payload up to the end-block byte, 3 expects the EOL byte. The state and
		/// packetBuffer persist between calls, so a frame may span several chunks.
		/// </summary>
		private void ProcessReceivedData(byte[] data)
		{
			int i;
			this.server.LogVerbose(this.ddg(), "Receiving " + data.Length + " bytes of data.");

			// Each state moves i forward itself, leaving it on the first byte the next state must
			// read.
			for (i = 0; i < data.Length; )
			{
				switch (this.receiveState)
				{
					case 0: // Looking for start block character.
						{
							int n = this.IndexOf(data, this.server.GetStartBlockChar(), i);

							// Any bytes before the start-block byte are reported with error 671
							// and skipped, e.g. with the start byte at 3 and i at 0, bytes 0 to 2
							// are skipped.
							if (n != i)
							{
								byte[] dataToIgnore = (n < 0) ? TaF.BQ(data, i, data.Length - i) : TaF.BQ(data, i, n - i);
								this.server.NotifyError(this.ddg(), 671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + TaF.sD(dataToIgnore) + ").");
								this.server.LogInfo(this.ddg(), "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + TaF.sD(dataToIgnore) + ").");

								// No start-block byte anywhere in the rest of the chunk: all of it
								// is dropped and the deadline cleared, since no block is in
								// progress.
								if (n < 0)
								{
									this.timeoutDeadline = -1;
									return;
								}
							}

							this.server.LogVerbose(this.ddg(), "Received a start block character.");
							this.bytesReceived = 0;
							this.outputData.dSm();
							this.packetBuffer.dSm();
							// i stays on the start-block byte, because state 1 compares four bytes
							// that begin with it.
							i = n;
							this.receiveState = 1;
						}
						break;

					case 1: // Found start block character... Receiving entire leading acknowledgement packet...
						{
							// Under four bytes in hand, so the ACK/NAK test cannot yet be made;
							// the bytes are kept in packetBuffer and the chunk is done.
							if (this.packetBuffer.dSd() + data.Length - i < 4)
							{
								this.packetBuffer.dCk(TaF.BQ(data, i, data.Length - i));
								i = data.Length;
								break;
							}

							// Merge data buffered from prior reads with the current data.
							if (this.packetBuffer.dSd() > 0)
							{
								// From here data is the merged array and i is 0, so later states
								// and the loop bound read the merged bytes rather than the
								// original chunk.
								this.packetBuffer.dCk(TaF.BQ(data, i, data.Length - i));
								data = this.packetBuffer.dlv();
								this.packetBuffer.dSm();
								i = 0;
							}

							byte[] alleged;

							alleged = TaF.BQ(data, i, 4);
							if (TaF.aN(alleged, this.GetAckPacket()) == true)
							{
								this.ackReceived = true;
								this.receiveState = 0;
								this.server.NotifyCommitReceived(this.ddg(), true);
								i += 4;
							}
							else if (TaF.aN(alleged, this.GetNakPacket()) == true)
							{
								this.nakReceived = true;
								this.receiveState = 0;
								this.server.NotifyCommitReceived(this.ddg(), false);
								i += 4;
							}
							else
							{
								// Not an ACK or NAK, so a data block begins; i++ steps past the
								// start-block byte so state 2 sees only payload.
								this.server.NotifyReceiveStart(this.ddg());
								// A new EdiWriter is opened for each block, but only when no
								// output stream is set and a receive file path is given.
								if (this.GetOutputStream() == null && this.GetReceiveFilePath().Length > 0)
								{
									this.outputFile = new EdiWriter(this.GetReceiveFilePath());
								}
								i++;
								this.receiveState = 2;
							}
						}
						break;

					case 2: // Receiving data until the end block character is found...
						{
							int n = this.IndexOf(data, this.server.GetEndBlockChar(), i);
							// Without an end-block byte the whole rest of the chunk is payload and
							// the state stays 2 for the next chunk.
							int length = (n < 0) ? (data.Length - i) : (n - i);
							byte[] part = TaF.BQ(data, i, length);

							this.bytesReceived += length;

							this.server.LogVerbose(this.ddg(), "Received " + length + " bytes of data.");
							this.server.NotifyDataReceived(this.ddg(), this.bytesReceived, part);

							// The second argument is true only for the block's last part, which
							// makes WriteReceivedPart finish the output file after writing it.
							this.WriteReceivedPart(part, (n >= 0) ? true : false);

							if (n >= 0)
							{
								this.server.LogVerbose(this.ddg(), "Received an end block character.");
								this.receiveState = 3;
							}

							// If the end-block byte is the chunk's last byte, i reaches
							// data.Length and state 3 reads the EOL from the next chunk.
							i = (n >= 0) ? n + 1 : data.Length;
						}
						break;

					case 3: // Found end block character... Receiving EOL character...
						{
							// A one-element array, so NotifyCommitPending's listener can change
							// the reply; it defaults to ACK.
							bool[] protocolResponse = { true };

							// A wrong byte is not consumed, so after the state returns to 0 it is
							// treated as possible leading data of the next block.
							if (data[i] != this.server.GetEolChar())
							{
								this.server.NotifyError(this.ddg(), 671, "An EOL character was not received immediately after the end block character.");
								this.server.LogInfo(this.ddg(), "An EOL character was not received immediately after the end block character.");
								protocolResponse = new bool[] { false };
							}
							else
							{
								this.server.LogVerbose(this.ddg(), "Received an EOL character.");
								i++;
							}

							this.server.NotifyEndOfBlock(this.ddg());

							// Only version 2 answers a data block; ddF is given the ACK or NAK
							// packet chosen by the listener's value or a missing EOL.
							if (this.server.IsVersion2() == true)
							{
								this.server.NotifyCommitPending(this.ddg(), protocolResponse);

								if (protocolResponse[0] == true)
								{
									this.server.LogInfo(this.ddg(), "MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
									this.ddF(this.GetAckPacket());
								}
								else
								{
									this.server.LogInfo(this.ddg(), "MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
									this.ddF(this.GetNakPacket());
								}
							}

							this.server.LogInfo(this.ddg(), "Received data successfully.");
							this.receiveState = 0;
						}
						break;
				}
			}

			// The deadline stays set only while a frame is part-way through, so CheckTimeouts
			// ignores idle connections.
			if (this.receiveState == 0)
			{
				this.timeoutDeadline = -1;
			}
		}
		/// <summary>
		/// Writes go to the first target present: output stream, then the open output file, then
		/// outputData. When writing to the file fails, the file gets ddm, any error from that is
		/// ignored, the reference is dropped and the first error is thrown again.
		/// </summary>
		private void WriteReceivedPart(byte[] part, bool writeLog)
		{
			if (this.GetOutputStream() != null)
			{
				this.server.LogInfo(this.ddg(), "Writing received data to the output stream.");
				this.GetOutputStream().dgJ(part);
			}
			else if (this.outputFile != null)
			{
				try
				{
					this.server.LogInfo(this.ddg(), "Writing received data to the output file \"" + this.GetReceiveFilePath() + "\").");
					this.outputFile.dgJ(part);
				}
				catch (Exception e)
				{
					try
					{
						this.outputFile.ddm();
					}
					catch (Exception)
					{
					}
					finally
					{
						this.outputFile = null;
					}

					throw e;
				}
				finally
				{
					// After the last part of a block the file gets ddm and the reference is
					// dropped, so the next block opens a new writer.
					if (writeLog == true && this.outputFile != null)
					{
						try
						{
							this.outputFile.ddm();
						}
						catch (Exception)
						{
						}
						finally
						{
							this.outputFile = null;
						}
					}
				}
			}
			else
			{
				this.server.LogInfo(this.ddg(), "Writing received data to OutputData.");
				this.outputData.dCk(part);
			}
		}
		/// <summary>
		/// Called on a receive timeout; returns to looking for a start char while the partial data
		/// stays where it was written. An open output file is closed.
		/// </summary>
		public void ResetState()
		{
			this.timeoutDeadline = -1L;
			// -1 marks that no block is being received; state 0 sets it back to 0 at the next
			// start-block byte.
			this.bytesReceived = -1L;
			this.receiveState = 0;
			if (this.outputFile != null)
			{
				try
				{
					this.outputFile.ddm();
				}
				catch (Exception)
				{
				}
				finally
				{
					this.outputFile = null;
				}
			}
		}
		#endregion

		#region ChannelCore Overrides
		public override void OnConnectionInterrupted(int msg, string client)
		{
			base.OnConnectionInterrupted(msg, client);

			// Close down the file stream if a network
			// interruption has prematurely ended the transfer...
			if (this.receiveState != 0)
			{
				// The file is only dealt with if a transfer was under way, i.e. the state was not
				// 0.
				if (this.outputFile != null)
				{
					this.server.NotifyError(this.ddg(), 672, "A network interruption forced the closure of the file stream.");

					try
					{
						this.outputFile.ddm();
					}
					catch (Exception)
					{
					}
					finally
					{
						this.outputFile = null;
					}
				}
			}
		}
		#endregion

		#region Properties
		public string GetReceiveFilePath()
		{
			return this.receiveFilePath;
		}
		public void SetReceiveFilePath(string value)
		{
			this.receiveFilePath = value;
		}
		public NativeStream GetOutputStream()
		{
			return this.outputStream;
		}
		public void SetOutputStream(NativeStream value)
		{
			this.outputStream = value;
		}
		public byte[] GetOutputData()
		{
			return this.outputData.dlv();
		}
		public string GetInputFilePath()
		{
			return this.inputFilePath;
		}
		public void SetInputFilePath(string value)
		{
			this.inputFilePath = value;
		}
		public NativeStream GetInputStream()
		{
			return this.inputStream;
		}
		public void SetInputStream(NativeStream value)
		{
			this.inputStream = value;
		}
		public byte[] GetInputData()
		{
			return this.inputData;
		}
		public void SetInputData(byte[] value)
		{
			this.inputData = value;
		}
		public long GetTimeoutDeadline()
		{
			return this.timeoutDeadline;
		}
		/// <summary>
		/// The deadline is Tab.H() plus seconds times 1000, e.g. 30 seconds adds 30000.
		/// </summary>
		public void SetTimeout(long seconds)
		{
			this.timeoutDeadline = Tab.H() + seconds * 1000L;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Returns the first position at or after index holding matchByte, or -1 for a null or
		/// empty buffer, an index past the end, or no match.
		/// </summary>
		private int IndexOf(byte[] buffer, byte matchByte, int index)
		{
			if (buffer == null || buffer.Length == 0 || index >= buffer.Length)
			{
				return -1;
			}

			for (int i = index; i < buffer.Length; i++)
			{
				if (buffer[i] == matchByte)
				{
					return i;
				}
			}

			return -1;
		}
		/// <summary>
		/// Four bytes: start-block, ACK, end-block, EOL; with the server defaults that is 0x0B 0x06
		/// 0x1C 0x0D. A new array is built on each call from the current server settings.
		/// </summary>
		private byte[] GetAckPacket()
		{
			return new byte[] { this.server.GetStartBlockChar(), this.server.GetAckChar(), this.server.GetEndBlockChar(), this.server.GetEolChar() };
		}
		private byte[] GetNakPacket()
		{
			return new byte[] { this.server.GetStartBlockChar(), this.server.GetNakChar(), this.server.GetEndBlockChar(), this.server.GetEolChar() };
		}
		#endregion

		#region Private Fields
		private string receiveFilePath = "";
		private NativeStream outputStream = null;
		private ByteBuffer outputData = new ByteBuffer();
		private MllpServer server = null;
		private NativeStream outputFile = null;
		/// <summary>
		/// -1 means no deadline; CheckTimeouts only acts on positive values.
		/// </summary>
		private long timeoutDeadline = -1;
		private long bytesReceived = -1;
		private int receiveState = 0;
		private string inputFilePath = "";
		private NativeStream inputStream = null;
		private byte[] inputData = new byte[] { };
		private bool ackReceived = false;
		private bool nakReceived = false;
		private ByteBuffer packetBuffer = new ByteBuffer();
		#endregion
	}
}
