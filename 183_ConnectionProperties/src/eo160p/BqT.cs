/*
 * Holds two integer fields, F and L, both starting at zero.
 */
using melmetro;

namespace eo160p
{
     internal sealed class BqT
    {
       public int F = 0;
       public int L = 0;
    }
}
