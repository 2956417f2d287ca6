/*
 * Receives lifecycle callbacks for a wrapped context (start, end and cancel), plus messages,
 * warnings and errors; error callbacks also carry the exception.
 */
using System;

namespace AccessDataProvider {
    internal interface ILogSink {
        void OnStart(IWrapper context);
        void OnEnd(IWrapper context);
        void OnCancel(IWrapper context);
        void OnMessage(IWrapper context, IMessageSink message);
        void OnWarning(IWrapper context, IMessageSink message);
        void OnError(IWrapper context, IMessageSink message, Exception error);
    }
}
