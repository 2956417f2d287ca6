/*
 * Runs a select against XML data. After the shared setup M, the BackwardsCompatibilityMode flag
 * picks the older path X or the current path W. Each path either resumes an iterator saved in the
 * context's state store or configures the item u and starts a new read. A new read resolves
 * columns from a stored procedure or from the queried table and hands them to QGa's A or n with
 * this object as callback, so every row comes back through FireItem. The affectedRowsHandled field
 * links Exec and FireItem for statements of the NextVal, SeqID, GUID and GenRand kinds.
 */
using System;
using System.Xml.XPath;


using MelmeTro;

using MelmeTro.dto;

namespace dwo230R {
 class QGc: QGa, RSBOperation, RSBCallback {
  private bool affectedRowsHandled = true;

  public string Info() {
   string result = "";
   return result;
  }

  public void Exec(RSBContext context) {
   M(context);

   // KK.Rk reads the flag with false as its default. A true value sends the call to X; otherwise
   // it goes to W.
   bool modernMode = !KK.Rk(u.GetAttr("BackwardsCompatibilityMode"), false);
   if (!modernMode) {
    this.X(context);
   } else {
    this.W(context);
   }
  }

  /// <summary>
  /// Older select path. Unlike W, it always sets usevectoritems and a getallrepeatelementtags
  /// default, and it derives repeatelement entries before choosing a column source. It may also
  /// fill the uri attribute from the table name.
  /// </summary>
  public void X(RSBContext context) {
   string iteratorId = "XML-" + Wa.Ol(context, this.u);
   this.u.SetAttr("iteratorid", iteratorId);

   // Paging defaults on only for a non-null statement whose kind is neither SWith nor Views and
   // for which dsv.o() is false. An enablepaging attribute on the item overrides this default.
   bool pagingDefault = (this.dsv != null && this.dsv.M() != BWl.SWith && this.dsv.M() != BWl.Views && !this.dsv.o());
   this.dsy = KK.Rk(this.u.GetAttr("enablepaging"), pagingDefault);

   Bme stateStore = (Bme)context.GetObject("statestore");
   // The state is keyed by the iterator id built just above. A missing entry leaves dsw null,
   // which forces a new read below.
   QGW state = (QGW)stateStore.Vs(iteratorId);

   bool flag = state != null;
   if (flag) {
    this.dsw = state.v;
   } else {
    this.dsw = null;
   }

   // A new read starts when there is no saved iterator or paging is on. Only a non-paged call that
   // has a saved iterator continues it: it emits the next rows through QGa.I, or ends the iterator
   // once HasNext is false.
   flag = (this.dsw == null || this.dsy);

   if (!flag) {
    flag = this.dsw.HasNext();
    if (flag) {
     QGa.I(this.dsu, this.u, this.dsw);
    } else {
     this.dsw.End();
    }
   } else {
    this.u.SetAttr("usevectoritems", "TRUE");

    this.u.SetAttr("getallrepeatelementtags", KK.Rx(this.u.GetAttr("getallrepeatelementtags"), "FALSE"));

    // pushrowsnext is FALSE under paging and TRUE otherwise.
    flag = this.dsy;
    if (flag) {
     this.u.SetAttr("pushrowsnext", "FALSE");
    } else {
     this.u.SetAttr("pushrowsnext", "TRUE");
    }

    // Repeat elements are derived only when the item has none and KK.aG is false for xpath. Each
    // string that KK.mV returns from it is stored as repeatelement at positions 0, 1, 2 and so on;
    // three strings fill positions 0 to 2.
    flag = this.u.GetAttrCount("repeatelement") != 0 || KK.aG(this.u.GetAttr("xpath"));
    if (!flag) {
     int position = 0;

     string[] paths = KK.mV(this.u.GetAttr("xpath"), true, ";");
     for (int index = 0; index < paths.Length; index++) {
      this.u.SetAttr("repeatelement", paths[index], position);
      position++;
     }
    }

    // With no parsed statement, a Qdm built from dsx is issued through dsu.Call. The method then
    // returns before any column lookup.
    flag = this.dsv == null;
    if (flag) {
     Qdm request = new Qdm();
     request.b(this.dsx);

     this.dsu.Call(request, this.u, this);
     return;
    }

    // When dsv.o() is true, columns come from the stored procedure's result set; otherwise they
    // come from the table the query names.
    flag = !this.dsv.o();
    if (!flag) {
     QGO resultColumns = this.GetProcedureColumns();
     this.AddAggregatePaths(this.u, resultColumns);

     this.A(this.dsu, resultColumns, this.u, this, !this.dsy);
    } else {
     BFG query = this.dsv.v();
     Bsy table = query.hf();

     string tableName = table.D();
     // When jZa.Q holds for the current uri attribute, jZa.W derives a value from the table name.
     // That value replaces the attribute only if KK.aG is false for it.
     flag = jZa.Q(this.u.GetAttr("uri"));
     if (flag) {
      string uri = jZa.W(this.dsu, tableName);
      flag = KK.aG(uri);
      if (!flag) {
       this.u.SetAttr("uri", uri);
      }
     }

     BZN[] columns = Wa.g((cN)this.Y, table.R(), table.E(), table.D());

     QGO tableColumns = new QGO(columns);
     this.AddAggregatePaths(this.u, tableColumns);
     this.u.SetAttr("query:table", table.D());

     // These four statement kinds clear affectedRowsHandled. This lets FireItem, or the check
     // right after the read, report exactly one affected row.
     bool modifying = this.dsv.M() == BWl.NextVal || this.dsv.M() == BWl.SeqID || this.dsv.M() == BWl.GUID || this.dsv.M() == BWl.GenRand;
     this.affectedRowsHandled = !modifying;

     this.A(this.dsu, tableColumns, this.u, this, !this.dsy);

     flag = this.affectedRowsHandled;
     if (!flag) {
      this.dsu.SetOutput("@affectedrows", "1");
      this.dsu.PushItem();
     }
    }
   }
  }

