/*
 * Subclasses QdQ with nothing but an empty public constructor.
 */
namespace dwo230R
{
    class QdO : QdQ
    {
        public QdO()
        {
        }
    }
}
