/*
 * Flag attribute with no data, allowed once per property and not inherited.
 */
using System;

namespace App.Identity {
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class MarkerAttribute : Attribute {

    public MarkerAttribute() {
    }
  }

}
