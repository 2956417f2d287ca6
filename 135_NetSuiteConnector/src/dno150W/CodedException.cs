/*
 * Subclass of CWi whose single constructor passes a code and message unchanged to the base.
 */
namespace dno150W
{
    internal class CodedException : CWi
    {
        public CodedException(int code, string message) : base(code, message)
        {
        }
    }
}
