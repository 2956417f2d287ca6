/*
 * The static constructor sets the fields x, c and y from bg to 0, 1 and 2.
 */
namespace aldetor
{

    internal sealed class SN : bg
    {
        static SN()
        {
            x = 0;
            c = 1;
            y = 2;
        }
    }
}
