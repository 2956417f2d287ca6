using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Data.CData.Btrieve;

namespace App.Networking
{
	/// <summary>
	/// 
	///  implement all the functions be expoted by the DLL.
	/// 
	/// </summary>
	internal sealed class BtrieveRequest
	{
		/// <summary>
		/// Variable for encoding.
		/// </summary>
		public static Encoding AsciiEncoding = Encoding.ASCII;
		public static Encoding UnicodeEncoding = Encoding.Unicode;

		/// <summary>
		/// The position block buffer used by all the calls of Btrcall(). It is
		/// allocated with 128 bytes.
		/// </summary>
		private BtrieveRequest.NativeBuffer _simplesb;

		/// <summary>
		/// The buffer that will be used to keep the key buffer.
		/// </summary>
		private BtrieveRequest.NativeBuffer _kb;

		/// <summary>
		/// The buffer that will be used to keep the dataRecord.
		/// </summary>
		private BtrieveRequest.NativeBuffer _dr;

		// These variables be used to keep the I/O status.
		private int _dataLen;
		private int _keyLength;
		private int _retKeyNum;

		/// <summary>
		/// 
		///  Specify a constructor for class {BtrieveRequest}.
		/// 
		/// </summary>
		public BtrieveRequest() {
			this._dataLen = 0;
			this._keyLength = 0;
			this._retKeyNum = 0;
		}

		/// <summary>
		/// 
		///  Read a short value from the key buffer.
		/// 
		/// </summary>
		public short ReadKeyShort() {
			short ret = this.ReadShort(this._kb);
			return ret;
		}

		/// <summary>
		/// 
		///  Read a byte value from Btrcall().
		/// 
		/// </summary>
		public byte ReadDataByte() {
			byte ret = this.ReadByte(this._dr);
			return ret;
		}

		/// <summary>
		/// 
		///  Read a short value from Btrcall().
		/// 
		/// </summary>
		public short ReadDataShort() {
			short ret = this.ReadShort(this._dr);
			return ret;
		}

		/// <summary>
		/// 
		///  Read an int value from Btrcall().
		/// 
		/// </summary>
		public int ReadDataInt() {
			int ret = this.ReadInt(this._dr);
			return ret;
		}

		/// <summary>
		/// 
		///  Read a string value from Btrcall().
		/// 
		/// </summary>
		public string ReadDataString(int key) {
			string ret = this.ReadString(this._dr, key);
			return ret;
		}

		/// <summary>
		/// 
		///  Get the data record buffer.
		/// 
		/// </summary>
		public byte[] GetDataBytes() {
			byte[] ret = this._dr.Bytes;
			return ret;
		}

		/// <summary>
		/// 
		///  Skip some bytes.
		/// 
		/// </summary>
		public void SkipData(int skip) {
			this._dr.Position += skip;
		}

		/// <summary>
		/// 
		///  Clean up the buffer for key value and set the length of key value.
		/// 
		/// </summary>
		public void SetKeyLength(int bufferLen) {
			// Minimalize the impact for performance and GC.
			if (this._kb == null) {
				this._kb = NativeBuffer.Allocate(255);
			}
			this._kb.ResetPosition();
			this._keyLength = bufferLen;
		}

		/// <summary>
		/// 
		///  Clean up the buffer for key value and add the key value into buffer.
		/// 
		/// </summary>
		public void SetKeyValue(byte[] data) {
			// Minimalize the impact for performance and GC.
			if (this._kb == null) {
				this._kb = NativeBuffer.Allocate(255);
			}
			this._kb.ResetPosition();
			if (data != null) {
				this._kb.WriteNative(data);
				this._keyLength = data.Length;
			}
			else {
				this._keyLength = 0;
			}
		}

		/// <summary>
		/// 
		///  Set keynumber value
		/// 
		/// </summary>
		public void SetKeyNumber(int keyNumber) {
			this._retKeyNum = keyNumber;
		}

		/// <summary>
		/// 
		///  Prepare the data buffer and set the length of data buffer.
		/// 
		/// </summary>
		public void SetDataLength(int bufferLen) {
			// Minimalize the impact for performance and GC.
			if (this._dr == null) {
				this._dr = NativeBuffer.Allocate(65536);
			}
			this._dataLen = bufferLen;
		}

		/// <summary>
		/// 
		///  Clean up the buffer for data buffer and set the length of data buffer.
		/// 
		/// </summary>
		public void SetDataBuffer(byte[] data, int bufferLen) {
			// Minimalize the impact for performance and GC.
			if (this._dr == null) {
				this._dr = NativeBuffer.Allocate(65536);
			}
			if (data != null) {
				this._dr.ResetPosition();
				this._dr.WriteNative(data);
			}
			this._dataLen = bufferLen;
		}

		/// <summary>
		/// 
		///  Clean up the buffer for simple position block.
		/// 
		/// </summary>
		public void ResetPositionBuffer() {
			// Minimalize the impact for performance and GC.
			if (this._simplesb == null) {
				this._simplesb = NativeBuffer.Allocate(128);
			}
			this._simplesb.ResetPosition();
		}

