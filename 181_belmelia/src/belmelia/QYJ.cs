/*
 * Turns an OData entity data model into rows of column metadata, one row per column, each filled
 * by slot number into a row of up to 39 positions whose names i() registers. Wf runs D and then h,
 * which reads connection settings, resolves the table name, parses the schema into a Qpl reader
 * through query.gJ, and loads two name maps (J and dut) before walking the model. Property,
 * navigation-key, linked, parent-key and pseudo columns are built by separate methods, and every
 * one of them is written out through yE. The dus list of lowercased names used in the current
 * table is shared by p, the Id/Etag/ParentReference builders and s, and is cleared after each
 * table or view. nameBuilder is one scratch buffer that callers reset with F(0) and turn into a
 * string before any nested call can reuse it.
 */
using System;

using System.Xml.Serialization;
using System.Xml.Schema;

using System.Xml.XPath;

namespace belmelia {
  ///<summary>QYJ builds the column metadata of the feed's tables in the order the core provider expects.</summary>
  internal class QYJ : QFF, Yl {

    /// <summary>
    /// Prefix for linked-column names in j: a navigation property "Orders" is built as "Linked" +
    /// "Orders" before HH and the p deduplication are applied.
    /// </summary>
    protected internal String dup = "Linked";

    /// <summary>
    /// Returns a new empty string and reads no state.
    /// </summary>
    public String WI() {
      String result = "";
      return result;
    }

    /// <summary>
    /// D runs on the query before h builds the column rows, so h sees whatever D leaves on the
    /// instance.
    /// </summary>
    public void Wf(QQU query) {
      this.D(query);
      h(query);
    }

    /// <summary>
    /// The order matters: settings and name fields come first, then the slot map, table lookups,
    /// the schema parse, the J and dut name maps, and finally the model walk, whose column writers
    /// read all of these.
    /// </summary>
    public void h(QQU query) {
      // This flag picks between the FeedURL branch and the metadata branch below; it is set when
      // rH.Le is false for the FeedURL value.
      this.hasFeedUrl = !rH.Le(this.dsu.aI("FeedURL"));

      this.supportNativeDataType = this.dsu.TC("SupportNativeDataType", false);
      this.useSimpleNames = this.dsu.TC("UseSimpleNames", false);
      this.decodeXmlNames = this.dsu.TC("DecodeXMLNames", false);

      // Read here so that GetColumnSize can apply it to every string-typed column built later.
      this.minimumColumnSize = this.dsu.Tf("MinimumColumnSize", 0);

      // The query's "tablename" value is passed to rH.Do together with N's "tablename" value; m
      // falls back to this B when rH.Le holds for m, so the later B-versus-m comparison only
      // differs when m was set on its own.
      this.B = rH.Do(query.OO("tablename"), this.N.BI("tablename"));

      if (rH.Le(this.m)) {
        this.m = this.B;
      }

      this.dur.Clear();

      // duu must be filled before it is handed to dsn.mI().BS on the next lines, because the slot
      // numbers yE writes by index come from this map.
      this.i();

      this.dsn.mI().Bg(true);
      this.dsn.mI().BS(this.duu);

      this.F = this.dsu.TC("IncludeNavigationparentColumns", this.F);
      this.O = this.dsu.TC("IncludeDerivedColumns", this.O);

      // The setting is read only while duy is true, so this step can turn linked columns off but
      // never turns a false duy back on.
      if (this.duy) {
        this.duy = this.dsu.TC("IncludeLinkedColumns", this.duy);
      }

      bool proceduresAsViews = this.dsu.TC("StoredProceduresAsViews", false);

      vQl table = null;

      this.duw = this.dsu.TC("NavigationPropertiesAsViews", this.duw);
      this.dux = this.dsu.TC("SupportsExpand", this.dux);

      // When the first key leaves duw false, the differently spelled second key is consulted, so
      // either spelling can enable navigation views.
      if (!this.duw) {
        this.duw = this.dsu.TC("NavigationProperitesAsViews", false);
      }

      // Feed mode: the tables read under the FeedURL supply "other:feedpotentialxpath" from the
      // first entry; an empty table array throws at tables[0], and that exception is swallowed
      // with any other.
      if (this.hasFeedUrl) {

        try {
          String feedUrl = Qzl.e(this.dsu.aI("FeedURL"));
          vQl[] tables = this.dsu.Jd(QFF.Hd(this.dsu, this.N), QFF.HA(this.dsu, this.N), feedUrl);
          this.N.gx("FeedPotentialXpath", tables[0].dE("other:feedpotentialxpath"));
        } catch (Exception) {
        }
      } else {

        // Entered only when rH.Le is false for B and duw is true; the single table is looked up
        // through ez.W when QFF.HA gives a value, otherwise through QFF.v.
        if (!(rH.Le(this.B) || !this.duw)) {

          if (!rH.Le(QFF.HA(this.dsu, this.N))) {
            table = ez.W(this.dsu, QFF.Hd(this.dsu, this.N), QFF.HA(this.dsu, this.N), rH.Do(query.OO("tablename"), this.N.BI("tablename")), true, false);
          } else {
            table = QFF.v(this.dsu, query, this.N, "", "", rH.Do(query.OO("tablename"), this.N.BI("tablename")), true);
          }

          if (this.dux) {
            //Mark whether the table is JSON or not so we are able to expand it properly.
            String format = this.A(table, (SA)this.dsu);
            // This branch can only set duz to true; it never clears a value taken from elsewhere.
            if (rH.Dm(format, "JSON")) {
              this.duz = true;
            }
          }
        } else {

          // Without a single-table lookup, navigation keys depend on the IncludeNavigationKeys
          // setting and, when expansion is also on, on the first listed table reporting JSON; no
          // tables or any lookup failure turns them off.
          this.duz = this.dsu.TC("IncludeNavigationKeys", this.duz);

          if (this.dux && this.duz) {

            try {
              vQl[] tables = this.dsu.JS(QFF.Hd(this.dsu, this.N), QFF.HA(this.dsu, this.N), null);
              if (tables.Length > 0) {
                this.duz = rH.Dm(this.A(tables[0], (SA)this.dsu), "JSON");
              } else {
                this.duz = false;
              }
            } catch (Exception) {
              this.duz = false;
            }
          }
        }
      }

      // The reader is filled by query.gJ below, produces the model through i(), and b() is called
      // on it only after the whole model walk.
      Qpl schemaReader = new Qpl();

      if (!rH.Le(this.dsu.aI("HTTPTestFile"))) {
        this.N.gx("sortFeedURLColumns", "true");
      }

      // A table whose "other:TableKind" is navigation_set or navigation_single marks the query as
      // navigation; that skips the "entityset" hint and later blocks the single-type and
      // single-set walks.
      bool isNavigation = false;
      if (table != null && (rH.Dm(table.dE("other:TableKind"), "navigation_set") || rH.Dm(table.dE("other:TableKind"), "navigation_single"))) {
        isNavigation = true;
        query.gJ(schemaReader, this.N);
      } else {
        // Only when B is non-null and differs from m is the entity set name handed to N.gx before
        // the schema is read.
        if (!(this.B == null || this.B.Equals(this.m))) {
          this.N.gx("entityset", this.m);
        }

        query.gJ(schemaReader, this.N);
      }

      // Both values feed GetColumnSize as configured and default sizes for every property column.
      this.columnSize = this.dsu.aI("ColumnSize");
      this.defaultColumnSize = this.dsu.aI("DefaultColumnSize");

      // J is filled only when a table name is known, so ResolveTableName otherwise returns every
      // name unchanged.
      if (!rH.Le(this.B)) {
        this.LoadTableHrefMappings();
      }

      //Map the real table names to the names they are exposed under.
      try {
        vQl[] tables = this.dsu.JS(rH.Do((String)this.dsn.OO("CatalogName"), QFF.Hd(this.dsu, this.N)), rH.Do((String)this.dsn.OO("SchemaName"), QFF.HA(this.dsu, this.N)), null);
        foreach (vQl entry in tables) {
          if (!rH.Le(entry.dE("other:TableRealName")) && !rH.Dm(entry.dE("other:TableRealName"), entry.Y())) {
            this.dut.k(entry.dE("other:TableRealName"), entry.Y());
          }
        }
      } catch (Exception) {
      }

      // Stored procedure columns are written before any entity columns.
      if (proceduresAsViews) {
        this.AddStoredProcedureColumns();
      }

      QGc model = schemaReader.i();

      // Both names empty walks every entity set; both set walks one entity type; only duq set
      // walks one entity set. For a navigation query with either name set, or with only S set,
      // none of the three runs.
      if (rH.Le(this.S) && rH.Le(this.duq)) {
        this.SE(model, query);
      } else if (!(isNavigation || rH.Le(this.S) || rH.Le(this.duq))) {
        this.ProcessEntityType(model, query, this.S, this.duq, null);
      } else if (!(isNavigation || rH.Le(this.duq))) {
        this.ProcessEntitySet(model, query, this.duq);
      }

      // Navigation views are emitted after the table columns and reuse dus, which each walk leaves
      // cleared.
      if (this.duw) {
        this.q(model, query);
      }

      // The OData version from model.F is stored only when rH.Le holds for the current value, so a
      // value already present is kept.
      if (rH.Le(this.dsu.aI("_DetectedODataVersion"))) {
        this.dsu.Jz("_DetectedODataVersion", "" + model.F);
      }

      schemaReader.b();
    }

