/*
 * Callbacks that sWC and sWb both implement with empty bodies, so calls through this interface
 * have no effect on either class.
 */
using sybeLio;
using System.Runtime;
using System.Data.Common;

namespace sybeLio
{
internal interface lP
{
    void n(string name, bool[] flags);

    void Q(string name, string value, string arg2, string arg3, string arg4, bool flag);

    void F(byte[] data, string name, string value, string arg3, bool[] flags);

    void y(string text);

    void I(int value);

    void j(string name, int code, string value);
}
}