		/// <summary>
		/// 
		/// Invoke the Btrieve API function by P/Invoke.
		/// 
		/// </summary>
		public int Execute(int opcode) {
			// Minimalize the impact for performance and GC.
			if ((78 == opcode) || (0 == opcode)) {
				if (this._simplesb == null) {
					this._simplesb = NativeBuffer.Allocate(128);
				}
				if (this._dr == null) {
					this._dr = NativeBuffer.Allocate(65536);
				}
				if (this._kb == null) {
					this._kb = NativeBuffer.Allocate(255);
					this._keyLength = 0;
					this._retKeyNum = 0;
				}
			}

			int ret1 = NativeMethods.BTRCALL(opcode, this._simplesb, this._dr, ref this._dataLen,
				this._kb, this._keyLength, this._retKeyNum);
			this._dr.ReadNative(this._dataLen);
			this._kb.ReadNative(this._keyLength);
			int ret2 = CheckResult(opcode, ret1);
			return ret2;
		}

		/// <summary>
		/// 
		///  Clean up the temporary resource used for Btrcall.
		/// 
		/// </summary>
		public void Release() {
			NativeBuffer.Free(this._simplesb);
			NativeBuffer.Free(this._kb);
			NativeBuffer.Free(this._dr);

			this._dataLen = 0;
			this._keyLength = 0;
			this._retKeyNum = 0;

			this._simplesb = null;
			this._kb = null;
			this._dr = null;
		}

		/// <summary>
		/// 
		///  Returns the status code of an API call.
		/// 
		/// </summary>
		private static int CheckResult(int operation, int ret) {
			return ret;
		}

		/// <summary>
		/// 
		///  Read a single byte value
		/// 
		/// </summary>
		private byte ReadByte(BtrieveRequest.NativeBuffer sb) {
			byte[] p1;
			byte p2;
			int p3;

			p1 = sb.Bytes;
			p3 = sb.Position;
			sb.Position = (p3 + 1);
			p2 = p1[p3];
			return p2;
		}

		/// <summary>
		/// 
		///  Read a short value
		/// 
		/// </summary>
		private short ReadShort(BtrieveRequest.NativeBuffer sb) {
			byte[] p1 = sb.Bytes;

			short ret = (short)(((65280 & (p1[1 + sb.Position]) << 8) | (255 & (p1[sb.Position]))));
			sb.Position += 2;
			return ret;
		}

		/// <summary>
		/// 
		///  Read a int value
		/// 
		/// </summary>
		private int ReadInt(BtrieveRequest.NativeBuffer sb) {
			byte[] p1 = sb.Bytes;

			int ret =
				(
					(int)(4278190080 & ((p1[3 + sb.Position]) << 24)) |
					(16711680 & ((p1[2 + sb.Position]) << 16)) |
					(65280 & ((p1[1 + sb.Position]) << 8)) |
					(255 & (p1[sb.Position]))
				);
			sb.Position += 4;
			return ret;
		}

		/// <summary>
		/// 
		///  Read a string value
		/// 
		/// </summary>
		private string ReadString(BtrieveRequest.NativeBuffer sb, int cbLen) {
			string ret = ByteOrderReader.ReadString(sb.Bytes, sb.Position, cbLen, AsciiEncoding);
			sb.Position += cbLen;
			return ret;
		}

		public sealed class NativeBuffer
		{
			/// <summary>
			/// 
			///  Pointer to the unmanaged memory.
			/// 
			/// </summary>
			public IntPtr NativePointer;

			/// <summary>
			/// 
			///  Buffer used to keep API data.
			/// 
			/// </summary>
			public byte[] Bytes;

			/// <summary>
			/// 
			///  Buffer length.
			/// 
			/// </summary>
			public int Capacity;

			/// <summary>
			/// 
			///  Current read position.
			/// 
			/// </summary>
			public int Position;

			/// <summary>
			/// Allocate memory.
			/// 
			/// </summary>
			public static BtrieveRequest.NativeBuffer Allocate(int size) {
				BtrieveRequest.NativeBuffer buf = new BtrieveRequest.NativeBuffer();

				buf.NativePointer = Marshal.AllocHGlobal(size);
				buf.Bytes = new byte[size];
				buf.Capacity = size;

				return buf;
			}

			/// <summary>
			/// Free memory.
			/// 
			/// </summary>
			public static void Free(BtrieveRequest.NativeBuffer buffer) {
				Marshal.FreeHGlobal(buffer.NativePointer);
				buffer.NativePointer = IntPtr.Zero;
				buffer.Bytes = null;
				buffer.Position = 0;
				buffer.Capacity = 0;
			}

			/// <summary>
			/// Reset the read position.
			/// 
			/// </summary>
			public void ResetPosition() {
				this.Position = 0;
			}

			/// <summary>
			/// Flush the buffer from unmanaged to managed memory.
			/// 
			/// </summary>
			public void ReadNative(int len) {
				this.Position = 0;
				if (len > -1) {
					Marshal.Copy(this.NativePointer, this.Bytes, 0, len);
				}
			}

			/// <summary>
			/// Copy the data to unmanaged memory
			/// 
			/// </summary>
			public void WriteNative(byte[] data) {
				Marshal.Copy(data, 0, this.NativePointer, data.Length);
			}
		}
	}
}
