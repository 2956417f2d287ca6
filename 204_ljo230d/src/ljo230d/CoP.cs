/*
 * Holds a column name with an optional alias and two CQt lists, one kept as the value retype and
 * one as the name retype. The two-argument constructor puts its list into the value slot and
 * leaves the alias and name retype null. The getters return the stored references.
 */
namespace ljo230d {
  public class CoP { // remap of aliased column name

    private readonly string _name;
    private readonly CQa<CQt> _nameRetype;
    private readonly CQa<CQt> _valueRetype;
    private readonly string _alias;

    public CoP(string name, CQa<CQt> physical) : this(name, null, physical, null) { }

    public CoP(string v_name, string alias, CQa<CQt> value_retype, CQa<CQt> name_retype) {
      _name = v_name;
      _alias = alias;
      _valueRetype = value_retype;
      _nameRetype = name_retype;
    }

    public CQa<CQt> N() {
      CQa<CQt> result;
      result = _nameRetype;
      return result;
    }

    public CQa<CQt> m() {
      CQa<CQt> returnedExpression;
      returnedExpression = _valueRetype;
      return returnedExpression;
    }

    public string Y() {
      string result;
      result = _alias;
      return result;
    }

    public string F() {
      string result;
      result = _name;
      return result;
    }
  }
}
