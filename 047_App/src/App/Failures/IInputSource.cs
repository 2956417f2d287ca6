/*
 * Reads an nUQ result from an Expr expression.
 */
namespace App.Failures {
  internal interface IInputSource {
    nUQ Read(Expr expression);
  }
}
