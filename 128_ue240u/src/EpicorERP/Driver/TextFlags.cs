/*
 * Groups a text value with five independent boolean fields, which start as null and false until
 * callers assign them.
 */
namespace EpicorERP.Driver
{
    internal class TextFlags
    {
        public string Text = null;
        public bool FlagA = false;
        public bool FlagB = false;
        public bool FlagC = false;
        public bool FlagD = false;
        public bool FlagE = false;

        /// <summary>
        /// Does no setup, so callers set the public fields directly after construction.
        /// </summary>
        public TextFlags()
        {
        }
    }
}
