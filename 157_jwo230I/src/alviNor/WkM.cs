/*
 * Declares WkM, an internal class with no members.
 */
namespace alviNor
{
    #region Using directives
    using System.Linq.Expressions;
    using System.Xml.XPath;
    #endregion
    internal class WkM
    {
    }
}
