/*
 * Reads the real-time tweet stream and turns it into rows. PY loads the limit, timeout, verbosity
 * and pass-through stream parameters, sets up one JG parser shared with the callbacks, and opens
 * the stream through OpenStream with this object handed to http.D. C then takes raw chunks for
 * channel 1, joins partial lines in lineBuffer, and feeds each complete line to the parser as one
 * element of a JSON array. Disconnect, delete, limit and scrub_geo notices are parsed separately,
 * so FC can log them and reconnect on some disconnect codes.
 */
using System;

namespace rto200H{
    internal class StreamTweets : TwitterOperationBase, TK, @do, dK, JC{
        /// <summary>
        /// Kind of the last control message, set by HandleControlMessage and read by FC: 2 is
        /// limit, 3 disconnect, 4 scrub_geo and 5 delete. The starting value 1 makes FC return
        /// without logging.
        /// </summary>
        private int messageType = 1;
        private int verbosity = 1;
        /// <summary>
        /// 0 means no row limit; rowCount counts complete lines fed to the parser, not only tweets.
        /// </summary>
        private int rowLimit = 0;
        private int rowCount = 0;
        /// <summary>
        /// In milliseconds; 0 turns the idle check off, and lastActivity then stays 0.
        /// </summary>
        private int streamTimeout = 0;
        private long lastActivity = 0L;

        /// <summary>
        /// The first decoded chunk gets a leading '[' so the lines, each followed by ',', read as
        /// one JSON array.
        /// </summary>
        private bool isFirstChunk = true;
        private bool skipUntilLineEnd = false;

        private Kr pendingError;

        private dGS lineBuffer = new dGS();
        private string logFile;
        private string connectionId;
        private dBA streamParameters = new dBA();

        private oq decoder = new oq();

		private JG parser;
        private dh http;
        private JW request;
        private dYB input;

		public void PY(drp context){
			this.Context = context;
            if(!(oA.GK(context.Ak("limit")))){
                this.rowLimit = oA.b(context.Ak("limit"), 0);
            }
            if(!(oA.GK(context.Ak("streamtimeout")))){
                // streamtimeout is given in seconds, so 30 becomes 30000 here.
                streamTimeout = 1000 * oA.b(context.Ak("streamtimeout"), streamTimeout);
            }
            verbosity = oA.Ge(GetInput("verbosity"));
            logFile = GetInput("logfile");
            connectionId = GetConnectionId(context);
			dBA elementMap = new dBA();
			dBA aggregates = new dBA();
			// repeatelementpath becomes /json when oA.GK returns true for it. Every aggregate and
			// element-map key below is that path followed by the configured xpath.
			string repeatPath = this.Context.Ak("repeatelementpath");
			if(oA.GK(repeatPath)){
				repeatPath = "/json";
			}
			for(int index = 0; index < this.Context.Ad("aggregatexpaths"); index++){
                aggregates.x(repeatPath + this.Context.TH("aggregatexpaths", index), this.Context.TH("aggregatenames", index));
            }
			for(int index = 0; index < this.Context.Ad("elementmapxpaths"); index++){
                elementMap.x(repeatPath + this.Context.TH("elementmapxpaths", index), this.Context.TH("elementmapnames", index));
            }
            for(int index = 0; index < this.Context.Ad("parameter:name"); index++){
				this.streamParameters.x(this.Context.TH("parameter:name", index), this.Context.TH("parameter:value", index));
			}
            if(!(oA.GK(context.Ak("streamingfilterlevel")))){
				this.streamParameters.x("filter_level", context.Ak("streamingfilterlevel"));
			}
			this.input = this.Context.dB();
			this.request = new JW(this.input);
			this.http = new dh(this.request);
			this.http.D(this);
			this.parser = new JG(context);
			this.parser.E(false);
			this.parser.Q(false);
			this.parser.j(oA.b(context.Ak("streampagesize"), 50));
			this.parser.s(JG.P);
			this.parser.i(aggregates);
            this.parser.x(elementMap, repeatPath, true);
			try
			{
				this.ResetTimer();
				this.OpenStream();
			}
			catch(Exception ex){
                // An exception whose oA.ah text is "Interrupted." ends the stream quietly; any
                // other is rethrown as an oS. parser.p() runs in every case.
                if(!(oA.ah(ex).Equals("Interrupted."))){
                    throw new oS(oA.ah(ex));
                }
			}
			finally
			{
				this.parser.p();
			}
		}

