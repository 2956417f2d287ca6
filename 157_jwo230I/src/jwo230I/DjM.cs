/*
 * Collects the values that a query's conditions give to prompt columns and turns them into a
 * parenthesised name=value block placed after the table name. Djj routes each prompt comparison
 * here while it builds the WHERE clause, through g for equality and k for IN lists. Only after
 * those calls does l write the block and check required prompts, so l must run after every
 * condition has been seen. The same calls record raw column and value pairs, which g() hands back
 * to Djj for its parameter list.
 */
using System;

namespace jwo230I
{
  internal sealed class DjM
  {
    /// <summary>
    /// Column metadata read for the prompt attributes: PromptName, PromptType, PromptOptional and
    /// FilterAlias.
    /// </summary>
    private KI columns;
    /// <summary>
    /// Column key mapped to its final rendered text: formatted for plain prompts, a bare id, or a
    /// parenthesised id list.
    /// </summary>
    private fgH<string, string> promptValues;
    /// <summary>
    /// Flat list of column and raw value pairs, one pair per prompt; for IN lists only the first id
    /// goes in.
    /// </summary>
    private Egx<string> promptParameters;

    public DjM(KI columnInfo)
    {
      this.columns = columnInfo;
      this.promptValues = new fgH<string, string>();
      this.promptParameters = new Egx<string>();
    }

    /// <summary>
    /// Prompt test used throughout Djj: the column must pass the column set's f check and carry an
    /// other:PromptName value that Hw.Fe does not accept.
    /// </summary>
    public bool H(string column)
    {
      return ((Mo<Ezf>) this.columns).f(column) && !Hw.Fe(this.columns.qw(column, "other:PromptName"));
    }

    /// <summary>
    /// Narrows H's column check to prompts whose PromptType is multipleid, the only kind k accepts.
    /// </summary>
    public bool t(string column)
    {
      return ((Mo<Ezf>) this.columns).f(column) && Hw.HY(this.columns.qw(column, "other:PromptType"), "multipleid");
    }

    /// <summary>
    /// Writes the prompt block, e.g. filter alias X and prompt Org = abc give
    /// "(dataSourceFilter=X,Org=abc)", using the PromptName attribute rather than the column key.
    /// </summary>
    public void l(DDv output)
    {
      string filterAlias = (string) null;
      // The first column whose FilterAlias is non-null supplies the alias; later ones are ignored.
      for (int index = 0; index < this.columns.O(); ++index)
      {
        if (filterAlias == null)
          filterAlias = this.columns.qw(index, "other:FilterAlias");
        if (!Hw.Hs(this.columns.qw(index, "other:PromptOptional"), true))
        {
          string name = this.columns.g(index);
          if (!this.promptValues.ContainsKey((object) name))
            throw DND.H("Prompt [{0}] is required, but no valid value was found in the query.", new string[1]
            {
              name
            });
        }
      }
      if (filterAlias == null && this.promptValues.b() == 0)
        return;
      int count = 0;
      output.Kh("(");
      if (filterAlias != null)
      {
        ++count;
        output.Kh("dataSourceFilter=").Kh(filterAlias);
      }
      foreach (string key in Hw.U<string, string>(this.promptValues, true))
      {
        // count places commas only between entries, whether or not a filter alias came first.
        if (count > 0)
          output.Kh(",");
        ++count;
        string value = this.promptValues.t(key);
        string promptName = this.columns.qw(key, "other:PromptName");
        output.Kh(promptName).Kh("=").Kh(value);
      }
      if (count <= 0)
        return;
      output.Kh(")");
    }

    /// <summary>
    /// Stores one value for an equality prompt; a second value for the same column is an error even
    /// if it matches the first.
    /// </summary>
    public void g(string column, string value)
    {
      column = this.columns.f(column);
      if (this.promptValues.ContainsKey((object) column))
        throw DND.H("Prompt [{0}] has already been given a value in this query.", new string[1]
        {
          column
        });
      string promptType = this.columns.qw(column, "other:PromptType");
      // Values that Hw.Fe accepts are skipped, so a required prompt given such a value still fails
      // in l.
      if (Hw.Fe(value))
        return;
      this.promptParameters.Add(column);
      // ID prompts keep the value untouched; other prompts are formatted by Djj.M with the
      // column's C type, e.g. quoted and escaped.
      if (Hw.HY(promptType, "singleid") || Hw.HY(promptType, "multipleid"))
        this.promptParameters.Add(value);
      else
      {
        this.promptParameters.Add(value);
        value = Djj.M(value, this.columns.C(column));
      }
      this.promptValues.xK(column, value);
    }

    /// <summary>
    /// Handles "column IN (...)" for a multipleid prompt by joining the list's ids with commas.
    /// </summary>
    public void k(string column, Eco list)
    {
      column = this.columns.f(column);
      if (this.promptValues.ContainsKey((object) column))
        throw DND.H("Prompt [{0}] has already been given a value in this query.", new string[1]
        {
          column
        });
      string promptType = this.columns.qw(column, "other:PromptType");
      if (!Hw.HY(promptType, "multipleid"))
        throw DND.H("Prompt [{0}] does not support the {1} operator.", new string[2]
        {
          column,
          "IN"
        });
      int count = 0;
      DDv ids = new DDv();
      foreach (ERU item in list.f())
      {
        ENj literal = item.sm();
        // Null literals and literals whose n() is ENb 1 are skipped, as are ids that Hw.Fe
        // accepts.
        if (literal != null && literal.n() != (ENb) 1)
        {
          string id = literal.H("");
          if (!Hw.Fe(id))
          {
            // Commas separate ids in the rendered list, so an id that contains one would split it.
            if (id.Contains(","))
              throw DND.H("Prompt [{0}] requires an ID value, but [{1}] is not a valid Workday ID.", new string[2]
              {
                column,
                id
              });
            // Only the first valid id is paired with the column in the parameter list.
            if (count == 0)
            {
              this.promptParameters.Add(column);
              this.promptParameters.Add(id);
            }
            else
              ids.Kh(",");
            ids.Kh(id);
            ++count;
          }
        }
      }
      if (count == 0)
        throw DND.H("Could not find any valid ID values in prompt [{0}] list.", new string[1]
        {
          column
        });
      // One id stays bare ("a"), several are wrapped ("(a,b)"); an empty result was already
      // rejected above.
      string value = count != 1 ? "(" + ids.ToString() + ")" : ids.ToString();
      this.promptValues.xK(column, value);
    }

    public Egx<string> g()
    {
      return this.promptParameters;
    }
  }
}
