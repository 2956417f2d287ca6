/*
 * Abstract hook that takes a delegate and its argument array and returns an object result.
 */
using System;
namespace QueryRewriting
{
    abstract class CallInterceptor
    {
        public abstract object Invoke(Delegate p0, object[] p1);
    }
}
