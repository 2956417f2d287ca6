/*
 * Writes query results as an OData JSON feed in one of three layouts, picked by comparing e with
 * ODataWriterBase.C, v, b and X: an "@odata.context" object, an "odata.metadata" object, or a
 * "results" array whose entries carry "__metadata". WriteFeedStart opens the wrapper and any JSONP
 * callback. WriteEntry then writes each row: first its expanded relationships, then its scalar
 * properties. WriteFeedEnd adds the next link and count, then closes the wrapper and callback.
 * Initialize must run first, because entityTypeName and entityUri are fixed there for the
 * per-entry metadata. entriesWritten decides when a comma goes between entries. With cvx set, each
 * entry opens its own callback and context, and WriteFeedEnd writes nothing.
 */
using System;

namespace SharePointConnector {
  internal class JsonFeedWriter : ResponseWriterBase {
    public override void Initialize(ODataContext context) {
      base.Initialize(context);
      // The type name is g joined to W with a dot, and the URI is Y followed by A; both are reused
      // for every entry's __metadata.
      entityTypeName = g + "." + ((ODataWriterBase)this).W;
      entityUri = Y + A;
    }
    /// <summary>
    /// Member names of the "__metadata" object written by WriteMetadata.
    /// </summary>
    public static string MetadataPropertyName = "__metadata";
    public static string UriPropertyName = "uri";
    public static string TypePropertyName = "type";
    protected internal override bool SupportsNestedResults() {
      bool supported = true;
      return supported;
    }
    protected internal override void MarkFeedStarted(ODataContext context, FeedState state) {
      base.MarkFeedStarted(context, state);
      // WriteFeedEnd writes nothing while this flag is set, so once MarkFeedStarted has run no
      // feed trailer or callback close is emitted.
      feedEndSuppressed = true;
    }
    /// <summary>
    /// Counts entries in this writer so WriteEntry can put ", " before every entry but the first;
    /// it is separate from O.
    /// </summary>
    int entriesWritten = 0;
    protected internal override void WriteFeedStart(ODataContext context, ODataMessage row) {
      string callback = GetCallback();
      string countText, returnCount, inlineCount;
      // A callback name that GetCallback accepts prefixes the feed with "name(", and WriteFeedEnd
      // closes it with ");".
      bool skip = StringHelper.S(callback);
      if (!skip) {
        cvs.vc(callback).vc("(");
      }
      // When e is at least ODataWriterBase.v the wrapper is an object with a context or metadata
      // URL ending in "$metadata#" plus the escaped A, followed by a "value" array.
      skip = !(e >= ODataWriterBase.v);
      if (!skip) {
        skip = !(e >= ODataWriterBase.C);
        if (!skip) {
          cvs.vc("{\"@odata.context\":\"");
        } else {
          cvs.vc("{\"odata.metadata\":\"");
        }
        cvs.vc(Y).vc("$metadata#").vc(ODataHelper.hj(A)).vc("\",");
        countText = "";
        returnCount = v.bX("odata:return_count", true);
        // Below ODataWriterBase.C, "odata.count" appears only when odata:inlinecount is "allpages"
        // per ODataHelper.KS, using odata:return_count or "0" if that is null.
        skip = !(e < ODataWriterBase.C);
        if (!skip) {
          inlineCount = v.bX("odata:inlinecount", true);
          skip = !ODataHelper.KS(inlineCount, "allpages");
          if (!skip) {
            countText = "\"odata.count\":" + (returnCount == null ? "0" : returnCount) + ",";
          }
        } else {
          // From ODataWriterBase.C on, "@odata.count" is skipped only when ODataHelper.Kq rejects
          // odata:count and ODataHelper.hY also holds for odata:return_count.
          skip = !ODataHelper.Kq(v.bX("odata:count", true), false) && ODataHelper.hY(v.bX("odata:return_count", false));
          if (!skip) {
            countText = "\"@odata.count\":" + (returnCount == null ? "0" : returnCount) + ",";
          }
        }
        skip = ODataHelper.hY(countText);
        if (!skip) {
          cvs.vc(countText);
        }
        cvs.vc("\"value\":[");
      } else {
        // Below ODataWriterBase.v, e equal to X gives a bare array inside "{", and any other value
        // wraps the array in "results".
        skip = !(e == ODataWriterBase.X);
        if (!skip) {
          cvs.vc("{\r\n");
          cvs.vc("");
        }
        else {
          cvs.vc("{\r\n");
          cvs.vc("");
          cvs.vc("\"results\": ");
        }

        cvs.vc("[");
      }
    }
    /// <summary> Writes a single entry of the feed, including its related records and properties.
    /// </summary>
    protected internal override void WriteEntry(ODataContext context, ODataMessage row) {
      // O rises before anything is written, and JsonCollectionWriter.CompleteDocument tests it to
      // choose between a 204 status and the normal close.
      this.O++;
      y(row);
      if (cvx) {
        string callback = GetCallback();
        if (!StringHelper.S(callback)) {
          cvs.vc(callback).vc("(");
        }
      }

      if (entriesWritten > 0) {
        cvs.vc(", ");
      }

      cvs.vc("{");
      // In the cvx case each entry is its own document, so it carries an "@odata.context" ending
      // "/$entity" or an "odata.metadata" ending "/@Element".
      if (cvx) {
        if (e >= ODataWriterBase.v) {
          if (e >= ODataWriterBase.C) {
            cvs.vc("\"@odata.context\":\"").vc(Y).vc("$metadata#").vc(ODataHelper.hj(
              A)).vc("/$entity\"");
          } else {
            cvs.vc("\"odata.metadata\":\"").vc(Y).vc("$metadata#").vc(ODataHelper.
              hj(A)).vc("/@Element\"");
          }

          this.f();
        }
        else {
          cvs.vc("");
        }
      }

      if (e < ODataWriterBase.v) {
        WriteMetadata(entityUri, entityTypeName, "");
      }

      ODataMessage request = context.p();
      // Relationship values are indexed from 1 up to row.B's count, and a relationship with no
      // requested columns is skipped.
      for (int relationIndex = 1; relationIndex <= row.B("relationship:name"); relationIndex++) {
        string relationName = row.H("relationship:name", relationIndex);
        string relationKey = ODataHelper.Pg(relationName);
        string relationTable = row.H("relationship:table", relationIndex);
        string relationType = row.H("relationship:type", relationIndex);
        ItemList columns = request.S(relationKey + ":*");
        if (columns.S() <= 0) {
          continue;
        }

        LookupTable<string> selectedColumns = (LookupTable<string>)j.S(relationKey);
        // The related-row count comes from "<key>_count", with 0 as the default; a relationship
        // type that ODataHelper.PL maps to 1 always has exactly one related record.
        int relatedCount = ODataHelper.KY(row.k(relationKey + "_count"), 0);
        if (ODataHelper.PL(relationType) == 1) {
          relatedCount = 1;
        }

        if (e < ODataWriterBase.v) {
          this.f();
        }

        cvs.vc("\"").vc(relationName).vc("\": ");
        bool empty = true;
        TextBuffer related = new TextBuffer();
        // These arrays line up with columns; a slot stays null when the column is not selected or
        // lacks the "<key>:" prefix, and the inner loop skips null slots.
        string[] columnKeys = new string[columns.S()];
        string[] propertyNames = new string[columns.S()];
        string[] propertyTypes = new string[columns.S()];
        for (int columnIndex = 0; columnIndex < columns.S(); columnIndex++) {
          string column = columns.p(columnIndex).ToString();
          if (selectedColumns == null || selectedColumns.Contains(column)) {
            if (column.StartsWith(relationKey + ":")) {
              columnKeys[columnIndex] = column;
              propertyNames[columnIndex] = request.bX(column, true);
              // The type lookup key drops the "<key>:" prefix by offsetting relationKey.Length +
              // 1, so "orders:total" with key "orders" reads "orders_total_type".
              propertyTypes[columnIndex] = request.k(relationKey + "_" + StringUtil.G(column, relationKey.Length + 1) + "_type");
            }
          }
        }

        for (int relatedIndex = 0; relatedIndex < relatedCount; relatedIndex++) {
          related.vc("{");
          if (e < ODataWriterBase.v) {
            // Keys use 1-based positions, but column values use 0-based "_<index>" suffixes.
            string key = row.H(relationKey + "_key", relatedIndex + 1);
            if (!ODataHelper.hY(key)) {
              // A key whose type ODataHelper.Ko matches "string" is quoted, so "42" becomes
              // "('42')"; any other type gives "(42)".
              if (ODataHelper.Ko(row.H(relationKey + "_key_type", relatedIndex + 1), "string")) {
                key = "'" + key + "'";
              }

              key = "(" + key + ")";
            }

            this.WriteMetadata(Y + relationTable, g + "." + relationTable, key, related);
            y(related);
          }

          bool hasProperty = false;
          for (int columnIndex = 0; columnIndex < columns.S(); columnIndex++) {
            if (columnKeys[columnIndex] != null) {
              string value = row.k(columnKeys[columnIndex] + "_" + relatedIndex);
              // The relationship is treated as empty unless at least one value fails
              // ODataHelper.hY; zero related rows also leave it empty.
              if (empty && !ODataHelper.hY(value)) {
                empty = false;
              }

              if (hasProperty) {
                y(related);
              }

              this.S(propertyNames[columnIndex], propertyTypes[columnIndex], value, related);
              hasProperty = true;
            }
          }

          related.vc("}");
          if (relatedIndex < relatedCount - 1) {
            y(related);
          }
        }

        // A relationship type that ODataHelper.PL maps to 0 is written as an array, so it is "[]"
        // when empty; any other type is a single object, or null when empty.
        if (empty) {
          if (ODataHelper.PL(relationType) == 0) {
            cvs.vc("[]");
          }
          else {
            cvs.vc("null");
          }
        }
        else {
          if (ODataHelper.PL(relationType) == 0) {
            cvs.vc("[").vc(related).vc("]");
          }
          else {
            cvs.vc(related);
          }
        }

        if (e > ODataWriterBase.b) {
          this.f();
        }
      }

      bool propertyWritten = false;
      PropertyEnumerator properties;
      // With cwd set, properties come from the row itself and keep their row names; otherwise they
      // come from the X entries and take each entry's A as the name.
      if (cwd) {
        properties = row.bm(null, false).r();
      }
      else {
        properties = base.X.G();
      }

      while (properties.gu()) {
        string propertyName = (string)properties.gA();
        ResponseWriterBase.PropertyEntry property = this.H(propertyName);
        string propertyKey = ODataHelper.Pg(property.A);
        // A property is written when K.H() is not above zero, or when K holds "*" or the
        // property's key.
        if (K.H() <= 0 || K.ContainsKey("*") || K.ContainsKey(propertyKey)) {
          ItemList values = row.bN(propertyName, true);
          // If no values are found under the property name, the lookup falls back to the key
          // derived by ODataHelper.Pg.
          if (values == null) {
            values = row.bN(propertyKey, true);
          }

          if (e < ODataWriterBase.v || propertyWritten) {
            this.f();
          }

          string propertyType = property.u;
          if (!cwd) {
            propertyName = property.A;
          }

          this.S(propertyName, propertyType, values == null ? null : (string)values.L(0));
          propertyWritten = true;
        }
      }

      // If no scalar property was written, a trailing ", " left by a relationship is removed so
      // the object still closes as valid JSON.
      if (!propertyWritten) {
        this.RemoveTrailingSeparator(cvs);
      }

      if (cvx && e <= ODataWriterBase.b) {
        cvs.vc("}");
      }

      cvs.vc("}");
      // After cwb is incremented, any value above 150 calls YR(context) and resets cwb to zero, so
      // YR runs once every 151 entries starting from zero.
      cwb++;
      if (cwb > 150) {
        YR(context);
        cwb = 0;
      }

      entriesWritten++;
    }
    /// <summary> Closes the feed, writing the next link, the count and the callback trailer where needed.
    /// </summary>
    protected internal override void WriteFeedEnd(ODataContext context) {
      string nextLink, count, callback;
      // Nothing is written when feedEndSuppressed or cvx is set.
      bool skip = feedEndSuppressed;
      if (!skip) {
        skip = cvx;
        if (!skip) {
          skip = !(e >= ODataWriterBase.v);
          if (!skip) {
            nextLink = B(context);
            // When StringHelper.S holds for the link from B, the array and object close with "]}";
            // otherwise the link goes out as "@odata.nextLink" or "odata.nextLink" before the
            // closing brace.
            skip = !StringHelper.S(nextLink);
            if (!skip) {
              cvs.vc("]}");
            }
            else {
              cvs.vc("],\r\n");
              skip = !(e >= ODataWriterBase.C);
              if (!skip) {
                cvs.vc("\"@odata.nextLink\":\"");
              } else {
                cvs.vc("\"odata.nextLink\":\"");
              }

              cvs.vc(nextLink).vc("\"\r\n}");
            }

          }
          else {
            cvs.vc("\r\n]");
            skip = !(e == ODataWriterBase.X);
            if (!skip) {
              cvs.vc("}");
            }
            else {
              // The layout without an "@odata" or "odata." wrapper takes odata:nexturl first and
              // falls back to B(context); the count takes odata:count first and falls back to
              // odata:return_count, and it is written as a JSON string.
              nextLink = context.p().k("odata:nexturl");
              skip = !StringHelper.S(nextLink);
              if (!skip) {
                nextLink = B(context);
              }

              skip = StringHelper.S(nextLink);
              if (!skip) {
                cvs.vc(",\r\n\"__next\": \"").vc(nextLink).vc("\"");
              }

              count = v.bX("odata:count", true);
              skip = !StringHelper.S(count);
              if (!skip) {
                count = v.bX("odata:return_count", true);
              }

              skip = StringHelper.S(count);
              if (!skip) {
                cvs.vc(",\r\n\"__count\": \"").vc(count).vc("\"");
              }
              cvs.vc("\r\n}\r\n");
              cvs.vc("}");
            }

          }
        }

        callback = GetCallback();
        skip = StringHelper.S(callback);
        if (!skip) {
          cvs.vc(");");
        }

        // YR(context) is called only when the trailer is written.
        YR(context);
      }
    }
    string entityTypeName = null;
    string entityUri = null;
    bool feedEndSuppressed = false;

