/*
 * Abstract dispatcher that runs a delegate with positional arguments and returns its result.
 */
using System;

namespace Archiving {
  internal abstract class Invoker {
    protected Invoker() {
    }

    public abstract object Invoke(Delegate d, object[] parameters);
  }
}
