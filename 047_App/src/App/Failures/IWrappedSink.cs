/*
 * Extends WP and takes another WP through Wrap.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IWrappedSink : WP {
    void Wrap(WP inner);
  }
}
