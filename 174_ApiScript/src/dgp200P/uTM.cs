/*
 * Builds an XML script describing a collection's columns and hands it to NJ.q along with a path
 * derived from the requested file name. The constructor reads the database, collection and file
 * name from the statement's arguments. ES fills in a missing database from the connection, loads
 * the column list once through one of three readers, and emits one attr element per column. It
 * closes the script with set elements for collection and schema. Columns are cached in the columns
 * field, so later ES calls reuse the first list.
 */
using System;
using cx6k;
using System.Runtime.InteropServices;
using dgF023;
using dC56;
using AHA;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace dgp200P
{
  internal sealed class uTM : uNM
  {
    /// <summary>
    /// Fixed text written into the desc attribute of the info element.
    /// </summary>
    private static readonly string SchemaDescription = "generation schema";

    /// <summary>
    /// Filled on the first ES call and reused afterwards; null means the list has not been loaded
    /// yet.
    /// </summary>
    private laK[] columns;

    private string database = null;

    private string collection = "";

    private string fileName = "";

    /// <summary>
    /// Argument positions shift with the argument count. Four or more arguments read indexes 1 to
    /// 3, and exactly three read indexes 0 to 2. Exactly two take the database from E.Y and read
    /// collection and file name from indexes 0 and 1. With one argument or none, all three fields
    /// keep their initial values, so fileName stays empty.
    /// </summary>
    public uTM(IE connection, uha settings, lNM statement, lXQ listener)
      : base(connection, settings, statement, listener)
    {
      bool fewArguments = b.t().G() <= 3;
      if (!fewArguments)
      {
        database = b.t().u(1).Yh().u("");
        collection = b.t().u(2).Yh().u("");
        this.fileName = b.t().u(3).Yh().u("");
      }
      else
      {
        fewArguments = b.t().G() <= 2;
        if (!fewArguments)
        {
          database = b.t().u(0).Yh().u("");
          collection = b.t().u(1).Yh().u("");
          this.fileName = b.t().u(2).Yh().u("");
        }
        else
        {
          fewArguments = b.t().G() <= 1;
          if (!fewArguments)
          {
            database = this.E.Y;
            collection = b.t().u(0).Yh().u("");
            this.fileName = b.t().u(1).Yh().u("");
          }
        }
      }
    }

    protected internal override Io ES()
    {
      // An empty database, whether from the constructor or from a short argument list, falls back
      // to the connection's default E.Y.
      bool condition = !NJ.ih(database);
      if (!condition)
      {
        database = this.E.Y;
      }
      uIK metadata = null;
      bool alternate = false;
      condition = !(columns == null);
      if (!condition)
      {
        // When uIK.o returns metadata for the table, uIX reads the columns; otherwise uru.W picks
        // uIJ when it returns true and uuo when it returns false. The metadata variable also
        // drives the bsonpath rules below, and it stays null when the columns were already cached.
        metadata = uIK.o(new lId(I.hr(), database, collection), I);
        condition = metadata == null;
        uuG reader;
        if (!condition)
        {
          reader = new uIX(X, I.hr());
        }
        else
        {
          alternate = uru.W(I, true, database, collection);
          condition = !alternate;
          if (!condition)
          {
            reader = new uIJ(X, I.hr());
          }
          else
          {
            reader = new uuo(X, I.hr());
          }
        }
        columns = reader.cb(database, collection);
      }
      YaP script = new YaP();
      script.wz("<api:script xmlns:api=\"http://script-schema.example/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://script-schema.example/ns?v1\">\n\n");
      script.wz("  <api:info title=\"" + collection + "\" desc=\"" + SchemaDescription + "\">\n");
      script.wz("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
      laK[] all = columns;
      int index = 0;
      while (index < all.Length)
      {
        laK column = all[index];
        YaP attribute = new YaP();
        string name = column.t();
        // Dotted names are parsed into a path tree and rejoined with the connection's separator
        // E.czk, so "a.b" becomes a, then czk, then b. Names without a dot pass through unchanged.
        condition = name.IndexOf('.') <= -1;
        if (!condition)
        {
          urI pathTree = urI.s(name, name, ",", '.');
          name = urI.o(pathTree, this.E.czk);
        }
        attribute.wz("    <attr name=\"" + NJ.K(name, false, true) + "\" xs:type=\"" + cz.k(column.o()) + "\"");
        condition = !column.IP();
        if (!condition)
        {
          attribute.wz(" key = \"true\"");
        }
        // Size, precision and scale are written only when positive; a zero or negative value
        // leaves the attribute out.
        condition = column.In() <= 0;
        if (!condition)
        {
          attribute.wz(" columnsize = \"" + column.In() + "\"");
        }
        condition = column.II() <= 0;
        if (!condition)
        {
          attribute.wz(" precision = \"" + column.II() + "\"");
        }
        condition = column.IV() <= 0;
        if (!condition)
        {
          attribute.wz(" scale = \"" + column.IV() + "\"");
        }
        // Unlike the size attributes, readonly and isNullable are always written, as either true
        // or false.
        condition = !column.ID();
        if (!condition)
        {
          attribute.wz(" readonly = \"true\"");
        }
        else
        {
          attribute.wz(" readonly = \"false\"");
        }
        condition = !column.Ib();
        if (!condition)
        {
          attribute.wz(" isNullable = \"true\"");
        }
        else
        {
          attribute.wz(" isNullable = \"false\"");
        }
        condition = NJ.ih(column.IY());
        if (!condition)
        {
          attribute.wz(" other:datasourcedatatype = \"" + column.IY() + "\"");
        }
        // When metadata is present, columns named P_id or _index get no bsonpath at all. Every
        // other column gets its stored other:bsonpath property when set, otherwise its own name,
        // in both cases prefixed with "$.".
        condition = metadata == null;
        if (!condition)
        {
          condition = !NJ.wP("P_id", column.t()) && !NJ.wP("_index", column.t());
          if (!condition)
          {
          }
          else
          {
            condition = column.Ub("other:bsonpath") == null;
            if (!condition)
            {
              attribute.wz(" other:bsonpath = \"$." + column.Ub("other:bsonpath") + "\"");
            }
            else
            {
              attribute.wz(" other:bsonpath = \"$." + column.t() + "\"");
            }
          }
        }
        else
        {
          condition = column.Ub("other:bsonpath") == null;
          if (!condition)
          {
            attribute.wz(" other:bsonpath = \"$." + column.Ub("other:bsonpath") + "\"");
          }
          else
          {
            attribute.wz(" other:bsonpath = \"$." + column.t() + "\"");
          }
        }
        attribute.wz("/>\n");
        script.wz(attribute.ToString());
        index++;
      }
      script.wz("  </api:info>\n\n");
      script.wz("  <api:set attr=\"collection\" value=\"" + collection + "\"/>\n");
      script.wz("  <api:set attr=\"schema\" value=\"" + database + "\"/>\n");
      script.wz("</api:script>");
      try
      {
        // The target is the part of fileName before the last occurrence of the short name, then
        // the short name, then NJ.q of the full name. The script text is passed on only when NJ.v
        // returns false for that target.
        string shortName = NJ.iT(this.fileName);
        int position = this.fileName.LastIndexOf(shortName);
        string directory = Yav.C(this.fileName, 0, position);
        string target = directory + shortName + NJ.q(this.fileName);
        condition = NJ.v(target);
        if (!condition)
        {
          NJ.q(script.ToString(), target);
        }
      }
      catch (System.Exception ex)
      {
        // Any failure while building the path or handing off the text is logged through X.cr and
        // not rethrown, so ES still returns a result.
        X.cr(NJ.xM(ex), 0);
      }
      // The result is built without arguments, so nothing from the generated script is passed back
      // through it.
      Io result = new urW();
      return result;
    }
  }
}
