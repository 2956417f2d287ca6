/*
 * Joins the SH, Sb and Si interfaces into one type and adds GetHandler, which returns an ST.
 */
using CodeMessages;
namespace CodeMessages
{
    internal interface IFullHandler : SH, Sb, Si
    {
        ST GetHandler();
    }
}
