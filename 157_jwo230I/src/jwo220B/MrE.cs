/*
 * Declares MrE, an empty class with only a parameterless constructor.
 */
namespace jwo220B
{
    using System.Windows.Forms;

    class MrE
    {
        public MrE()
        {
        }
    }
}
