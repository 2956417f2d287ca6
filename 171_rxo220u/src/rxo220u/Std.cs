/*
 * Handles the IJ and L events itself from config settings until an Sel listener is attached
 * through i, and from then on forwards those events to the listener.
 */
namespace rxo220u
{
	internal sealed class Std : Stp, SMM.eb, SMM.eH, SMM.eA, SMM.ei
	{

		private readonly string sslCert;

		private readonly string logFile;

		private readonly Seh config;

		private readonly JQl<string> logModules;

		private Sel listener;

		public Std(Seh config)
		{
			this.config = config;
			this.sslCert = pO.Qf(config.K("SSLServerCert"), config.K("SSLCert"));
			this.logFile = config.K("Logfile");
			this.logModules = SMM.O(config);
		}

		public void i(object obj) 
		{
			this.listener = (Sel) obj;
			base.C(this.listener);
		}

		public override void IJ(int i0, string str0, string str1)
		{
			// With no listener, log lines go to the configured Logfile if one is set, and are
			// dropped otherwise.
			if (listener == null)
			{
				if (!pO.YF(this.logFile))
				{
					SMM.n(this.config, this.logModules, this.logFile, i0, str0, str1);
				}

				return;
			}
			this.listener.o(i0, str0, str1);
		}

		public override void L(byte [] b, string str, string str2, string str3, bool [] flags)
		{
			if (listener != null)
			{
				listener.s(b, str, str2, str3, flags);
				return;
			}
			
			// With no listener, flags[0] is set from Sl.m using the configured certificate and log
			// file, unless it is already true; an Af from Sl.m leaves it unchanged.
			if (!flags [0])
			{
				try
				{
					flags [0] = Sl.m(this.sslCert, this.logFile, b, false);
				}
				catch (Af)
				{
				}
			}
		}

	}
}
