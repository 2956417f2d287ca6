/*
 * Sends a one-row query against the inbox: Wf stores the job in t, fills R with the job's server
 * as url, limit and pagesize 1, foldername inbox and select '*', clears U, then passes a new AvB,
 * R and itself to the job's IH; Nf leaves rows untouched.
 */
namespace belmelia
{
  using ceo240r;
  using System;

  internal class AUJ : belmelia.AUI, Yl, zY
  {
    public void Wf(QQU job)
    {
      this.t = job;
      this.L(job, false);
      String folderName = "inbox";
      int limit = 1;
      int pageSize = 1;
      String columns = "*";
      this.R.gx("url", job.OO("server"));
      this.R.gx("limit", "" + limit);
      this.R.gx("pagesize", "" + pageSize);
      this.R.gx("foldername", folderName);
      this.R.gx("select", columns);
      this.U.Clear();
      job.IH(new AvB(), this.R, this);
    }

    public String WI()
    {
      String result = "";
      return result;
    }

    public void Nf(QdM row)
    {
    }
  }
}
