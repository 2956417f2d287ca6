/*
 * Returns IStateProvider objects from a DbCommandRequest in two variants, and gets or sets an
 * IBaseContext.
 */
namespace App.Failures {
  internal interface IDocumentProvider {
    IStateProvider GetDocumentA(DbCommandRequest request);
    IStateProvider GetDocumentB(DbCommandRequest request);
    IBaseContext GetDocumentContext();
    void SetDocumentContext(IBaseContext context);
  }
}
