/*
 * Session listener that counts finished and failed items and remembers the latest failure. Only
 * the overloads that take an error sink are counted; the others do nothing.
 */
using System;
using System.Threading;

namespace DataProvider {
  internal sealed class FailureCounter : ISessionLog {
    private Exception _lastException;
    private int _eventCount = 0;

    public void OnQueued(IValueHolder item) {
    }

    public void OnStarted(IValueHolder item) {
    }

    public void OnFinished(IValueHolder item) {
    }

    public void OnStarted(IValueHolder item, IErrorSink errorSink) {
    }

    public void OnFinished(IValueHolder item, IErrorSink errorSink) {
      // Interlocked keeps the count correct when items finish or fail on several threads at once.
      // The last exception is a plain write, so when failures are concurrent it keeps whichever
      // write lands last.
      Interlocked.Increment(ref _eventCount);
    }

    public void OnFailed(IValueHolder item, IErrorSink errorSink, Exception exception) {
      Interlocked.Increment(ref _eventCount);
      _lastException = exception;
    }

    public Exception GetLastException() {
      Exception retorno = _lastException;
      return retorno;
    }

    public int GetEventCount() {
      int retorno = _eventCount;
      return retorno;
    }
  }
}