    ///<summary>This subroutine gets the entity sets from feeds that are stored procedures.</summary>
    private void AddStoredProcedureColumns() {
      vQM[] procedures = null;
      try {
        procedures = this.dsu.Jv(QFF.Hd(this.dsu, this.N), QFF.HA(this.dsu, this.N), null);
        foreach (vQM procedure in procedures) {
          //Because we do partial parsing for SPs, we take them at face value.
          bool returnsCollection = rH.DF(procedure.dE("other:returnscollection"), false) && !rH.DF(procedure.dE("other:containsComplexTypeInput"), false);
          if (returnsCollection) {

            vQW[] parameters = ez.V(this.dsu, procedure.k());

            foreach (vQW parameter in parameters) {
              QzU column = new QzU();

              column.J = parameter.k();
              column.b = procedure.k();
              column.m = parameter.o();
              column.D = parameter.t();

              if (!rH.Le(parameter.dE("other:odataparamtype"))) {
                column.o = parameter.dE("other:odataparamtype");
              }

              // The size string is taken from parameter.q() only for type code 16; other
              // parameters leave q unset.
              if (parameter.t() == 16) {
                column.q = parameter.q() + "";
              }

              column.dyx = parameter.u();
              column.dyz = parameter.h();

              column.t = new vJd<String, String>();

              // Every annotation of the parameter is copied into column.t, where V later reads
              // opentype, truenullable and AlternateKeyGroups from it.
              String[] keys = parameter.vI();
              foreach (String key in keys) {
                column.t.k(key, parameter.dE(key));
              }

              // Setting both flags makes yE write "true" in slot 27 and skip the "false" it would
              // otherwise write in slot 30.
              if (parameter.X() == 1) {
                column.dzf = true;
                column.dzb = true;
              }

              this.yE(column);
            }
          }
        }
      } catch (Exception ex) {
        if (this.dsu.aT() != null) {
          this.dsu.aT().S(3, TW.gQ, rH.sF(ex), new Object[0]);
        }
      }
    }

    ///<summary>This subroutine gets the mapping information from the schema named tables
    ///to the physical names.</summary>
    private void LoadTableHrefMappings() {

      try {
        vQl[] tables = this.dsu.JS(QFF.Hd(this.dsu, this.N), QFF.HA(this.dsu, this.N), null);

        foreach (vQl table in tables) {
          String href = (table.dE("other:TableHref"));

          if (!rH.Le(href)) {

            if (href.LastIndexOf('/') == href.Length - 1) {
              href = href.Substring(0, href.Length - 1);
            }

            if (href.LastIndexOf('/') > -1 && href.LastIndexOf('/') != href.Length - 1) {
              href = (href.Substring(href.LastIndexOf('/') + 1));
            }

            this.J.k(href, table.Y());

          }

        }
      } catch (Exception ex) {
        throw new Bd(ex);
      }
    }

    /// <summary>
    /// For every entity set that has a type, adds the Id, Etag and ParentReference columns as
    /// enabled, then the columns of the type and its base types via a, then the derived types via P
    /// with Q set. Clearing dus afterwards lets the next set reuse the same column names.
    /// </summary>
    protected internal virtual void SE(QGc model, QQU query) {
      if (model == null) {
        return;
      }

      foreach (QzW schema in model.dyl) {

        foreach (QGN entitySet in schema.ead) {

          if (entitySet.c != null) {

            if (this.dsq) {
              this.AddIdColumn(entitySet.c.m, entitySet.U, entitySet.c.k);
            }

            if (this.dss) {
              this.p(entitySet.c.m, entitySet.U, entitySet.c.k);
            }

            if (base.R) {
              this.L(entitySet.c.m, entitySet.U, entitySet.c.k);
            }

            //Process Navigation Keys.
            this.a(model, query, entitySet.U, entitySet.c, schema, entitySet, entitySet.c.m);
            // Q must be true only around P, since C and j mark columns built while it is set as
            // derived columns, and L skips the pseudo columns while it is set.
            this.Q = true;
            this.P(model, query, entitySet.U, entitySet.c, schema, entitySet, entitySet.c.m);
            Q = false;

            dus.Clear();
          }
        }
      }
    }


    /// <summary>
    /// The type is looked up by its plain name and then as "namespace.name", for example "Order"
    /// and then "Sales.Order" in a schema whose eae is "Sales"; the first schema that holds it is
    /// processed and the walk stops. No ParentReference column is added here, and entitySet stays
    /// null.
    /// </summary>
    private void ProcessEntityType(QGc model, QQU query, String typeName, String entitySetName, QGN entitySet) {
      if (model == null) {
        return;
      }

      foreach (QzW schema in model.dyl) {

        QGW entityType = null;
        this.nameBuilder.F(0);
        this.nameBuilder.BK(schema.eae).BK('.').BK(typeName);

        String qualifiedName = this.nameBuilder.ToString();

        if (schema.B.ContainsKey(typeName)) {
          entityType = schema.B.b(typeName);
        } else if (schema.B.ContainsKey(qualifiedName)) {
          entityType = schema.B.b(qualifiedName);
        }

        if (entityType != null) {

          if (this.dsq) {
            this.AddIdColumn(typeName, entitySetName, entityType.k);
          }

          if (this.dss) {
            this.p(typeName, entitySetName, entityType.k);
          }

          this.a(model, query, entitySetName, entityType, schema, entitySet, entityType.m);
          this.Q = true;
          this.P(model, query, entitySetName, entityType, schema, entitySet, entityType.m);
          Q = false;

          dus.Clear();
          break;
        }
      }

    }

    /// <summary>
    /// Matches the set by rH.Dm against each set's U and uses the set's X as the table name for the
    /// Id, Etag and type columns; the first schema containing the set is the only one processed.
    /// </summary>
    private void ProcessEntitySet(QGc model, QQU query, String entitySetName) {
      if (model == null) {
        return;
      }

      foreach (QzW schema in model.dyl) {
        QGN entitySet = null;
        foreach (QGN candidate in schema.ead) {
          if (rH.Dm(candidate.U, entitySetName)) {
            entitySet = candidate;
            break;
          }
        }

        if (entitySet != null) {

          if (this.dsq) {
            this.AddIdColumn(entitySet.X, entitySetName, entitySet.c.k);
          }

          if (this.dss) {
            this.p(entitySet.X, entitySetName, entitySet.c.k);
          }

          this.a(model, query, entitySetName, entitySet.c, schema, entitySet, entitySet.X);
          this.Q = true;
          this.P(model, query, entitySetName, entitySet.c, schema, entitySet, entitySet.X);
          Q = false;

          dus.Clear();
          break;
        }
      }
    }

    ///<summary>This subroutine generates columns for the PK and FKs from the given metatable, m.</summary>
    protected internal virtual void a(QGc model, QQU query, String entitySetName, QGW entityType, QzW schema, QGN entitySet, String tableName) {

      if (!(entityType.S == null || entityType == entityType.S)) {
        this.a(model, query, entitySetName, entityType.S, schema, entitySet, tableName);
      }

      this.L(model, entitySetName, entityType, schema, entitySet, tableName);
    }

