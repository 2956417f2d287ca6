using System;
using dyo150a;
using dyo150f;
using dyo150w;
using dyo119X;

namespace dyo150f
{
	/// <summary>
	/// Creates an ATOM entry output.
	/// </summary>
	internal sealed class ATOMResponse : SKM, SKw
	{
		private Suv output = new Suv();
		private bool headerWritten = false;
		private Sig operation = null;
		private string title = "";
		private string container = "";
		private int pendingCount = 0;

		
		/// <summary>
		/// Create and return a new ATOM response handler.
		/// </summary>
		public ATOMResponse() : base()
		{
		}
			
		#region IResponse Members

		private static string indent = "  ";
		private static string doubleIndent = indent + indent;

		/// <summary>
		/// Output an appropriate error message for the current output format..
		/// </summary>
		/// <param name="nativeRequest">The original request.</param>
		/// <param name="re">The exception that caused the error.</param>
		public void Ja(SiM nativeRequest, Srj re)
		{
			try
			{
				SPZ vnResponse = nativeRequest.j("");
				vnResponse.JZ("Content-Type", "application/xml;charset=utf-8");

				output.Nt("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
				output.Nt("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
				output.Nt(indent + "<code>" + Stg.w(re.P()) + "</code>\r\n");
				output.Nt(indent + "<message xml:lang=\"en-US\">" + Stg.w(re.S()) + "</message>\r\n");
				output.Nt("</error>");
				this.Send(nativeRequest, 400);
			}
			catch (Exception)
			{
				// This will fail if response was already committed. Eat it for now
			}
		}

		/// <summary>
		/// Create end tags for the ATOM entry and write remaining output to response stream.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		public void qd(SiM nativeRequest)
		{
			if (headerWritten)
			{
				output.Nt("</" + title + ">");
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
		/// Initialize an ATOM entry handler.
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
				output.Nt("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
				output.Nt("<" + title + " xmlns=\"http://www.w3.org/2005/Atom\" ");
				output.Nt("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" >\r\n");
				headerWritten = true;
			}

			string dataType = "\"Internal" + container + "Schema." +title + "Output\"";
			output.Nt(indent + "<element m:type=" + dataType + ">\r\n");
			
			for (int i = 0; i < operation.bnn.w(); i++) 
			{
				StD field = (StD) operation.bnn.n(i);
				string fieldName = field.v;
				string fieldValue = definition.R(fieldName);

				if (fieldValue != null) 
				{
					output.Nt(doubleIndent + "<" + fieldName + ">");
					output.Nt(Stg.w(fieldValue));
					output.Nt("</" + fieldName + ">\r\n");
				}
				else
				{
					output.Nt(doubleIndent + "<" + fieldName + " m:null=\"true\"/>\r\n");
				}

			}
			output.Nt(indent + "</element>\r\n");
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
