/*
 * An exception with no message, thrown by ScopeFlag.EnsureEntered.
 */
namespace QueryEngine
{
    using System;

    internal class EvaluationException : Exception
    {
        public EvaluationException()
        {
        }
    }
}
