/*
 * YMY over uHu, uHH and uHK implementing YMK, the owner type YKO forwards callbacks to.
 */
namespace frp240r
{
    internal sealed class YMM : YMY<uHu, uHH, uHK>, YMK, OPK, OPH, OPV, JP
    {
        public YMM(Ycz component)
            : base(component)
        {
        }
    }
}