    ///<summary>This subroutine generates columns for the derived types of the given entity type.</summary>
    protected internal virtual void P(QGc model, QQU query, String entitySetName, QGW entityType, QzW schema, QGN entitySet, String tableName) {
      if (!this.O) {
        return;
      }

      if (entityType.c != null) {

        foreach (QGW derivedType in entityType.c) {
          this.L(model, entitySetName, derivedType, schema, entitySet, tableName);
          this.P(model, query, entitySetName, derivedType, schema, entitySet, tableName);
        }
      }
    }

    ///<summary>This subroutine generates the columns of the given entity type.</summary>
    protected internal virtual void L(QGc model, String entitySetName, QGW entityType, QzW schema, QGN entitySet, String tableName) {

      HBv<QzU> columns = new HBv<QzU>();

      foreach (QzJ property in entityType.dxq) {
        this.d(columns, model, entitySetName, entityType, property, "", "", true, this.ResolveTableName(this.HH(entitySetName)), new vJd<String, Boolean>(), tableName);
      }

      // Navigation key columns follow the property columns when duz is set, and linked columns
      // follow those when duy is set.
      if (this.duz) {
        this.e(columns, model, entitySetName, entityType, schema, tableName);
      }

      if (this.duy) {
        foreach (QGe navigation in entityType.f) {
          this.j(columns, model, navigation, entitySetName, entityType, entitySet);
        }
      }

      using (QOp<QzU> pending = columns.r()) {
        while (pending.MoveNext()) {
          this.yE(pending.Current);
        }
      }

      // Pseudo columns are added only outside derived-type processing; when a runs L for several
      // base levels, dus lets only the first call add them.
      if (!this.Q) {
        this.s(this.StripSchema(tableName), schema.eae, entitySetName);
      }
    }


    ///<summary>This subroutine generates the views for the navigation properties.</summary>
    protected internal virtual void q(QGc model, QQU query) {
      // dvh stays set after this method, so yE uses it as the schema name for every row written
      // afterwards.
      this.dvh = QFF.HA(this.dsu, this.N);
      foreach (QzW schema in model.dyl) {

        foreach (QGN entitySet in schema.ead) {

          if (entitySet.c == null) {
            continue;
          }
          foreach (QGe navigation in entitySet.c.f) {

            this.nameBuilder.F(0);
            this.nameBuilder.BK(this.ResolveTableName(entitySet.U)).BK("_").BK(navigation.t);

            String viewName = BuildString(this.nameBuilder);

            viewName = this.HH(this.useSimpleNames ? rH.Lv(viewName) : viewName);

            HBv<QzU> columns = new HBv<QzU>();

            // The navigation's own P value is preferred as the schema to search; otherwise the
            // source type's k is used. A target type that cannot be found skips the view entirely.
            QGW targetType = FindEntityType(model, navigation, !rH.Le(navigation.P) ? navigation.P : entitySet.c.k);

            if (targetType == null)
              continue;

            this.R(columns, model, entitySet.U, targetType, null, "", "", true, viewName, new vJd<String, Boolean>(), targetType.m);

            foreach (QzJ property in targetType.dxq) {

              this.d(columns, model, entitySet.U, targetType, property, "", "", true, viewName, new vJd<String, Boolean>(), targetType.m);
            }

            if (!entitySet.L) {
              this.i(model, entitySet.U, targetType, viewName, columns, entitySet.c);
            }

            using (QOp<QzU> pending = columns.r()) {
              while (pending.MoveNext()) {
                this.yE(pending.Current);
              }
            }

            this.dus.Clear();
          }
        }
      }
    }

    ///<summary>This subroutine adds the key columns of the parent entity to a navigation view.</summary>
    protected internal virtual void i(QGc model, String entitySetName, QGW entityType, String viewName, HBv<QzU> columns, QGW parentType) {

      if (parentType.S != null && parentType.S != parentType) {
        this.i(model, entitySetName, entityType, viewName, columns, parentType.S);
      }

      foreach (QzJ property in parentType.dxq) {
        QzU column = this.C(model, entitySetName, entityType, property, "", "", viewName, entityType.m);

        // dyv holds the property's key flag regardless of dsq, whereas M may have been cleared by
        // C when an Id column exists.
        if (column.dyv) {
          column.M = true;
          column.g = entitySetName;

          this.nameBuilder.F(0);
          this.nameBuilder.BK(entitySetName).BK('_').BK(column.w);
          column.J = this.p(this.BuildString(this.nameBuilder));

          this.nameBuilder.F(0);
          this.nameBuilder.BK('[').BK(entitySetName).BK(']').BK('.').BK('[').BK(column.w).BK(']');

          column.P = this.BuildString(this.nameBuilder);

          this.CopyProperties(column, property.eao);

          this.InsertColumn(column, columns);
        } else {
          if (this.dux && this.F) {
            column.M = false;
            column.T = "NAVIGATIONPARENTCOLUMN";
            column.g = entitySetName;

            this.nameBuilder.F(0);
            this.nameBuilder.BK(entitySetName).BK('_').BK(column.w);

            column.J = this.p(this.BuildString(this.nameBuilder));

            this.CopyProperties(column, property.eao);

            this.InsertColumn(column, columns);
          }
        }
      }
    }

    /// <summary>
    /// Every entry of the given map is copied into column.t, which is created only when there is at
    /// least one entry, so an empty map leaves t unchanged.
    /// </summary>
    private void CopyProperties(QzU column, vJd<String, String> properties) {

      QOJ keys = properties.b();
      while (keys.yf()) {
        if (column.t == null) {
          column.t = new vJd<String, String>();
        }

        String key = (String)keys.yC();

        column.t.k(key, properties.b(key));
      }
    }


    /// <summary>
    /// Only navigation properties whose w flag is false produce key columns. The target type is
    /// looked up first as "P.L" and then as L alone, and one builder is shared by all the k calls.
    /// </summary>
    protected internal void e(HBv<QzU> columns, QGc model, String entitySetName, QGW entityType, QzW schema, String tableName) {

      QTT builder = new QTT();

      foreach (QGe navigation in entityType.f) {
        QGW targetType = null;

        if (!navigation.w) {
          if (targetType == null) {
            if (!rH.Le(navigation.P)) {
              targetType = QFF.HH(model.dyl, navigation.P + "." + navigation.L);
            }
            if (targetType == null) {
              targetType = QFF.HH(model.dyl, navigation.L);
            }
          }

          if (targetType != null) {
            QGN targetSet = this.FindEntitySet(model, navigation, entityType.k);

            this.k(columns, targetType, navigation, targetSet, builder, entitySetName);
          }
        }
      }
    }

    ///<summary>This subroutine generates the navigation key columns for the given navigation property.</summary>
    protected internal void k(HBv<QzU> columns, QGW targetType, QGe navigation, QGN targetSet, QTT builder, String entitySetName) {
      if (targetType.S != null && targetType.S != targetType) {
        this.k(columns, targetType.S, navigation, targetSet, builder, entitySetName);
      }

      foreach (QzJ property in targetType.dxq) {
        if (property.a) {
          QzU column = new QzU();

          column.w = property.L;
          column.J = navigation.t + '_' + property.L;
          column.b = ResolveTableName(this.HH(entitySetName));
          column.M = false;
          column.dyv = false;
          column.dyx = true;
          column.L = entitySetName;
          column.j = false;
          // f true makes yE write "true" in slot 7; dzg, dzf and n true keep slots 30 to 32
          // unwritten, and r "false" keeps slot 23 unwritten.
          column.f = true;
          column.o = property.v;
          column.D = QYp.i(property.v, dtd);

          // References "[TargetSet].[Key]" and the target set name are set only when FindEntitySet
          // found the set; otherwise P, k and U stay empty.
          if (targetSet != null) {
            builder.F(0);
            builder.BK("[").BK(targetSet.U).BK("].[").BK(property.L).BK("]");
            column.P = this.BuildString(builder);
          }

          column.m = null;
          column.q = GetColumnSize(column.o, this.columnSize, this.defaultColumnSize, property.g);
          column.dyz = false;
          column.H = property.U;
          column.x = property.eam;
          column.v = StripSchema(targetType.m);

          column.c = targetType.k;
          column.B = property.ean;
          column.h = navigation.t;
          column.dyy = true;
          if (targetSet != null) {
            column.k = targetSet.U;
          }
          column.U = column.k;
          column.r = "false";

          column.n = true;

          column.dzg = true;
          column.dzf = true;

          column.T = "NAVIGATIONKEY";

          columns.Add(column);
        }
      }
    }


