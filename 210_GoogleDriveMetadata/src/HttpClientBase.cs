/*
 * Sends request messages through subclass hooks and returns text from a shared byte buffer.
 * Execute runs BeginRequest, sets the method on the message, runs EndRequest, then reads the
 * buffer; Send, Get and Receive are thin wrappers over it. Errors are not thrown where they arise:
 * RaiseError and WriteBody store one in Fault, and the next ReadResponse throws it.
 */
using System;
using System.Data;

namespace GoogleDrive.Metadata
{
	internal abstract class HttpClientBase
	{
		protected internal NotImplementedFeatureException Fault;
		protected internal abstract void BeginRequest(RequestMessage cmd);
		protected internal abstract void EndRequest(RequestMessage cmd);
		
		protected internal ByteBuffer buffer = new ByteBuffer();
		
		public System.String Send(RequestMessage cmd, System.String method)
		{
			System.String oxqys = this.Execute(cmd, method, null);
			return oxqys;
		}
		
		/// <summary>
		/// The method must be set between the two abstract hooks; a null xpath makes ReadResponse
		/// return the whole buffer.
		/// </summary>
		public System.String Execute(RequestMessage cmd, System.String method, System.String xpath)
		{
			BeginRequest(cmd);
			cmd.SetMethod(method);
			EndRequest(cmd);
			System.String result = this.ReadResponse(xpath);
			return result;
		}

		public System.String Get(RequestMessage cmd)
		{
			System.String oxqys = this.Execute(cmd, "GET", null);
			return oxqys;
		}
		
		public System.String Receive()
		{
			System.String s = this.ReadResponse((System.String)null);
			return s;
		}

		public System.String ReadResponse(System.String xpath)
		{
			if (this.Fault != null) {
				{ throw this.Fault;}
			}
			// A null or empty xpath returns all buffered content; otherwise the selection is
			// applied first and only the selected part is read.
			Boolean isEmpty = ConnectionStringUtil.IsNullOrEmpty(xpath);
			if(isEmpty)
				return this.buffer.ReadAll();
			this.buffer.Select(xpath);
			return this.buffer.ReadSelected();
		}

		public void SetStatus(Int32 len, System.String user)
		{}
		
		public void AddHeader(System.String sql, Int32 CommandTimeout, System.String user)
		{}
		
		public void RaiseError(Int32 rows, System.String msg)
		{
			// Only the first non-zero code is kept: RaiseError(5, "a") followed by RaiseError(7,
			// "b") leaves the fault built from "5"; a zero code is ignored.
			Boolean rows_nil = rows != 0;
			Boolean Exception_nil = this.Fault != null;
			if(rows_nil && !Exception_nil)
				this.Fault = new NotImplementedFeatureException(rows.ToString(), msg);
		}

		public void SetTimeout(System.Int32 len)
		{}
		
		public void AddTrailer(Int32 len, System.String user)
		{}
		
		public void SetCookie(System.String id, System.String name)
		{}
		
		public void AddParameter(Int32 len, System.String user, System.String ip)
		{}
		
		public void SetFlags(System.String sql, Boolean[] p)
		{}
		
		public void SetRequestLine(System.String conn, System.String sql, System.String env, System.String info, System.String product, Boolean eofbof)
		{}
		
		public void WriteChunk(byte[] body, System.String url, System.String type, System.String auth, Boolean[] keep)
		{}
		
		public void SetContentType(System.String user)
		{}
		
		public void SetLength(Int32 len)
		{}
		
		public void AddEntry(System.String url, System.Int32 statuscode, System.String user)
		{}
		
		public virtual void WriteBody(Int32 type, byte[] buf, Int32 from, Int32 till)
		{
			// Only type 1 data is appended, and nothing once a fault is stored; an exception from
			// Append becomes the fault.
			if (type == 1 && this.Fault == null) {
				try {
					this.buffer.Append(buf, from, till);
				} catch (NotImplementedFeatureException e) {
					this.Fault = e;
				}
			}
		}
	}
}
