/*
 * Reports messages at info, warning, error and debug levels; one Warn overload adds an integer
 * level.
 */
using System.Diagnostics;

namespace AccessDataProvider {
    internal interface IErrorReporter {
        void Info(string msg);
        void Warn(string msg);
        void Warn(int level, string msg);
        void Error(string msg);
        void Debug(string msg);
    }
}
