/*
 * Adds nothing to LabelBase; each constructor forwards to a base one, the parameterless one
 * passing 0.
 */
namespace ExcelOnline.Settings
{
    internal class Label : global::ExcelOnline.Settings.LabelBase
    {
        // Constructors

        public Label() : base(0)
        {
        }

            
        public Label(int eErrorCode, string sMessage) : base(eErrorCode, sMessage)
        {
        }


        public Label(string sMessage) : base(sMessage)
        {
        }
    }
}
