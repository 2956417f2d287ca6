/*
 * Empty internal class with only a public parameterless constructor.
 */
namespace fn200a
{
internal class pFO
{
        public pFO()
        {
        }
}
}