    ///<summary>This subroutine retrieves the columns of the base types of the given entity type.</summary>
    protected internal void R(HBv<QzU> columns, QGc model, String entitySetName, QGW entityType, QzJ property, String prefix, String typePrefix, bool expand, String tableName, vJd<String, Boolean> visited, String typeName) {
      if (!(entityType.S == null || entityType == entityType.S)) {
        this.R(columns, model, entitySetName, entityType.S, null, "", "", expand, tableName, visited, typeName);

        foreach (QzJ baseProperty in entityType.S.dxq) {
          this.d(columns, model, entitySetName, entityType.S, baseProperty, "", "", expand, tableName, visited, typeName);
        }
      }
    }

    ///<summary>This subroutine generates the columns for the given property, expanding complex types.</summary>
    public virtual void d(HBv<QzU> columns, QGc model, String entitySetName, QGW entityType, QzJ property, String prefix, String typePrefix, bool expand, String tableName, vJd<String, Boolean> visited, String typeName) {
      // A property with a non-enumeration complex type is expanded into sub-columns. The visited
      // map keeps each complex type to one expansion on the current path, which stops recursion on
      // self-referencing types.
      if (!(property.H == null || property.N || property.H is QGK)) {
        QTT complexBuilder = new QTT();
        complexBuilder.F(0);
        complexBuilder.BK(property.H.y).BK('.').BK(property.H.B);
        String complexName = BuildString(complexBuilder);

        if (expand && !(visited.ContainsKey(complexName) && visited.b(complexName))) {
          visited.k(complexName, true);

          // Each sub-property is named under "Prop." and typed under "PropType|": an "Address"
          // property of type NS.Addr with sub-property City of type Edm.String gives column path
          // "Address.City" and internal type "NS.Addr|Edm.String".
          if (property.H.b.F() > 0) {
            foreach (QzJ subProperty in property.H.b) {
              QTT prefixBuilder = new QTT();
              prefixBuilder.F(0);
              prefixBuilder.BK(prefix).BK(property.L).BK('.');
              String subPrefix = BuildString(prefixBuilder);

              QTT typeBuilder = new QTT();
              typeBuilder.F(0);
              typeBuilder.BK(typePrefix).BK(property.v).BK('|');
              String subTypePrefix = BuildString(typeBuilder);

              // A sub-property of an optional complex value is made nullable on the model object
              // itself, so the change stays for later uses of the same type; its
              // "other:truenullable" entry of "false" reaches slot 36 while slot 5 is left
              // unwritten.
              if (property.eal && !subProperty.eal) {
                subProperty.eao.k("other:truenullable", "false");
                subProperty.eal = true;
              }

              this.d(columns, model, entitySetName, entityType, subProperty, subPrefix, subTypePrefix, expand, tableName, visited, typeName);
            }
          } else if (property.H.k) {
            complexBuilder.F(0);
            complexBuilder.BK(prefix).BK(property.L);
            String subPrefix = BuildString(complexBuilder);

            complexBuilder.F(0);
            complexBuilder.BK(typePrefix).BK(property.v).BK('|');
            String subTypePrefix = BuildString(complexBuilder);

            QzJ placeholder = new QzJ();
            placeholder.N = true;

            this.d(columns, model, entitySetName, entityType, placeholder, subPrefix, subTypePrefix, expand, tableName, visited, typeName);
          }
          // Clearing the mark after the expansion only blocks re-entry on the current path: Home
          // and Work of the same Address type are both expanded, but an Address member of type
          // Address stops at the second level. With expand false, or on re-entry, no column is
          // produced.
          visited.k(complexName, false);
        }
      } else {
        //Use convenience function to build the QzU column
        QzU column = this.C(model, entitySetName, entityType, property, prefix, typePrefix, tableName, typeName);
        this.CopyProperties(column, property.eao);

        // b runs after the annotations are copied and before the column is inserted.
        this.b(column);

        this.InsertColumn(column, columns);
      }
    }

    /// <summary>
    /// Empty here; as a virtual, an override can change each property column just before it is
    /// inserted.
    /// </summary>
    protected internal virtual void b(QzU column) {
    }

    /// <summary>
    /// Non-key columns and the first column of an empty list go straight to Add. A key column is
    /// passed to w at the first position holding a non-key column, or holding a key column without
    /// g when this column has g; if SW shows no growth afterwards, the column is appended.
    /// </summary>
    private void InsertColumn(QzU column, HBv<QzU> columns) {
      if (!column.M || !(columns.SW() > 0)) {
        columns.Add(column);
      } else {
        int count = columns.SW();

        for (int index = 0; index < columns.SW(); index++) {
          QzU existing = (QzU)columns.gm(index);
          if (!existing.M) {
            columns.w(index, column);
            break;
          }
          if (!rH.Le(column.g) && rH.Le(existing.g)) {
            columns.w(index, column);
            break;
          }
        }

        if (count == columns.SW()) {
          columns.Add(column);
        }
      }
    }

    /// <summary>
    /// Every name assembled in nameBuilder or another QTT is turned into a string through dtf.F.
    /// </summary>
    private String BuildString(QTT builder) {
      String result = this.dtf.F(builder);
      return result;
    }

