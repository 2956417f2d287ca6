/*
 * Deletes worksheet rows through the Microsoft Graph workbook API, either the single row named by
 * the "id" WHERE value or every id found in the batch rows. Each deletion is a POST to a worksheet
 * range's delete endpoint with shift=up, so the rows below move up to close the gap. Batch ids are
 * sorted in descending order and grouped into runs of consecutive numbers. Each run becomes one
 * range request, and because lower rows go first, no run still waiting is renumbered. The per-row
 * outcomes are then written back to the batch.
 */
using System;
using lordaro;

namespace lordaro
{
  internal class VfA : VfU, mH
  {
    public string wm()
    {
      string empty = (string) null;
      return empty;
    }

    public void wn(VAz context)
    {
      this.U(context);
      if (this.A != null)
        throw VpI.t("500", "[{0}] statement with range is not supported", new object[] { "DELETE" });
      this.Q(this.y, this.f);
      if (this.dys.vv() != null && this.dys.vv().Y() != null)
      {
        try
        {
          this.DeleteBatch();
        }
        catch (Exception ex)
        {
          // Any failure in the batch path, including the validation errors it throws, is rethrown
          // as one gO whose message starts with "Batch Delete failed.".
          throw new gO("500", dN.TK("Batch {0} failed.", "Delete") + " " + dN.XE(ex));
        }
      }
      else
      {
        this.dyt = this.S.O();
        int num;
        if (this.dyt.ContainsKey((object) "id"))
          num = dN.mR(((VJO) this.dyt.oo("id")).e());
        else
          throw VpI.t("500", "[{0}] column is required in the WHERE clause in order to perform this operation", new object[] { "id" });
        string address = this.N(num);
        this.y.JT("requesttype", "POST");
        // For example, id 5 gives Range(address='A5:<col>5'), where <col> is VpT.Y's text for
        // S.W(). The whole row from column A is removed.
        this.y.JT("url", this.M((string) null) + "/items/" + this.dyv + "/workbook/worksheets/" + this.dyu + "/Range(address='" + address + "')/delete?shift=up");
        this.dyr.Jn((mH) new Vpe(), this.y);
        VJN.x(context, 1);
      }
    }

    private void DeleteBatch()
    {
      VgH<VId> results = new VgH<VId>();
      string name = this.dys.vv().Y().a();
      BX batch = this.G.BD();
      // If the reader is null or wn() returns 0, nothing is deleted and no results are written.
      BO reader = batch.N(UzB.M(name).N());
      if (reader != null && reader.wn() != 0)
      {
        VgH<int> ids = new VgH<int>();
        while (reader.XZ())
        {
          if (reader.XA("id") > -1)
          {
            int num = dN.mR(reader.XT(reader.XA("id")));
            // When W() is true, row 1 holds the header, so data ids start at 2.
            if (this.W() && num < 2)
              throw VpI.t("500", "[Id] column must be an integer value greater than [{0}] when header connection property is set to true.", new object[] { "2" });
            if (num < 1)
              throw VpI.t("500", "[Id] column must be an integer value greater than [{0}] when header connection property is set to false.", new object[] { "1" });
            ids.Add(num);
          }
        }
        // The ids are deleted from the highest down, so removing one run never shifts the row
        // numbers of the runs still to come.
        ids.Sort();
        ids.Reverse();
        VgH<int> block = new VgH<int>();
        int index = 0;
        while (index < ids.g())
        {
          // A repeated id is skipped. Its first copy already failed the consecutive test (5-1 is
          // not 5), so a duplicate also closes the current run.
          if (index > 0 && ids.b(index) == ids.b(index - 1))
          {
            ++index;
            continue;
          }
          block.Add(ids.b(index));
          // A run closes at the last id or at a gap. For example, 9,5,4,3 gives [9], sent as
          // A9:<col>9, and then [5,4,3]: firstRow 3 and lastRow 5, sent as A3:<col>5.
          if (index >= ids.g() - 1 || ids.b(index) - 1 != ids.b(index + 1))
          {
            int firstRow = block.b(block.g() - 1);
            int lastRow = block.b(0);
            this.E = "range(address='A" + (object) firstRow + ":" + VpT.Y(int.Parse(this.B.d(0).yH("other:columncount"))) + (object) lastRow + "')";
            this.y.JT("url", this.M((string) null) + "/items/" + this.dyv + "/workbook/worksheets/" + this.dyu + "/" + this.E + "/delete?shift=up");
            this.y.JT("requesttype", "POST");
            try
            {
              new VfQ(this.dyr, this.y, (VQO) new Vpe()).s();
              this.O(results, block, (string) null);
            }
            catch (gO ex)
            {
              string errorMessage = (string) null;
              // A YW exception leaves the error message null for this block.
              if (!(ex is YW))
                errorMessage = dN.XE((Exception) ex);
              this.O(results, block, errorMessage);
              // Before the exception is rethrown, the results gathered so far, including the
              // failed block, are written to the batch.
              Jf.z(this.dzk, batch, results);
              throw;
            }
            finally
            {
              // The block is cleared in finally, so the next run starts empty after success or
              // failure.
              block.Clear();
            }
          }
          ++index;
        }
        Jf.z(this.dzk, batch, results);
      }
    }

    private void O(VgH<VId> results, VgH<int> ids, string errorMessage)
    {
      // O adds one result row per id, with Success derived from whether errorMessage is null.
      for (int index = 0; index < ids.g(); ++index)
      {
        VId row = this.dyr.VX();
        row.JT("ErrorMessage", errorMessage);
        row.JT("Success", dN.mS(errorMessage == null));
        row.JT("Id", dN.mE(ids.b(index)));
        results.Add(row);
      }
    }

    private string N(int id)
    {
      // N applies the same lower bounds as the batch path: 2 with the header flag and 1 without
      // it.
      if (this.W() && id < 2)
        throw VpI.t("500", "[Id] column must be an integer value greater than [{0}] when header connection property is set to true.", new object[] { "2" });
      if (id >= 1)
        return "A" + (object) id + ":" + VpT.Y(this.S.W()) + (object) id;
      throw VpI.t("500", "[Id] column must be an integer value greater than [{0}] when header connection property is set to false.", new object[] { "1" });
    }
  }
}
