  /*
   * Translates generic SQL pieces into Snowflake text. The static constructor fills TypeMap once
   * with generic-to-Snowflake type names. GetColumnType looks names up in upper case, appends a
   * size or precision, and adds a message to the instance warnings list whenever it clips a size.
   * fP recognises PUT, GET and COPY/REMOVE/RM/LIST statements and wraps them in command objects,
   * whose text fn reads back. fG, fu, fQ, fE and fR build qualified names, column definitions,
   * primary key clauses and ALTER/ADD COLUMN fragments, quoting identifiers through
   * SnowflakeConfiguration.IdentifierQuote and escaping them with YX.
   */
  using System;
  using System.Data.Common;
  using owo2339;
  using owo2343;
  using owo4d9;
  using owo99c;
  using yqN;

  namespace owo220a
  {
      /// <summary>
      /// Snowflake Dialect
      /// </summary>
      internal class SnowflakeDialect : pU
      {
          /// <summary>
          /// Object contains a mapping from generic data types to Snowflake data types.
          /// </summary>
          private static VBG<string, string> TypeMap = null;
          /// <summary>
          /// A static constructor runs once per type before first use, so TypeMap is filled once
          /// and shared by every instance.
          /// </summary>
          static SnowflakeDialect()
          {
              if (TypeMap == null)
              {
                  // Keys are upper case and every lookup below upper-cases its input, so "int"
                  // finds the INT entry.
                  TypeMap = new VBG<string, string>();

                  // Numeric Data Types
                  TypeMap.cu("BYTE", "NUMBER");
                  // All integer and decimal names collapse to NUMBER; GetNumericPrecision later
                  // tells them apart by the original type name to pick a precision.
                  TypeMap.cu("TINYINT", "NUMBER");
                  TypeMap.cu("SMALLINT", "NUMBER");
                  TypeMap.cu("SHORT", "NUMBER");
                  TypeMap.cu("INT", "NUMBER");
                  TypeMap.cu("INTEGER", "NUMBER");
                  TypeMap.cu("LONG", "NUMBER");
                  TypeMap.cu("BIGINT", "NUMBER");
                  TypeMap.cu("DECIMAL", "NUMBER");
                  TypeMap.cu("NUMERIC", "NUMBER");
                  TypeMap.cu("DOUBLE", "FLOAT");
                  TypeMap.cu("BIT", "BOOLEAN");

                  // DATE, TIME, TIMESTAMP Data Types
                  TypeMap.cu("TIMESTAMP", "TIMESTAMP_LTZ");
                  // DATE and TIME map to themselves so that they still count as known keys.
                  TypeMap.cu("DATE", "DATE");
                  TypeMap.cu("TIME", "TIME");

                  // STRING Data Types
                  TypeMap.cu("TEXT", "VARCHAR");

                  // SEMI-STRUCTURED Data Types
                  TypeMap.cu("VARIANT", "VARCHAR");
                  // Semi-structured names map to VARCHAR, so GetColumnType treats them as text and
                  // applies the VARCHAR size cap.
                  TypeMap.cu("OBJECT", "VARCHAR");
                  TypeMap.cu("ARRAY", "VARCHAR");

                  //MISC
                  TypeMap.cu("BOOL", "BOOLEAN");
                  // GetColumnType also forces a UUID size of 40, so a UUID column becomes
                  // VARCHAR(40).
                  TypeMap.cu("UUID", "VARCHAR");
              }
          }

          #region Helper Methods

          /// <summary>
          /// Returns the instance's own list rather than a copy. Nothing in this class clears it,
          /// so warnings accumulate across every column this instance builds.
          /// </summary>
          public XEA<string> GetWarnings()
          {
              return warnings;
          }
          #region DatasourceConfiguration

          public override string fn(XLm c)
          {
              if (c is SnowflakeCommand)
              {
                  return ((SnowflakeCommand) c).GetCommandText();
              }
              return null;
          }

          #endregion

          /// <summary>
          /// The first token from N() chooses the command. On a match, the whole text from p() is
          /// given to the command and U receives that text's length. Any other first token leaves d
          /// null, and null is returned.
          /// </summary>
          public override XLm fP(XjR c)
          {
              XLm d = null;


              // Determine the type of statement.
              XjC gsec1 = c.N();


              if (IF.Uj(gsec1.q, "PUT"))
              {
                  // The PUT command parses its source file, stage and options from the statement
                  // text itself; no dialect is passed.
                  d = new SnowflakePutCommand((pU) null, c.p());
                  c.U(c.p().Length);
              }
                  // Check for get command.
              else if (IF.Uj(gsec1.q, "GET"))
              {
                  d = new GLj((pU) null, c.p());
                  c.U(c.p().Length);
              }
                  // Check for remove/copy/list/rm command
              else if (IF.Uj(gsec1.q, "COPY") || IF.Uj(gsec1.q, "REMOVE") || IF.Uj(gsec1.q, "RM")
                       || IF.Uj(gsec1.q, "LIST"))
              {
                  // GLd takes the text first and the dialect second, the reverse order of the
                  // other two constructors.
                  d = new GLd(c.p(), (pU) null);
                  c.U(c.p().Length);
              }
              return d;
          }

          #endregion

          #region Query

          public override XLp cW()
          {
              return SnowflakeConfiguration.IdentifierQuote;
          }

          #endregion

          #region Core

          #region Base


          /// <summary>
          /// A table named dual is returned as given, unquoted and without qualifiers. Otherwise
          /// p(), I() and b() are each quoted and joined with dots, absent parts are skipped, and a
          /// dot is written only when text already precedes it. For example, parts DB, null and T
          /// give quoted DB, a dot, then quoted T.
          /// </summary>
          public override string fG(Xjm c)
          {
              if (IF.Uj(c.b(), "dual"))
              {
                  return c.b();
              }
              VCR vCR = new VCR();
              
              if (c.p()!= null)
              {
                  vCR.AT(SnowflakeConfiguration.IdentifierQuote.U(c.p()));
              }

              if (c.I() != null)
              {
                  if (vCR.F() > 0)
                  {
                      vCR.AT(".");
                  }
                  vCR.AT(SnowflakeConfiguration.IdentifierQuote.U(c.I()));
              }

              if (!IF.Uq(c.b()))
              {
                  if (vCR.F() > 0)
                  {
                      vCR.AT(".");
                  }
                  vCR.AT(SnowflakeConfiguration.IdentifierQuote.U(c.b()));
              }

              return vCR.ToString();
          }

          #endregion

          #region DDL (Fabricate)

          /// <summary>
          /// Only an XNT whose action is Alter or an XNj whose action is Add produces text; any
          /// other object or action returns null.
          /// </summary>
          public override string fE(XNp c)
          {
              if (c is XNT)
              {
                  XNT d = (XNT) c;
                  if (d.a() != XLQ.Alter)
                  {
                      return null;
                  }

                  VCR e = new VCR();

                  // For each column, the ALTER form writes the name and type. It then adds a SET
                  // DEFAULT clause when a default exists and a SET NOT NULL clause when H is
                  // false, each preceded by a comma and the quoted name repeated.
                  e.AT(" ALTER COLUMN ");

                  XpG<XpB> tcsec4 = d.C();
                  for (int tcsec5 = 0; tcsec5 < tcsec4.o(); tcsec5++)
                  {
                      XpB j = tcsec4.b(tcsec5);

                      e.AT(SnowflakeConfiguration.IdentifierQuote.j(j.L)).AT(" ").AT(GetColumnType(j));
                      if (!IF.Uq(j.D))
                      {
                          e.AT(", ").AT(SnowflakeConfiguration.IdentifierQuote.j(j.L));
                          e.AT(" SET DEFAULT ").AT(j.D);
                      }
                      if (!j.H)
                      {
                          e.AT(", ").AT(SnowflakeConfiguration.IdentifierQuote.j(j.L)).AT(" SET NOT NULL");
                      }
                  }

                  return e.ToString();
              }
              else if (c is XNj)
              {
                  XNj d = (XNj) c;
                  if (d.a() != XLQ.Add)
                  {
                      return null;
                  }

                  VCR e = new VCR();

                  // In the ADD form, modifiers follow the type in a fixed order, each with a
                  // trailing space: DEFAULT value, the raw brc text, NOT NULL, UNIQUE, then
                  // PRIMARY KEY.
                  e.AT(" ADD COLUMN ");

                  XpG<XpB> tcsec7 = d.C();
                  for (int tcsec8 = 0; tcsec8 < tcsec7.o(); tcsec8++)
                  {
                      XpB j = tcsec7.b(tcsec8);

                      e.AT(SnowflakeConfiguration.IdentifierQuote.j(j.L)).AT(" ").AT(GetColumnType(j));
                      if (!IF.Uq(j.D))
                      {
                          e.AT(" DEFAULT ").AT(j.D).AT(" ");
                      }
                      if (!IF.Uq(j.brc))
                      {
                          e.AT(j.brc).AT(" ");
                      }
                      if (!j.H)
                      {
                          e.AT("NOT NULL").AT(" ");
                      }
                      if (j.n)
                      {
                          e.AT("UNIQUE").AT(" ");
                      }
                      if (j.brb)
                      {
                          e.AT("PRIMARY KEY").AT(" ");
                      }
                  }

                  return e.ToString();
              }
              return null;
          }

          /// <summary>
          /// Returns null when the type name q is empty. The column name is passed through YX,
          /// which doubles double quotes, before it is quoted.
          /// </summary>
          public override string fu(XpB c)
          {
              if (IF.Uq(c.q))
              {
                  return null;
              }

              VCR d = new VCR();
              d.AT(SnowflakeConfiguration.IdentifierQuote.U(YX(c.L, "\"", "\""))).AT(" ");
              d.AT(GetColumnType(c));
              if (!c.H)
              {
                  d.AT(" NOT NULL");
              }

              // When brc is set, IDENTITY is added only if the type maps to NUMBER: INT maps to
              // NUMBER and gets IDENTITY, while VARCHAR does not. Unlike fE, the brc text itself
              // is not written.
              if (!IF.Uq(c.brc))
              {
                  string q = c.q;
                  if (TypeMap.ContainsKey(q.ToUpper()))
                  {
                      q = TypeMap.C(q.ToUpper());
                  }
                  else
                  {
                      q = q.ToUpper();
                  }
                  if (IF.Uj(q,"NUMBER"))
                  {
                      d.AT(" ").AT("IDENTITY");
                  }
              }
              // Equals is called on D, so D must be non-null here; an empty string means the
              // column has no default.
              if (!c.D.Equals(""))
              {
                  d.AT(" DEFAULT ").AT(c.D);
              }
              if (c.n)
              {
                  d.AT(" UNIQUE");
              }
              return d.ToString();
          }

          /// <summary>
          /// Joins the quoted names of the columns whose brb is set, separated by commas, and
          /// disposes the enumerator in finally as foreach would. Keys A and C give PRIMARY KEY(
          /// quoted A, comma, quoted C ). With no key column, the base result is returned instead.
          /// </summary>
          public override string fQ(XpG<XpB> c)
          {
              VCR d = new VCR();

              XpA<XpB> e = c.a();
              try
              {
                  while (e.MoveNext())
                  {
                      XpB f = e.get_Current();
                      if (f.brb)
                      {
                          if (d.F() > 0)
                          {
                              d.AT(", ");
                          }
                          d.AT(SnowflakeConfiguration.IdentifierQuote.U(f.L));
                      }
                  }
              }
              finally
              {
                  if (e != null)
                  {
                      e.Dispose();
                  }
                  
              }

              if (d.F() > 0)
              {
                  d.nG(0, "PRIMARY KEY(");
                  d.AT(")");
                  return d.ToString();
              }
              return base.fQ(c);
          }

          /// <summary>
          /// Unless the token from N() is PRIMARY or CONSTRAINT, XTA.uW parses a column definition
          /// and the type names STRING and TEXT become VARCHAR; constraint lines return null.
          /// </summary>
          public override XpB fV(XjR c)
          {
              XjC d = c.N();
              if (!d.U("PRIMARY") && !d.U("CONSTRAINT"))
              {
                  XpB e = XTA.uW(c, null);
                  if (IF.Uj(e.q, "STRING") || IF.Uj(e.q, "TEXT"))
                  {
                      e.q = "VARCHAR";
                  }
                  return e;
              }
              return null;
          }
          /// <summary>
          /// COUNT_BIG is rebuilt as a COUNT call with the same y() and C() values and rendered
          /// through the XLC from XLC.v(this); any other expression returns null.
          /// </summary>
          public override string fJ(XpI c)
          {
              if (c is XoV)
              {
                  XoV d = (XoV) c;
                  if (IF.Uj("COUNT_BIG", d.k()))
                  {
                      XLC e = XLC.v(this);

                      XoV f = new XoV("COUNT", d.y(), d.C());

                      return e.jn(f);
                  }
              }

              return null;
          }

          public override string fR(XpY c)
          {
              return SnowflakeConfiguration.IdentifierQuote.U(YX(c.h(), "\"", "\""));
          }

          /// <summary>
          /// Returns c unchanged when IF.Uq reports it empty or when either delimiter is an empty
          /// string; a null delimiter is replaced by a double quote. The loop doubles each
          /// double-quote character in c, so a"b becomes a""b.
          /// </summary>
          public override string YX(string c, string e, string f)
          {
              if (IF.Uq(c))
              {
                  return c;
              }

              if ((e != null && e.Length == 0) || (f != null && 0 == f.Length))
              {
                  return c;
              }

              if (e == null || null == f)
              {
                  e = "\"";
                  f = "\"";
              }

              char csec1 = e[0];
              char csec2 = f[0];

              VCR csec3 = new VCR();

              for (int csec4 = 0; csec4 < c.Length; csec4++)
              {
                  char csec5 = c[csec4];
                  if (csec5 == '"')
                  {
                      csec3.AT('"');
                  }

                  csec3.AT(csec5);
              }

              return csec3.ToString();
          }

          /// <summary>
          /// For UUID this sets c.a to "40", which changes the caller's column object. The size is
          /// read from c.a with 0 as the fallback, and the type name is mapped through TypeMap or
          /// else upper-cased.
          /// </summary>
          private string GetColumnType(XpB c)
          {
              string d = c.q;
              if (IF.Uj(d, "UUID"))
              {
                  c.a = "40";
              }

              int mcsec2 = IF.z(c.a, 0);

              if (TypeMap.ContainsKey(d.ToUpper()))
              {
                  d = TypeMap.C(d.ToUpper());
              }
              else
              {
                  d = d.ToUpper();
              }
              // VARCHAR and BINARY get a size only when it is positive, capped at 16777216 and
              // 8388608 respectively; a larger size is replaced by the cap and a warning is
              // recorded. For example, VARCHAR with size 20000000 becomes VARCHAR(16777216). CHAR
              // writes c.a as given, and NUMBER takes its precision from the original type name.
              VCR e = new VCR();
              e.AT(d);

              // Precision.
              if (d.Equals("VARCHAR"))
              {
                  if (mcsec2 > 0)
                  {
                      if (mcsec2 <= 16777216)
                      {
                          e.AT("(").AT(c.a).AT(")");
                      }
                      else
                      {
                          e.AT("(").AT(16777216).AT(")");
                          warnings.Add(
                              IF.sf(
                                  "Creating column '{0}' failed due to limitations in Snowflake. The specified size is '{1}', but the maximum size in Snowflake is '{2}'.",
                                  new string[] {c.L, mcsec2.ToString(), 16777216.ToString()}));
                      }
                  }
              }
              else if (d.Equals("CHAR"))
              {
                  e.AT("(").AT(c.a).AT(")");
              }
              else if (d.Equals("BINARY"))
              {
                  if (mcsec2 > 0)
                  {
                      if (mcsec2 <= 8388608)
                      {
                          e.AT("(").AT(c.a).AT(")");
                      }
                      else
                      {
                          e.AT("(").AT(8388608).AT(")");
                          warnings.Add(
                              IF.sf(
                                  "Creating column '{0}' failed due to limitations in Snowflake. The specified size is '{1}', but the maximum size in Snowflake is '{2}'.",
                                  new string[] {c.L, mcsec2.ToString(), 8388608.ToString()}));
                      }
                  }
              }
              else if (d.Equals("NUMBER"))
              {
                  e.AT(GetNumericPrecision(c));
              }
              return e.ToString();
          }

          /// <summary>
          /// TINYINT and BYTE give (3, 0), SMALLINT gives (5, 0), and INT and INTEGER give (10, 0).
          /// BIGINT and LONG give (19, 0) when the size is at most 19. Everything else uses the
          /// positive size or 38, followed by the scale bra when present: DECIMAL with size 12 and
          /// scale 2 gives (12,2), and no size or scale gives (38).
          /// </summary>
          private string GetNumericPrecision(XpB c)
          {
              if (IF.Uj(c.q, "TINYINT") || IF.Uj(c.q, "BYTE"))
              {
                  return "(3, 0)";
              }

              if (IF.Uj(c.q, "SMALLINT"))
              {
                  return "(5, 0)";
              }

              if (IF.Uj(c.q, "INT") || IF.Uj(c.q, "INTEGER"))
              {
                  return "(10, 0)";
              }

              if (IF.Uj(c.q, "BIGINT") || IF.Uj(c.q, "LONG"))
              {
                  if (IF.z(c.a, 0) <= 19)
                  {
                      return "(19, 0)";
                  }
              }

              VCR d = new VCR();

              int e = IF.z(c.a, 0);
              d.AT("(");
              if (e > 0)
              {
                  d.AT(c.a);
              }
              else
              {
                  d.AT("38");
              }
              if (!IF.Uq(c.bra))
              {
                  d.AT(",").AT(c.bra);
              }
              d.AT(")");

              return d.ToString();
          }

          #endregion
          #endregion
          private XEA<string> warnings = new XEA<string>();
      }
  }