    /// <summary>
    /// Builds one column from a property. The raw path goes to w, while J is HH of the prefix with
    /// dots turned into underscores, plus the name, deduplicated by p. M marks a key only when dsq
    /// is false, since an Id column then acts as the key; dyv keeps the property's own key flag for
    /// slot 18.
    /// </summary>
    protected internal virtual QzU C(QGc model, String entitySetName, QGW entityType, QzJ property, String prefix, String typePrefix, String tableName, String typeName) {

      QzU column = new QzU();

      this.nameBuilder.F(0);
      this.nameBuilder.BK(prefix).BK(property.L);
      column.w = this.BuildString(this.nameBuilder);

      this.nameBuilder.F(0);
      this.nameBuilder.BK(this.HH(prefix.IndexOf('.') > -1 ? prefix.Replace(".", "_") : prefix)).BK(property.L);
      column.J = this.p(this.BuildString(this.nameBuilder));

      column.b = tableName;
      column.M = !this.dsq && property.a;
      column.dyv = property.a;
      column.dyx = property.eal;
      column.L = entitySetName;
      column.j = property.N;
      column.D = QYp.i(property.v, this.dtd);

      // An enumeration type without "Edm." in its name gets ".Edm.String" appended, so "NS.Color"
      // becomes "NS.Color.Edm.String"; the EndsWith("Edm.String") checks in GetColumnSize and yE
      // then treat it as a string.
      if (!(property.H == null || !(property.H is QGK))) {
        this.nameBuilder.F(0);
        this.nameBuilder.BK(typePrefix).BK(property.v).BK(property.v.IndexOf("Edm.") == -1 ? ".Edm.String" : "");
        column.o = this.BuildString(this.nameBuilder);
      } else {
        this.nameBuilder.F(0);
        this.nameBuilder.BK(typePrefix).BK(property.v);
        column.o = this.BuildString(this.nameBuilder);
      }

      if (property.N) {
        column.D = QYp.i("Edm.String", false);
      }


      column.dyy = false;
      column.m = null;
      column.q = this.GetColumnSize(column.o, this.columnSize, this.defaultColumnSize, property.g);
      column.dyz = property.X;
      column.H = property.U;
      column.x = property.eam;
      column.v = !rH.Le(typeName) ? StripSchema(typeName) : StripSchema(entityType.m);

      column.c = entityType.k;
      column.B = property.ean;
      if (!(property.H == null || !(property.H is QGK))) {
        column.dyw = true;
      }

      // Foreign-key details are looked up only for top-level properties. The first lookup key is
      // path plus name, for example "CustomerID.CustomerID", and mappings whose referenced set
      // equals the column's own set are skipped.
      if (rH.Le(prefix)) {
        this.nameBuilder.F(0);
        this.nameBuilder.BK(column.w).BK(".").BK(column.J);

        String fullName = this.BuildString(this.nameBuilder);

        QGe navigation = null;
        QOK<QzM> mappings = entityType.D.b(fullName);

        for (int mappingIndex = 0; mappings != null && mappingIndex < mappings.F(); mappingIndex++) {
          QzM mapping = (QzM)mappings.e(mappingIndex);
          navigation = mapping.q;

          if (!rH.Le(mapping.e)) {
            QGB association = mapping.y;

            String referencedSet = null;
            String referencedType = null;

            foreach (QGr end in association.L) {
              if (end.C.Equals(mapping.I)) {
                referencedType = end.k;
                break;
              }
            }

            for (int schemaIndex = 0; schemaIndex < model.dyl.F() && referencedType != null; schemaIndex++) {
              if ((model.dyl.e(schemaIndex)).D.ContainsKey(referencedType)) {
                referencedSet = (model.dyl.e(schemaIndex)).D.b(referencedType).U;
                break;
              }
            }

            if (referencedSet != null && !referencedSet.Equals(column.L)) {
              this.nameBuilder.F(0);
              this.nameBuilder.BK("[").BK(referencedSet).BK("].[").BK(mapping.d).BK("]");
              column.P = this.BuildString(this.nameBuilder);

              // A column in several relationships collects comma-separated lists in h, k and r,
              // for example "Customer,Account"; the first match sets each of them directly.
              if (column.h.Length > 0) {
                this.nameBuilder.F(0);
                this.nameBuilder.BK(column.h).BK(',').BK(navigation.t);
                column.h = this.BuildString(this.nameBuilder);

                this.nameBuilder.F(0);
                this.nameBuilder.BK(column.k).BK(',').BK(referencedSet);
                column.k = this.BuildString(this.nameBuilder);

                this.nameBuilder.F(0);
                this.nameBuilder.BK(column.r).BK(',').BK(referencedSet);
                column.r = this.BuildString(this.nameBuilder);
              } else {
                column.h = navigation.t;
                column.k = referencedSet;
                column.r = referencedSet;
              }
            }
          }
        }

        // The second lookup by path alone sets References only when exactly one mapping exists,
        // because several target sets would make a single reference ambiguous.
        mappings = entityType.D.b(column.w);

        for (int mappingIndex = 0; mappings != null && mappingIndex < mappings.F(); mappingIndex++) {
          QzM mapping = (QzM)mappings.e(mappingIndex);

          if (!rH.Le(mapping.a)) {
            navigation = mapping.q;
            QGN targetSet = FindEntitySet(model, navigation, entityType.k);

            if (targetSet != null) {

              if (mappings.F() == 1) {
                this.nameBuilder.F(0);
                this.nameBuilder.BK("[").BK(targetSet.U).BK("].[").BK(mapping.Q).BK("]");
                column.P = this.BuildString(this.nameBuilder);
              }

              if (column.h.Length > 0) {
                this.nameBuilder.F(0);
                this.nameBuilder.BK(column.h).BK(',').BK(navigation.t);
                column.h = this.BuildString(this.nameBuilder);

                this.nameBuilder.F(0);
                this.nameBuilder.BK(column.k).BK(',').BK(targetSet.U);
                column.k = this.BuildString(this.nameBuilder);

                this.nameBuilder.F(0);
                this.nameBuilder.BK(column.r).BK(',').BK("" + navigation.w);
                column.r = this.BuildString(this.nameBuilder);
              } else {
                column.h = navigation.t;
                column.k = targetSet.U;
                column.r = navigation.w ? "true" : "false";
              }
            }
          }
        }

      }

      // Derived-type columns are marked with f, so slot 7 gets "true", and n, dzg and dzf are
      // cleared, so slots 30 to 32 are written as "false".
      if (this.Q) {
        column.f = true;

        if (column.t == null) {
          column.t = new vJd<String, String>();
        }

        column.n = false;
        column.dzg = false;
        column.dzf = false;
      }

      // An "OpenType" annotation on the entity type is copied to every one of its columns as
      // "other:opentype", which V places in slot 35.
      if (!rH.Le(entityType.dxt.b("OpenType"))) {
        if (column.t == null) {
          column.t = new vJd<String, String>();
        }
        column.t.k("other:opentype", entityType.dxt.b("OpenType"));
      }

      return column;
    }




    ///<summary>This subroutine generates a linked column for the given navigation property.</summary>
    public void j(HBv<QzU> columns, QGc model, QGe navigation, String entitySetName, QGW entityType, QGN entitySet) {

      QzU column = new QzU();

      column.w = navigation.t;

      column.b = ResolveTableName(this.HH(entitySetName));

      this.nameBuilder.F(0);
      this.nameBuilder.BK(this.dup).BK(navigation.t);

      column.J = this.p(this.HH(this.nameBuilder.ToString()));

      column.M = false;

      column.dyx = navigation.K;
      column.L = entitySetName;
      column.dyy = true;
      column.r = navigation.w ? "true" : "false";
      column.o = navigation.L;
      column.D = 16;

      column.m = null;
      column.q = "5000";

      column.k = navigation.W;
      column.T = "LINKEDCOLUMN";

      bool resolved = false;

      if (rH.Le(column.k) && entitySet != null && entitySet.H.ContainsKey(navigation.t)) {
        column.k = entitySet.H.b(navigation.t);
        if (!rH.Le(column.k)) {
          resolved = true;
        }
      }

      column.v = StripSchema(entityType.m);

      column.c = entityType.k;
      column.j = navigation.w;

      // A set name from navigation.W alone does not count as resolved, so FindEntitySet still runs
      // and its result wins when found; if it finds nothing, k keeps the W value but U stays
      // empty, so yE writes "NOTEXPOSED" in slot 22.
      if (rH.Le(column.k) || !resolved) {
        QGN targetSet = this.FindEntitySet(model, navigation, column.c);
        if (targetSet != null) {
          column.k = targetSet.U;
          resolved = true;
        }
      }

      if (!(rH.Le(column.k) || !resolved)) {
        column.U = column.k;
      }

      // Clearing these flags makes yE write "false" in slots 30 to 32 for every linked column.
      column.n = false;
      column.dzg = false;
      column.dzf = false;

      this.X(model, navigation, entitySet, column);

      if (this.Q) {
        column.f = true;
      }

      columns.Add(column);
    }


    /// <summary>
    /// Sets References for a linked column when the navigation's namespace schema holds both the
    /// target set "P.L" and the association named by navigation.e; otherwise the column is left as
    /// it is.
    /// </summary>
    protected internal void X(QGc model, QGe navigation, QGN entitySet, QzU column) {

      QzW schema = null;

      foreach (QzW candidate in model.dyl) {
        if (rH.Dm(candidate.eae, navigation.P)) {
          schema = candidate;
          break;
        }
      }

      String targetName = navigation.P + '.' + navigation.L;

      if (schema == null || !schema.D.ContainsKey(targetName) || !schema.T.ContainsKey(navigation.e)) {
        return;
      }

      QGN targetSet = schema.D.b(targetName);
      QGB association = schema.T.b(navigation.e);
      QzM mapping = association.x;
      String referencedColumn = mapping.e;

      // Without an explicit referenced column, a target with a single key uses that key. A target
      // with several keys uses the one key it shares with the source set, and only when exactly
      // one is shared; any namespace is stripped, so "NS.Order.ID" gives "ID".
      if (rH.Le(referencedColumn)) {
        QOK<String> targetKeys = targetSet.c.dxn;
        String key = null;

        if (targetKeys.F() == 1) {
          key = (String)targetKeys.e(0);
        } else if (entitySet != null && targetKeys.F() > 1) {
          QOK<String> sourceKeys = entitySet.c.dxn;

          for (int index = 0; index < sourceKeys.F(); index++) {
            String candidateKey = (String)sourceKeys.e(index);
            if (targetKeys.Contains(candidateKey)) {

              if (key == null) {
                key = candidateKey;
              } else {
                key = null;
                break;
              }
            }
          }
        }

        if (!rH.Le(key)) {
          referencedColumn = key.Substring(key.LastIndexOf(".") + 1);
        }
      }

      if (!(rH.Le(referencedColumn))) {

        // Name of the Foreign Key Referenced Table
        vQl referencedTable = null;

        try {

          // The referenced table name goes through dut, first by the set's U and then by its X,
          // before ez.W is called. An OW exception leaves References unset.
          String tableName = targetSet.U;
          if (this.dut.ContainsKey(targetSet.U)) {
            tableName = this.dut.b(targetSet.U);
          } else if (this.dut.ContainsKey(targetSet.X)) {
            tableName = this.dut.b(targetSet.X);
          }

          referencedTable = ez.W(this.dsu, QFF.Hd(this.dsu, this.N), QFF.HA(this.dsu, this.N), tableName, true, false);

        } catch (OW) {
        }

        if (referencedTable != null) {
          column.P = "[" + referencedTable.Y() + "].[" + referencedColumn + "]";
        }
      }
    }


