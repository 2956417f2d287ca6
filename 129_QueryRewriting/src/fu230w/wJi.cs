/*
 * Declares wJi as an internal class with no members.
 */
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJi
    {
    }
}
