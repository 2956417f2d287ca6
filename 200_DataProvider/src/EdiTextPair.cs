/*
 * Holds a label and a code string, each initialized to empty and read through the two getters.
 */
namespace DataProvider
{
    internal sealed class EdiTextPair : BaseComponent
    {
        private string label = "";
        private string code = "";

        public EdiTextPair()
        {
        }

        public string GetLabel()
        {
            string retVal = label;
            return retVal;
        }

        public string GetCode()
        {
            string retVal = code;
            return retVal;
        }
    }
}
