/*
 * Name and value callbacks; sWb drives its parse state through p, T and c(string).
 */
using sybeLio;
using System.Runtime;
using System.Data.Common;

namespace sybeLio
{
  internal interface IJsonEvents
  {
    void p(string name);

    void g(string name);

    void c();

    void W();

    void T(string name);

    void n(string name);

    void c(string value);
  }
}
