/*
 * Memberless type whose private constructor blocks creation from outside the class.
 */
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
internal class ConstantHolder {
  private ConstantHolder() {
  }
}}
