/*
 * Declares path resolving and combining, name listing and a root path, plus single-method
 * contracts for mapping a named value and running a command string.
 */
using System;
using SapConnector;

namespace SapConnector
{
    interface IPathResolver
    {
        String ResolvePath(String path);
        String CombinePath(String basePath, string relativePath);
        String[] ListNames();
        String GetRoot();
    }
    interface IValueMapper
    {
        String MapValue(String name, String value);
    }
    interface ICommandSink
    {
        void Execute(string command);
    }
}
