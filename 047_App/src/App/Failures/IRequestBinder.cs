/*
 * Binds an nDU request to an nxB target in one call.
 */
namespace App.Failures {
  internal interface IRequestBinder {
    void BindRequest(nDU request,nxB target);
  }
}
