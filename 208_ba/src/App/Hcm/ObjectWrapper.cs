/*
 * Wraps an owner object and builds its view as a WrapperView given false and this wrapper.
 */
using System;

namespace App.Hcm {
  internal sealed class ObjectWrapper : WrapperBase {
    public ObjectWrapper(Object owner) : base(null, owner) {
    }

    protected internal override ViewHandle CreateWrapper() {
      ViewHandle view = new WrapperView(false, this);
      return view;
    }
  }
}
