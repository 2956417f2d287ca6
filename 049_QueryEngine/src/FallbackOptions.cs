/*
 * Empty class with only a public parameterless constructor and no state.
 */
namespace QueryEngine
{
	internal class FallbackOptions
	{

        public FallbackOptions()
        {
        }
    }
}
