/*
 * Supplies the steps for a YTT owner: vJ returns a new ObX when there is no previous step and null
 * after one, so the sequence is a single ObX.
 */
namespace frp240r
{
    internal sealed class YJi : YJr<YTT>
    {
        protected internal YJi(YTT owner)
            : base(owner)
        {
        }

        protected internal override ObM<YTT> vJ(ObM<YTT> previous)
        {
            ObM<YTT> result = ((previous == null) ? new ObX() : null);
            return result;
        }
    }
}
