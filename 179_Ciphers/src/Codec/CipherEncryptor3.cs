/*
 * Encrypts data with a block cipher whose key schedule is expanded once in the constructor into
 * the base class's KeySchedule and reused by every ProcessBlocks call. Unlike the decryptor, it
 * always fills the third ExpandKey slot and always calls EncryptBlocks, whatever the mode. The
 * static helpers each wrap a single library member.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Drawing;
using System.ServiceProcess;
using System.ServiceProcess.Design;
using System.Configuration.Install;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using EvdeFen.AppServer;
using System.Security.Principal;
using System.Windows.Forms;
namespace Codec
{
	internal sealed class CipherEncryptor3: BlockModeBase
	{
		private QueueTraceListener.IndexHolder blockSizeHolder;
		internal CipherEncryptor3(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, PaddingMode padding, int blockSize) : base(iv, blockSize, blockSize, mode, padding)
		{
			this.blockSizeHolder = new QueueTraceListener.IndexHolder();
			base.KeySchedule = new uint[120];
			int num = HandlerType.DefaultBlockSize;
			this.blockSizeHolder.Value = num;
			base.Rounds = 10;
			int num2 = blockSize;
			this.blockSizeHolder.Value = num2;
			// The block size kept in blockSizeHolder must match the one given to ExpandKey here,
			// since ProcessBlocks passes it back to EncryptBlocks alongside this schedule.
			base.Rounds = HandlerType.ExpandKey(key, blockSize, base.KeySchedule, new uint[120]);
			base.Initialized = true;
			base.KeyScheduled = true;
		}
		protected override void ProcessBlocks()
		{
			HandlerType.EncryptBlocks(this.BlockBuffer, base.KeySchedule, base.Rounds, this.blockSizeHolder.Value);
		}
		static CipherEncryptor3()
		{
			PacketCodec.RegisterResourceResolver();
		}
		internal static void SetFileCreationTime<T0>(T0 path, DateTime creationTime, char check, short salt) where T0 : class
		{
			// path must actually be a string: any other type fails this cast with
			// InvalidCastException.
			File.SetCreationTime((string)((object)path), creationTime);
		}
		internal static byte[] ReadStreamBytes<T0>(T0 stream, char check, int salt) where T0 : MemoryStream
		{
			// ToArray copies the whole stream content regardless of the stream's current Position.
			return stream.ToArray();
		}
		internal static void SetTextBoxScrollBars<T0>(T0 textBox, ScrollBars scrollBars, int check, int salt) where T0 : TextBox
		{
			textBox.ScrollBars = scrollBars;
		}
		internal static Color GetControlBackColor<T0>(T0 control, short check, short salt) where T0 : Control
		{
			return control.BackColor;
		}
		internal static void AttachPrivateKey<T0, T1>(T0 certificate, T1 privateKey, int check, char salt) where T0 : X509Certificate2 where T1 : AsymmetricAlgorithm
		{
			certificate.PrivateKey = privateKey;
		}
	}
}
