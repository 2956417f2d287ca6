/*
 * Sealed ErrorFormatter subtype adding no members beyond its constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace YouTubeAnalytics {
  internal sealed class RecordEntry: ErrorFormatter {
    /// <summary>
    /// Forwards code and message unchanged to the base constructor.
    /// </summary>
    public RecordEntry(int code, string message): base(code, message) {
    }

  }
}
