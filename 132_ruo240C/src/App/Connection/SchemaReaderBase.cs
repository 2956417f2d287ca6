/*
 * Declares an abstract holder for schema settings: a large block of protected internal text, flag
 * and number fields, plus an abstract option interface that subclasses must implement. Callers
 * look options up by string name to test, list, read, try-get or set them, and can hand the reader
 * to a SchemaVisitor through Accept. The static Create factory is the only construction path
 * shown, since the constructor is protected, and it always yields a SchemaReader typed as this
 * base class. A shared ordinal, case-insensitive comparer is available to subclasses for matching
 * option names.
 */
using System;
using System.Collections.Generic;

namespace App.Connection
{
  /// <summary>
  /// This class carries specific information about SQL schema settings.
  /// </summary>
  abstract class SchemaReaderBase
  {
    /// <summary>
    /// None of these fields has an initializer, so until a subclass or same-assembly code assigns
    /// them, text fields are null, flags false and numbers zero; being protected internal, any code
    /// in the assembly can change them directly, bypassing SetOption.
    /// </summary>
    protected internal string SchemaText01;
    protected internal string SchemaText02;
    protected internal string SchemaText03;
    protected internal bool SchemaFlag04;
    protected internal string SchemaText05;
    protected internal string SchemaText06;
    protected internal string SchemaText07;
    protected internal int SchemaNumber08;
    protected internal string SchemaText09;
    protected internal string SchemaText10;
    protected internal string SchemaText11;
    protected internal string SchemaText12;
    protected internal bool SchemaFlag13;
    protected internal string SchemaText14;
    protected internal int SchemaNumber15;
    protected internal string SchemaText16;
    protected internal string SchemaText17;
    protected internal string SchemaText18;
    protected internal string SchemaText19;
    protected internal bool SchemaFlag20;
    protected internal string SchemaText21;
    protected internal string SchemaText22;
    protected internal int SchemaNumber23;
    protected internal string SchemaText24;
    protected internal string SchemaText25;
    protected internal string SchemaText26;
    protected internal bool SchemaFlag27;
    protected internal bool SchemaFlag28;
    protected internal bool SchemaFlag29;
    protected internal string SchemaText30;
    protected internal bool SchemaFlag31;
    protected internal string SchemaText32;
    protected internal string SchemaText33;
    protected internal string SchemaText34;
    protected internal string SchemaText35;
    protected internal string SchemaText36;
    protected internal string SchemaText37;
    protected internal string SchemaText38;
    protected internal string SchemaText39;
    protected internal int SchemaNumber40;
    protected internal string SchemaText41;
    protected internal string SchemaText42;
    protected internal string SchemaText43;
    protected internal bool SchemaFlag44;
    protected internal bool SchemaFlag45;
    protected internal string SchemaText46;
    protected internal bool SchemaFlag47;
    protected internal int SchemaNumber48;
    protected internal int SchemaNumber49;
    protected internal string SchemaText50;
    protected internal int SchemaNumber51;
    protected internal string SchemaText52;
    protected internal string SchemaText53;
    protected internal string SchemaText54;
    protected internal string SchemaText55;
    protected internal string SchemaText56;
    protected internal string SchemaText57;
    protected internal string SchemaText58;
    protected internal string SchemaText59;
    protected internal string SchemaText60;
    protected internal string SchemaText61;
    protected internal string SchemaText62;
    protected internal string SchemaText63;
    protected internal string SchemaText64;
    protected internal string SchemaText65;
    protected internal bool SchemaFlag66;
    protected internal string SchemaText67;
    protected internal string SchemaText68;
    protected internal string SchemaText69;
    protected internal string SchemaText70;
    protected internal bool SchemaFlag71;
    protected internal string SchemaText72;
    protected internal string SchemaText73;
    protected internal int SchemaNumber74;
    protected internal string SchemaText75;
    protected internal string SchemaText76;
    protected internal string SchemaText77;
    protected internal bool SchemaFlag78;
    protected internal bool SchemaFlag79;
    protected internal string SchemaText80;
    protected internal string SchemaText81;
    protected internal string SchemaText82;
    protected internal string SchemaText83;
    protected internal string SchemaText84;
    protected internal string SchemaText85;
    protected internal string SchemaText86;
    protected internal string SchemaText87;
    protected internal string SchemaText88;
    protected internal string SchemaText89;
    protected internal string SchemaText90;
    protected internal string SchemaText91;
    protected internal string SchemaText92;
    protected internal string SchemaText93;
    protected internal string SchemaText94;
    protected internal string SchemaText95;
    protected internal string SchemaText96;
    protected internal string SchemaText97;
    protected internal int SchemaNumber98;
    protected internal bool SchemaFlag99;
    protected internal string SchemaText100;
    protected internal bool SchemaFlag101;
    protected internal string SchemaText102;
    protected internal string SchemaText103;
    /// <summary>
    /// Abstract, so each concrete reader decides which of the fields above it restores and to what.
    /// </summary>
    public abstract void Reset();
    /// <summary>
    /// Option lookups take the name as a plain string; with NameComparer being OrdinalIgnoreCase,
    /// an override that compares through it would treat names differing only in letter case as the
    /// same option.
    /// </summary>
    public abstract bool HasOption(string p0);
    public abstract System.Collections.Generic.List<string> GetOptionNames();
    public abstract bool IsOptionSupported(string p0);
    /// <summary>
    /// C# requires every override to assign the out value on every return path, including when the
    /// method returns false.
    /// </summary>
    public abstract bool TryGetOption(string p0, out object p1);
    /// <summary>
    /// Returns a bool, so an override can report whether the assignment was accepted instead of
    /// throwing.
    /// </summary>
    public abstract bool SetOption(string p0, object p1);
    public abstract string ReadOption(string p0);
    /// <summary>
    /// Double dispatch entry point: the visitor is handed to the reader rather than the reader to
    /// the visitor.
    /// </summary>
    public abstract void Accept(SchemaVisitor p0);
    /// <summary>
    /// Creates a schema reader.
    /// </summary>
    /// <param name="b">Schema name, not used.</param>
    /// <returns>
    /// Instance of SchemaReaderBase.
    /// </returns>
    public static SchemaReaderBase Create(string b)
    {
      // The argument b is ignored, so every call, whatever name is passed, builds a fresh
      // SchemaReader instance; nothing is cached or shared between calls.
      SchemaReaderBase c = new SchemaReader();
      return c;
    }

    /// <summary>
    /// Compares two strings and returns an indication of their relative sort order.
    /// </summary>
    protected System.StringComparer NameComparer = System.StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Protected constructor.
    /// </summary>
    protected SchemaReaderBase()
    {
    }
  }
}
