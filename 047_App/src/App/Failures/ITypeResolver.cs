/*
 * Resolves a System.Type or an object value from a name string.
 */
namespace App.Failures {
  using System;













  internal interface ITypeResolver {
    System.Type ResolveType(string name);
    object ResolveValue(string name);
  }
}