  /// <summary>
  /// Walks every column. For each one whose other:valueformat equals "aggregate", ignoring case, it
  /// appends the lower-cased other:xPath to splitaggregatepath and the lower-cased column name to
  /// splitaggregatename. Both lists grow together, so entry i of one pairs with entry i of the
  /// other.
  /// </summary>
  private void AddAggregatePaths(RSBItem item, QGO columns) {
   int count = columns.X();
   int index = 0;

   for (; index < count; index++) {
    string valueFormat = KK.Rx(columns.U(index, "other:valueformat"), "");

    bool flag = valueFormat.ToLower().Equals("aggregate");
    if (flag) {
     string path = KK.Rx(columns.U(index, "other:xPath"), "").ToLower();
     string name = columns.S(index);

     item.AppendAttr("splitaggregatepath", path);
     item.AppendAttr("splitaggregatename", name.ToLower());
    }
   }
  }

  /// <summary>
  /// Current select path. Unlike X, it runs a pending request once the saved iterator ends, and it
  /// can route errors into the result set. It derives repeatelement entries only for stored
  /// procedures and builds table paths from the data model, the XMLFormat setting and script
  /// metadata.
  /// </summary>
  public void W(RSBContext context) {
   string iteratorId = "XML-" + Wa.Ol(context, this.u);
   this.u.SetAttr("iteratorid", iteratorId);

   bool pagingDefault = (this.dsv != null && this.dsv.M() != BWl.SWith && this.dsv.M() != BWl.Views && !this.dsv.o());
   this.dsy = KK.Rk(this.u.GetAttr("enablepaging"), pagingDefault);

   Bme stateStore = (Bme)context.GetObject("statestore");
   QGW state = (QGW)stateStore.Vs(iteratorId);

   bool flag = state != null;
   if (flag) {
    this.dsw = state.v;
   } else {
    this.dsw = null;
   }

   flag = (this.dsw == null || this.dsy);
   if (!flag) {
    flag = this.dsw.HasNext();
    if (flag) {
     QGa.I(this.dsu, this.u, this.dsw);
    } else {
     this.dsw.End();

     // Once a saved iterator is spent and ended, a pending Qdm kept in the state, if there is one,
     // is passed to g.
     Qdm pending = state.g;

     flag = pending != null;
     if (flag) {
      this.g(pending);
     }
    }
   } else {
    flag = this.dsy;
    if (flag) {
     this.u.SetAttr("pushrowsnext", "FALSE");
    } else {
     this.u.SetAttr("pushrowsnext", "TRUE");

     // Only a non-paged read asks F whether errors belong in the result set, and sets
     // pusherrorsinresultset when F returns true.
     bool pushErrors = this.F(this.dsu, this.u);
     flag = !pushErrors;
     if (!flag) {
      this.u.SetAttr("pusherrorsinresultset", "TRUE");
     }
    }

    flag = this.dsv == null;
    if (flag) {
     Qdm request = new Qdm();
     request.b(this.dsx);

     this.dsu.Call(request, this.u, this);
    } else {
     flag = !this.dsv.o();
     if (!flag) {
      flag = this.u.GetAttrCount("repeatelement") != 0 || KK.aG(this.u.GetAttr("xpath"));
      if (!flag) {
       int position = 0;

       string[] paths = KK.mV(this.u.GetAttr("xpath"), true, ";");
       for (int index = 0; index < paths.Length; index++) {
        this.u.SetAttr("repeatelement", paths[index], position);
        position++;
       }
      }

      QGO resultColumns = this.GetProcedureColumns();
      this.AddAggregatePaths(this.u, resultColumns);

      this.A(this.dsu, resultColumns, this.u, this, !this.dsy);
     } else {
      // A datamodel attribute on the item takes precedence over the connection's DataModel
      // property, with QGa.dst as the fallback. The read counts as relational when the upper-cased
      // value equals QGa.c.
      flag = KK.aG(this.u.GetAttr("datamodel"));
      bool relational;
      string dataModel;
      if (!flag) {
       dataModel = KK.Rx(this.u.GetAttr("datamodel"), QGa.dst);
       relational = dataModel.ToUpper().Equals(QGa.c);
      } else {
       dataModel = KK.Rx(this.Y.OP("DataModel"), QGa.dst);
       relational = dataModel.ToUpper().Equals(QGa.c);
      }

      BFG query = this.dsv.v();
      Bsy table = query.hf();
      this.u.SetAttr("query:table", table.D());

      // The XMLTABLE format loads the table's script through Wa.b and hands it to QGa.k. An
      // RSBException propagates unchanged, and any other failure is wrapped in ye.
      flag = !KK.Rx(this.u.GetAttr("xmlformat"), "XML").ToUpper().Equals("XMLTABLE");
      Exception error;
      string rootName, leafName, restPath, middlePath;
      int lastDot, firstDot;
      string xpath, parentTablePath, parentPath;
      if (!flag) {
       Nly script;
       try {
        script = Wa.b(context, table.D(), true);
       } catch (RSBException) {
        throw;
       } catch (Exception ex) {
        error = ex;
        throw new ye(error);
       }

       QGa.k(this.u, script);
      } else {
       flag = !relational;
       if (!flag) {
        rootName = "";
        leafName = "";
        restPath = "";
        middlePath = "";

        // Splits the table name on its dots. For "a.b.c", lastDot is 3 and firstDot is 1, giving
        // leafName "c", rootName "a", restPath "b.c" and middlePath "b". For "a.b", leafName is
        // "b", rootName is "a", restPath is "b" and middlePath stays "". A name with no dot, or
        // whose last dot is at index 0, keeps all four parts "".
        lastDot = table.D().LastIndexOf('.');
        flag = lastDot > 0;
        if (flag) {
         leafName = table.D().Substring(lastDot + 1);

         firstDot = table.D().IndexOf('.');

         rootName = table.D().Substring(0, firstDot);

         restPath = table.D().Substring(firstDot + 1);

         flag = firstDot < lastDot;
         if (flag) {
          middlePath = table.D().Substring(firstDot + 1, (lastDot - firstDot) - 1);
         }
        }

        xpath = null;
        parentTablePath = null;

        try {

         // Looks up a script by the leaf name, or by the full table name when KK.aG holds for the
         // leaf. A failed lookup leaves xpath and parentTablePath null, and processing continues.
         Nly script = Wa.b(context, !KK.aG(leafName) ? leafName : table.D(), true);
         xpath = script.qu("xpath");
         parentTablePath = script.qu("parenttablepath");

         // When the script's xpath already ends with the leaf name, rootName and restPath are
         // cleared. For example, xpath "/r/orders/items" with table "orders.items" does this, so
         // the else branch below uses the script's own parenttablepath.
         flag = (xpath == null || KK.aG(leafName) || !xpath.EndsWith(leafName));
         if (!flag) {
          rootName = "";
          restPath = "";
         }
        } catch (Exception ex) {
         error = ex;
        }

        // A second lookup, by rootName, runs only when KK.aG is false for rootName and true for
        // xpath. If xpath is still KK.aG after it, the item's xpath attribute is used. If KK.aG
        // holds for that too, the request fails.
        flag = (KK.aG(rootName) || !KK.aG(xpath));
        if (!flag) {
         try {
          Nly script = Wa.b(context, rootName, false);
          xpath = script.qu("xpath");
         } catch (Exception ex) {
          error = ex;
         }

         flag = !KK.aG(xpath);
         if (!flag) {
          xpath = this.u.GetAttr("xpath");
         }

         flag = !KK.aG(xpath);
         if (!flag) {
          throw new RSBException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XPath must be specified to vertically flatten this table.");
         }

         parentPath = QGa.T(this.u, xpath, rootName, restPath, dataModel);

         // For "a.b.c" the middle segment "b" is appended, so the result is parentPath + ".b". For
         // "a.b" the parentPath returned by QGa.T is used as is.
         this.u.SetAttr("parenttablepath", KK.aG(middlePath) ? parentPath : (parentPath + "." + middlePath));
        } else {
         flag = !KK.aG(xpath);
         if (!flag) {
          xpath = this.u.GetAttr("xpath");
         }

         flag = KK.aG(parentTablePath);
         if (!flag) {
          this.u.SetAttr("parenttablepath", parentTablePath);
         }
         QGa.T(this.u, xpath, rootName, restPath, dataModel);
        }
       } else {
        rootName = "";
        restPath = "";

        // The non-relational model splits only at the first dot. "orders.items" gives rootName
        // "orders" and restPath "items", while "orders" leaves both "".
        firstDot = table.D().IndexOf('.');
        flag = firstDot > 0;
        if (flag) {
         rootName = table.D().Substring(0, firstDot);
         restPath = table.D().Substring(firstDot + 1);
        }

        bool foundScript = false;
        xpath = null;
        try {
         // foundScript records whether the lookup succeeded. The check below uses it to tell a bad
         // vertical table name apart from a missing XPath.
         Nly script = Wa.b(context, !KK.aG(rootName) ? rootName : table.D(), false);
         xpath = script.qu("xpath");

         foundScript = true;
        } catch (Exception ex) {
         error = ex;
        }

        flag = !KK.aG(xpath);
        if (!flag) {
         xpath = this.u.GetAttr("xpath");
        }

        // The two errors apply only when KK.aG is false for rootName. They fire when the script
        // lookup failed and no xpath was found, or when no xpath exists after the fallback to the
        // item's attribute.
        flag = KK.aG(rootName);
        if (!flag) {
         flag = foundScript || !KK.aG(xpath);
         if (!flag) {
          throw new RSBException("XMLGet", "Invalid vertical table specified for the provided XPaths.  The vertical table must start with the last element in the XPath.");
         }

         flag = !KK.aG(xpath);
         if (!flag) {
          throw new RSBException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XPath must be specified to vertically flatten this table.");
         }
        }

        QGa.T(this.u, xpath, rootName, restPath, dataModel);
       }
      }

      jNB<string> qualifiedColumns = new jNB<string>();

      // For SWith statements, it collects selected column names that contain a dot after their
      // first character and passes them to n. A name like "a.b" is kept, while names with no dot
      // or a leading dot are skipped.
      flag = this.dsv.M() == BWl.SWith;
      if (flag) {
       Bsj statement = (Bsj)this.dsv.A();
       BFU<BFs> columnList = statement.ht();
       BFF<BFs> enumerator = columnList.R();
       try {
        while (enumerator.MoveNext()) {
         BFs column = enumerator.Current;
         flag = column.X().IndexOf('.') <= 0;
         if (!flag) {
          qualifiedColumns.Add(column.X());
         }
        }
       } finally {
        // The enumerator is disposed even when reading the column list throws.
        flag = enumerator != null;
        if (flag) {
         ((IDisposable)enumerator).Dispose();
        }
       }
      }

      bool modifying = this.dsv.M() == BWl.NextVal || this.dsv.M() == BWl.SeqID || this.dsv.M() == BWl.GUID || this.dsv.M() == BWl.GenRand;
      this.affectedRowsHandled = !modifying;

      BZN[] columns = Wa.g((cN)this.Y, table.R(), table.E(), table.D());

      n(this.dsu, qualifiedColumns, new QGO(columns), this.u, this, !this.dsy);

      flag = this.affectedRowsHandled;
      if (!flag) {
       this.dsu.SetOutput("@affectedrows", "1");
       this.dsu.PushItem();
      }
     }
    }
   }
  }

