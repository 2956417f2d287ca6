/*
 * YMY over uHu, uHH and uHK implementing YcY, the owner type YrN forwards callbacks to.
 */
namespace frp240r
{
    internal sealed class Ycu : YMY<uHu, uHH, uHK>, YcY, OPK, OPH, OPV, JP
    {
        public Ycu(Ycz component)
            : base(component)
        {
        }
    }
}
