/*
 * Returns an int position for an item whose type is constrained to IVisitable.
 */
namespace App.Failures {
  internal interface IIndexer<TItem> where TItem : IVisitable {



    int IndexOf(TItem item);
  }
}
