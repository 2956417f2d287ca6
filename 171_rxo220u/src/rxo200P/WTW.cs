/*
 * Builds a storage client from a WPX settings bag and offers listing, single-file transfer, OO and
 * disposal on it. The constructor selects the service provider first, because authentication
 * branches on it. It then copies most settings through as configuration strings, sets the timeout
 * and the transfer flags, and runs the provider-specific credential setup. Last, it hands logging,
 * proxy, firewall and certificate setup to the WTO helpers. The nested dn subclass adds a
 * switchable listener, plus a certificate check and file logging that apply while no listener is
 * attached.
 */
using rxo200P;
using System;
using System.IO;
using ws201F;


namespace rxo200P
{
	internal sealed class WTW : WMc
	{
		/// <summary>
		/// Implements all four WTO interfaces on top of WTH, so one object serves every WTO helper.
		/// </summary>
		internal sealed class dn : WTH, WTO.dk, WTO.dC, WTO.dM, WTO.dV
		{
			private readonly string serverCertificate;

			private readonly string logFile;

			private readonly WPX settings;

			private readonly ked<string> sensitiveParameters;

			private WPT transferListener = null;

			public dn(WPX settings)
			{
				this.settings = settings;
				// Combines SSLServerCert and SSLCert through LF.Cp; the result is what WH.h
				// receives in the certificate check below.
				this.serverCertificate = LF.Cp(settings.U("SSLServerCert"), settings.U("SSLCert"));
				this.logFile = settings.U("Logfile");
				this.sensitiveParameters = WTO.n(settings);
			}

			public void iC(object listener)
			{
				// The cast throws InvalidCastException when listener is not a WPT. Null is allowed
				// and makes dn fall back to its own certificate and logging handling.
				this.transferListener = (WPT)listener;
				this.B(this.transferListener);
			}

			public override void H(byte[] certificate, string subject, string issuer, string status, bool[] accept)
			{
				bool flag = this.transferListener != null;
				if (flag)
				{
					this.transferListener.w(certificate, subject, issuer, status, accept);
				}
				else
				{
					// Without a listener, only a certificate not yet accepted is checked, through
					// WH.h against serverCertificate; an HB from that check leaves accept[0]
					// false.
					flag = !accept[0];
					if (flag)
					{
						try
						{
							accept[0] = WH.h(this.serverCertificate, this.logFile, certificate, false);
						}
						catch (HB)
						{
						}
					}
				}
			}

			public override void aR(int level, string message, string category)
			{
				bool flag = this.transferListener != null;
				if (flag)
				{
					this.transferListener.C(level, message, category);
				}
				else
				{
					// Without a listener, log lines go through WTO.r only when Logfile is set.
					flag = !LF.Sk(this.logFile);
					if (flag)
					{
						WTO.r(this.settings, this.sensitiveParameters, this.logFile, level, message, category);
					}
				}
			}

			public void iM(iyZ stream)
			{
				// The iyZ is cast to Stream here and to ePN in WTH.m, so it must be both.
				this.m((Stream)stream);
			}

			public void iL(iyZ stream)
			{
				this.d((Stream)stream);
			}
		}

		private readonly WTW.dn client;

		private readonly WPX settings;

		private readonly WPg listener;

		internal WTW(WPX settings, WPg listener)
		{
			this.settings = settings;
			this.listener = listener;
			this.client = new WTW.dn(settings);
			// The provider must be set before ConfigureAuthentication, which branches on
			// client.m().
			this.client.Q(settings.Y("serviceprovider", ""));
			this.client.OR("FollowRedirects=1");
			iPi<string> enumerator = settings.d().l();
			try
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.get_Current();
					// Each setting name not excluded by IsPassThroughProperty is copied as
					// "name=value" text; the enumerator is disposed in the finally even if a call
					// throws.
					bool flag = this.IsPassThroughProperty(current);
					if (flag)
					{
						this.client.OR(current + "=" + settings.Y(current, ""));
					}
				}
			}
			finally
			{
				bool flag = enumerator != null;
				if (flag)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			// Timeout defaults to 60 when the setting is absent.
			this.client.W(settings.J("Timeout", 60));
			this.client.OR("TransferredDataLimit=10000000");
			this.client.OR("AllowTransferEventOnly=true");
			this.ConfigureAuthentication(this.client);
			WTO.F(this.client, settings);
			WTO.l(this.client, settings);
			WTO.r(this.client, settings);
			WTO.s(this.client, settings);
		}

