#region Using directives

using System;

using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using nsoftware.Sys.Internal.Public;
using System.IO;
using System.ServiceProcess;
using System.Text.RegularExpressions;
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
	/// Record made of two child parts read and written in a fixed order: Reader first, then Source.
	/// Tag value 48 is set in the constructor.
	/// </summary>
	internal class StreamProcessor : FrameReader
	{
		internal NamedValue Reader = new NamedValue();
		internal CollectionWriter Source = new CollectionWriter();

		public StreamProcessor()
		{
			Channel = 48;
		}

		/// <summary>
		/// Children are encoded into a separate stream first, so the whole content can be emitted
		/// as one segment into the target.
		/// </summary>
		public override void Serialize(BerStream target)
		{
			BerStream content = new BerStream();
			this.Reader.Serialize(content);
			Source.Serialize(content);
			content.BeginSequence();
			target.WriteSegment(content.EncodeToSegment());
		}

		/// <summary>
		/// Resumable parse. If a child has not completed, the current offset is returned and Source
		/// is not touched, so the next call picks up in Reader. Source is read only once Reader
		/// reports Completed.
		/// </summary>
		protected internal override int ReadChunk(byte[] data, int offset)
		{
			offset = Reader.ReadFrame(data, offset);
			if (!Reader.Completed)
			{
				return offset;
			}
			offset = Source.ReadFrame(data, offset);
			if (!Source.Completed)
			{
				return offset;
			}
			// Both children are complete, so any remaining bytes of this record are passed over.
			offset = SkipBytes(data, offset);
			return offset;
		}

		[System.Security.SecuritySafeCritical]
		static StreamProcessor()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		/// <summary>
		/// Returns the library's DER encoding only when keyA XOR keyB equals 34. Otherwise it
		/// returns null. It also returns null if the library result is not a byte array.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static byte[] EncodeDer(nint handle, short keyA, int keyB)
		{
			if ((keyA ^ keyB) != 34)
			{
				return null;
			}
			object encoded = nsoftware.Sys.Internal.Public.CertLib.GetDEREncoded(handle);
			return encoded as byte[];
		}

		/// <summary>
		/// Returns FullName only when keyA XOR keyB equals 5, otherwise null.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static string GetFullName<T0>(T0 info, char keyA, char keyB) where T0 : System.IO.FileSystemInfo
		{
			if ((keyA ^ keyB) != 5)
			{
				return null;
			}
			return info.FullName;
		}

		[System.Security.SecuritySafeCritical]
		internal static string GetCaptureValue<T0>(T0 capture, char keyA, char keyB) where T0 : System.Text.RegularExpressions.Capture
		{
			if ((keyA ^ keyB) != 5)
			{
				return null;
			}
			return capture.Value;
		}

		/// <summary>
		/// Sets Enabled only when the keys XOR to 8. Otherwise the item is left unchanged.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static void SetEnabled<T0>(T0 item, bool enabled, char keyA, short keyB) where T0 : System.Windows.Forms.MenuItem
		{
			if ((keyB ^ keyA) == 8)
			{
				item.Enabled = enabled;
			}
		}

		/// <summary>
		/// Holder for an in-progress hash: the algorithm instance, a key string and a running
		/// offset.
		/// </summary>
		internal sealed class HashState
		{
			internal bool Initialized;
			internal System.Security.Cryptography.HashAlgorithm Hasher;
			internal string Key;
			internal int Offset;
			internal HashState()
			{
			}
		}
	}
}
