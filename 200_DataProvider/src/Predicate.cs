/*
 * Abstract base for boolean expressions that adds constancy, normalization and visitor hooks, and
 * leaves AdoptChild empty.
 */
namespace DataProvider {
using System;
public abstract class Predicate : Expression, IAcceptor
{
  public abstract bool IsConstant();
  public abstract void Normalize();
  public abstract void Accept(IVisitor visitor);
  protected override void AdoptChild(Expression source)
  {
  }
  protected Predicate()
  {
  }

}
}
