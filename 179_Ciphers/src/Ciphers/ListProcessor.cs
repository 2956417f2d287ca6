#region Using directives


using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Drawing;
using System.Security.Policy;
using nsoftware.Sys.Internal.Public;
using System.ServiceProcess;
using System.Collections.Specialized;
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
	/// List of child items with tag value 49. Every element must be an ExtendedProcessor.
	/// </summary>
	internal sealed class ListProcessor : ChildContainer
	{
		public ListProcessor()
		{
			Channel = 49;
		}

		public override void Serialize(BerStream target)
		{
			BerStream content = new BerStream();
			// Serialization fails with an exception on the first element of any other type. Items
			// before it have already been written into content, but content is discarded. An empty
			// list yields an empty body.
			for (int index = 0; index < items.Size(); index++)
			{
				if (!(items.Get(index) is ExtendedProcessor))
				{
					throw new TextCodecException(222, SecureBlobLoader.DecodeString(7, 1889564966, '\u001A'));
				}
				((ExtendedProcessor)items.Get(index)).Serialize(content);
			}
			// The length is set after all children are written, because it depends on their total
			// size.
			content.SetStateLength(Channel);
			target.WriteSegment(content.EncodeToSegment());
		}

		/// <summary>
		/// Called during parsing for each new child, so every parsed element is an
		/// ExtendedProcessor and later Serialize calls accept it.
		/// </summary>
		protected internal override FrameReader CreateChild()
		{
			return new ExtendedProcessor();
		}

		[System.Security.SecuritySafeCritical]
		static ListProcessor()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		/// <summary>
		/// Returns true without advancing when the keys do not XOR to 108.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static bool Advance<T0>(T0 enumerator, int keyA, short keyB) where T0 : System.Collections.Specialized.StringEnumerator
		{
			if ((keyB ^ keyA) != 108)
			{
				return true;
			}
			return enumerator.MoveNext();
		}
	}
}
