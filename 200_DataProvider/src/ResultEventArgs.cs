/*
 * Carries one value of type T, fixed at construction, to event handlers.
 */
using System;
namespace DataProvider
{
internal class ResultEventArgs<T> : EventArgs
{
    private T result;

    public T GetResult()
    {
        return this.result;
    }

    public ResultEventArgs(T a)
    {
        this.result = a;
    }
}
}