		private void ResetTimer(){
            lastActivity = streamTimeout > 0 ? dBY.x() : 0L;
		}

		private void CheckTimeout(){
            // For example, with a 30000 timeout and lastActivity at 1000, a chunk arriving when
            // dBY.x() is 31001 gives 30001 > 30000, so http.G() is called. This is the same call
            // used when the row limit is hit.
            if(lastActivity > 0L && streamTimeout > 0 && (dBY.x() - lastActivity) > streamTimeout){
                this.http.G();
            }
		}

		private static string GetConnectionId(drp context){
			string id = null;
            if(oA.PP(context.Ak(""), false)){
                id = context.Ak("connectionid");
            }
            return id;
        }

		private void OpenStream(){
			Initialize();
			string url = "";
			string method = "GET";
			string streamType = "public";
			if(streamType.Equals("public")){
                // Any of follow, track or locations selects the filter endpoint with POST.
                // Otherwise the sample endpoint is used with GET, and streamParameters is cleared
                // for good, so a later reconnect also sends none.
                if(this.streamParameters.ContainsKey("follow") || this.streamParameters.ContainsKey("track") || this.streamParameters.ContainsKey("locations")){
                    url = "https://stream.twitter.com/1.1/statuses/filter.json";
                    method = "POST";
                }else{
                    url = "https://stream.twitter.com/1.1/statuses/sample.json";
                    this.streamParameters.Clear();
                }
			}else if(streamType.Equals("user")){
                url = "https://userstream.twitter.com/1.1/user.json";
			}else if(streamType.Equals("site")){
                url = "https://sitestream.twitter.com/1.1/site.json";
			}else{
				throw new Kr("500", "Invalid stream type.");
			}
			Client.H(this.http, this.request, this.input, method, url, this.streamParameters, this.Context, false, null, false);
		}

		public void FC(drp context){
			dGS message = new dGS();
            dYB row = this.Context.dY();
            if(this.messageType == 2){
				message.In("Response: LIMIT, Track =  ").In(row.IB("track"));
			}else if(this.messageType == 3){
                message.In("Response: DISCONNECT, ");
                message.In(" Code=").In(row.IB("code"));
                message.In(" Stream Name=").In(row.IB("stream_name"));
                message.In(" Reason=").In(row.IB("reason"));
                this.ReconnectOnDisconnect(oA.Ge(row.IB("code")));
			}else if(this.messageType == 4){
                message.In("Response: SCRUB GEO, ");
                message.In("User Id=").In(row.IB("user_id"));
                message.In("User Id Str=").In(row.IB("user_id_str"));
                message.In("Up To Status Id=").In(row.IB("up_to_status_id"));
                message.In("Up To Status Id Str=").In(row.IB("up_to_status_id_str"));
			}else if(this.messageType == 5){
                message.In("Response: DELETE, ");
                message.In("Id=").In(row.IB("id"));
                message.In("").In(row.IB(""));
                message.In("User Id=").In(row.IB("user_id"));
                message.In("User Id Str=").In(row.IB("user_id_str"));
            }else return;
            // Messages are logged only at verbosity 2 or above, prefixed with the connection id.
            if(this.verbosity >= 2){
                KK.FO(this.logFile).s(this.verbosity, "[Connection: " + this.connectionId + "] " + message.ToString());
            }
		}

        public void FB(ENX<dYB> rows){
        }

		/// <summary>
		/// This handler and the others that only return ignore their arguments. Work is done only
		/// by I(int), k(string, string) and C(int, long, int, byte[]).
		/// </summary>
		public void A(int code, string text){
			return;
		}

		public void L(string name, int code, string text){
			return;
		}

		public void I(int code, string text){
			return;
		}

        public void I(int channel){
            // For channel 1 with no error held, this runs parser.p(), the same call PY makes in
            // its finally block, and keeps any Kr it throws.
            if(!(this.pendingError != null) && channel == 1){
                try{
                    this.parser.p();
                }catch(Kr ex){
                    this.pendingError = ex;
                }
            }
        }
		
		public void d(int code, string text){
			return;
		}

