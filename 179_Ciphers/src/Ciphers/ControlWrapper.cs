/*
 * Holds a BigNumber of kind 1 and exposes its value as a version number through IVersioned.
 * Equality and hashing are both taken from that BigNumber. The constructor rejects null and any
 * other kind before storing the source, and nothing later reassigns it. A nested BitSet carries a
 * word array and a bit count with no behaviour of its own.
 */
namespace Ciphers
{
	using System;

	internal sealed class ControlWrapper : IVersioned
	{

        private BigNumber source = null;

        /// <param name="data">the raw file data from the key source</param>
        public ControlWrapper(BigNumber data)
        {
            if (data == null)
            {
                
                throw new NullReferenceException(StringTable2.DecodeString(1617506791, typeof(DecoderFactory), 6));
            }

            // Only kind 1 is accepted and any other kind throws ArgumentException, so GetVersion
            // reads the value without checking the kind again.
            if (data.GetKind() != 1)
            {
                throw new System.ArgumentException(StringResolver.DecodeString(null, 6, null, 985243306));
            }

            this.source = data;          
                       
        }

        public int GetVersion()
        {
            // The version is whatever GetValue returns, with no range check here.
            int code = this.source.GetValue();

            return code;
        }

        public BigNumber GetSource()
        {            
            return this.source as BigNumber;
        }

        public override bool Equals(object o)
        {
            if (o == null)
            {
                return false;
            }
            if (ReferenceEquals(this, o))
            {
                return true;
            }
            // Because ControlWrapper is sealed, this test matches only ControlWrapper instances,
            // and two of them are equal when their sources are equal; GetHashCode uses the same
            // source, so equal wrappers hash alike.
            if (o is ControlWrapper)
            {
                ControlWrapper k = (ControlWrapper)o;

                return this.source.Equals(k.source);
            }
            else
            {
                return false;
            }
        }

        public  override int  GetHashCode()
        {
            int r = this.source.GetHashCode();

            return r;
        }

        [System.Security.SecuritySafeCritical]
        static ControlWrapper()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        /// <summary>
        /// Plain holder: the constructor leaves Words null and BitCount zero, so both must be set
        /// by whoever creates it.
        /// </summary>
        internal sealed class BitSet
        {
            internal uint[] Words;
            internal int BitCount;

            internal BitSet()
            {
            }
        }
    }
}
