/*
 * Accepts an IVisitor; IIndexer constrains its item type to this interface.
 */
namespace App.Failures {
  internal interface IVisitable {
    void Accept(IVisitor visitor);
  }
}
