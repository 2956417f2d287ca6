/*
 * Defines a sealed WSH subtype constructed from an integer code and text.
 */
using System.Xml.XPath;
namespace rro150C
{
    sealed class CodedEntry:WSH
    {
        /// <summary>
        /// Hands both arguments unchanged to the WSH base constructor.
        /// </summary>
        public CodedEntry(int code, string text) : base(code, text)
        {
            
        }
    }

}
