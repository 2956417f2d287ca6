/*
 * Parameterless exception thrown by ControlFlag.EnsureSet when its flag has been set.
 */
using System;

namespace JiraConnector
{
    internal class AbortException : Exception
    {
        public AbortException()
        {
        }
    }
}
