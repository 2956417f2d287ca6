/*
 * Produces a 384-bit hash on top of Sha512Managed, overriding only the reported size, cloning and
 * the eight starting state words, so the base class does the rest of the work.
 */
using System.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
namespace Ciphers
{
    sealed class Sha384Hash : Sha512Managed
    {
        public Sha384Hash()
        {
            HashSizeValue = 384;
        }
        public override object Clone()
        {
            Sha512Managed clone = new Sha384Hash();
            // The clone continues the same hash as this instance.
            this.CopyStateTo(clone as Sha384Hash);
            return (Sha384Hash)clone;
        }
        public override void Initialize()
        {
            // The base runs first so the values written below replace the starting state it sets.
            base.Initialize();
            HashState[0] = 14680500436340154072;
            HashState[1] = 7105036623409894663;
            HashState[2] = 10473403895298186519;
            HashState[3] = 1526699215303891257;
            HashState[4] = 7436329637833083697;
            HashState[5] = 10282925794625328401;
            HashState[6] = 15784041429090275239;
            HashState[7] = 5167115440072839076;
        }
        [SecuritySafeCritical]
        static Sha384Hash()
        {
            // Runs once, before the type is first used.
            ResourceProvider.RegisterResourceResolver();
        }
    }
}
