#region Using directives

using System;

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
	/// Record of three required parts (Lookup2, Tokens, Writer) and one optional trailing part,
	/// Flags. Flags is written and read with tag value 160 only when active.
	/// </summary>
	internal sealed class BlockProcessor : FrameReader
	{
		internal LookupTable Lookup2;
		internal NumericBinder Tokens;
		internal SessionHandler2 Writer;
		internal CertificateStoreWriter Flags;
		private TokenEnumerator.FlagState state;

		public BlockProcessor()
		{
			state = new TokenEnumerator.FlagState();
			this.Lookup2 = new LookupTable();
			Tokens = new NumericBinder();
			Writer = new SessionHandler2();
			Flags = new CertificateStoreWriter();
			// state.IsSet marks that the optional-tag check has already run, so it is done at most
			// once per record.
			bool b = false;
			state.IsSet = b;

			Channel = 48;
			Flags.SetActive(false);
			Flags.Channel = 160;
		}

		public override void Serialize(BerStream target)
		{
			BerStream content = new BerStream();
			this.Lookup2.Serialize(content);
			Tokens.Serialize(content);
			Writer.Serialize(content);
			if (Flags.IsActive())
			{
				Flags.SetChannel(160);
				Flags.Serialize(content);
			}
			content.SetStateLength(Channel);
			target.WriteSegment(content.EncodeToSegment());
		}

		/// <summary>
		/// end is the offset just past this record's content. Reaching it after the three required
		/// parts means no optional part is present.
		/// </summary>
		protected internal override int ReadChunk(byte[] data, int offset)
		{
			int end = offset + ChunkLength;
			offset = this.Lookup2.ReadFrame(data, offset);
			if (!this.Lookup2.Completed)
			{
				return offset;
			}
			offset = Tokens.ReadFrame(data, offset);
			if (!Tokens.Completed)
			{
				return offset;
			}
			offset = Writer.ReadFrame(data, offset);
			if (!Writer.Completed)
			{
				return offset;
			}
			if (offset != end)
			{
				if (!state.IsSet)
				{
					// With no byte available yet, return and wait for more input. The tag check
					// runs on a later call.
					if (offset >= data.Length)
					{
						return offset;
					}
					this.CheckOptionalTag(data, offset);
				}
				if (Flags.IsActive())
				{
					offset = Flags.ReadFrame(data, offset);
				}
			}
			offset = SkipBytes(data, offset);
			return offset;
		}

		/// <summary>
		/// Activates Flags only if the next byte is 160. Either way the check is recorded as done.
		/// </summary>
		private void CheckOptionalTag(byte[] data, int offset)
		{
			if (this.ReadByte(data, offset) == 160)
			{
				Flags.SetActive(true);
			}
			state.IsSet = true;
		}

		[System.Security.SecuritySafeCritical]
		static BlockProcessor()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
