/*
 * Reads relationship entries into three parallel lists (ids, types, targets) and answers lookups
 * by id or by kind. Index i in every list describes the same relationship, because Wt and b always
 * append to all three in the same order and f clears all three together. Lookups by id go through
 * h and i. Lookups by kind go through GetKind, which maps each type string to an integer.
 */
using System;

namespace rxo220u {
  internal sealed class WSM : WcO {
	private cup ids = null;
	private cup types = null;
	private cup targets = null;

	public WSM() {
	  ids = new cup();
	  types = new cup();
	  targets = new cup();
	}

	/// <summary>
	/// Clears all three lists together, so they keep the same length and stay aligned.
	/// </summary>
	public void f() {
	  ids.Clear();
	  types.Clear();
	  targets.Clear();
	}

	/// <summary>
	/// Appends in the same order as Wt, so a relationship added by hand lines up with parsed ones.
	/// </summary>
	public void b(string id, string type, string target) {
	  this.ids.Add(id);
	  this.types.Add(type);
	  this.targets.Add(target);
	}

	/// <summary>
	/// Ids that pO.YF accepts are rejected with code 501 before any search.
	/// </summary>
	public string h(string id) {
      if (pO.YF(id)) {
        throw (new WWf(501, "The sheet relationship Id is null or empty."));
      }

	  // Linear search where the first matching id wins, so a duplicate id always resolves to its
	  // earliest entry; reaching the end throws 501.
	  for (int index = 0; index < this.ids.O(); index++) {
        if (cuZ.U(id, (string)this.ids.C(index))) {
          return (String)this.targets.C(index);
        }
      }

      throw (new WWf(501, ("Target of relationship cannot be found: " + id + ".")));
	}

	/// <summary>
	/// Same search as h, but returns the type at the matching index instead of the target.
	/// </summary>
	public string i(string id) {
      if (pO.YF(id)) {
        throw (new WWf(501, "The sheet relationship Id is null or empty."));
      }

      for (int index = 0; index < this.ids.O(); index++) {
        if (cuZ.U(id, (string)this.ids.C(index))) {
          return (String)this.types.C(index);
        }
      }

      throw (new WWf(501, ("Target of relationship cannot be found: " + id + ".")));
	}

	/// <summary>
	/// Returns the target of the first relationship whose type maps to kind, or an empty string
	/// when none does.
	/// </summary>
	public string n(int kind) {
	  for (int index = 0; index < this.types.O(); index++) {
		int current = GetKind((String)this.types.C(index));
		if (kind == current) {
		  return (String)this.targets.C(index);
		}
	  }

	  return "";
	}

	/// <summary>
	/// Collects every matching target in list order, and returns an empty cup rather than null when
	/// nothing matches.
	/// </summary>
	public cup p(int kind) {
	  cup result = new cup();
	  for (int index = 0; index < this.types.O(); index++) {
		int current = GetKind((String)this.types.C(index));
		if (kind == current) {
		  result.Add((String)this.targets.C(index));
		}
	  }

	  return result;
	}

	public string q(int index) {
	  string id = (String)this.ids.C(index);

	  return id;
	}

	public int V() {
	  int count = this.ids.O();
	  return count;
	}

	/// <summary>
	/// Checks only the given index, and returns null rather than throwing when its kind differs.
	/// </summary>
	public String w(int index, int kind) {
	  int current = GetKind((String)this.types.C(index));
	  if (current == kind) {
		return (String)this.targets.C(index);
	  } else {
		return null;
	  }
	}

	/// <summary>
	/// Compares by exact, case-sensitive string equality against the Open XML relationship type
	/// URIs.
	/// </summary>
	private int GetKind(string type) {
	  if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments")) {
		return 4;
	  } else {
		if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/table")) {
		  return 5;
		} else {
		  if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings")) {
			return 3;
		  } else {
			if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles")) {
			  return 1;
			} else {
			  if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme")) {
				return 2;
			  } else {
				if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing")) {
				  return 6;
				} else {
				  if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings")) {
					return 7;
				  } else {
					if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing")) {
					  return 8;
					} else {
					  if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart")) {
						return 9;
					  } else {
						if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/image")) {
						  return 10;
						} else {
						  if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/pivotTable")) {
							return 12;
						  } else {
							if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/pivotCacheDefinition")) {
							  return 13;
							} else {
							  // Any type not listed above falls through to 11, so p(11) gathers
							  // every unrecognised relationship.
							  return 11;
							}
						  }
						}
					  }
					}
				  }
				}
			  }
			}
		  }
		}
	  }
	}

	/// <summary>
	/// Only elements named exactly "Relationship" are recorded, and the strings "Id", "Type" and
	/// "Target" are passed to d for the three lists.
	/// </summary>
	protected internal override void Wt(string uri, string name, string qualifiedName, bool isEmpty) {
	  if (name.Equals("Relationship")) {
		this.ids.Add(d("Id"));
		this.types.Add(d("Type"));
		this.targets.Add(d("Target"));
	  }
	}

	protected internal override void WP(string uri, string name, string qualifiedName, bool isEmpty) {
	}
  }
}
