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

  internal sealed class dlr : dlB {
    #region Constructor

    public dlr(Object owner, Object options) : base(owner, options) {
      fIN(1);
    }

    #endregion Constructor
  }
} // Namespace
