/*
 * Updates one item: Wf puts the server, folder, item id and change key into R, adds a field group
 * for each column with a supplied value, and runs an Avx request with itself as receiver. Nf
 * copies the response code, message, item id and change key into the context and reports an
 * affected row.
 */
namespace belmelia
{
  using ceo240r;
  using System;

  internal class AUx : belmelia.AUI, Yl, zY
  {
    private QQU context;
    private String itemId;

    public void Wf(QQU job)
    {
      this.context = job;
      this.L(this.context, true);
      QdM query = this.context.mU();
      query.gx("query:table", this.eay);
      query.gx("connectionobject", this.eaw.aI("connectionobject"));
      this.K.c(this.eax.s().PS());
      this.R.gx("url", this.context.OO("server"));
      this.R.gx("foldername", this.eay.ToLower());
      this.itemId = (String) this.K.D().w("itemid");
      this.R.gx("itemid", this.itemId);
      String changeKey = (String) this.K.D().w("itemchangekey");
      // A change key not supplied in K is looked up through e from the table and item id.
      if (rH.Le(changeKey))
        changeKey = this.e(this.eay, this.itemId);
      this.R.gx("itemchangekey", changeKey);
      String updateColumns = this.K.n();
      // When rH.Le holds for the update list, an OW is raised before any field is sent.
      if (rH.Le(updateColumns))
        throw new OW("ExchangeError", "You must specify column(s) to update");

      QOF values = this.K.o();
      vvU[] columns = this.eaz.q();
      for (int i = 0; i < columns.Length; ++i)
      {
        vvU column = columns[i];
        String name = column.w();
        // Only metadata columns with a supplied value and not found in j by AUI.V are sent; '#' is
        // stripped from their XPath, and a missing path defaults to the table path plus the name.
        if (values.ContainsKey((Object) name) && belmelia.AUI.V(this.j, name) == -1)
        {
          String xpath = column.dE("other:XPath");
          if (!rH.Le(xpath) && xpath.IndexOf('#') > -1)
            xpath = xpath.Replace("#", "");
          xpath = rH.Le(xpath) ? belmelia.AUI.i(this.eay) + "/" + name : xpath;
          this.R.gx("fieldotherxpath#", xpath);
          this.R.gx("fieldotherindex#", rH.Do(column.dE("other:FieldIndex"), ""));
          this.R.gx("fieldotheruri#", column.dE("other:FieldURI"));
          this.R.gx("fieldname#", name);
          this.R.gx("fieldvalue#", (String) values.w(name));
        }
      }
      this.u();
      this.U.Clear();
      this.context.IH(new belmelia.Avx(), this.R, this);
    }

    public String WI()
    {
      String result = "";
      return result;
    }

    public void Nf(QdM row)
    {
      if (!rH.Le(row.BI("ResponseCode")))
        this.context.gC("ResponseCode", row.BI("ResponseCode"));
      if (!rH.Le(row.BI("MessageText")))
        this.context.gC("MessageText", row.BI("MessageText"));
      if (!rH.Le(row.BI("ItemId")))
        this.context.gC("ItemId", row.BI("ItemId"));
      if (!rH.Le(row.BI("ChangeKey")))
        this.context.gC("ChangeKey", row.BI("ChangeKey"));
      // Set to 1 for each response row, not accumulated.
      this.context.gC("@affectedrows", "1");
      this.context.mW();
    }
  }
}
