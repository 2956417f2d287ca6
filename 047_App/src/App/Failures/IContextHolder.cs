/*
 * A get and set pair for one IBaseContext; IKeyedProvider extends it.
 */
namespace App.Failures {
  internal interface IContextHolder {
    void SetContext(IBaseContext context);
    IBaseContext GetContext();
  }
}
