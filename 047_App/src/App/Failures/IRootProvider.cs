/*
 * Returns a gmv root from one parameterless call.
 */
namespace App.Failures {
  internal interface IRootProvider {
    gmv GetRoot();
  }
}
