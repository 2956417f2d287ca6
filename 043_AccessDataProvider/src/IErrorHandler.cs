/*
 * Asks whether an exception is handled here, then handles it.
 */
using System;

namespace AccessDataProvider {
    internal interface IErrorHandler {
        bool CanHandle(Exception exception);
        void Handle(Exception exception);
    }
}
