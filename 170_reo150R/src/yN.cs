/*
 * Feeds response text to the cM parser and forwards the parser's events to a Ys driver. Input
 * arrives through d or through hI, ho and hv, which record the method code and data with Ks and KC
 * and can reject a non-JSON content type before parsing. The event overrides map each callback
 * onto a differently named driver method when the provider implements Ys; Q and the six-argument h
 * stay silent while ada is non-null. n reads and writes the named settings, most of which live on
 * parseDriver, which is disposed in W.
 */
namespace reo150R
{
	using System;

	/// <summary>
	/// <para>
	/// Class parsing response data and forwarding the parser events.
	/// </para>
	/// </summary>
	internal sealed class YN : YU, Ye
	{
		private static byte[] bom = new byte[] { 0xEF, 0xBB, 0xBF };
		
		/// <summary>
		/// When true, Parse(int, string) rejects any response whose mt() lacks "json".
		/// </summary>
		private bool isJsonByDefault = false;
		
		private cM parseDriver;
		
		/// <summary>
		/// Stays null unless the provider implements Ys, so every forwarding method checks it.
		/// </summary>
		private Ys driver;
		
		/// <summary>
		/// When non-empty, each parse is followed by a parseDriver.T check against this value,
		/// which can end in error 0.
		/// </summary>
		private string hostname;
		
		/// <summary>
		/// While false, d resets the parser before each call; while true, parser state carries over
		/// between d calls.
		/// </summary>
		private bool supportStreamingInput = false;
	
		
		/// <summary>
		/// <para>
		/// Creates a new instance of the YN class.
		/// </para>
		/// </summary>
		public YN(object provider, object dataFeedServer) : base(provider, dataFeedServer)
		{
			if (provider is Ys)
			{
				this.driver = (Ys) provider;
			}
						
			// Must be created before H() runs, since H calls FX on it.
			this.parseDriver = new cM(this, adc);
			
			try
			{
				// Iv errors from the initial reset are swallowed so that construction still
				// succeeds.
				H();
			}
			catch (Iv)
			{
			}
		}
		
		public override void W(bool disposing)
		{
			if (parseDriver != null)
			{
				parseDriver.Dispose();
			}
			
			base.W(disposing);
		}
		
		/// <summary>
		/// <para>
		/// Gets whether a JSON content type is required.
		/// </para>
		/// </summary>
		public bool q()
		{
			bool isJsonByDefault = this.isJsonByDefault;
			
			
			return isJsonByDefault;
		}
		
		/// <summary>
		/// <para>
		/// Sets whether a JSON content type is required.
		/// </para>
		/// </summary>
		public void H(bool isJsonByDefault)
		{
			this.isJsonByDefault = isJsonByDefault;
		}
		
		/// <summary>
		/// For each name, conn.S() selects a read that returns the current value as a string, and
		/// otherwise the value from conn.O() is stored. Unknown names go to the base.
		/// </summary>
		protected internal override string n(IQ conn)
		{
			if (conn.d("CacheContent"))
			{
				if (conn.S())
				{
					return Convert.ToString(this.parseDriver.Fn());
				}
				
				
				this.parseDriver.H(conn.O());
				
				return "";
			}
			
			
			if (conn.d("RequireJSONContentType"))
			{
				if (conn.S())
				{
					return Convert.ToString(q());
				}
				
				
				H(conn.O());
				
				return "";
			}
			
			
			if (conn.d("ReturnRawString"))
			{
				if (conn.S())
				{
					// The stored flag is the inverse of ReturnRawString, so both the read and the
					// write negate it.
					return Convert.ToString(!this.parseDriver.FR());
				}
				
				
				this.parseDriver.i(!conn.O());
				
				return "";
			}
			
			
			if (conn.d("AttachedFile"))
			{
				if (conn.S())
				{
					// AttachedFile is read and written as a string through the Yh view instead of
					// a boolean.
					return ((Yh) this).c();
				}
				
				
				((Yh) this).m(conn.i());
				
				return "";
			}
			
			
			if (conn.d("IgnoreExtraChars"))
			{
				if (conn.S())
				{
					return Convert.ToString(this.parseDriver.Fj());
				}
				
				
				this.parseDriver.w(conn.O());
				
				return "";
			}
			
			
			if (conn.d("SupportStreamingInput"))
			{
				if (conn.S())
				{
					return Convert.ToString(supportStreamingInput);
				}
				
				
				supportStreamingInput = conn.O();
				
				return "";
			}
			
			
            if (conn.d("FireEventsOnBrackets"))
            {
                if (conn.S())
                {
                    return Convert.ToString(this.parseDriver.FW());
                }

                
                this.parseDriver.A(conn.O());
                
                return "";
            }
			
			
			if (conn.d("FireCharactersByXText"))
			{
				if (conn.S())
				{
					return Convert.ToString(this.parseDriver.Fl());
				}
				
				
				this.parseDriver.S(conn.O());
				
				return "";
			}
			
			
			if (conn.d("XPathZeroBased"))
			{
				if (conn.S())
				{
					return Convert.ToString(this.parseDriver.FE());
				}
				
				
				this.parseDriver.G(conn.O());
				
				return "";
			}
				
			else
			{
				return base.n(conn);
			}
		}
		
