/*
 * Exposes one untyped object value through a parameterless getter.
 */
namespace App.Failures {
  internal interface IValueHolder {



    object GetValue();
  }
}
