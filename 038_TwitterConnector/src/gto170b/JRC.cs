using System;

using System.IO;

using SelneVio.Twitter;

namespace gto170b
{
	/// <summary>
	/// Summary description for TwitterStreamsQP.
	/// </summary>
	class JRC : JRt, dG, Ry, Rh, Rd
	{	
		#region Constructor

		#endregion //Constructor

		#region Error Handling

		/// <summary>
		/// Error caught while receiving stream data.
		/// Once set, further stream data is ignored.
		/// </summary>
		private vt ex = null;

		#endregion //Error Handling

		#region Member Variables

		/// <summary>
		/// Defines the type of the last control message received
		/// </summary>
		private int mResponse = 1;

		/// <summary>
		/// Defines the verbosity.
		/// </summary>
		private int mnVerbosity = 1;

		/// <summary>
		/// Logger
		/// </summary>
		private Rf mLoggerWriter;

		/// <summary>
		/// Logging file
		/// </summary>
		private string mLogFile;

		/// <summary>
		/// Connection name used in log messages
		/// </summary>
		private string mConnection;

		private bool mbFirstReceive = true;
		private bool mbMissingBracket = false;
		/// <summary>
		/// Holds the text of an unfinished line across calls to I. It is cleared with h(0) once a
		/// line ending completes it.
		/// </summary>
		private Jih mBufferText = new Jih();

		/// <summary>
		/// Additional Connection Properties
		/// </summary>
		private JPR mParams = new JPR();
		private RC httpClient;
		private vh mBytesReceived = new vh();

		#endregion Member Variables


		#region Public Methods

		public void Ou(JJE req)
		{
			// This must be stored first, because the reads below, DoAction and
			// ProcessControlMessage all read the request through a.
			a = req;
			
			mnVerbosity		= vR.FL(a.AH("verbosity"));
			mLogFile		= a.AH("logfile");
			mConnection = GetConnectionName(req);

			// Aggregation information
			//
			JPR dictRepeatElemName = new JPR();

			// If the repeat element is blank, "/json" is used. It prefixes every aggregate and
			// element-map path, so an entry "/text" becomes "/json/text".
			string rep_elem = a.AH("repeatelementpath");
			if(vR.hT(rep_elem))
				rep_elem = "/json";

			// Paths and names are paired by index. The loop count comes from aggregatexpaths only.
			for (int i = 0; i < a.Ax("aggregatexpaths"); i++) 
			{
				dictRepeatElemName.y(rep_elem + a.Kq("aggregatexpaths", i), a.Kq("aggregatenames", i));
			}

			// ElementMap Information
			//
			JPR repEle = new JPR();
			for (int i = 0; i < a.Ax("elmentmapxpaths"); i++) 
			{
				repEle.y( rep_elem + a.Kq("elmentmapxpaths", i), a.Kq("elmentmapnames", i) );
			}

			// Users Information
			//
			for(int i = 0; i < a.Ax("parameter:name"); i++) 
			{
				// Each parameter:name is paired with the parameter:value at the same index.
				// DoAction sends these as query parameters, unless a public stream has none of
				// follow, track or locations, in which case it clears them.
				mParams.y(a.Kq("parameter:name", i), a.Kq("parameter:value", i));
			}

			// filter_level is added only when streamingfilterlevel is set, and it goes into the
			// same mParams that DoAction may clear.
			if (vR.hT(req.AH("streamingfilterlevel")) == false)
			{
				mParams.y("filter_level", req.AH("streamingfilterlevel"));
			} 

			httpClient = new RC(a.Im(), mConnection);
			httpClient.n(this);
			httpClient.L(true);

			mLoggerWriter = new Rf(req);
			mLoggerWriter.BY(false);
			mLoggerWriter.X(false);
			// The stream page size is read with 50 passed to vR.G as the fallback.
			mLoggerWriter.d(vR.G(req.AH("streampagesize"), 50));
			mLoggerWriter.f(Rf.G);

			// The two path dictionaries built above are handed to the writer here, together with
			// rep_elem.
			mLoggerWriter.L(dictRepeatElemName);
			mLoggerWriter.U(repEle, rep_elem, true);

			try
			{
				// DoAction can also run again later, through reconnect, when ll handles a
				// disconnect.
				DoAction();
			}
			catch(System.Exception ex)
			{
				// Every exception, including the vt thrown for an unknown stream type, is rethrown
				// as a vy built from vR.dL.
				throw new vy(vR.dL(ex));
			}
			finally
			{
				// This runs on both success and failure, calling t() only when i() is false.
				if(httpClient.i() == false)
					httpClient.t();
			}
		}


		public void Ks(int streamID) 
		{
			if (ex != null || streamID != 1)
				return;
						
			try 
			{
				mLoggerWriter.J();
			} 
			catch (vt e) 
			{
				ex = e;
			}			
		}


