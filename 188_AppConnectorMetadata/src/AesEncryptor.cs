/*
 * AES transform for the encryption direction. The base class drives chaining and padding, and it
 * calls EncryptBlock whenever ChainBuffer holds the block to process.
 */
using System.Data.SqlTypes;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml.Serialization;
using System.Management;
using System.Transactions;
using System.Runtime.CompilerServices;
namespace App.Connector.Metadata
{
using System.Security.Cryptography;

internal sealed class AesEncryptor : BlockCipherTransform
{
	private uint[] roundKeys = new uint[64];

	private int rounds = 10;

	internal AesEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackBits) : base(iv, 16, 16, mode, padding, feedbackBits)
	{
		// rounds takes whatever AesKeyScheduler.g returns for this key, so the initial value of 10
		// never survives construction.
		this.rounds = AesKeyScheduler.g(key, this.roundKeys, new uint[64]);
		this.Reusable = true;
		this.MultiBlock = true;
	}

	protected override void EncryptBlock()
	{
		// The base class copies the result out of ChainBuffer afterwards, so the block has to end
		// up there.
		AesKeyScheduler.Q(this.ChainBuffer, this.roundKeys, this.rounds);
	}
}
}
