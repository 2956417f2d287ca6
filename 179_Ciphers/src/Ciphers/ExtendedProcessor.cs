#region Using directives


using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using nsoftware.Sys.Internal.Public;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Security.Cryptography;
using MelmeTro.core.j2cs;
using MelmeTro.core.util;
using MelmeTro.main.service;
using MelmeTro.sdk;
using MelmeTro.core;
using MelmeTro.core.cryptography;
using MelmeTro.core.api;
using MelmeTro.core.source.login;
using MelmeTro.core.tunnel;
using MelmeTro.core.dataprovider;
using MelmeTro.core.update;
using MelmeTro.core.source;
using MelmeTro.core.dataprovider.oob;
using MelmeTro.core.dataprovider.email;
using MelmeTro.core.dataprovider.csv;
using MelmeTro.core.dataprovider.webproxy;
using MelmeTro.core.extension;
using MelmeTro.core.dataprovider.como;
using MelmeTro.core.dataprovider.google;
using MelmeTro.core.dataprovider.stream;
using MelmeTro.core.pack;
using MelmeTro.core.config;
using MelmeTro.core.tunnel.https;
using MelmeTro.core.sdk;
using MelmeTro.core.jndi;
using MelmeTro.core.balancing;
using MelmeTro.core.pack.java;
using MelmeTro.core.dataprovider.email.sendgrid;
using MelmeTro.core.tunnel.connectsec;
using MelmeTro.core.tunnel.vcon;
using MelmeTro.core.tunnel.ngrok;
using EvdeFen.AppServer;

#endregion

namespace Ciphers
{
	/// <summary>
	/// Concrete item type that ListProcessor accepts and creates. It adds no fields, so its
	/// encoding and parsing are exactly those of StreamProcessor.
	/// </summary>
	internal sealed class ExtendedProcessor : StreamProcessor
	{
		public ExtendedProcessor()
		{ }

		/// <summary>
		/// Each class registers the resolver in its own static constructor, so it runs before first
		/// use of this type, whichever type is touched first.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		static ExtendedProcessor()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
