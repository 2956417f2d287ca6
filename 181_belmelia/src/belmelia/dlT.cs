using System;
#if NET462
using System.Security;
#endif
#if EF6
using System.Data.Entity;
#endif
#if EF6 || EFCORE
using System.ComponentModel.DataAnnotations.Schema;
#endif

namespace belmelia {
  #region Using

  #endregion

  internal sealed class dlT : dlO {
    public dlT(Object wrapper, Object options) : base(wrapper, options) {
      n(0);
    }

    // Resets the writer
    public override void faB() {
      base.faB();
      n(0);
    }
  }
} // Namespace
