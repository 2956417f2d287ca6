/*
 * Creates provider errors either from a message or by wrapping another exception.
 */
using System;

namespace brarenex
{

internal class ProviderException : PVQ
{
    public ProviderException(string message) : base("", message)
    {
    }

    public ProviderException(Exception inner) : base("", inner.Message, inner)
    {
    }
}
}
