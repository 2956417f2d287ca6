/*
 * Factory override whose qk returns a new KwR on each call.
 */
namespace dpp150Q
{
    sealed class Kwa : fQ
    {
        override public wt qk()
        {
            wt result = new KwR();
            return result;
        }
    }
}