    /// <summary>
    /// A dotted navigation.L such as "NS.Customer" replaces schemaName with "NS" and the type name
    /// with "Customer". Schemas whose eae or A matches are tried with the plain name, "eae.name"
    /// and "A.name"; any other schema is tried with "schemaName.name". The first hit is returned,
    /// or null.
    /// </summary>
    private QGN FindEntitySet(QGc model, QGe navigation, String schemaName) {
      QGN result = null;

      if (result == null && !rH.Le(navigation.L)) {
        String typeName = navigation.L;

        if (navigation.L.IndexOf('.') > 0) {
          schemaName = typeName.Substring(0, typeName.LastIndexOf('.'));

          typeName = typeName.Substring(typeName.LastIndexOf('.') + 1);
        }

        foreach (QzW schema in model.dyl) {

          String qualifiedName = null;

          if (schema.eae.Equals(schemaName) || schema.A.Equals(schemaName)) {
            // The qualified candidate is built before the plain lookup so that it is ready for the
            // else-if test that follows.
            this.nameBuilder.F(0);
            this.nameBuilder.BK(schema.eae).BK('.').BK(typeName);
            if (schema.D.ContainsKey(typeName)) {
              result = schema.D.b(typeName);
              break;
            } else if (schema.D.ContainsKey(qualifiedName = this.BuildString(this.nameBuilder))) {
              result = schema.D.b(qualifiedName);
              break;
            } else {
              this.nameBuilder.F(0);
              this.nameBuilder.BK(schema.A).BK('.').BK(typeName);
              if (schema.D.ContainsKey(qualifiedName = this.BuildString(this.nameBuilder))) {
                result = schema.D.b(qualifiedName);
                break;
              }
            }
          } else {
            this.nameBuilder.F(0);
            this.nameBuilder.BK(schemaName).BK('.').BK(typeName);

            String fullName = this.BuildString(this.nameBuilder);
            if (schema.D.ContainsKey(fullName)) {
              result = schema.D.b(fullName);
              break;
            }
          }
        }
      }

      return result;
    }


    /// <summary>
    /// Only schemas whose eae or A matches schemaName are searched. Each is tried with L as given,
    /// schemaName plus "." plus L, "eae.type" and "A.type"; a second builder holds the eae form
    /// while nameBuilder holds the other.
    /// </summary>
    private QGW FindEntityType(QGc model, QGe navigation, String schemaName) {
      QGW result = null;
      if (!rH.Le(navigation.L)) {
        String typeName = navigation.L;

        if (navigation.L.IndexOf('.') > 0) {
          schemaName = typeName.Substring(0, typeName.LastIndexOf('.'));
          typeName = typeName.Substring(typeName.LastIndexOf('.') + 1);
        }
        foreach (QzW schema in model.dyl) {
          if (!(schema.eae.Equals(schemaName) || schema.A.Equals(schemaName))) {
            continue;
          }

          this.nameBuilder.F(0);
          this.nameBuilder.BK(schemaName).BK('.').BK(navigation.L);

          String qualifiedName = null;
          this.qualifiedNameBuilder.F(0);
          this.qualifiedNameBuilder.BK(schema.eae).BK('.').BK(typeName);

          if (schema.B.ContainsKey(navigation.L)) {
            result = schema.B.b(navigation.L);
            break;
          } else if (schema.B.ContainsKey(qualifiedName = this.BuildString(this.nameBuilder))) {
            result = schema.B.b(qualifiedName);
            break;
          } else if (schema.B.ContainsKey(qualifiedName = this.BuildString(this.qualifiedNameBuilder))) {
            result = schema.B.b(qualifiedName);
            break;
          } else {
            this.nameBuilder.F(0);
            this.nameBuilder.BK(schema.A).BK('.').BK(typeName);

            if (schema.B.ContainsKey(qualifiedName = this.BuildString(this.nameBuilder))) {
              result = schema.B.b(qualifiedName);
              break;
            }
          }
        }
      }

      return result;
    }

    ///<summary>This subroutine removes the schema name from the given table name, if it exists.</summary>
    private String StripSchema(String tableName) {
      return tableName.IndexOf('.') > 0 ? tableName.Substring(tableName.IndexOf('.') + 1) : tableName;
    }


    /// <summary>
    /// Empty here; as a virtual, an override can add behaviour for a QdM list and a table name.
    /// </summary>
    protected internal virtual void Y(HBv<QdM> columns, String tableName) {

    }

    ///<summary>This subroutine assigns the id column.</summary>
    private void AddIdColumn(String typeName, String entitySetName, String schemaName) {
      QzU column = new QzU();

      column.w = "EvdeFen.Id";
      column.dyx = false;
      column.J = "Id";
      column.M = true;
      column.D = 16;
      column.o = "Edm.String";
      column.f = true;
      column.m = Description("The Id of the Entity.");

      column.v = StripSchema(typeName);

      column.L = entitySetName;
      column.b = ResolveTableName(column.L);

      column.c = schemaName;

      //To track which columns we have already added.
      dus.Add("id");

      //Add the current column to the list.
      this.yE(column);
    }

    ///<summary>This subroutine assigns the etag column.</summary>
    protected internal void p(String typeName, String entitySetName, String schemaName) {
      QzU column = new QzU();

      column.w = "EvdeFen.Etag";

      column.J = "Etag";
      column.D = 16;
      column.o = "Edm.String";
      column.f = true;
      column.dzf = false;
      column.m = Description("The Etag of the Entity.");
      column.dzg = false;

      column.v = StripSchema(typeName);

      column.L = entitySetName;
      column.b = ResolveTableName(column.L);

      column.c = schemaName;

      //To track which columns we have already added.
      dus.Add("etag");

      //Add the current column to the list.
      this.yE(column);
    }

    ///<summary>This subroutine assigns the parent reference column, which is used
    ///during bulk updates to pass in references to the parent.</summary>
    protected internal void L(String typeName, String entitySetName, String schemaName) {
      QzU column = new QzU();

      column.w = "EvdeFen.ParentReference";

      column.J = "ParentReference";
      column.D = 16;
      column.o = "Edm.String";
      column.f = true;
      column.m = Description("Reference column (Input Only) for bulk inserts.");
      column.dzg = false; // Input only

      column.v = StripSchema(typeName);

      column.L = entitySetName;
      column.b = ResolveTableName(column.L);

      column.c = schemaName;

      column.T = "REFERENCECOLUMN";

      //To track which columns we have already added.
      dus.Add("parentreference");

      //Add the current column to the list.
      this.yE(column);
    }

    /// <summary>
    /// Sizes are chosen in this order: the configured ColumnSize, then a declared size for which
    /// rH.pY holds, then "60" for Edm.Time and Edm.TimeOfDay and "36" for Edm.Guid, otherwise the
    /// default size or "". Only types ending in Edm.String are then raised to minimumColumnSize, so
    /// a Guid's "36" is never raised.
    /// </summary>
    private String GetColumnSize(String dataType, String configuredSize, String defaultSize, String declaredSize) {
      String size = rH.Le(defaultSize) ? "" : defaultSize;

      if (!rH.Le(configuredSize)) {
        size = configuredSize;
      } else if (!(rH.Le(declaredSize) || !rH.pY(declaredSize))) {
        size = declaredSize;
      } else if (dataType.EndsWith("Edm.Time") || dataType.EndsWith("Edm.TimeOfDay")) {
        size = "60";
      } else if (dataType.EndsWith("Edm.Guid")) {
        size = "36";
      }

      if (dataType.EndsWith("Edm.String") && !(rH.Le(size))) {
        try {

          // A failure here is logged at level 3 when a logger exists, and the size chosen above is
          // returned unchanged.
          int value = rH.DA(size, 0);

          if (value < this.minimumColumnSize) {
            size = this.minimumColumnSize + "";
          }

        } catch (Exception) {
          if (this.dsu.aT() != null) {
            this.dsu.aT().S(3, TW.gQ, "Could not configure minimum value for column size.", new Object[0]);
          }
        }
      }

      return size;
    }

