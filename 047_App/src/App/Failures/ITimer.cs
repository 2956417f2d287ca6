namespace App.Failures {
  /// <summary>
  /// Stopwatch-style timer; the elapsed time is returned as long.
  /// </summary>
  internal interface ITimer {
    void Start();
    void Stop();
    long GetElapsed();
  }
}
