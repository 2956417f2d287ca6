/*
 * YMY over uHu, uHH and uHK implementing Ycd, the owner type Ycl forwards callbacks to.
 */
namespace frp240r
{
    internal sealed class YcJ : YMY<uHu, uHH, uHK>, Ycd, OPK, OPH, OPV, JP
    {
        public YcJ(Ycz component)
            : base(component)
        {
        }
    }
}
