/*
 * Drives a file-transfer client built from WPX settings. The constructor copies host, port,
 * credentials, timeout and TLS mode onto a nested Client, then passes the client to three WTO
 * calls. iE and iq delegate to WTO with the client and the shared WPg sink, and iq turns a
 * "directory not found" failure into an empty result. The nested Client answers certificate and
 * log callbacks itself unless a WPP handler has been attached through iC.
 */
using System;
using System.IO;

namespace rxo200P
{
    internal sealed class WTM : WMc
    {
        private readonly WTM.Client client;
        private readonly WPX settings;
        private readonly WPg sink;

        internal WTM (WPX settings, WPg sink)	
		{
			this.settings = settings;
            this.sink = sink;

			client = new WTM.Client (settings);
        		
			client.t (2);
			client.s (settings.Y ("host", ""));
			client.e (int.Parse (settings.Y ("port", "21")));
			
    		// A "secure" value of true in any letter case sets mode 0 here; a non-empty SSLMode
    		// read below still overrides it through client.h.
    		bool flag = "true".Equals (settings.g ("secure", "").ToLower ());
    		if (flag)
    		{
    			client.r (0);
    		}
    		
    		client.A (settings.U("user"));
			client.I (settings.U("password"));
			client.d (settings.J ("Timeout", 60));
				
			string sslMode = settings.U("SSLMode");
			flag = LF.Sk (sslMode);
			if (!flag)
			{
				// Implicit mode moves the port to 990, replacing the port setting, which otherwise
				// defaults to 21.
				flag = LF.CY (sslMode, "IMPLICIT");
				if (flag)
				{
					client.e (990);
				}
				
				client.h (sslMode);
			}
			
			client.OR ("MaskSensitive=true");
			
			WTO.F (client, settings);
			WTO.r ((WTO.dC) client, settings);
			WTO.s (client, settings);
		}
		
		public void iE (WPB file)
		{
			WTO.p (client, sink, file);
		}

		public WPB[] iq (WPB folder)
		{
			WPB[] entries = new WPB[] {};
			
			try
			{
				entries = WTO.r ((WTO.dk) client, settings, sink, folder.X());	
			} catch (System.Exception e) {
				string message = LF.jQ (e);
				// Only this message text is tolerated; any other failure is rethrown wrapped in
				// OB.
				bool missing = message.Contains ("directory not found");
				if (!missing)
				{
					throw new OB (e);
				}
			}
			
			WPB[] result = entries;
			return result;
		}

		public void OO ()
		{
			sink.F ();
			client.OS ();
		}
		
		public void Ov ()
		{
			sink.r ();
			client.Dispose ();
		}
		
		public static int[] r()
		{
			int[] sources = new int[] { 8, 9 };
			return sources;
		}
		
		internal sealed class Client : WTP, WTO.dk, WTO.dC, WTO.dV 
		{
			public Client (WPX settings) 
			{
				serverCert = LF.Cp (settings.U("SSLServerCert"), settings.U("SSLCert"));
				logFile = settings.U("Logfile");
				verbosity = LF.Ch (settings.U("Verbosity"), -1);
			}

			public void iC (object listener)
			{
				handler = (WPP) listener;
				c (handler);
			}

			public void Oj()
			{
				U ();
			}

			/// <summary>
			/// With no handler, a certificate not already accepted is checked by WH.h against the
			/// configured server certificate; an HB thrown there is swallowed, leaving accept[0]
			/// unchanged.
			/// </summary>
			public override void H (byte[] cert, string subject, string issuer, string status, bool[] accept)
			{
				bool delegated = (handler != null);
				if (delegated)
				{
					handler.w (cert, subject, issuer, status, accept);
				} else {
					delegated = accept [0];
					if (!delegated)
					{
						try {
							accept[0] = WH.h (serverCert, logFile, cert, false);
						} catch (HB) {
						}
					}
				}
			}
			
			public override void GL (int level, string message)
			{
				bool delegated = (handler != null);
				if (delegated)
				{
					handler.GS (level, message);
				} else {
					delegated = LF.Sk (logFile);
					if (!delegated)
					{
						WTO.l (logFile, verbosity, level, message);
					}
				}	
			}

			public string ii(int index)
			{
				string result = null;
				return result;
			}

			public void iM (iyZ stream)
			{
				V ((Stream) stream);
			}

			public void iL (iyZ stream)
			{
				U ((Stream) stream);
			}
			
			private readonly string serverCert;
			private readonly string logFile;
			private readonly int verbosity;
			private WPP handler;
		}
	}
}
