/*
 * YMY over uHu, uHH and uHK implementing YMX, the owner type YrO forwards callbacks to.
 */
namespace frp240r
{
    internal sealed class YMi : YMY<uHu, uHH, uHK>, YMX, OPK, OPH, OPV, JP
    {
        public YMi(Ycz component)
            : base(component)
        {
        }
    }
}
