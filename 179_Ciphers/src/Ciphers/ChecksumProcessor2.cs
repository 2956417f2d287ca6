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
	/// Two-part record, Blocks then Sink, with tag value 48. Parsing stops and resumes at the first
	/// incomplete part.
	/// </summary>
	internal class ChecksumProcessor2 : FrameReader
	{
		internal CoreHelpers Blocks = new CoreHelpers();
		internal BlockWriter Sink = new BlockWriter();

		public ChecksumProcessor2()
		{
			Channel = 48;
		}

		public override void Serialize(BerStream target)
		{
			BerStream content = new BerStream();
			Blocks.Serialize(content);
			Sink.Serialize(content);
			content.SetStateLength(Channel);
			target.WriteSegment(content.EncodeToSegment());
		}

		protected internal override int ReadChunk(byte[] data, int offset)
		{
			offset = Blocks.ReadFrame(data, offset);
			if (!Blocks.Completed)
			{
				return offset;
			}
			offset = Sink.ReadFrame(data, offset);
			if (!Sink.Completed)
			{
				return offset;
			}
			offset = SkipBytes(data, offset);
			return offset;
		}

		[System.Security.SecuritySafeCritical]
		static ChecksumProcessor2()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		/// <summary>
		/// Forwards to TransformBlock only when keyA XOR keyB equals 113. Otherwise nothing is
		/// hashed and inputCount is returned, as if the whole block had been processed.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static int HashBlock<T0>(T0 hasher, byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, short keyA, char keyB) where T0 : System.Security.Cryptography.HashAlgorithm
		{
			if ((keyA ^ keyB) != 113)
			{
				return inputCount;
			}
			return hasher.TransformBlock(input, inputOffset, inputCount, output, outputOffset);
		}

		/// <summary>
		/// Returns the next random double only when the keys XOR to 62. Otherwise it returns a
		/// fixed constant.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static double CloseStream<T0>(T0 random, short keyA, short keyB) where T0 : System.Random
		{
			if ((keyB ^ keyA) != 62)
			{
				return 0.3223875447304532;
			}
			return random.NextDouble();
		}

		/// <summary>
		/// Returns TextLength only when the keys XOR to 75. Otherwise it returns 6.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static int GetTextLength<T0>(T0 textBox, short keyA, char keyB) where T0 : System.Windows.Forms.TextBoxBase
		{
			if ((keyB ^ keyA) != 75)
			{
				return 6;
			}
			return textBox.TextLength;
		}

		/// <summary>
		/// Sets DefaultExt only when the keys XOR to 124. The extension argument must be a string
		/// or null, or the cast throws.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static void SetDefaultExtension<T0, T1>(T1 dialog, T0 extension, short keyA, short keyB) where T0 : class where T1 : System.Windows.Forms.FileDialog
		{
			if ((keyB ^ keyA) == 124)
			{
				dialog.DefaultExt = (string)(object)extension;
			}
		}
	}
}
