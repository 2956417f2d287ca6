/*
 * Sealed connection-failure exception passing an integer code and message, optionally wrapping an
 * inner exception, to its CodedException base.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;

namespace ExcelOnline.Settings {
  internal sealed class ConnectionFailure : CodedException {
    internal ConnectionFailure(int code, string message) : base(code, message) { }
    internal ConnectionFailure(Exception inner, int code, string message) : base(inner, code, message) { }
  }
}
