/*
 * Leveled logging sink keyed by category. It has overloads for plain messages, raw bytes as whole
 * arrays or slices, and a message with a list of items, and each of these also has an overload
 * that adds source and detail strings. LogError takes an exception instead.
 */
using System;

namespace QuickBooksAdapter {
    interface ILogSink {
        void Log(int level, string category, string message);
        void Log(int level, string category, string message, string source, string detail);
        void LogBytes(int level, string category, byte[] data);
        void LogBytes(int level, string category, byte[] data, string source, string detail);
        void LogBytes(int level, string category, byte[] data, int offset, int count);
        void LogBytes(int level, string category, byte[] data, int offset, int count, string source, string detail);
        void LogList(int level, string category, string message, string[] items);
        void LogList(int level, string category, string message, string[] items, string source, string detail);
        void LogError(int level, string message, Exception error);
    }
}