    void WriteMetadata(string uri, string typeName, string key) {
      WriteMetadata(uri, typeName, key, cvs);
    }

    /// <summary>
    /// Builds a "__metadata" object; an empty key is replaced by E's text, and a comma separator
    /// goes between uri and type only when both are present.
    /// </summary>
    void WriteMetadata(string uri, string typeName, string key, TextBuffer buffer) {
      buffer.vc("\r\n\"").vc(MetadataPropertyName).vc("\": {\r\n");
      bool skip = uri == null;

      if (!skip) {
        skip = !ODataHelper.hY(key);
        if (!skip) {
          key = E.ToString();
        }

        buffer.vc("\"").vc(UriPropertyName).vc("\": \"").vc(uri).vc(key).vc("\"");
      }

      skip = typeName == null;
      if (!skip) {
        skip = uri == null;
        if (!skip) {
          y(buffer);
        }

        buffer.vc("\"").vc(TypePropertyName).vc("\": \"").vc(typeName).vc("\"\r\n");
      }

      buffer.vc("}");
    }

    /// <summary>
    /// When StringHelper.S holds, the value is returned as is. Otherwise each dot-separated segment
    /// must be non-empty and contain only letters, "_" or "$", with digits allowed after the first
    /// character. So "app.cb2" passes, while "1cb" or "a..b" gives "".
    /// </summary>
    private string GetCallback() {
      string callback = v.bX("odata:callback", true);
      if (StringHelper.S(callback)) {
        return callback;
      }

      foreach (string segment in callback.Split('.')) {
        if (segment.Length == 0) {
          return "";
        }

        for (int i = 0; i < segment.Length; i++) {
          char c = segment[i];
          bool valid = char.IsLetter(c) || c == '_' || c == '$' || (i > 0 && char.IsDigit(c));
          if (!valid) {
            return "";
          }
        }
      }

      return callback;
    }

    void RemoveTrailingSeparator(TextBuffer buffer) {
      // Compares ", " with the text StringUtil.t reads at buffer.y() minus two, and removes that
      // range through buffer.r when ODataHelper.KS reports a match.
      bool skip = !ODataHelper.KS(", ", StringUtil.t(buffer, buffer.y() - ", ".Length));
      if (!skip) {
        buffer.r(buffer.y() - ", ".Length, buffer.y());
      }
    }
  }
}
