/*
 * Sets a range from an int start and an int end.
 */
namespace App.Failures {
  internal interface IRangeSetter {
    void SetRange(int start,int end);
  }
}
