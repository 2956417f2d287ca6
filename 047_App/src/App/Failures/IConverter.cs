/*
 * Generic converter that produces a TResult from an IFullContext.
 */
namespace App.Failures {
  using System;
  using System.Windows.Forms;

  internal interface IConverter<TResult> {



    TResult Convert(IFullContext context);
  }
}
