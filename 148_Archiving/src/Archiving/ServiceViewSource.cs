/*
 * Read-only view source that loads view names and queries from a service object. It calls the
 * service's listViews and getView methods through a SchemaProviderBase invoker. It is static only
 * when a service was given. ExecuteViewCommand returns false, so create, alter and drop report
 * failure without changing anything.
 */
using System;
using System.Collections.Generic;

namespace Archiving {
  internal sealed class ServiceViewSource : ViewSourceBase {
    private SchemaProviderBase methodInvoker;
    private object service;

    public ServiceViewSource(EvdeFenConnection connection, object service)
      : base(connection) {
      this.service = service;
      if (this.service != null) {
        IsStaticSource = true;
      }
    }

    /// <summary>
    /// Loads once, while ViewNames is null. Slot 0 is listViews and slot 1 is getView, matching the
    /// Invoke indexes. If listViews returns anything but a List&lt;string&gt;, the source is empty.
    /// A null getView result is stored as an empty string.
    /// </summary>
    protected internal override void EnsureLoaded() {
      if (!(ViewNames != null)) {
        methodInvoker = new SchemaProviderBase(service, 2);
        methodInvoker.DefineMethod(0, "listViews", new Type[0]);
        methodInvoker.DefineMethod(1, "getView", typeof(string));
        object obj = methodInvoker.Invoke(0);
        if (obj is List<string>) {
          List<string> list = (List<string>)obj;
          ViewNames = list.ToArray();
          ViewQueries = new string[ViewNames.Length];
          for (int i = 0; i < ViewNames.Length; i++) {
            object obj2 = methodInvoker.Invoke(1, ViewNames[i]);
            if (obj2 == null) {
              ViewQueries[i] = "";
            } else {
              ViewQueries[i] = (string)obj2;
            }
          }
          ValidateViewNames();
        } else {
          ViewNames = new string[0];
          ViewQueries = new string[0];
        }
      }
    }

    protected internal override bool ExecuteViewCommand(int action, string viewName, QueryBlock query) {
      return false;
    }
  }
}