		/// <summary>
		/// Initializes the protocol driver to a starting state.
		/// </summary>
		public void H()
		{
			// Restores the starting state: id -1, empty hostname, method code 4, "text/xml"
			// content type and a cleared parser.
			id(-1L);
			
			hostname = "";
			KL(Yt.acu);
			Ks(4);
			KO("text/xml");
			this.parseDriver.FX();
		}
		
		/// <summary>
		/// Parses the specified data.
		/// </summary>
		public void d(System.String queryString)
		{
			// The parser is cleared only when streaming input is off.
			Parse(queryString, !supportStreamingInput);
		}
		
		
		/// <summary>
		/// Parses incoming data.
		/// </summary>
		public override void hI(string data)
		{
			Parse(1, data);
		}
		
		
		/// <summary>
		/// Parses incoming data.
		/// </summary>
		public override void ho(string queryData)
		{
			Parse(2, queryData);
		}
		
		/// <summary>
		/// Parses incoming data.
		/// </summary>
		public override void hv(string data)
		{
			Parse(5, data);
		}
		
		/// <summary>
		/// Parses incoming method data.
		/// </summary>
        /// <param name="method"></param>
        /// <param name="data"></param>
		private void Parse(int method, System.String data)
		{
			// The data and the method code are recorded before the content-type test, so they are
			// kept even when that test throws.
			KC(data);
			Ks(method);
			
			if (q())
			{
				// The match is case-sensitive, so q() true with mt() "text/xml" or
				// "application/JSON" throws 10232.
				if (mt().IndexOf("json") < 0)
				{
					System.String msg = "Server returned unexpected content type \"" + mt() + "\".";
                    throw new Iv(10232, msg);
				}
			}
			
			// This path always clears the parser before parsing.
			Parse(((Yt) this).x.G(mn()), true);
		}
		
		
		/// <summary>
		/// Parses incoming data.
		/// </summary>
		private void Parse(System.String data, bool clearPostData)
		{
			if (clearPostData)
			{
				this.parseDriver.FX();
			}
			
			this.parseDriver.lv(data);
			
			if (hostname.Length > 0)
			{
				// A true result stores hostname through lJ and throws Iv 0, whose message is the
				// Dh() value.
				if (this.parseDriver.T(hostname))
				{
					this.parseDriver.lJ(hostname);
					throw new Iv(0, this.parseDriver.Dh());
				}
			}
		}
		
		public void L(bool jsonDocument)
		{
			this.parseDriver.J(jsonDocument);
		}
		
		public hk m()
		{
			hk jsonParser = this.parseDriver.Ft();
			
			return jsonParser;
		}
		
		public System.String y()
		{
			System.String parserType = this.parseDriver.Fz();
			
			return parserType;
		}
		
		public System.String f()
		{
			System.String cacheFile = this.parseDriver.DB();
			
			return cacheFile;
		}
		
		
		public void f(System.String filepath)
		{
			this.parseDriver.lJ(filepath);
		}
		
		public System.String J()
		{
			System.String AttachedFile = this.parseDriver.Dh();
			
			return AttachedFile;
		}
		
		public void k(System.String hostname)
		{
			this.hostname = hostname;
		}
		
		/// <summary>
		/// Each event goes to the Ys method with the matching argument list; the names differ, for
		/// example D maps to o.
		/// </summary>
		public override void D(int p1, string p2)
		{
			if (this.driver != null)
			{
				this.driver.o(p1, p2);
			}
		}
		
		public override void h(string p1, int p2, string p3, string p4)
		{
			if (this.driver != null)
			{
				this.driver.p(p1, p2, p3);
			}
		}

		public override void p(int p1, string p2)
		{
			if (this.driver != null)
			{
				this.driver.v(p1, p2);
			}
		}
		
		public override void F(int p1, string p2)
		{
			if (this.driver != null)
			{
				this.driver.K(p1, p2);
			}
		}
		
		/// <summary>
		/// Suppressed whenever ada is non-null.
		/// </summary>
		public override void Q(string p1, string p2)
		{
			if (this.driver != null && ada == null)
			{
				this.driver.Y(p1, p2);
			}
		}
		
		public override void g(string p1, bool[] p2)
		{
			if (this.driver != null)
			{
				this.driver.a(p1, p2);
			}
		}
		

		public override void h(string p1, string p2, string p3, string p4, string p5, bool p6)
		{
			// Like Q, this event is not forwarded while ada is non-null.
			if (this.driver != null && ada == null)
			{
				this.driver.s(p1, p2, p3, p4, p5, p6);
			}
		}

		public override void F(string p1, int p2, string p3)
		{
			if (this.driver != null)
			{
				this.driver.M(p1, p2, p3);
			}
		}
		
		/// <summary>
		/// Raw bytes go to hj unchanged.
		/// </summary>
		public void hY(byte[] data)
		{
			if (this.driver != null)
			{
				this.driver.hj(data);
			}
		}
		
		public void ha(string p1)
		{
			if (this.driver != null)
			{
				this.driver.hW(p1);
			}
		}
		
		public void hX(System.String p1)
		{
			if (this.driver != null)
			{
				this.driver.hE(p1);
			}
		}
		
		public void hR(System.String p1)
		{
			if (this.driver != null)
			{
				this.driver.hl(p1);
			}
		}
	}
}
