/*
 * Reads entity column metadata with annotations and adjusts each column. Navigation columns are
 * dropped or made read-only, Guid lookups get a target entity set, and abstract columns are
 * flagged fixed-width and IsDBGenerated. OData annotations set descriptions, computed flags,
 * permissions and date handling. ApplyAnnotationRules records "other:iscomputed" and
 * "UpdateDateTime" in column.Attributes, and ApplyAttributeRules copies them to dqh.
 */
using System;

namespace DataProvider.Metadata {
  class ReadOnlyKeyHandler : ReadOnlyHandlerBase, ICommand {
    private bool includeNavigations = false;
    private bool readOnlyKeys = true;
    protected internal bool AllowEdit = true;
    public ReadOnlyKeyHandler() {}
    public void Execute(ExecutionContext context) {}
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      base.BB(context);
      this.r(AllowEdit);
      this.dql = false;
      // readonlykeys falls back to the field's current value, which is true on a new instance.
      readOnlyKeys = this.dqq.dM("readonlykeys", readOnlyKeys);
      this.f = "";
      // StringUtil.My combines the "_listNavigations" value set by ListNavigationHandler with
      // IncludeNavigationProperties, which defaults to false. The result is also copied to dsk.
      this.includeNavigations = StringUtil.My(this.dqq.Ye("_listNavigations"), this.dqq.dM("IncludeNavigationProperties", this.includeNavigations));
      this.dsk = this.includeNavigations;
      this.dsi = false;
      settings.WriteSettings(context, this.dqi);
      // Written after WriteSettings, so this is the last getannotations value that is set.
      this.dqi.TO("getannotations", "true");
      this.dqr = settings.GetOdataVersion(context);
      base.K(context);
    }
    /// <summary>
    /// Navigation columns return early, skipping every later rule and the base call, unless
    /// includeNavigations or dsl is true; the ones kept become primitive and disabled. For an
    /// abstract column with readOnlyKeys false, ResolveNavigationTarget first sets IsFixedWidth and
    /// IsDBGenerated to true, then the check below clears both. With readOnlyKeys true, both stay
    /// set.
    /// </summary>
    protected internal override void ApplyEntityRules(ColumnDescriptor column) {
      bool flag = !column.IsNavigation;
      if(!flag) {
        flag = this.includeNavigations || this.dsl;
        if(!flag) {
          return;
        }
        column.IsPrimitive = true;
        column.IsEnabled = false;
      }
      this.ResolveNavigationTarget(column);
      flag = readOnlyKeys || !column.IsAbstract || !column.IsFixedWidth;
      if(!flag) {
        column.IsFixedWidth = false;
        this.dqh.HZ("IsDBGenerated", "false");
      }
      base.ApplyEntityRules(column);
    }
    /// <summary>
    /// After the base rules run, copies "other:iscomputed" to dqh if present, and otherwise
    /// "UpdateDateTime". A column with both gets only the first.
    /// </summary>
    protected internal override void ApplyAttributeRules(ColumnDescriptor column, AttributeDefinition2 attribute) {
      base.ApplyAttributeRules(column, attribute);
      bool flag = column.Attributes == null;
      if(!flag) {
        flag = !column.Attributes.ContainsKey("other:iscomputed");
        if(!flag) {
          this.TrySetAttribute("other:iscomputed", column.Attributes.K("other:iscomputed"));
        }
        else {
          flag = !column.Attributes.ContainsKey("UpdateDateTime");
          if(!flag) {
            this.TrySetAttribute("UpdateDateTime", column.Attributes.K("UpdateDateTime"));
          }
        }
      }
    }
    /// <summary>
    /// Any exception from dqh.HZ is swallowed, so a failed attribute write does not stop the column
    /// rules.
    /// </summary>
    private void TrySetAttribute(string name, string value) {
      try {
        this.dqh.HZ(name, value);
      }
      catch(System.Exception) {}
    }
    /// <summary>
    /// A non-abstract, non-collection Edm.Guid column with a non-empty NamespaceName and n gets
    /// NavigationIsCollection "false". Its entity set is taken from NamespaceName up to the first
    /// '.', with a leading '[' removed. Any other column that is abstract is marked IsFixedWidth
    /// and IsDBGenerated "true".
    /// </summary>
    private void ResolveNavigationTarget(ColumnDescriptor column) {
      string target;
      bool flag = column.IsAbstract || StringUtil.Xp(column.NamespaceName) || StringUtil.Xp(column.n) || column.IsCollection || !column.InternalDataType.Equals("Edm.Guid");
      if(!flag) {
        column.NavigationIsCollection = "false";
        target = column.NamespaceName;
        target = StringUtil2.V(target, 0, target.IndexOf('.'));
        flag = !(target.IndexOf('[') == 0);
        if(!flag) {
          column.NavigationEntitySet = StringUtil2.V(target, 1, target.Length - 1);
        }
        else {
          column.NavigationEntitySet = target;
        }
      }
      else {
        flag = !column.IsAbstract;
        if(!flag) {
          column.IsFixedWidth = true;
          this.dqh.HZ("IsDBGenerated", "true");
        }
      }
    }
    /// <summary>
    /// Takes each facet term's String value, or else its Bool value, or else "". Description sets
    /// PathExpression only when the value is non-empty. Computed stores the value under
    /// "other:iscomputed", creating Attributes if needed. A single-entry Permissions term marks
    /// Read as IsFixedWidth, or Write as disabled, hidden and unselectable. A single-entry AXType
    /// Real sets Ordinal 38 and Depth 16.
    /// </summary>
    protected internal override void ApplyAnnotationRules(ColumnDescriptor column) {
      string name, value;
      bool flag = column.Facets == null;
      if(!flag) {
        foreach (AnnotationTerm term in column.Facets) {
          name = term.a;
          value = "";
          flag = !term.F.ContainsKey("String");
          if(!flag) {
            value = term.F.K("String");
          }
          else {
            flag = !term.F.ContainsKey("Bool");
            if(!flag) {
              value = term.F.K("Bool");
            }
          }
          flag = !name.Equals("Org.OData.Core.V1.Description") || StringUtil.Xp(value);
          if(!flag) {
            column.PathExpression = value;
          }
          else {
            flag = !name.Equals("Org.OData.Core.V1.Computed");
            if(!flag) {
              flag = !(column.Attributes == null);
              if(!flag) {
                column.Attributes = new ColumnMap<string, string>();
              }
              column.Attributes.E("other:iscomputed", value);
            }
            else {
              flag = !name.Equals("Org.OData.Core.V1.Permissions") || term.K == null || !(term.K.K() == 1);
              if(!flag) {
                flag = !term.K.Contains("Org.OData.Core.V1.PermissionType/Read");
                if(!flag) {
                  column.IsFixedWidth = true;
                }
                else {
                  flag = !term.K.Contains("Org.OData.Core.V1.PermissionType/Write");
                  if(!flag) {
                    column.IsEnabled = false;
                    column.IsVisible = false;
                    column.IsSelectable = false;
                  }
                }
              }
              else {
                flag = !name.Equals("Microsoft.Dynamics.OData.Core.V1.AXType") || term.K == null || term.K.K() != 1 || !term.K.Contains("Microsoft.Dynamics.OData.Core.V1.AXType/Real");
                if(!flag) {
                  column.Ordinal = 38;
                  column.Depth = 16;
                }
              }
            }
          }
          // Checked for every term, outside the chain above and without the single-entry rule: an
          // AXType list containing Date sets UpdateDateTime, SourceIndex 5 and the type Edm.Date.
          flag = !name.Equals("Microsoft.Dynamics.OData.Core.V1.AXType") || term.K == null || !term.K.Contains("Microsoft.Dynamics.OData.Core.V1.AXType/Date");
          if(!flag) {
            flag = !(column.Attributes == null);
            if(!flag) {
              column.Attributes = new ColumnMap<string, string>();
            }
            column.Attributes.E("UpdateDateTime", "true");
            column.SourceIndex = 5;
            column.InternalDataType = "Edm.Date";
          }
        }
      }
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
