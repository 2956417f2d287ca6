/*
 * Holds the shared state and mode dispatch for the cipher transforms and exposes them through
 * ICryptoTransform. TransformBlock checks bounds, trims input to whole blocks for block-aligned
 * modes and passes it to ProcessBlocks, which picks one of the abstract mode handlers.
 * TransformFinalBlock handles the last chunk. State in ChainBuffer, InitialIv, PendingInput and
 * PartialLength lasts between calls, so one instance carries one stream, processed in call order.
 */
using System;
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
using System;
using System.Security.Cryptography;

internal abstract class CipherTransformBase : ICryptoTransform, IDisposable
{
	/// <summary>
	/// Six has no named CipherMode member; these classes use this value to mark counter mode.
	/// </summary>
	internal const CipherMode CounterMode = (CipherMode)6;

	public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

	protected abstract void EcbBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

	protected abstract void CbcBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

	protected abstract void OfbBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

	protected abstract void Ofb8Blocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

	protected abstract void CfbBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

	protected abstract void Cfb8Blocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

	protected abstract void DirectBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

	protected abstract byte[] CtsFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

	protected abstract void StreamPartialBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

	protected int FeedbackBits = 0;

	protected bool Reusable = false;

	protected bool MultiBlock = false;

	protected int BlockBytes = 0;

	protected int OutputBlockBytes = 0;

	/// <summary>
	/// Working register: each mode loads it, the single-block operation transforms it in place, and
	/// output is copied from it.
	/// </summary>
	protected byte[] ChainBuffer = null;

	/// <summary>
	/// Cloned from the caller's IV and overwritten after each chained call, so it holds the
	/// register to resume from.
	/// </summary>
	protected byte[] InitialIv = null;

	protected CipherMode ChainMode = CipherMode.ECB;

	protected PaddingMode Padding = PaddingMode.None;

	protected bool DirectMode = false;

	/// <summary>
	/// Holds up to two blocks of CTS input not yet written; PendingLength gives how many of its
	/// bytes are valid.
	/// </summary>
	protected byte[] PendingInput = null;

	protected int PendingLength = 0;

	/// <summary>
	/// Number of keystream bytes already used from the current counter-mode block, from 0 to
	/// BlockBytes - 1 between calls.
	/// </summary>
	protected int PartialLength = 0;

	private bool disposed = false;

	protected CipherTransformBase(byte[] iv, int blockBytes, int outputBytes, CipherMode mode, PaddingMode padding, int feedbackBits)
	{
		this.BlockBytes = blockBytes;
		this.OutputBlockBytes = outputBytes;
		this.FeedbackBits = feedbackBits;
		this.ChainMode = mode;
		this.Padding = padding;
		this.InitialIv = ((iv != null) ? ((byte[])iv.Clone()) : null);
		this.ChainBuffer = new byte[this.BlockBytes];
		this.PendingInput = new byte[this.BlockBytes * 2];
		this.PendingLength = 0;
		this.PartialLength = 0;
	}

	public virtual bool IsReusable()
	{
		return this.Reusable;
	}

	public virtual bool AllowsMultipleBlocks()
	{
		return this.MultiBlock;
	}

	public virtual int GetInputBlockSize()
	{
		return this.BlockBytes;
	}

	public virtual int GetOutputBlockSize()
	{
		return this.OutputBlockBytes;
	}

	public virtual bool CanReuseTransform
	{
		get
		{
			return this.IsReusable();
		}
	}

	public virtual bool CanTransformMultipleBlocks
	{
		get
		{
			return this.AllowsMultipleBlocks();
		}
	}

	public virtual int InputBlockSize
	{
		get
		{
			return this.GetInputBlockSize();
		}
	}

	public virtual int OutputBlockSize
	{
		get
		{
			return this.GetOutputBlockSize();
		}
	}

	protected virtual void DisposeResources(bool disposing)
	{
		// This only records that disposal happened; no buffers are cleared or released here.
		bool alreadyDisposed = this.disposed;
		if (!alreadyDisposed)
		{
			this.disposed = true;
		}
	}

	~CipherTransformBase()
	{
		this.DisposeResources(false);
	}

