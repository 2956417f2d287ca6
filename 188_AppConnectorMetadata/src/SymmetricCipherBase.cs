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

/// <summary>
/// Adds method-style accessors over SymmetricAlgorithm properties; the key and IV setters store
/// copies so later edits by the caller have no effect.
/// </summary>
internal abstract class SymmetricCipherBase : SymmetricAlgorithm
{
	public virtual int GetKeySize()
	{
		int keySize = this.KeySize;
		return keySize;
	}

	public virtual void SetKeySize(int value)
	{
		this.KeySize = value;
	}

	public virtual int GetBlockSize()
	{
		int blockSize = this.BlockSize;
		return blockSize;
	}

	public virtual void SetBlockSize(int value)
	{
		this.BlockSize = value;
	}

	public virtual int GetFeedbackSize()
	{
		int feedbackSize = this.FeedbackSize;
		return feedbackSize;
	}

	public virtual void SetFeedbackSize(int value)
	{
		this.FeedbackSize = value;
	}

	public virtual byte[] GetIV()
	{
		byte[] iV = this.IV;
		return iV;
	}

	public virtual void SetIV(byte[] iv)
	{
		this.IV = (byte[])iv.Clone();
	}

	public virtual byte[] GetKey()
	{
		byte[] key = this.Key;
		return key;
	}

	public virtual void SetKey(byte[] key)
	{
		this.Key = (byte[])key.Clone();
	}

	public override CipherMode Mode
	{
		get
		{
			CipherMode mode = base.Mode;
			return mode;
		}
		set
		{
			// CTS, counter and CBC through CFB are stored only in ModeValue, skipping the base
			// setter's own mode check; other modes still go through base.Mode.
			bool flag = value == CipherMode.CTS || value == CipherTransformBase.CounterMode || (value >= CipherMode.CBC && CipherMode.CFB >= value);
			if (!flag)
			{
				base.Mode = value;
			}
			this.ModeValue = value;
		}
	}
}
}
