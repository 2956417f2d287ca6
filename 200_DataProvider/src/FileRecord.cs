/*
 * Stores a name, a path and a label for one record; IsEnabled returns the label, and Clone uses
 * MemberwiseClone, a shallow copy that shares the same string references.
 */
using System;
using DataProvider;

namespace DataProvider
{
  internal class FileRecord : BaseComponent
  {

    public FileRecord() : this("", "", "")
    {
    }

    public FileRecord(String name, 
        String path, 
        String label)
    {
      this.name = name;
      this.path = path;
      this.label = label;
    }

    public String GetName()
    {
      return this.name;
    }

    public String GetPath()
    {
      return this.path;
    }

    public String IsEnabled()
    {
      return this.label;
    }

    public void SetPath(String value)
    {
      this.path = value;
    }

    public override Object Clone()
    {
      Object copy = MemberwiseClone();
      return copy;
    }

    /// <summary>
    /// These fields are protected internal, so derived types in the assembly can assign them
    /// directly as well as through SetPath.
    /// </summary>
    protected internal String name;
    protected internal String path;
    protected internal String label;
  }
}
