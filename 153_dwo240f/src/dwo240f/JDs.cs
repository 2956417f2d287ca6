/*
 * Error raised by the cache keyword; passes element name, message and parser to gGc.
 */
using System;
using MelmeTro;

namespace dwo240f {
  internal sealed class JDs : gGc {
    public JDs(String rootElement, String vMessage, JJN vOptionalParameter) : base(rootElement,vMessage, vOptionalParameter){}
  }
}
