/*
 * Gives callers of the ProviderBase contract a DefaultResult as their result.
 */
namespace App.Results {
  sealed class ResultProvider : ProviderBase {
    public override ResultBase CreateResult() {
      // Each call builds a new instance, and nothing is cached.
      ResultBase resultContext = new DefaultResult();
      return resultContext;
    }
  }
}
