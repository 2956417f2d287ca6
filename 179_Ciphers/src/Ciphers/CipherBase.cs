/*
 * Subclasses SymmetricAlgorithm and routes the block, feedback and key size accessors and the IV
 * and key getters through static generic helpers on other classes. Each call passes this instance
 * plus two constant arguments. SetIV and SetKey pass the value through MarshalHelper.CloneValue,
 * then assign the result to the inherited IV or Key property. The static helpers at the end act
 * only when their two selector arguments XOR to a fixed value, and otherwise return null or false.
 */
#pragma warning disable

namespace Ciphers
{
	internal abstract class CipherBase : global::System.Security.Cryptography.SymmetricAlgorithm
	{
		internal global::System.Byte[] buffer;

		internal global::System.Int32 blockCounter;

		internal global::System.Int32 roundCount;

		internal global::System.Int32 position;

		public virtual global::System.Int32 GetBlockSize()
		{
			return ProviderFactory.GetKeySize<global::System.Security.Cryptography.SymmetricAlgorithm>(this, 388, 'Ə');
		}

		public virtual void SetFeedbackSize(global::System.Int32 value)
		{
			FileReadStream.ConfigureKeySize<global::System.Security.Cryptography.SymmetricAlgorithm>(this, value, 614, 634);
		}

		public virtual global::System.Int32 GetFeedbackSize()
		{
			return BranchStage.GetBlockSize<global::System.Security.Cryptography.SymmetricAlgorithm>(this, '̷', 882);
		}

		public virtual void SetBlockSize(global::System.Int32 value)
		{
			CryptContextHandle.SetBlockSize<global::System.Security.Cryptography.SymmetricAlgorithm>(this, value, 'Ǎ', 398);
		}

		public virtual global::System.Int32 GetKeySize()
		{
			return CryptoAdapter.ReadFeedbackSize<global::System.Security.Cryptography.SymmetricAlgorithm>(this, 85, 59);
		}

		public virtual void SetKeySize(global::System.Int32 value)
		{
			CipherSettings.SetFeedbackSize<global::System.Security.Cryptography.SymmetricAlgorithm>(this, value, 'Ʃ', 471);
		}

		public virtual global::System.Byte[] GetIV()
		{
			return (global::System.Byte[])OutputFilter.GetIvBytes<global::System.Security.Cryptography.SymmetricAlgorithm>(this, '&', 88);
		}

		public virtual void SetIV(global::System.Byte[] value)
		{
			// The inherited IV setter rejects null and any array whose length is not BlockSize / 8
			// bytes, so those checks apply to the array returned by CloneValue.
			IV = (global::System.Byte[])MarshalHelper.CloneValue<global::System.Array>(value, 713, 'ʮ');
		}

		public virtual global::System.Byte[] GetKey()
		{
			return OutputFilter.GetKeyBytes<global::System.Security.Cryptography.SymmetricAlgorithm>(this, 72, 117) as global::System.Byte[];
		}

		public virtual void SetKey(global::System.Byte[] value)
		{
			Key = (global::System.Byte[])MarshalHelper.CloneValue<global::System.Array>(value, 1014, 'Α');
		}

		/// <summary>
		/// Only the getter is overridden, and it returns base.Mode, so setting Mode still goes
		/// through the inherited setter.
		/// </summary>
		public override global::System.Security.Cryptography.CipherMode Mode
		{
			get
			{
				return base.Mode;
			}
		}

		protected CipherBase()
		{
		}

		[global::System.Security.SecuritySafeCritical]
		internal static global::System.Byte[] ComputeHashBytes<T0>(T0 algorithm, global::System.Byte[] data, global::System.Int32 offset, global::System.Int32 count, global::System.Char selector, global::System.Char check) where T0 : global::System.Security.Cryptography.HashAlgorithm
		{
			// The hash is computed only when selector XOR check equals 46, and any other pair
			// yields null, so callers must pass a matching pair.
			if ((selector ^ check) == 46)
			{
				return algorithm.ComputeHash(data, offset, count);
			}
			return null;
		}

		[global::System.Security.SecuritySafeCritical]
		internal static global::System.Boolean IsMessageLoopRunning(global::System.Int32 selector, global::System.Int16 check)
		{
			// When the XOR of the two arguments equals 5, this reports whether the current thread
			// runs a Windows Forms message loop; any other pair gives false.
			if ((selector ^ check) == 5)
			{
				return global::System.Windows.Forms.Application.MessageLoop;
			}
			return false;
		}

		/// <summary>
		/// Holds a single JavaVector reference and has no other members or logic.
		/// </summary>
		internal sealed class ParameterHolder
		{
			internal global::MelmeTro.core.j2cs.JavaVector vector;

			internal ParameterHolder()
			{
			}
		}
	}
}
