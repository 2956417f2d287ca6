/*
 * Runs a report procedure and reshapes each returned row into id, row type, attribute and numbered
 * ColumnValue outputs. vM gathers the settings and query values and notes whether the resource is
 * an aged-by-contact report. It then passes a new SSP to request.Sw, with this object as the Iv
 * argument. vZ uses the request and flags saved by vM, so vM must run first. rowNumber is never
 * reset and keeps counting across calls on one instance.
 */
using System;
using EvdeFen.ODBCm.Driver;

namespace dxo200P
{
internal class SMj : DD, Iv
{
  #region Fields
  /// <summary>
  /// Starts at 1 and grows only for rows that have pushRow set, giving ids 1, 2, 3 and so on.
  /// </summary>
  protected internal int rowNumber = 1;
  protected internal string inputColumn = null;
  protected internal string inputValue = null;
  protected internal bool agedByContact = false;
  protected internal bool wideReport = false;
  protected internal RGR currentRequest;
  #endregion

  #region Methods
  public string vH()
  {
    RDM sb;
    string s;

    sb = new RDM();
    sb.lb("<rsb:info                     desc='Performs the desired stored procedure, setting up the connection first.'>");
    sb.lb("<input name='*'               desc='Inputs may vary for various operations.' />");
    sb.lb("<output name='id'             desc='Id of the returned entity.' />");
    sb.lb("<output name='*'              desc='Entities may be returned with many values.' />");
    sb.lb("</rsb:info>");
    s = sb.ToString();
    return s;
  }

  public void vM(RGR request)
  {
    Rcx argproc;
    string argRes;
    yy conn;
    OyD q;
    int i;
    string s;
    string s2;
    string[] la;
    bool b = default(bool);

    currentRequest = request;
    argproc = request.DF();
    argproc.lx(request.DS());
    SST.s(request, argproc, true);
    argRes = argproc.lS("Resource");
    conn = (yy)request.wH("connection");
    q = (OyD)request.wH("query");
    agedByContact = (argRes.Equals("AgedPayablesByContact")) || (argRes.Equals("AgedReceivablesByContact"));
    wideReport = false;
    la = SSP.j;
    i = 0;
    while (i < la.Length)
    {
      s = la[i];
      s2 = wv.Nw(q.o().yb(), s);
      b = Fe.Dq(s2);
      if (!(b))
      {
        argproc.xI(s, s2);
      }

      i = i + 1;
    }

    // When SMx.Y holds for the resource, the input column's value is kept so that each pushed
    // row's id carries it, for example "3|abc" for the third row.
    b = SMx.Y(conn, argRes);
    if (b)
    {
      inputColumn = SMx.d(conn, argRes);
      inputValue = argproc.lS(inputColumn);
      argproc.xI("CopyInputColumn", inputColumn);
    }

    b = Fe.Dq(argproc.lS("skipreportheader"));
    if (b)
    {
      argproc.xI("skipreportheader", "false");
    }

    request.Sw((DD)new SSP(), argproc, (Iv)this);
  }

  public void vZ(Rcx data)
  {
    bool b = default(bool);
    string[] la;
    int i;

    b = Fe.hn(data.lS("pushRow"), false);
    if (b)
    {
      b = !((inputColumn == null));
      if (b)
      {
        currentRequest.Fb("id", rowNumber + "|" + inputValue);
        currentRequest.Fb(inputColumn, data.lS(inputColumn));
      }
      else
      {
        currentRequest.Fb("id", rowNumber+"");
      }

      currentRequest.Fb("rowtype", data.lS("rowtype"));
      currentRequest.Fb("AttributeId", data.lS("attribute_id"));
      currentRequest.Fb("AttributeValue", data.lS("attribute_value"));
      b = wideReport;
      if (b)
      {
        // Column positions 7, 9 and 11 stay null and are skipped. Position 5 goes to
        // ColumnValue10, and positions 6, 8, 10 and 12 become ColumnValue6 to ColumnValue9.
        string[] wideColumns = new string[13];
        wideColumns[0] = "ColumnValue1";
        wideColumns[1] = "ColumnValue2";
        wideColumns[2] = "ColumnValue3";
        wideColumns[3] = "ColumnValue4";
        wideColumns[4] = "ColumnValue5";
        wideColumns[5] = "ColumnValue10";
        wideColumns[6] = "ColumnValue6";
        wideColumns[8] = "ColumnValue7";
        wideColumns[10] = "ColumnValue8";
        wideColumns[12] = "ColumnValue9";
        la = wideColumns;
        i = 0;
        while (i < la.Length)
        {
          b = !((la[i] == null));
          if (b)
          {
            currentRequest.Fb(la[i], data.xP("column_value", i));
          }

          i = i + 1;
        }

      }
      else
      {
        i = 0;
        while (i < data.lM("column_value"))
        {
          currentRequest.Fb("ColumnValue" + (i+1), data.xP("column_value", i));
          i = i + 1;
        }

        b = agedByContact;
        if (b)
        {
          // ColumnValue9 is also given position 7, after the loop may already have given it
          // position 8.
          currentRequest.Fb("ColumnValue9", data.xP("column_value", 7));
        }

      }

      rowNumber = rowNumber + 1;
      currentRequest.Dx();
    }
    else
    {
      // Rows without pushRow produce no output. A TitleData row of an aged-by-contact report with
      // more than 8 column values switches later rows to the wide layout.
      b = ((agedByContact) && (Fe.hW("TitleData", data.lS("rowtype"))));
      if (b)
      {
        wideReport = data.lM("column_value") > 8;
      }

    }
  }
  #endregion
}
}