	public void Dispose()
	{
		this.DisposeResources(true);
	}

	public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		bool flag = inputOffset + inputCount > inputBuffer.Length;
		int result;
		if (flag)
		{
			throw new Exception("Input offset and length combination goes beyond bounds of array.");
		}
		flag = (outputOffset + inputCount > outputBuffer.Length);
		if (flag)
		{
			throw new Exception("Output offset and length combination goes beyond bounds of array.");
		}
		flag = this.DirectMode;
		if (flag)
		{
			this.DirectBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			result = inputCount;
		}
		else
		{
			// Feedback modes and unpadded counter mode can take any length. All other modes are
			// cut down to whole blocks, e.g. 37 bytes with 16-byte blocks becomes 32, and the
			// returned count tells the caller how much was taken.
			flag = (this.ChainMode == CipherMode.CFB || this.ChainMode == CipherMode.OFB || (this.ChainMode == CounterMode && this.Padding == PaddingMode.None));
			if (!flag)
			{
				inputCount = inputCount / this.BlockBytes * this.BlockBytes;
			}
			result = this.ProcessBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}
		return result;
	}

	public int ProcessBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		bool flag = this.ChainMode == CipherMode.ECB;
		int result;
		if (flag)
		{
			this.EcbBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}
		else
		{
			flag = (this.ChainMode == CipherMode.CBC);
			if (flag)
			{
				this.CbcBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else
			{
				flag = (this.ChainMode == CipherMode.OFB);
				if (flag)
				{
					flag = (this.FeedbackBits == 8);
					if (flag)
					{
						this.Ofb8Blocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
					}
					else
					{
						this.OfbBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
					}
				}
				else
				{
					flag = (this.ChainMode == CipherMode.CFB);
					if (flag)
					{
						flag = (this.FeedbackBits == 8);
						if (flag)
						{
							this.Cfb8Blocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
						}
						else
						{
							this.CfbBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
						}
					}
					else
					{
						flag = (this.ChainMode == CipherMode.CTS);
						if (flag)
						{
							// CTS returns the number of bytes actually written, which can be less
							// than inputCount because up to two blocks are held back.
							result = this.BufferAndTransform(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
							return result;
						}
						flag = (this.ChainMode == CounterMode);
						if (flag)
						{
							this.StreamPartialBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
						}
					}
				}
			}
		}
		result = inputCount;
		return result;
	}

	protected int BufferAndTransform(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		int num = 0;
		// Counts the whole blocks that can be released while keeping at most two blocks pending
		// for the final stolen pair. E.g. with 16-byte blocks, 8 pending and 40 new bytes: 48
		// exceeds 32, so one block is released and 32 bytes stay pending.
		while (this.PendingLength + inputCount - num > 2 * this.BlockBytes)
		{
			num += this.BlockBytes;
		}
		bool flag = num > 0;
		if (flag)
		{
			byte[] destinationArray = new byte[this.PendingLength + inputCount];
			Array.Copy(this.PendingInput, 0, destinationArray, 0, this.PendingLength);
			Array.Copy(inputBuffer, inputOffset, destinationArray, this.PendingLength, inputCount);
			// The pending bytes come first in the combined array, so ciphertext order matches
			// input order.
			this.CbcBlocks(destinationArray, 0, num, outputBuffer, outputOffset);
			this.PendingLength = Convert.ToInt32(destinationArray.Length - num);
			Array.Copy(destinationArray, num, this.PendingInput, 0, this.PendingLength);
		}
		else
		{
			Array.Copy(inputBuffer, inputOffset, this.PendingInput, this.PendingLength, inputCount);
			this.PendingLength += inputCount;
		}
		return num;
	}

	protected void IncrementCounter(byte[] counter)
	{
		// Big-endian increment with carry: the last byte is bumped, and the carry moves left only
		// while bytes wrap to zero. E.g. 00 FF becomes 01 00, and all-FF bytes wrap to all zeros.
		int num = counter.Length - 1;
		while (num >= 0)
		{
			counter[num] = (byte)((counter[num] + 1) & 255);
			bool flag = counter[num] != 0;
			if (flag)
			{
				break;
			}
			num--;
		}
	}
}
}