		public void iE(WPB file)
		{
			WTO.p(this.client, this.listener, file);
		}

		public WPB[] iq(WPB folder)
		{
			// AllowTransferEventOnly is switched off only for the listing and set back to true
			// afterwards.
			this.client.OR("AllowTransferEventOnly=false");
			WPB[] result = WTO.r(this.client, this.settings, this.listener, folder.X());
			this.client.OR("AllowTransferEventOnly=true");
			return result;
		}

		public void OO()
		{
			this.listener.F();
			this.client.OS();
		}

		public void Ov()
		{
			this.listener.r();
			this.client.Dispose();
		}

		private void ConfigureAuthentication(WTH client)
		{
			string user = this.settings.U("user");
			string token = this.settings.U("oauthaccesstoken");
			// The token falls back from oauthaccesstoken to token to client_id, and each fallback
			// applies only when the value before it is null.
			bool flag = token == null;
			if (flag)
			{
				token = this.settings.U("token");
			}
			flag = (token == null);
			if (flag)
			{
				token = this.settings.U("client_id");
			}
			client.OR("DateFormat=");
			// Q sends 0 for AMAZON_S3 and 7 for WASABI, 1 to 3 for BOX, DROPBOX and GOOGLE_DRIVE,
			// and 6 for AZURE_BLOB. Any other code gets no credentials here beyond the cleared
			// DateFormat.
			switch (client.m())
			{
			case 0:
			case 7:
				client.V(this.settings.U("AccessKey"));
				client.U(this.settings.U("SecretKey"));
				this.CopySetting(client, "Region", "Region");
				this.CopySetting(client, "SecurityToken", "SessionToken");
				this.CopySetting(client, "UseVirtualHosting", "UseVirtualHosting");
				break;
			case 1:
			case 2:
			case 3:
			{
				flag = !LF.Sk(token);
				if (flag)
				{
					client.A("Bearer " + token);
				}
				break;
			}
			case 6:
			{
				string account = this.settings.g("account", user);
				string accessKey = this.settings.U("accesskey");
				string sharedAccessSignature = this.settings.U("AzureSharedAccessSignature");
				// Azure needs an account, which defaults to user, plus either accesskey or
				// AzureSharedAccessSignature; when both are set, the access key is used.
				flag = (LF.Sk(account) || (LF.Sk(accessKey) && LF.Sk(sharedAccessSignature)));
				if (flag)
				{
					throw new HB("", "Account and AccessKey or AzureSharedAccessSignature are required to connect to Azure Blob.");
				}
				flag = !LF.Sk(accessKey);
				if (flag)
				{
					try
					{
						// Any exception from LF.Sh is reported as an access key that is not valid
						// Base-64.
						LF.Sh(accessKey);
					}
					catch (Exception)
					{
						throw new HB("", "The provided AzureAccessKey is not a valid Base-64 string.");
					}
					client.V(accessKey);
				}
				else
				{
					client.OR("SharedAccessSignature=" + sharedAccessSignature);
				}
				client.n(account);
				break;
			}
			}
		}

		private void CopySetting(WTH client, string settingName, string configName)
		{
			string value = this.settings.U(settingName);
			bool flag = !LF.Sk(value);
			if (flag)
			{
				client.OR(configName + "=" + value);
			}
		}

		private bool IsPassThroughProperty(string name)
		{
			bool result;
			// string.Equals compares ordinally, so "User" differs from "user" and is passed
			// through.
			result = (!name.Equals("serviceprovider") && !name.Equals("accesskey") && !name.Equals("secretkey") && !name.Equals("remotepath") && !name.Equals("user") && !name.Equals("password") && !name.Equals("url") && !name.Equals("remotefile"));
			return result;
		}

		public static int[] s()
		{
			// A new array is returned on each call, so a caller can change it without affecting
			// others.
			return new int[]
			{
				2,
				3,
				6
			};
		}
	}
}
