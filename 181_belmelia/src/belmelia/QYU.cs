/*
 * Sends DELETE-style requests, which carry no body because F is called with vUl.@as. When the
 * query's @as() statement has no q() value, it sends one request by id through HI. In that case it
 * maps not-found messages to HQK and reports one affected row. Otherwise it runs the batched flow
 * of L. On that path, each row's key values are collected into dtt, which Sv passes on with the
 * results.
 */
using System;
using Microsoft.Win32;
using System.Web;


namespace belmelia {
  internal class QYU : QFz {
    protected internal string H = "";
    protected internal QON dtt = new QON();
    public string c() {
      string result = "";
      return result;
    }
    public void A(QQU context) {
      D(context);
      yv(context);
    }
    public override void yv(QQU context) {
      base.F(context, vUl.@as);
      Hzr query = (Hzr)context.Ox("query");
      ((QFF)this).N.gx("useidurl", "" + this.dsq);
      vQl properties = QFF.v(this.dsu, context, ((QFF)this).N, query.s().PN().s(), query.s().PN().j(), query.s().Y(), true);
      if(query.@as() != null && query.@as().q() == null) { //if there was no id in the where url, approach with id filter
        query.@as().Pg();
        string id = q(query.@as().PS(), properties, this.e());
        ((QFF)this).N.gx("id", rH.Le(this.H) ? id : this.H);
        this.G(((QFF)this).N);
        r(((QFF)this).N, properties);
        try {
          this.HI(new QpK(), null);
        } catch(OW ex) {
          string message = rH.sF(ex);
          // Only these not-found style messages become HQK; any other OW is rethrown unchanged.
          if(message.Contains("Resource not found for the segment") || message.Contains("The specified entity does not exist.") || message.Contains("Resource could not be discovered.") || message.Contains("Id is malformed.")) {
            throw new HQK(rH.sF(ex));
          }
          throw;
        }
        // The single-request path reports exactly one affected row and returns without batching.
        context.gC("@affectedrows", "1");
        context.mW();
        return;
      }
      this.L(context);
    }
    protected internal override string lK() {
      string method = rH.Do(((QFF)this).N.BI(""), "DELETE");
      return method;
    }
    protected internal override void Sv(FS connection, QdM[] results) {
      X(this.dsn, connection, this.dto, results, this.dsq, this.dtt);
    }
    protected internal override void S(int index, string contentType, QYG batchset, FN reader, FW columnMap, string url) {
      QdM row = QFF.V(this.dsn, reader, columnMap);
      string id = L(this.U, this.dtq, this.e(), false, row, "");
      base.S(index, contentType, batchset, reader, columnMap, rH.Do(url, id + r()));
      QOF keyValues = new QOF();
      // Without dsq, only the computed id is recorded under "Id". With dsq, each key column is
      // looked up by its lower-cased name, and non-null values are recorded under the original
      // column name.
      if(!this.dsq) {
        if(id != null) {
          keyValues.F("Id", id);
        }
      } else {
        QOJ keyNames = this.dto.b();
        while(keyNames.yf()) {
          string keyName = (string)keyNames.yC();
          string columnName = this.dto.b(keyName);
          if(reader.Uy(columnName.ToLower()) > -1) {
            string value = reader.UK(reader.Uy(columnName.ToLower()));
            if(value != null) {
              keyValues.F(columnName, value);
            }
          }
        }
      }

      // dtt gains one entry per row and is not cleared between batches in this class.
      this.dtt.Add(keyValues);
    }
  }
}
