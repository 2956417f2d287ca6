using System;

namespace EvdeFen.QuickBooksOnline.Remoting {
  /// <summary>
  /// Marks a connection setting whose value is a secret (company id, client secret, passwords).
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class SecretPropertyAttribute : Attribute {
  }
}
