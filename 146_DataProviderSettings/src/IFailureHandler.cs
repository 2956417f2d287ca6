/*
 * Reports whether it can handle an exception and handles one when asked.
 */
using System;

namespace DataProviderSettings {
    internal interface IFailureHandler {
        bool CanHandle(Exception pue);
        void Handle(Exception pue);
    }
}
