/*
 * Sealed timeout exception forwarding an integer code, message and optional inner exception to its
 * CodedException base.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;

namespace ExcelOnline.Settings {
  internal sealed class TimeoutFailure : CodedException {
    internal TimeoutFailure(int code, string message) : base(code, message) { }
    internal TimeoutFailure(Exception inner, int code, string message) : base(inner, code, message) { }
  }
}
