/*
 * Plain holder for a page's own, previous and next paging tokens.
 */
namespace Archiving
{
    internal class PageTokens
    {
        public string Token;

        public string PreviousToken;

        public string NextToken;
    }
}
