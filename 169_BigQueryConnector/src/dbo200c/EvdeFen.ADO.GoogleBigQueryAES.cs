/*
 * Implements a block cipher object and the base class for the transforms it creates. Tmr extends
 * SymmetricAlgorithm and adds plain get/set wrappers. Its Mode setter also accepts a counter mode
 * that the framework enum has no member for. TmN fixes 128-bit blocks and 128 to 256-bit keys, and
 * passes its current mode, padding and feedback size to the TmD and Tmk transforms it builds. Tmf
 * holds that per-transform state and checks TransformBlock bounds. It trims non-stream input to
 * whole blocks, dispatches by mode to abstract per-mode routines, and buffers ciphertext-stealing
 * input between calls.
 */
using System;
using System.Security.Cryptography;

namespace dbo200c
{
    internal abstract class Tmr : SymmetricAlgorithm
    {
        /// <summary>
        /// Value 6 lies past the last CipherMode member, so it has to be cast in. TransformBlock
        /// and Tmf.g compare against it to select counter-mode handling.
        /// </summary>
        internal const CipherMode CounterMode = (CipherMode)6;

        /// <summary>
        /// These wrappers go through the framework properties, so S and v(int) still get the base
        /// size validation against the legal key and block sizes.
        /// </summary>
        public virtual int v()
        {
            int value = this.KeySize;
            return value;
        }

        public virtual void S(int value)
        {
            this.KeySize = value;
        }

        public virtual int b()
        {
            int value = this.BlockSize;
            return value;
        }

        public virtual void v(int value)
        {
            this.BlockSize = value;
        }

        public virtual int x()
        {
            int value = this.FeedbackSize;
            return value;
        }

        public virtual void J(int value)
        {
            this.FeedbackSize = value;
        }

        public virtual byte[] CO()
        {
            byte[] value = this.IV;
            return value;
        }

        /// <summary>
        /// The array is cloned, so later changes to the caller's array do not reach the stored IV.
        /// </summary>
        public virtual void Ch(byte[] value)
        {
            this.IV = (byte[])value.Clone();
        }

        public virtual byte[] T()
        {
            byte[] value = this.Key;
            return value;
        }

