/*
 * Wraps a NativeRandom behind RandomGeneratorBase. Algorithm has integer and name forms, and its
 * string setter upper-cases the input and calls the integer setter. Round, warmup and bit counts
 * are plain integers, and the seed can be given as bytes, as a slice of a byte array or as text,
 * all stored through the same K setter. Setters and operations catch EdiException and rethrow it
 * as ClientException, getters return the generator's values directly, and OnStatus forwards to an
 * optional IRandomListener.
 */
using System;

namespace Archiving
{
	internal class EdiRandomGenerator : RandomGeneratorBase, System.IDisposable
	{
        internal static byte[] DefaultSeed;

		/// <summary>
		/// Disposes the generator and clears the field, so a second call does nothing; later calls
		/// that use generator dereference null.
		/// </summary>
		public void  Dispose()
		{
            if (generator != null)
            {
                generator.Dispose();
                generator = null;
            }
		}

        /// <summary>
        /// Created in the constructor and cleared by Dispose; every member except OnStatus uses it.
        /// </summary>
        private NativeRandom generator = null;
        private IRandomListener eventHandler = null;

        public EdiRandomGenerator() : this(null)
        {
        }

        public EdiRandomGenerator(IRandomListener eventHandler) :
            this(eventHandler, (object)null)
        {
        }

        /// <summary>
        /// When peer is null, this object is passed as the generator's second argument as well.
        /// </summary>
        public EdiRandomGenerator(IRandomListener eventHandler, object peer)
        {
            this.eventHandler = eventHandler;

            try
            {
                generator = new NativeRandom(this, ((peer == null) ? this : peer));
                // e, n, G(int), c and K are the calls behind SetAlgorithm, SetRoundCount,
                // SetWarmupCount, SetBitCount and SetSeedBytes. A new generator therefore starts
                // at ISAAC (0) with 100 rounds, 0 warmup and 16 bits, and K receives a zero-length
                // array.
                generator.e(0);
                generator.n(100);
                generator.G(0);
                generator.c(16);
                generator.K(new byte[]{ });
            }
            catch (EdiException e)
            {
            }
		}
		
		public virtual int GetAlgorithmIndex()
		{
            int ret__ = generator.P();
			return ret__;
		}

		/// <summary>
		/// Codes 0 to 4 have names; any other code reaches the default branch and ends as
		/// ClientException.
		/// </summary>
		public virtual System.String GetAlgorithm()
		{
            try
            {
                int nValue = GetAlgorithmIndex();
                switch (nValue)
				{

					case 0: 
                        return "ISAAC";
					
					case 1: 
                        return "MSCRYPTO_API";
					
					case 2: 
                        return "PLATFORM";
					
					case 3: 
                        return "SECURE_PLATFORM";
					
					case 4: 
                        return "RC4RANDOM";
					
					default: 
                        throw new EdiException("The Enum value \'" + nValue + "\' is invalid.");
					
				}
			}
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
		}
		

		public virtual void SetAlgorithm(int nValue)
		{
            try
            {
                generator.e(nValue);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }

		}

		/// <summary>
		/// Case-insensitive, so "rc4random" selects 4.
		/// </summary>
		public virtual void SetAlgorithm(System.String sValue)
		{
            try
            {
                if (sValue == null)
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (sValue.ToUpper())
                {

                    case "ISAAC":
                        this.SetAlgorithm(0);
                        break;
					
                    case "MSCRYPTO_API":
                        this.SetAlgorithm(1);
                        break;
					
                    case "PLATFORM":
                        this.SetAlgorithm(2);
                        break;
					
                    case "SECURE_PLATFORM":
                        this.SetAlgorithm(3);
                        break;
					
                    case "RC4RANDOM":
                        this.SetAlgorithm(4);
                        break;
					
                    default: 
                        throw new EdiException("The Enum string value \'" + sValue + "\' is invalid.");

                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
		}
		

		public virtual int GetRoundCount()
		{
            int ret__ = generator.q();
			return ret__;
		}
		

		/// <summary>
		/// Any integer goes to n without a check here; the constructor uses 100.
		/// </summary>
		public virtual void SetRoundCount(int nValue)
		{
            try
            {
                generator.n(nValue);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }

		}

		public virtual int GetWarmupCount()
		{
            int ret__ = generator.r();
			return ret__;
		}
		

		/// <summary>
		/// Warmup is written through G(int); Reseed calls the parameterless G(), a different
		/// overload.
		/// </summary>
		public virtual void SetWarmupCount(int nValue)
		{
            try
            {
                generator.G(nValue);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
		}

		public virtual byte[] GetSeedBytes()
		{
            byte[] ret__ = generator.O();
			return ret__;
		}
		

		public virtual int GetBitCount()
		{
            int ret__ = generator.M();
			return ret__;
		}
		

		public virtual void SetBitCount(int nValue)
		{
            try
            {
                generator.c(nValue);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
		}

		public virtual int GetPosition()
		{
            int ret__ = generator.y();
			return ret__;
		}
		

		public virtual byte[] GetStateBytes()
		{

            byte[] ret__ = generator.A();
			return ret__;
		}
		

		/// <summary>
		/// Seed bytes go to K(byte[]); Advance calls the parameterless K().
		/// </summary>
		public virtual void SetSeedBytes(byte[] nValue)
		{
            try
            {
                generator.K(nValue);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
		}

		/// <summary>
		/// pool, start and nLength are passed to ByteConverter.BQ, and its result goes to K, the
		/// setter SetSeedBytes uses.
		/// </summary>
		public virtual void SetSeedRange(byte[] pool, int start, int nLength)
		{
            try
            {
                generator.K(ByteConverter.BQ(pool, start, nLength));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
		}
		

		/// <summary>
		/// The text becomes bytes through TextCodec2.V together with the generator's ov() value,
		/// and is then stored through K like SetSeedBytes.
		/// </summary>
		public virtual void SetSeedText(System.String sValue)
		{
            try
            {
                generator.K(TextCodec2.V(sValue, generator.ov()));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
		}
		

		/// <summary>
		/// Returns ddB's result for sName, converting an EdiException to ClientException.
		/// </summary>
		public virtual System.String ProcessText(System.String sName)
		{
            try
            {
                return generator.ddB(sName);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }

		}
		

		public virtual void  Reseed()
		{
            try
            {
                generator.G();
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }

		}
		

		public virtual void  Advance()
		{
            try
            {
                generator.K();
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
		}
		

		public virtual void  Shuffle()
		{

            try
            {
                generator.j();
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
		}
		

		/// <summary>
		/// Forwards level and message to the listener's U, or drops them when no listener was
		/// given.
		/// </summary>
		public virtual void  OnStatus(int nMessageLevel, System.String sMessage)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.U(nMessageLevel, sMessage);
            }
		}
	}
}
