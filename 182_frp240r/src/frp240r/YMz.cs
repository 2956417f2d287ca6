/*
 * YMY over uHu, uHH and uHK implementing YMS, the owner type YcP forwards callbacks to.
 */
namespace frp240r
{
    internal sealed class YMz : YMY<uHu, uHH, uHK>, YMS, OPK, OPH, OPV, JP
    {
        public YMz(Ycz component)
            : base(component)
        {
        }
    }
}
