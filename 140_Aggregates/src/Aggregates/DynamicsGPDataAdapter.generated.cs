/*
 * Wraps an object through the base class and creates its context on demand.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
				
namespace Aggregates { 
  sealed class DelegatingWrapper : WrapperBase { 
    public DelegatingWrapper(Object d) : base(null, d) {} 
      
    protected internal override WrapperContext CreateWrapper() {
      // Each call returns a new context bound to this wrapper.
      WrapperContext cmds = new ConnectedWrapper(false, this);
      return cmds;
    } 
  } 
}
