/*
 * Rx passes its context, source, target and length straight to Rq, with null as the fourth
 * argument.
 */
namespace App.Records
{
    internal partial class BlockCopier
    {
        private static void Rx(BlockCopier.Context context, BlockCopier.Element source, BlockCopier.Element target, int flags, int length)
        {
            Rq(context, source, target, null, length);
        }
    }
}