        public virtual void CA(byte[] value)
        {
            this.Key = (byte[])value.Clone();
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
                // CTS, the counter value and 1 to 4 skip base.Mode, whose setter throws for values
                // outside CBC..CFB; without this, CTS and counter mode could not be stored. Any
                // other value goes through base.Mode first, so a value it rejects throws before
                // ModeValue changes.
                bool custom = value == CipherMode.CTS || value == Tmr.CounterMode || ((int)value >= 1 && (int)value <= 4);
                bool flag = !custom;
                if (flag)
                {
                    base.Mode = value;
                }
                this.ModeValue = value;
            }
        }
        protected Tmr()
        {
        }
    }

    internal class TmN : Tmr
    {
        public TmN()
        {
            // Keys may be 128, 192 or 256 bits (128 to 256 in steps of 64); blocks may only be 128
            // bits.
            this.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(128, 256, 64)
			};
            this.LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(128, 128, 0)
			};
            // Defaults are a 16-byte block and feedback, a 32-byte key, CBC and no padding. They
            // are written straight to the backing fields, so neither the Mode setter nor size
            // validation runs here.
            this.BlockSizeValue = 128;
            this.FeedbackSizeValue = 128;
            this.KeySizeValue = 256;
            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }
        public override void GenerateKey()
        {
            // The byte length is bits divided by 8, so the default 256-bit key calls TmZ.Mq(32).
            // The result goes through CA, which clones it into Key.
            this.CA(TmZ.Mq(this.KeySizeValue / 8));
        }
        public override void GenerateIV()
        {
            // A 128-bit block gives a 16-byte IV.
            this.Ch(TmZ.Mq(this.BlockSizeValue / 8));
        }
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            // The transform receives mode, padding and feedback size as they are at this moment,
            // so changing them later does not affect a transform already created.
            ICryptoTransform transform = new TmD(key, iv, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
            return transform;
        }
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            ICryptoTransform transform = new Tmk(key, iv, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
            return transform;
        }
    }

    /// <summary>
    /// TransformBlock, g and the CTS buffering are fixed in this class. The per-mode routines, Gh
    /// and TransformFinalBlock are left to subclasses.
    /// </summary>
    internal abstract class Tmf : ICryptoTransform, IDisposable
    {
        protected bool K = false;
        protected bool ejq = false;
        /// <summary>
        /// ejr and ejs are the input and output block sizes in bytes. ejt is the feedback size as
        /// given: TmN passes 128, in bits, and g treats 8 as a special case. eju and ejv hold the
        /// mode and padding.
        /// </summary>
        protected int ejr = 0;
        protected int ejs = 0;
        protected int ejt = 0;
        protected byte[] M = null;
        protected byte[] t = null;
        protected CipherMode eju = CipherMode.ECB;
        protected PaddingMode ejv = PaddingMode.None;
        /// <summary>
        /// When ejw is set, TransformBlock hands all input to AG and reports count as written,
        /// skipping the mode dispatch in g.
        /// </summary>
        protected bool ejw = false;
        /// <summary>
        /// ejx holds CTS input withheld by o, and ejy counts its bytes. A size of 2 × ejr is enough
        /// because o never leaves more than two blocks buffered.
        /// </summary>
        protected byte[] ejx = null;
        protected int ejy = 0;
        protected int ejz = 0;
        private bool disposed = false;
        protected Tmf(byte[] iv, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
        {
            this.ejr = inputBlockSize;
            this.ejs = outputBlockSize;
            this.ejt = feedbackSize;
            this.eju = mode;
            this.ejv = padding;
            // The IV is cloned so the transform keeps its own copy; a null IV stays null.
            this.t = ((iv != null) ? ((byte[])iv.Clone()) : null);
            this.M = new byte[this.ejr];
            this.ejx = new byte[this.ejr * 2];
            this.ejy = 0;
            this.ejz = 0;
        }
        public virtual bool a()
        {
            bool value = this.K;
            return value;
        }
        public virtual bool v()
        {
            bool value = this.ejq;
            return value;
        }
        public virtual int b()
        {
            int value = this.ejr;
            return value;
        }
        public virtual int d()
        {
            int value = this.ejs;
            return value;
        }
        /// <summary>
        /// These report K and ejq, which stay false unless a subclass sets them.
        /// </summary>
        public virtual bool CanReuseTransform
        {
            get
            {
                bool value = this.a();
                return value;
            }
        }
        public virtual bool CanTransformMultipleBlocks
        {
            get
            {
                bool value = this.v();
                return value;
            }
        }
        public virtual int InputBlockSize
        {
            get
            {
                int value = this.b();
                return value;
            }
        }
        public virtual int OutputBlockSize
        {
            get
            {
                int value = this.d();
                return value;
            }
        }
        /// <summary>
        /// This only sets the disposed flag, once, and releases nothing, so Dispose and the
        /// finalizer differ only in the argument.
        /// </summary>
        protected virtual void r(bool disposing)
        {
            bool flag = !this.disposed;
            if (!flag)
            {
                return;
            }
            this.disposed = true;
        }
        ~Tmf()
        {
            this.r(false);
        }
        public void Dispose()
        {
            this.r(true);
        }
        public int TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            int written;
            // Both bounds checks measure count as passed in, before it is trimmed to whole blocks
            // below.
            bool p = inputOffset + count <= input.Length;
            bool flag = !p;
            if (flag)
            {
                throw new System.Exception("Input offset and length combination goes beyond bounds of array.");
            }
            p = outputOffset + count <= output.Length;
            flag = !p;
            if (flag)
            {
                throw new System.Exception("Output offset and length combination goes beyond bounds of array.");
            }
            p = !this.ejw;
            if (p)
            {
                // Only CFB, OFB and unpadded counter mode may process a partial block. Every other
                // mode trims count down to whole blocks: for example, count 37 with 16-byte blocks
                // becomes 32, and the 5 extra bytes are neither processed nor counted.
                p = (this.eju == CipherMode.CFB || this.eju == CipherMode.OFB || (this.eju == Tmr.CounterMode && this.ejv == PaddingMode.None));
                if (!p)
                {
                    count = count / this.ejr * this.ejr;
                }
                written = this.g(input, inputOffset, count, output, outputOffset);
            }
            else
            {
                this.AG(input, inputOffset, count, output, outputOffset);
                written = count;
            }
            return written;
        }
        /// <summary>
        /// OFB and CFB each choose between two routines depending on whether ejt is 8. Every branch
        /// but CTS returns the full count; CTS returns only the bytes o actually passed to Z.
        /// </summary>
        public int g(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            int written;
            bool p = this.eju == CipherMode.ECB;
            if (p)
            {
                this.W(input, inputOffset, count, output, outputOffset);
            }
            else
            {
                p = (this.eju == CipherMode.CBC);
                if (p)
                {
                    this.Z(input, inputOffset, count, output, outputOffset);
                }
                else
                {
                    p = (this.eju == CipherMode.OFB);
                    if (p)
                    {
                        p = (this.ejt == 8);
                        if (p)
                        {
                            this.AA(input, inputOffset, count, output, outputOffset);
                        }
                        else
                        {
                            this.Ah(input, inputOffset, count, output, outputOffset);
                        }
                    }
                    else
                    {
                        p = (this.eju == CipherMode.CFB);
                        if (p)
                        {
                            p = (this.ejt == 8);
                            if (p)
                            {
                                this.AD(input, inputOffset, count, output, outputOffset);
                            }
                            else
                            {
                                this.AB(input, inputOffset, count, output, outputOffset);
                            }
                        }
                        else
                        {
                            p = (this.eju == CipherMode.CTS);
                            if (p)
                            {
                                written = this.o(input, inputOffset, count, output, outputOffset);
                                return written;
                            }
                            p = (this.eju == Tmr.CounterMode);
                            if (p)
                            {
                                this.AP(input, inputOffset, count, output, outputOffset);
                            }
                        }
                    }
                }
            }
            written = count;
            return written;
        }
        protected abstract void W(byte[] p0, int p1, int p2, byte[] p3, int p4);
        protected abstract void Z(byte[] p0, int p1, int p2, byte[] p3, int p4);
        protected abstract void Ah(byte[] p0, int p1, int p2, byte[] p3, int p4);
        protected abstract void AA(byte[] p0, int p1, int p2, byte[] p3, int p4);
        protected abstract void AB(byte[] p0, int p1, int p2, byte[] p3, int p4);
        protected abstract void AD(byte[] p0, int p1, int p2, byte[] p3, int p4);
        protected abstract void AG(byte[] p0, int p1, int p2, byte[] p3, int p4);
        protected abstract byte[] Gh(byte[] p0, int p1, int p2);
        protected abstract void AP(byte[] p0, int p1, int p2, byte[] p3, int p4);
        protected int o(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            int processed = 0;
            // The loop finds the whole-block prefix to process now, so that between one and two
            // blocks stay held back for the final block. For example, with ejr 16, ejy 0 and count
            // 64, it stops at 32 and leaves 32 bytes buffered.
            while (this.ejy + count - processed > 2 * this.ejr)
            {
                processed += this.ejr;
            }
            bool p = processed <= 0;
            if (!p)
            {
                // Buffered bytes and new input are joined so that Z, the CBC routine, sees them in
                // order. The unprocessed tail is then kept in ejx for the next call.
                byte[] array = new byte[this.ejy + count];
                Array.Copy(this.ejx, 0, array, 0, this.ejy);
                Array.Copy(input, inputOffset, array, this.ejy, count);
                this.Z(array, 0, processed, output, outputOffset);
                this.ejy = array.Length - processed;
                Array.Copy(array, processed, this.ejx, 0, this.ejy);
            }
            else
            {
                // Nothing can be emitted yet, so the input is appended and 0 is returned. It fits
                // because ejy + count is at most 2 × ejr on this path.
                Array.Copy(input, inputOffset, this.ejx, this.ejy, count);
                this.ejy += count;
            }
            int num = processed;
            return num;
        }
        public abstract byte[] TransformFinalBlock(byte[] p0, int p1, int p2);
        /// <summary>
        /// This increments the counter as a big-endian number. The last byte is bumped, and the
        /// carry moves left only while a byte wraps to 0, so {0x00, 0xFF} becomes {0x01, 0x00} and
        /// an all-0xFF counter becomes all zeros.
        /// </summary>
        protected void J(byte[] counter)
        {
            int index = counter.Length - 1;
            while (index >= 0)
            {
                counter[index] = (byte)(counter[index] + 1 & 255);
                bool wrapped = counter[index] == 0;
                if (!wrapped)
                {
                    break;
                }
                index--;
            }
        }
    }
}