    ///<summary>This subroutine adds the pseudo columns that are enabled for the table.</summary>
    protected internal virtual void s(String tableName, String schemaName, String entitySetName) {

      String pseudoColumns = this.dsu.aI("pseudocolumns");
      QzU column;

      if (!rH.Le(pseudoColumns) && pseudoColumns.Contains("*")) {

        if (!dus.Contains("filter")) {

          column = this.CreatePseudoColumn("Filter", tableName, schemaName);
          column.m = Description("An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.");
          column.dza = true;

          // The assignment sets L to the entity set and b to its resolved name in one step, so the
          // row's table slot follows the J mapping.
          column.b = ResolveTableName(column.L = entitySetName);

          this.yE(column);

          dus.Add(column.J.ToLower());
        }

        if (!dus.Contains("directurl")) {

          column = this.CreatePseudoColumn("DirectURL", tableName, schemaName);
          column.m = Description("A direct URL to get data from. Overrides all other inputs and gets data from this URL during a SELECT.");
          column.dza = true;

          column.b = ResolveTableName(column.L = entitySetName);

          this.yE(column);

          dus.Add(column.J.ToLower());
        }

        if (!dus.Contains("httpmethod")) {
          column = this.CreatePseudoColumn("HTTPMethod", tableName, schemaName);
          column.m = Description("The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.");
          column.dza = true;

          column.b = ResolveTableName(column.L = entitySetName);

          this.yE(column);

          dus.Add(column.J.ToLower());
        }

        if (!dus.Contains("urltype")) {
          column = this.CreatePseudoColumn("URLType", tableName, schemaName);
          column.m = Description("The type of url being submitted when specifying the directurl. In general this should never be specified.");
          column.dza = true;

          column.b = ResolveTableName(column.L = entitySetName);

          this.yE(column);

          dus.Add(column.J.ToLower());
        }
      }
    }

    /// <summary>
    /// Optionally passes the name through rH.Do and rH.Lv, then makes it unique against dus without
    /// regard to case by adding the first free suffix from 2 up: with "name" and "name2" taken,
    /// "Name" becomes "Name3". The lowercased result is recorded in dus.
    /// </summary>
    protected internal virtual String p(String name) {
      String key;
      if (decodeXmlNames) {
        name = rH.Do(name);
      }

      if (useSimpleNames) {
        name = rH.Lv(name);
      }

      key = name.ToLower();

      if (dus.Contains(key)) {
        for (int suffix = 2; ; suffix++) {
          if (!dus.Contains(key + suffix)) {
            name = name + suffix;
            key = key + suffix;
            break;
          }
        }
      }

      dus.Add(key);
      return name;
    }

    ///<summary>Given a column name, a table name, and a schema name, this function forms
    ///a pseudo column and returns it.</summary>
    private QzU CreatePseudoColumn(String name, String tableName, String schemaName) {

      QzU column = new QzU();

      column.w = "EvdeFen." + name;
      column.J = name;
      column.o = "String";
      column.D = 16;
      column.f = true;

      //Table Name
      column.v = tableName;

      //Schema/Catalog Name
      column.c = schemaName;

      column.q = "";

      QzU result = column;
      return result;
    }

    /// <summary>
    /// Names present in J are swapped for the table name stored there; all other names are returned
    /// unchanged.
    /// </summary>
    private String ResolveTableName(String name) {
      String result = this.J.ContainsKey(name) ? this.J.b(name) : name;
      return result;
    }

    /// <summary>
    /// Every column ends here. A row from dsn.mI().mR() is given room for slots 0 to 38, filled by
    /// slot number through t, and finished with dsn.mW. The slot numbers must match the names
    /// registered in i().
    /// </summary>
    protected internal virtual void yE(QzU column) {
      QON row = (QON)this.dsn.mI().mR();

      if (row.Capacity < 39) {
        row.Capacity = 39;
      }

      // A column's table is renamed through dut before HH is applied to it for slot 2.
      if (this.dut.ContainsKey(column.b)) {
        column.b = this.dut.b(column.b);
      }

      String schemaName = !rH.Le(this.dvh) ? this.dvh : QFF.HA(this.dsu, this.N);

      t(0, QFF.Hd(this.dsu, this.N), row);
      t(1, rH.Do(schemaName, column.y), row);
      t(2, this.HH(column.b), row);
      t(3, this.HH(column.J), row);
      t(4, column.M ? "true" : "false", row);

      // Slot 5 is written only as "false"; for nullable columns it is left unset.
      if (!column.dyx) {
        t(5, "false", row);
      }
      String dataTypeName = null;
      // Collection columns have their slot 6 type forced to "string", which also admits them to
      // the size slot below.
      if (!column.j) {
        dataTypeName = QFF.c(column.D);
        t(6, QFF.c(column.D), row);
      } else {
        dataTypeName = "string";
        t(6, "string", row);
      }

      t(7, column.f ? "true" : "false", row);

      // Slot 8 is written only for string and binary types.
      if (rH.Dm(dataTypeName, "string") || rH.Dm(dataTypeName, "binary")) {
        t(8, rH.pz(column.q), row);
      }

      // Slot 9 gets H when H is non-negative and H is non-zero or the type is decimal or string; a
      // decimal with H of -1 but a known x gets "0". With H of 0 and any other type, for example
      // Edm.Int32, the "" passed to t is not written.
      if (column.H != 0 || column.o.Equals("Edm.Decimal") || column.o.EndsWith("Edm.String")) {
        if (column.H > -1) {
          t(9, rH.px(column.H), row);
        } else if (column.o.Equals("Edm.Decimal") && column.x > -1) {
          t(9, "0", row);
        }
      } else {
        t(9, "", row);
      }

      // Slot 10 takes x when x is known; a decimal with x of -1 and a known H gets the value from
      // typeInfo.UT for its type code instead.
      if (column.x > -1) {
        t(10, rH.px(column.x), row);
      } else if (column.o.Equals("Edm.Decimal") && column.x == -1 && column.H > -1) {
        t(10, "" + this.typeInfo.UT(column.D), row);
      }

      // While descriptions are omitted, this fallback is also null, so slot 11 receives null.
      if ((column.m == null)) {
        column.m = Description("This field is dynamic and maps to the OData column with the same name.");
      }

      t(11, column.m, row);
      t(12, column.P, row);
      t(13, column.dyz ? "true" : "false", row);

      // lastTableName persists across calls, so slots 14 and 15 are written only on the first row
      // of each run of columns from the same set: three consecutive Orders columns carry them on
      // the first row only.
      if (!(this.lastTableName.Equals(column.L))) {
        t(14, column.v, row);

        t(15, column.c, row);
        this.lastTableName = column.L;
      }

      t(16, column.w, row);
      t(17, column.o, row);
      // Slot 34 holds the OData type only when SupportNativeDataType is on; otherwise an empty
      // value is passed and not written.
      t(34, (!this.supportNativeDataType || rH.Le(column.o) ? "" : column.o), row);

      if (column.dyv) {
        t(18, "true", row);
      }

      if (column.dyy) {
        t(19, "true", row);
      }

      if (!rH.Le(column.k)) {
        t(20, column.k, row);
      }

      // A set target with its own U fills slots 21 and 22; a target set name without U marks slot
      // 22 "NOTEXPOSED".
      if (!rH.Le(column.U)) {
        t(21, column.U, row);
        t(22, column.U, row);
      } else if (!rH.Le(column.k)) {
        t(22, "NOTEXPOSED", row);
      }

      // r is written to slot 23 unless rH.Dm matches it against "false".
      if (!rH.Dm(column.r, "false")) {
        t(23, column.r, row);
      }

      if (column.dyw) {
        t(24, "true", row);
      }

      if (column.j) {
        t(25, "true", row);
      }

      if (column.dza) {
        t(26, "true", row);
      }

      if (column.dzb) {
        t(27, "true", row);
      }

      if (!rH.Le(column.g)) {
        t(28, column.g, row);
      }

      if (!rH.Le(column.h)) {
        t(29, column.h, row);
      }

      if (!column.dzf) {
        t(30, "false", row);
      }

      if (!column.dzg) {
        t(31, "false", row);
      }

      if (!column.n) {
        t(32, "false", row);
      }

      if (column.d) {
        t(33, "true", row);
      }

      // The extra annotations are applied only when column.t exists; V writes slots 35, 36 and 38
      // from it.
      if (!(column.t == null)) {
        this.V(column, row);
      }

      t(37, column.T, row);

      this.dsn.mW();
    }

