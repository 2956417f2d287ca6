/*
 * Wraps SymmetricAlgorithm's properties in getter and setter methods and lets Mode also store CTS
 * and the counter value used by the transforms. SetIV and SetKey keep clones, so later changes to
 * the caller's array do not alter the stored IV or key.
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

internal abstract class SymmetricCipherBase : SymmetricAlgorithm
{
	public virtual int GetKeySize()
	{
		return this.KeySize;
	}

	public virtual void SetKeySize(int value)
	{
		this.KeySize = value;
	}

	public virtual int GetBlockSize()
	{
		return this.BlockSize;
	}

	public virtual void SetBlockSize(int value)
	{
		this.BlockSize = value;
	}

	public virtual int GetFeedbackSize()
	{
		return this.FeedbackSize;
	}

	public virtual void SetFeedbackSize(int value)
	{
		this.FeedbackSize = value;
	}

	public virtual byte[] GetIV()
	{
		return this.IV;
	}

	public virtual void SetIV(byte[] iv)
	{
		this.IV = (byte[])iv.Clone();
	}

	public virtual byte[] GetKey()
	{
		return this.Key;
	}

	public virtual void SetKey(byte[] key)
	{
		this.Key = (byte[])key.Clone();
	}

	public override CipherMode Mode
	{
		get
		{
			return base.Mode;
		}
		set
		{
			// Values 1 to 6 go straight into ModeValue without the base setter's check; any other
			// value goes through base.Mode first, which throws for values it does not accept.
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
