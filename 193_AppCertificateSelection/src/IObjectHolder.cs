/*
 * Declares e, which takes an object, and three parameterless members returning an object, a string
 * and an int.
 */
using System;

namespace App.CertificateSelection {
  interface IObjectHolder 
  {
    void e(Object audata);
    object Q();
    string t();
    int J();
  }
}
