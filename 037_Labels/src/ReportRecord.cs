/*
 * Defines a sealed report type that hands its number and text unchanged to ReportBase.
 */
namespace Labels
{
    sealed class ReportRecord : ReportBase
    {
        public ReportRecord(int number, string text)
            : base(number, text)
        {
        }
    }
}
