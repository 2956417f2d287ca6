using System;
using dyo150w;
using dyo150f;
using dyo150a;
using dyo119X;

namespace dyo150f
{
	/// <summary>
	/// Creates an JSON output.
	/// </summary>
	internal sealed class JSONResponse : SKM, SKw
	{
		private Suv output = new Suv();
		private bool headerWritten = false;
		private Sig operation = null;
		private string title = "";
		private string container = "";
		private int pendingCount = 0;
		private int rowCount = 0;

		private static string indent = "  ";
		private static string indent2 = indent + indent;
		private static string indent3 = indent2 + indent;

		/// <summary>
		/// Create and return a new JSON response handler.
		/// </summary>
		public JSONResponse() : base()
		{
		}
	
		#region IResponse Members

		/// <summary>
		/// Output an appropriate error message for the current output format..
		/// </summary>
		/// <param name="nativeRequest">The original request.</param>
		/// <param name="re">The exception that caused the error.</param>
		public void Ja(SiM nativeRequest, Srj re)
		{
			string code = SrS.T(re.P());
			string message = SrS.T(re.S());

			this.output.Nt("{ \"error\": { \"code\":\"" + code + "\", \"message\":{ \"lang\":\"en-US\", \"value\":\"" + message +"\" } } }");
	
			this.Send(nativeRequest, 400);
		}

		/// <summary>
		/// Create end tags for the JSON entry and write remaining output to response stream.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		public void qd(SiM nativeRequest)
		{
			if (headerWritten)
			{
				this.output.Nt(	"\r\n" + 
					indent2 + "]\r\n" + 
					indent + "}\r\n" + 
					"}");
			}
			
			if (operation.bnn.w() <= 0)
			{
				// No results: Just send a 204 response for now
				Send(nativeRequest, 204);
			}
			else
			{
				Flush(nativeRequest);
			}
		}

		/// <summary>
		/// Initialize an JSON entry handler.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		public void qU(SiM nativeRequest)
		{
			SPr definition = nativeRequest.o();
			if (definition != null && (definition.R("odata:title") != null))
			{
				// Retrieve any attributes specified in the table definition
				title = definition.R("odata:title");
				container = definition.R("odata:container");

				if (nativeRequest.B.U.x() > 0)
				{
					Srg pC = (Srg) nativeRequest.B.U.v();
					if (pC != null)
					{
						operation = pC.u();
					}
				} 
				else
				{
					string opName = definition.Jr("_opname", false);
					if (opName != null)
					{
						operation = (Sig) nativeRequest.B.K.o(opName);
					}
				}
			}
		}
		
		/// <summary>
		/// Add a row of data to the response.
		/// </summary>
		/// <param name="nativeRequest">The original request.</param>
		/// <param name="definition">The definition of the data set being output.</param>
		public void Jh(SiM nativeRequest, SPr definition)
		{
			// Create output header if it hasn't been done yet
			if (!headerWritten)
			{
				this.output.Nt("{\r\n");
				this.output.Nt(indent + "\"d\" : {\r\n");
				this.output.Nt(indent2 + "\"results\": [\r\n");
				headerWritten = true;
			}

			string dataType = "\"Internal" + container + "Schema." +title + "Output\"";

			if (rowCount > 0) 
			{
				this.output.Nt(",\r\n");
			}
			this.output.Nt(indent3 + "{ ");
			this.output.Nt("\"__metadata\":{ \"type\":" + dataType + " }");
						
			for (int i=0; i< operation.bnn.w(); i++) 
			{
				StD field = (StD) operation.bnn.n(i);
				string fieldName = field.v;
				string fieldValue = definition.R(fieldName);

				this.output.Nt(", \"" + fieldName+"\":");

				if (fieldValue != null) 
				{
					this.output.Nt("\"" + SrS.T(fieldValue) + "\"");
				}
				else
				{
					this.output.Nt("null");
				}
			}
			this.output.Nt(" }");
			rowCount++;

			pendingCount++;
			if (pendingCount > 150) 
			{
				// Periodically flush pending output for large data sets
				Flush(nativeRequest);
				pendingCount = 0;
			}
		}

		/// <summary>Transmit pending output to the response stream.</summary>
		protected internal void Flush(SiM nativeRequest)
		{
			Send(nativeRequest, 200);
		}

		/// <summary>Transmit pending output to the response stream.</summary>
		protected internal void Send(SiM nativeRequest, int pZ)
		{
			try 
			{
				SiK ep = SML.H();
				if (ep != null)
				{
					if (ep.a().q() < 400)
					{
						ep.a().r(pZ);
					}
				}

				byte[] buffer = null;
				Srb os = nativeRequest.bof;
			
				// Encode pending response
				buffer = SFF.w(output.ToString());


				if (os != null) 
				{
					// Write response to page output stream
					os.qW(buffer);			
					os.qh();
				}

				output.S(0);	// Reset contents after each flush
			}
			catch (Exception e) 
			{
				throw new Srj("rsb:ds_response", "Unable to write an ATOM feed to the response stream." +
					"The write failed because of the following error." + SFD.o(e));
			}
		}
		#endregion
	}
}
