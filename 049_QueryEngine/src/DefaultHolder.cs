/*
 * An empty class whose only member is a public parameterless constructor.
 */
namespace QueryEngine
{
    internal class DefaultHolder
    {
        public DefaultHolder()
        {
        }
    }
}