		public void k(string header, string value){
            if(oA.PS(header, "Content-type")){
				this.parser.U(value);
			}
		}

		public void W(int code, string name, string text){
			return;
		}

		public void q(string text, bool[] flags){
			return;
		}

		public void B(string first, string second, string third, string fourth, string fifth, bool flag){
			return;
		}

		public void C(byte[] data, string first, string second, string third, bool[] flags){
			return;
		}

		public void d(string text){
			return;
		}

		public void k(int code){
			return;
		}

		public void M(string name, int code, string text){
			return;
		}

		public void C(int channel, long position, int length, byte[] data){
			if(this.pendingError != null || channel != 1){
                return;
			}
			try
			{
				// The idle check runs on every chunk, even empty ones, but only complete lines
				// reset the timer.
				this.CheckTimeout();
				if(data.Length == 0){
					return;
                }
				if(data.Length == 2 && data[0] == 13 && data[1] == 10){
                    return;
                }
				string text = "";
				this.decoder.N(data);
				if (this.isFirstChunk) {
					this.isFirstChunk = false;
					text = Convert.ToChar(91) + this.decoder.o();
				} else {
					text = this.decoder.o();
				}
                int status = this.http.e();
				if(status == 416 || status == 406){
					throw JNA.s("" + status, text, new object[]{""});
				}
                if(this.skipUntilLineEnd){
                    if (text.EndsWith("\r\n") || text.EndsWith("\r") || text.EndsWith("\n")){
                        this.skipUntilLineEnd = false;
                    }
                    return;
                }
				// A chunk that starts a control message is parsed separately, and the rest of its
				// line is skipped rather than fed to the main parser.
				if(this.HandleControlMessage(text)){
                    this.skipUntilLineEnd = true;
					return;
				}
				// For a complete line, CR LF pairs are removed, blank text is ignored, and
				// one-character text is trimmed before joining the buffer. Back-to-back objects
				// get a comma: buffered {"a":1} plus {"b":2} with CR LF becomes {"a":1},{"b":2}
				// before oA.qN, and a trailing ',' separates it from the next line.
				if (text.EndsWith("\r\n") || text.EndsWith("\r") || text.EndsWith("\n")) {
					text = text.Replace("\r\n", "");
                    if(text.Trim().Length == 0){
                        return;
                    }
                    if(text.Trim().Length == 1){
                        text = text.Trim();
                    }
                    this.lineBuffer.In(text);
					text = oA.qN(this.lineBuffer.ToString().Replace("}{", "},{")) + Convert.ToChar(44);
					this.lineBuffer.i(0);
					this.parser.f(text);
					rowCount++;
                    // With limit 10, the tenth complete line calls http.G().
                    if(this.rowLimit > 0 && rowCount >= this.rowLimit){
                        this.http.G();
                    }
					ResetTimer();
				} else {
					text = text.Replace("}{", "},{");
					lineBuffer.In(text);
				}
			}
			catch(Kr ex)
			{
				pendingError = ex;
			}
		}
		
		private bool HandleControlMessage(String text){
			String path = "";
			JG controlParser = new JG(this.Context);
			controlParser.D(this);
			if(text.StartsWith("{\"disconnect\":{")){
                path = "/json/disconnect";
                messageType = 3;
			} else if(text.StartsWith("{\"delete\":{")){
                path = "/json/delete/status";
                messageType = 5;
			}else if(text.StartsWith("{\"limit\":{")){
                path = "/json/limit";
                messageType = 2;
			}else if(text.StartsWith("{\"scrub_geo\":{")){
                path = "/json/scrub_geo";
                messageType = 4;
			}else{
				return false;
            }
			controlParser.i(text, path);
			return true;
		}
		
		private void ReconnectOnDisconnect(int code){
			bool reconnect = true;
			// Codes 1, 4, 7, 10, 11 and 12 reopen the stream with the same http, request and
			// parameters; any other code, such as 6, does not.
			switch(code){
                case 1:
                case 4:
                case 7:
                case 10:
                case 11:
                case 12:
                    reconnect = true;
                    break;
                default:
                    reconnect = false;
                    break;
			}
            if(reconnect){
                this.OpenStream();
            }
		}

		public string PG(){
			string result = "";
			return result;
		}
	}
}//End of namespace
