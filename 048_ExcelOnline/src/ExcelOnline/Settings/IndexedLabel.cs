/*
 * Adds nothing to LabelBase; its only constructor forwards an error code and message.
 */
namespace ExcelOnline.Settings
{
    internal class IndexedLabel : global::ExcelOnline.Settings.LabelBase
    {
        // Constructors

        public IndexedLabel(int eErrorCode, string sMessage) : base(eErrorCode, sMessage)
        {
        }
    }
}
