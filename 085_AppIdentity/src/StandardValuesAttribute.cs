/*
 * Attaches a comma-delimited value list to a property, and DelimitedValuesConverter splits that
 * list into drop-down choices.
 */
using System;

namespace App.Identity {
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class StandardValuesAttribute : Attribute {
    private String values;

    public String GetDelimitedValues() {
      return this.values;
    }

    public StandardValuesAttribute(String values) {
      this.values = values;
    }
  }
}