		/// <summary>
		/// Builds a log line for the last control message type: 2 limit, 3 disconnect, 4 scrub geo,
		/// 5 delete. Any other value, including the starting value 1, returns without logging.
		/// mResponse is not reset here, so it keeps the last type.
		/// </summary>
		public void ll(JJE req) 
		{
			Jih buffer = new Jih();

			Jtq row = a.IE();
			if (mResponse == 2) 
			{
				buffer.cq("Response: LIMIT, Track =  ").cq(row.IT("track"));
			} 
			else if (mResponse == 3) 
			{
				buffer.cq("Response: DISCONNECT, ");
				buffer.cq(" Code=").cq(row.IT("code"));
				buffer.cq(" Stream Name=").cq(row.IT("stream_name"));
				buffer.cq(" Reason=").cq(row.IT("reason"));

				// The disconnect code is parsed with vR.FL, and reconnect runs before the log line
				// is written. For example, code 4 calls DoAction again, while code 6 does nothing.
				int code = vR.FL( row.IT("code") );
				reconnect( code );
			} 
			else if (mResponse == 4) 
			{

				buffer.cq("Response: SCRUB GEO, ");
				buffer.cq("User Id=").cq(row.IT("user_id"));
				buffer.cq("User Id Str=").cq(row.IT("user_id_str"));
				buffer.cq("Up To Status Id=").cq(row.IT("up_to_status_id"));
				buffer.cq("Up To Status Id Str=").cq(row.IT("up_to_status_id_str"));
			} 
			else if (mResponse == 5) 
			{

				buffer.cq("Response: DELETE, ");
				buffer.cq("Id=").cq(row.IT("id"));
				// JR.deg serves both as the label text and as the column read from row.
				buffer.cq(JR.deg).cq(row.IT(JR.deg));
				buffer.cq("User Id=").cq(row.IT("user_id"));
				buffer.cq("User Id Str=").cq(row.IT("user_id_str"));
			}
			else
			{
				return;
			}

			// log out the event.
			if (mnVerbosity >= 2)
				fC.h(mLogFile).U(mnVerbosity, "[Connection: " + mConnection + "] " + buffer.ToString());
		}


		public void lv(bfb<Jtq> req) 
		{
		}


		public void qv(int streamID, string newTable) 
		{
		}


		public void E(string streamID, int status, string headers) 
		{
		}


		public void qp(int streamID, string data) 
		{
		}


		public void qT(int streamID, string data) 
		{
		}


		public void qw(string streamID, string name) 
		{
		}


		public void x(int streamID, string csv, string data) 
		{
		}



		//
		// Stream response handlers (unused)
		//

		public void qj(string id, bool[] bDone) { }


		public void R(string id, string name, string value, string path, string expires, bool secure) { }


		public void j(byte[] buffer, string type, string session, string response_header, bool[] bDone) { }


		public void KK(string id) { }


		public void KO(int status) { }


		public void H(string id, int status, string responseHeader) { }


		/// <summary>
		/// Handles one data chunk for stream 1. The steps are: prefix the first chunk, skip the
		/// remainder of a control message, drop a lone line break when nothing is pending, detect
		/// control messages, then either finish a line or keep buffering.
		/// </summary>
		public void I(int streamID, long lNoName, int response, byte[] data) 
		{	
			if (ex != null || streamID != 1)
				return;
						
			try 
			{
				Jih buffer = new Jih();

				mBytesReceived.M(data);
				if (mbFirstReceive == true)
				{
					mbFirstReceive = false;					
					// For example, a first chunk "{\"id\":1}\r\n" becomes "[{\"id\":1}\r\n".
					buffer.cq("[").cq(mBytesReceived.y());
				}
				else
				{
					buffer.cq(mBytesReceived.y());
				}
				
				if (mbMissingBracket == true)
				{
					// The chunk that ends the control message is dropped too. Normal handling
					// resumes with the following chunk.
					if ((buffer.ToString().EndsWith("\r\n") == true) || (buffer.ToString().EndsWith("\r") == true) || (buffer.ToString().EndsWith("\n") == true))
					{
						mbMissingBracket = false;
					}
					return;
				}

				// A chunk that is only "\r\n", "\r" or "\n" is ignored when mBufferText.V() is 0.
				// If text is pending, it falls through and completes that line.
				if (((buffer.ToString().Equals("\r\n") == true) || (buffer.ToString().Equals("\r") == true) || (buffer.ToString().Equals("\n") == true)) && (mBufferText.V() == 0))
				{
					return;
				}

				// Only the start of the current chunk is tested. A matching message is parsed on
				// its own path and never buffered.
				if (ProcessControlMessage(buffer.ToString()) == true)
				{
					mbMissingBracket = true;
					return;
				}

				if ((buffer.ToString().EndsWith("\r\n") == true) || (buffer.ToString().EndsWith("\r") == true) || (buffer.ToString().EndsWith("\n") == true))
				{
					// For example, pending "{\"a\":" plus the chunk "1}\n" gives
					// vR.hL("{\"a\":1}\n") + ",". The buffer is emptied before the text is passed
					// on.
					mBufferText.cq(buffer.ToString());
					string _bufferText = vR.hL(mBufferText.ToString()) + ",";
					mBufferText.h(0);

					mLoggerWriter.C(_bufferText);
				}
				else
				{
					mBufferText.cq(buffer.ToString());
				}
            }
			catch (vt e) 
			{
				// Only vt is caught and stored. Other exception types propagate to the caller.
				ex = e;
			}
		}

