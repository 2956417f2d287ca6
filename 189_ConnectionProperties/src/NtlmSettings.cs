/*
 * Holds NTLM credentials, a token buffer and options, and exposes the options by name through
 * GetSetting. Before it calls SetBusy, the constructor calls a() on all six buffers and sets
 * pendingOperations to zero, so that first SetBusy call cannot fail the busy check. Changing the
 * platform-API flag goes through SetBusy. SetBusy refuses a change while pendingOperations is
 * non-zero and passes an accepted value to the Ijd context.
 */
using ConnectionProperties;
using oto2414;
using oto2460;
using oto2463;
using oto2479;
using oto2500;
namespace ConnectionProperties
{
		internal sealed class NtlmSettings : EmptyBytes
	{
		private Ijd ntlmContext;
		private bool encodeToken;
		private bool decodeToken;
		private bool usePlatformApi;
		private int pendingOperations;
		private Nsy owner;
		private TextBuilder userName = new TextBuilder();
		private TextBuilder password = new TextBuilder();
		private TextBuilder extraBuffer1 = new TextBuilder();
		private TextBuilder token = new TextBuilder();
		private TextBuilder extraBuffer2 = new TextBuilder();
		private TextBuilder extraBuffer3 = new TextBuilder();
		/// <summary>
		/// owner stays null unless a is an Nsy.
		/// </summary>
		public NtlmSettings(object a, object c) : base(c)
		{
			bool d = !(a is Nsy);
			if (!d)
			{
				owner = (Nsy)a;
			}
			ntlmContext = new Ijd(false);
			ResetBuffers();
			encodeToken = true;
			this.decodeToken = true;
			usePlatformApi = false;
			SetBusy(usePlatformApi);
		}

		public void AddUserName(string a)
		{
			userName.B(a);
		}

		public void AddPassword(string a)
		{
			password.B(a);
		}

		/// <summary>
		/// Only 1 leads to e(false); every other value, including 0 and negative values, leads to
		/// e(true).
		/// </summary>
		public void SetWorkstationMode(int a)
		{
			bool c = !(a == 1);
			if (!c)
			{
				ntlmContext.e(false);
			}
			else
			{
				ntlmContext.e(true);
			}
		}

		/// <summary>
		/// token.C() runs after each append while decodeToken is true, which the constructor makes
		/// the default.
		/// </summary>
		public void AppendToken(byte[] a)
		{
			token.i(a);
			bool c = !this.decodeToken;
			if (!c)
			{
				token.C();
			}
		}

		/// <summary>
		/// Setting the same value again is allowed even while operations are pending, since the
		/// check fails only when pendingOperations is non-zero and a differs from the current flag.
		/// </summary>
		public void SetBusy(bool a)
		{
			bool c = pendingOperations == 0 || usePlatformApi == a;
			if (!c)
			{
				throw new EdiException(101, "Component is busy.");
			}
			usePlatformApi = a;
			ntlmContext.N(usePlatformApi);
		}

		protected internal override string GetSetting(ChannelRequest a)
		{
			string c;
			bool d = !a.u("UsePlatformNTLMAPI");
			if (!d)
			{
				d = !a.l();
				if (!d)
				{
					c = usePlatformApi ? "True" : "False";
					return c;
				}
				// Enabling the platform API throws 702 when EmptyBytes.j() is false. Disabling it
				// never throws here, though SetBusy may still refuse the change with 101.
				d = EmptyBytes.j() || !a.G();
				if (!d)
				{
					throw new EdiException(702, "UsePlatformNTLMAPI is not supported on this operating system.");
				}
				SetBusy(a.G());
			}
			else
			{
				d = !a.u("Workstation");
				if (!d)
				{
					d = !a.l();
					if (!d)
					{
						c = ntlmContext.j();
						return c;
					}
					ntlmContext.o(a.i());
				}
				else
				{
					d = !a.u("EncodeToken");
					if (!d)
					{
						d = !a.l();
						if (!d)
						{
							c = encodeToken ? "True" : "False";
							return c;
						}
						encodeToken = a.G();
					}
					else
					{
						d = !a.u("DecodeToken");
						if (!d)
						{
							d = !a.l();
							if (!d)
							{
								c = this.decodeToken ? "True" : "False";
								return c;
							}
							this.decodeToken = a.G();
						}
						else
						{
							d = !a.u("");
							if (!d)
							{
								d = !a.l();
								if (!d)
								{
									c = ntlmContext.r() ? "True" : "False";
									return c;
								}
								ntlmContext.D(a.G());
							}
							else
							{
								// CurrentNTLMUser is answered only when a.l() holds; otherwise,
								// like any unknown name, it goes to base.GetSetting.
								d = !a.u("CurrentNTLMUser") || !a.l();
								if (!d)
								{
									c = ((ntlmContext == null) ? "" : ntlmContext.V());
									return c;
								}
								c = base.GetSetting(a);
								return c;
							}
						}
					}
				}
			}
			c = "";
			return c;
		}

		private void ResetBuffers()
		{
			userName.a();
			password.a();
			this.extraBuffer2.a();
			token.a();
			extraBuffer1.a();
			extraBuffer3.a();
			pendingOperations = 0;
		}
	}

}
