/*
 * Decrypts data with a block cipher whose key schedule is expanded once in the constructor and
 * reused by every ProcessInverseBlocks call on the base class's BlockBuffer. The mode chosen at
 * construction decides both which ExpandKey slot receives the stored schedule and whether blocks
 * go through DecryptBlocks or EncryptBlocks, so the two choices must stay paired. The static
 * helpers wrap single library members, and DialogControls only groups control references.
 */
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Collections;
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
	internal sealed class CipherDecryptor: BlockTransformBase
	{
		private int rounds;
		private KeyScheduleStore.Entry schedule;
		internal CipherDecryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, PaddingMode padding, int blockSize) : base(iv, blockSize, blockSize, mode, padding)
		{
			this.schedule = new KeyScheduleStore.Entry();
			this.schedule.Keys = (new uint[120] as uint[]);
			// The block size and round count get defaults first, and both are overwritten below:
			// the round count by what ExpandKey returns.
			int num = HandlerType.DefaultBlockSize;
			this.schedule.BlockSize = num;
			this.rounds = 10;
			int num2 = blockSize;
			this.schedule.BlockSize = num2;
			// CFB and OFB decrypt by running the cipher forward, so in those modes the schedule
			// must fill the third ExpandKey slot, the same slot the encryptor uses.
			bool flag = base.Mode != System.Security.Cryptography.CipherMode.CFB && base.Mode != System.Security.Cryptography.CipherMode.OFB;
			if (!flag)
			{
				this.rounds = HandlerType.ExpandKey(key, blockSize, this.schedule.Keys, new uint[120]);
			}
			else
			{
				this.rounds = HandlerType.ExpandKey(key, blockSize, new uint[120], this.schedule.Keys);
			}
			base.Initialized = true;
			base.KeyScheduled = true;
		}
		protected override void ProcessInverseBlocks()
		{
			if (base.Mode != System.Security.Cryptography.CipherMode.CFB && base.Mode != System.Security.Cryptography.CipherMode.OFB)
			{
				HandlerType.DecryptBlocks(this.BlockBuffer, this.schedule.Keys, this.rounds, this.schedule.BlockSize);
			}
			else
			{
				HandlerType.EncryptBlocks(this.BlockBuffer, this.schedule.Keys, this.rounds, this.schedule.BlockSize);
			}
		}
		static CipherDecryptor()
		{
			PacketCodec.RegisterResourceResolver();
		}
		internal static TextWriter GetTraceWriter<T0>(T0 listener, short check, char salt) where T0 : TextWriterTraceListener
		{
			return listener.Writer;
		}
		internal static void RemoveListItemAt<T0>(T0 list, int index, char check, int salt) where T0 : ArrayList
		{
			// ArrayList.RemoveAt throws ArgumentOutOfRangeException when index is negative or not
			// below Count.
			list.RemoveAt(index);
		}
		internal sealed class DialogControls
		{
			internal Label HeaderLabel;
			internal TextBox NameTextBox;
			internal Label LimitLabel;
			internal NumericUpDown CountUpDown;
			internal TextBox ValueTextBox;
			internal MelmeTro.core.MySplitLine SplitLine;
			internal IContainer Components;
			internal Label SizeLabel;
			internal Label TypeLabel;
			internal TextBox PrefixTextBox;
			internal Label StatusLabel;
			internal Button ApplyButton;
			internal DialogControls()
			{
			}
		}
	}
}
