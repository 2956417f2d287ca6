/*
 * Passes both parents to GeneratorBase together with a fixed third argument of 0.
 */
namespace QueryEngine
{
  internal sealed class RandomGeneratorAdapter : GeneratorBase
  {
    public RandomGeneratorAdapter(object parent, object coParent) : base(parent, coParent, 0)
    {
    }
  }
}
