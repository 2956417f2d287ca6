/*
 * Exception type holding a shared static table of integer error codes.
 */
using System;

namespace SecureStorage {
  internal class ProtocolException : Exception {
    internal static int[] ErrorCodes;
  }
}
