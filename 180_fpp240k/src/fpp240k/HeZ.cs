/*
 * HKw wrapper that passes every incoming block to logger.Mt, then forwards it to the wrapped
 * receiver and returns that receiver's result.
 */
namespace fpp240k
{
    internal sealed class HeZ : HKw
    {
        private HKw inner;

        private HNL logger;

        public HeZ(HKw inner, HNL logger)
        {
            this.inner = inner;
            this.logger = logger;
        }

        public bool MG(byte[] data, int offset, int length)
        {
            logger.Mt(data, offset, length);
            return inner.MG(data, offset, length);
        }
    }
}