  /// <summary>
  /// Resolves the statement's stored procedure through dsv.b. An RSBException propagates unchanged,
  /// other failures are wrapped, and a null result throws. The procedure's columns are then
  /// filtered down to those whose H value is 6.
  /// </summary>
  private QGO GetProcedureColumns() {
   Bsy procedure;
   try {
    procedure = this.dsv.b();
   } catch (RSBException) {
    throw;
   } catch (Exception ex) {
    throw new RSBException("JSON", KK.BG(ex), ex);
   }

   bool missing = procedure == null;
   if (missing) {
    throw new RSBException("JSON", "Could not determine result columns for stored procedure");
   }

   BmT columns = this.Y.X(procedure.R(), procedure.E(), procedure.D());

   int index = 0;
   // The index advances only when a column is kept, because removing one shifts the later entries
   // down. For H values 6, 1, 6, index 1 is removed, the third column moves to index 1 and is
   // kept, and two columns remain.
   while (index < columns.o()) {
    bool keep = columns.H(index) == 6;
    if (!keep) {
     columns.v(columns.g(index));
    } else {
     index++;
    }
   }

   QGO result = new QGO(columns);
   return result;
  }

  /// <summary>
  /// Callback for each row the read produces. When paging is on and dsz is set, the item goes to
  /// dsz.g if dsz.L accepts it.
  /// </summary>
  public void FireItem(RSBItem item) {
   bool flag = this.dsy;
   if (flag) {
    flag = (this.dsz != null);
    if (flag) {
     flag = this.dsz.L(item);
     if (flag) {
      this.dsz.g(item);
     }
    }
   }

   // Runs once, on the first row after a modifying statement. When KK.aG holds for the item's
   // @affectedrows, KK.BU copies the item into a new item, an output with @affectedrows 1 is
   // pushed, and the copy is put back into the fresh output item so the push below still emits the
   // row.
   flag = this.affectedRowsHandled;
   if (!flag) {
    string affectedRows = item.GetAttr("@affectedrows");
    flag = !KK.aG(affectedRows);
    if (!flag) {
     RSBItem copy = this.dsu.CreateItem();
     flag = item.IsVectorItem();
     if (flag) {
      copy.UseVectorItem(true);
     }

     KK.BU(item, copy, false);
     this.dsu.SetOutput("@affectedrows", "1");
     this.dsu.PushItem();

     KK.BU(copy, this.dsu.GetOutputItem(), false);
    }

    this.affectedRowsHandled = true;
   }

   // Every item is pushed here, including one that was handled above.
   this.dsu.PushItem();
  }
 }
}
