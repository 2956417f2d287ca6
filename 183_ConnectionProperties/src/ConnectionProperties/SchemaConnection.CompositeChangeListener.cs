/*
 * Broadcasts each change notification to every listener in the ItemList2 given at construction, in
 * the order its enumerator yields them. All five notify methods follow one pattern: do nothing
 * when the list is null, otherwise walk the enumerator from v() and dispose it in a finally block.
 * A listener that throws stops delivery to the listeners after it, and the exception reaches the
 * caller once the enumerator is disposed. No order between NotifyStart, the item notifications and
 * NotifyEnd is enforced here; each call is passed on as it arrives.
 */
using System;
using System.Data.Common;

namespace ConnectionProperties {
  using ConnectionProperties;
  
  internal partial class SchemaConnection
  {
    internal sealed class CompositeChangeListener : IChangeListener
    {
      /// <summary>
      /// May be null; every notify method then returns without doing anything.
      /// </summary>
      private readonly ItemList2<IChangeListener> listeners;
      public CompositeChangeListener(ItemList2<IChangeListener> items) {
        listeners = items;
      }

      public void NotifyItemAdded(TableInfo table) {
        if (listeners != null) {
          ColumnEnumerator<IChangeListener> enumerator = listeners.v();
          try {
            while (enumerator.MoveNext()) {
              IChangeListener listener = enumerator.Current;
              listener.NotifyItemAdded(table);
            }
          } finally {
            // Runs even when a listener throws, so the enumerator is disposed before the exception
            // leaves the method.
            if (enumerator != null) {
              ((System.IDisposable) enumerator).Dispose();
            }
          }
        }
      }

      /// <summary>
      /// Each listener receives the same columns array instance, so a listener that alters it
      /// changes what later listeners see.
      /// </summary>
      public void NotifyItemsChanged(TableName table, ColumnInfo[] columns) {
        if (listeners != null) {
          ColumnEnumerator<IChangeListener> enumerator = listeners.v();
          try {
            while (enumerator.MoveNext()) {
              IChangeListener listener = enumerator.Current;
              listener.NotifyItemsChanged(table, columns);
            }
          } finally {
            if (enumerator != null) {
              ((System.IDisposable) enumerator).Dispose();
            }
          }
        }
      }

      public void NotifyStart() {
        if (listeners != null) {
          ColumnEnumerator<IChangeListener> enumerator = listeners.v();
          try {
            while (enumerator.MoveNext()) {
              IChangeListener listener = enumerator.Current;
              listener.NotifyStart();
            }
          } finally {
            if (enumerator != null) {
              ((System.IDisposable) enumerator).Dispose();
            }
          }
        }
      }

      public void NotifyEnd() {
        if (listeners != null) {
          ColumnEnumerator<IChangeListener> enumerator = listeners.v();
          try {
            while (enumerator.MoveNext()) {
              IChangeListener listener = enumerator.Current;
              listener.NotifyEnd();
            }
          } finally {
            if (enumerator != null) {
              ((System.IDisposable) enumerator).Dispose();
            }
          }
        }
      }

      public void NotifyItemRemoved(TableName table) {
        if (listeners != null) {
          ColumnEnumerator<IChangeListener> enumerator = listeners.v();
          try {
            while (enumerator.MoveNext()) {
              IChangeListener listener = enumerator.Current;
              listener.NotifyItemRemoved(table);
            }
          } finally {
            if (enumerator != null) {
              ((System.IDisposable) enumerator).Dispose();
            }
          }
        }
      }
    }
  }
}