    /// <summary>
    /// opentype and truenullable are written when their entry is not null, AlternateKeyGroups when
    /// its key is present; the values go to slots 35, 36 and 38.
    /// </summary>
    protected internal virtual void V(QzU column, QON row) {

      if (!(column.t.b("other:opentype") == null)) {
        t(35, column.t.b("other:opentype"), row);
      }

      if (!(column.t.b("other:truenullable") == null)) {
        t(36, column.t.b("other:truenullable"), row);
      }

      if (column.t.ContainsKey("AlternateKeyGroups")) {
        t(38, column.t.b("AlternateKeyGroups"), row);
      }
    }


    ///<summary>This subroutine assigns indexes to the various metadata component<br/>columns.</summary>
    protected internal virtual void i() {

      this.duu.F("BaseSchemaName".ToLower(), 1);
      this.duu.F("BaseCatalogName".ToLower(), 0);
      this.duu.F("TableName".ToLower(), 2);
      this.duu.F("ColumnName".ToLower(), 3);
      this.duu.F("IsKey".ToLower(), 4);
      this.duu.F("IsNullable".ToLower(), 5);
      this.duu.F("DataTypeName".ToLower(), 6);
      this.duu.F("IsReadOnly".ToLower(), 7);
      this.duu.F("ColumnSize".ToLower(), 8);
      this.duu.F("NumericScale".ToLower(), 9);
      this.duu.F("NumericPrecision".ToLower(), 10);
      this.duu.F("Description".ToLower(), 11);
      this.duu.F("References".ToLower(), 12);

      this.duu.F("required".ToLower(), 13);

      this.duu.F("other:entityname".ToLower(), 14);
      this.duu.F("other:schemanamespace".ToLower(), 15);

      this.duu.F("other:internalcolumnname".ToLower(), 16);
      this.duu.F("other:internaldatatype".ToLower(), 17);
      this.duu.F("other:internalkey".ToLower(), 18);

      this.duu.F("other:isnavigation".ToLower(), 19);
      this.duu.F("other:navigationentityset".ToLower(), 20);
      this.duu.F("other:navgationreftable".ToLower(), 21);
      this.duu.F("other:childtable".ToLower(), 22);
      this.duu.F("other:naviscollection".ToLower(), 23);

      this.duu.F("other:isenumeration".ToLower(), 24);
      this.duu.F("other:iscollection".ToLower(), 25);
      this.duu.F("ispseudocolumn".ToLower(), 26);
      this.duu.F("other:reflectvalue".ToLower(), 27);
      this.duu.F("other:parententityset".ToLower(), 28);
      this.duu.F("other:navproperty".ToLower(), 29);
      this.duu.F("other:supportsfilter".ToLower(), 30);

      this.duu.F("other:supportsorderby".ToLower(), 31);

      this.duu.F("other:supportsselect".ToLower(), 32);
      this.duu.F("other:requiredinselect".ToLower(), 33);

      this.duu.F("systemdatatype".ToLower(), 34);

      this.duu.F("other:opentype".ToLower(), 35);

      this.duu.F("other:truenullable".ToLower(), 36);
      this.duu.F("other:odatacolumntype".ToLower(), 37);
      this.duu.F("AlternateKeyGroups".ToLower(), 38);
    }


    ///<summary>This subroutine assigns a value to the ODP in the right position.</summary>
    protected internal void t(int index, String value, QON row) {
      if (!rH.Le(value)) {
        if (index >= row.F()) {
          for (; row.F() < index; row.Add(null)) {
            ;
          }

          row.Add(value);
        } else {
          row.L(value, index);
        }
      }
    }

    ///<summary>Returns the given description unless descriptions are omitted.</summary>
    private String Description(String text) {
      String result = this.omitDescriptions ? null : text;
      return result;
    }

    /// <summary>
    /// Resolved table name from the query or N; its emptiness gates the single-table lookup and the
    /// J mapping in h.
    /// </summary>
    protected internal String B = "";
    /// <summary>
    /// Entity set name handed to N.gx as "entityset" when it differs from B; h sets it to B when
    /// rH.Le holds for it.
    /// </summary>
    protected internal String m = "";
    /// <summary>
    /// Together with S, its emptiness decides in h whether all sets, one entity type or one entity
    /// set are walked.
    /// </summary>
    protected internal String duq = "";
    protected internal String S = "";
    protected internal HBv<QdM> dur = new HBv<QdM>();
    /// <summary>
    /// Lowercased names already used in the current table or view, filled by p, the
    /// Id/Etag/ParentReference builders and s, and cleared after each table or view.
    /// </summary>
    protected internal HBv<String> dus = new HBv<String>();
    /// <summary>
    /// Maps the last href segment of each table to that table's name; filled by
    /// LoadTableHrefMappings and read by ResolveTableName.
    /// </summary>
    protected internal vJd<String, String> J = new vJd<String, String>();
    /// <summary>
    /// Maps real table names to the names they are exposed under; read by yE for each column's
    /// table and by X for referenced tables.
    /// </summary>
    protected internal vJd<String, String> dut = new vJd<String, String>();
    /// <summary>
    /// Lowercased metadata column name to slot number, filled by i() and passed to dsn.mI().BS.
    /// </summary>
    protected internal QOF duu = new QOF();

    /// <summary>
    /// Shared scratch buffer: each use starts with F(0) and is turned into a string before the next
    /// call that can reuse it.
    /// </summary>
    private QTT nameBuilder = new QTT();
    /// <summary>
    /// Second buffer so FindEntityType can hold the "eae.type" candidate while nameBuilder holds
    /// another.
    /// </summary>
    private QTT qualifiedNameBuilder = new QTT();

    /// <summary>
    /// Read in h from either spelling of the NavigationPropertiesAsViews key; when true, q emits
    /// the navigation views.
    /// </summary>
    protected internal bool duw = true;
    /// <summary>
    /// When set, the JSON format check in h runs, and i() adds navigation parent columns together
    /// with F.
    /// </summary>
    protected internal bool dux = true;
    protected internal bool duy = true;//Support LinkedEntitySets

    /// <summary>
    /// Set only around the P calls in the three walk methods and reset right after each.
    /// </summary>
    protected internal bool Q = false;//True if this is a derived table
    /// <summary>
    /// IncludeDerivedColumns; P returns at once while it is false.
    /// </summary>
    protected internal bool O = false;
    protected internal bool F = true;
    /// <summary>
    /// When set after h's checks, L adds the navigation key columns through e.
    /// </summary>
    protected internal bool duz = true;

    private String columnSize = "";
    private String defaultColumnSize = "";
    private bool omitDescriptions = true;
    /// <summary>
    /// Set of the last row whose entity name and namespace were written; it carries across tables,
    /// as yE's slot 14 and 15 check relies on.
    /// </summary>
    private String lastTableName = "";
    private cW typeInfo = new cW(null);
    private bool useSimpleNames = false;
    private bool decodeXmlNames = false;
    private bool supportNativeDataType = false;
    private int minimumColumnSize = 0;
    /// <summary>
    /// Schema name override for yE, set by q and then kept for every later row.
    /// </summary>
    protected internal String dvh = null;
    private bool hasFeedUrl = false;
  }
}
