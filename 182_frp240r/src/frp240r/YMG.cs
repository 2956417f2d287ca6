/*
 * YMY over uHu, uHH and uHK that also implements YMl; the constructor only passes the Ycz on.
 */
namespace frp240r
{
    internal sealed class YMG : YMY<uHu, uHH, uHK>, YMl, OPH, OPV, JP
    {
        public YMG(Ycz component)
            : base(component)
        {
        }
    }
}