		#endregion //Public Methods

		#region Private Methods

		/// <summary>
		/// Returns the connectionid value only when vR.Tf(req.AH(""), false) holds. Otherwise it
		/// returns null.
		/// </summary>
		private static string GetConnectionName(JJE req)
		{
			string connectionName = null;
			if (vR.Tf(req.AH(""), false))
				connectionName = req.AH("connectionid");
			return connectionName;
		}

		/// <summary>
		/// Matches the exact compact opening of each control message, with no whitespace allowed.
		/// For example, "{\"limit\":{\"track\":5}}" sets mResponse to 2 and parses the text at
		/// "/json/limit" with a fresh Rf. On no match it returns false and leaves mResponse
		/// unchanged.
		/// </summary>
		private bool ProcessControlMessage(string responseBuffer) {
			string xpath = "";
			Rf loggerWriter = new Rf(a);
			loggerWriter.h(this);
			
			if (responseBuffer.StartsWith("{\"disconnect\":{")) 
			{
				xpath = "/json/disconnect";
				mResponse = 3;
			} 
			else if (responseBuffer.StartsWith("{\"delete\":{")) 
			{
				xpath = "/json/delete/status";
				mResponse = 5;
			} 
			else if (responseBuffer.StartsWith("{\"limit\":{")) 
			{
				xpath = "/json/limit";
				mResponse = 2;
			} 
			else if (responseBuffer.StartsWith("{\"scrub_geo\":{")) 
			{
				xpath = "/json/scrub_geo";
				mResponse = 4;
			} 
			else {
				return false;
			}
			
			loggerWriter.i(responseBuffer, xpath);

			return true;
		}

		/// <summary>
		/// Only disconnect codes 1, 4, 7, 10, 11 and 12 restart the stream. All other codes leave
		/// it stopped.
		/// </summary>
		private void reconnect(int code) 
		{
			switch (code) 
			{
				case 1:
				case 4:
				case 7:
				case 10:
				case 11:
				case 12:
					DoAction();
					break;
				default:
					break;
			}
		}

		private void DoAction() 
		{
			// Cleanup from previous execution.
			o();

			string url = "";
			string method = "GET";

			// The stream type is lower-cased, so "Public" and "PUBLIC" both select the public
			// stream.
			string streamType = a.AH("streamtype").ToLower();

			// public stream
			if (streamType.Equals("public")) 
			{
				// Any of follow, track or locations selects the filter endpoint with POST.
				// Otherwise the sample endpoint is used and mParams is cleared. That clearing also
				// affects later reconnects, which reuse the same dictionary.
				if (mParams.ContainsKey("follow") == true || mParams.ContainsKey("track") == true || mParams.ContainsKey("locations") == true) 
				{
					url = "https://stream.twitter.com/1.1/statuses/filter.json";
					method = "POST";
				} 
				else 
				{
					url = "https://stream.twitter.com/1.1/statuses/sample.json";
					mParams.Clear();
				}
			} 
			else if (streamType.Equals("user")) 
			{
				url = "https://userstream.twitter.com/1.1/user.json";
			} 
			else if (streamType.Equals("site")) 
			{
				url = "https://sitestream.twitter.com/1.1/site.json";
			} 
			else 
			{
				// Any type other than public, user or site throws vt with code "500", which Ou
				// rethrows as vy.
				throw new vt("500", "Invalid stream type.");
			}

			L(httpClient, method, url, mParams);
		}

		#endregion //Private Methods

		/// <summary>
		/// Builds the operation's rsb:info description from fixed text and shared JRt fragments.
		/// There are no inputs of its own.
		/// </summary>
		public string sc() {
			Jih b = new Jih();

			b.cq("<rsb:info desc='Stream for status messages.'>");
			b.cq(JRt.det);
			b.cq(JRt.deu);
			b.cq(JRt.C(""));
			b.cq(JRt.y(""));
			b.cq(JRt.f("from_user_"));
			b.cq( JRt.w );
			b.cq("</rsb:info>");
			
			return b.ToString();
		}




	}
}
