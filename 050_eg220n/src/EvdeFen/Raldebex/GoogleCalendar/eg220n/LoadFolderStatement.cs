/*
 * Parses LOADFOLDER with an optional INTO target and an optional WITH list of name = value
 * options, stored in order as EIa entries. OnModified must be APPEND or UPSERT, Projection text
 * becomes aliased columns re-stored in normalised form, and four callback options are rejected. XS
 * builds an empty instance with a null context and lets vI clone each list.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
using EvdeFen.Raldebex.GoogleCalendar.CIy;
using EvdeFen.Raldebex.GoogleCalendar.cga543;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>LOADFOLDER statement parsed representation.</summary>
internal class LoadFolderStatement : EnZ {
  private EIT<EIa> options = new EIT<EIa>();
  private EIT<EIJ> projection = new EIT<EIJ>();
  private EIT<EIn> items = new EIT<EIn>();
  public LoadFolderStatement(cIP context): base(context) {
  }
  /// <summary>Creates a new statement out of SQL tokens.</summary>
  public LoadFolderStatement(Eqb tokens,cIP context): base(context) {
    tokens.B();
    EqE next = null;
    next = tokens.B(); // INTO|FROM
    // With INTO, the target becomes epi and its x() becomes eph, and one more token is taken so
    // the WITH test sees the token after the target.
    if (next.V("INTO")) {
        epi = Emw.D(tokens,context);
        eph = epi.x();
        next = tokens.B();
    }
    if (next.V("WITH")) {
        tokens.B();
		ParseOptions(options,tokens);
    }
  }
  private void ParseOptions(EIT<EIa> options, Eqb tokens) {
   string mode=null;
   while(true) {
    EqE name = tokens.B();
    tokens.M("=");
    EID value = Emw.U(tokens, this);
    // The comparison is case-sensitive, so 'upsert' is rejected, and the check runs before the
    // option is stored.
    if(name.p.Equals("OnModified")) {
     mode = (string)value.Pl().Y();
     if(!mode.Equals("APPEND") && !mode.Equals("UPSERT")) {
      throw tokens.Y("Wrong value for OnModified: '" + mode + "'. Allowed values are UPSERT and APPEND");
     }
    }
    EIa option = new EIa(name.p, value);
    options.Add(option);
    // The raw option is added first, then p() removes it and appends a copy rebuilt from the
    // parsed columns.
    if(name.p.Equals("Projection")) {
     p(this.ParseProjection((string)value.Pl().Y()));
    }
    // These options are added to the list and then always throw, so parsing stops at the first
    // one.
    if(name.p.Equals("OnSuccess") || name.p.Equals("OnError") || name.p.Equals("OnSuccessFolder") || name.p.Equals("OnErrorFolder")) {
     string state = "", message = "Option " + name.p + " not supported yet.";
     throw EVb.j(state, message, "");
    }
    EqE separator = tokens.i();
    if (separator.V(",")) {
        tokens.B();
        continue;
    }
    break;
   }
  }
  /// <summary>Sets "Projection" parameter.</summary>
  public void p(EIT<EIJ> columns) {
    this.projection = columns;
    for(int index=0; index<this.options.M(); index++) {
     EIa option = this.options.w(index);
     if(cwn.@is(option.V(),"Projection")) {
      this.options.Remove(option);
      break;
     }
    }
    // A null or empty list still replaces the projection field but leaves no Projection option.
    if(columns != null && columns.M() > 0) {
     EqJ value = new EqJ(Eqn.String, EIE.g().Z(columns));
     EIa projectionOption = new EIa("Projection", value);
     this.options.Add(projectionOption);
    }
  }
  private EIT<EIJ> ParseProjection(string text) {
   Eqb tokens = new Eqb(text);
   EIT<EIJ> columns = new EIT<EIJ>();
   EqE column=null, alias=null;
   while (true) {
    // Each item is three tokens, column, keyword and alias, with the middle one unchecked; 'Name
    // AS N, Id AS I' yields Eow('Name','N') and Eow('Id','I').
    column = tokens.B(); //Column
    tokens.B(); //AS
    alias = tokens.B(); //Alias
    columns.Add(new Eow(column.p, alias.p));
    EqE separator = tokens.i();
    if (separator.V(",")) {
        tokens.B();
        continue;
    }
    break;
   }
   return columns;
  }
  public EIT<EIa> D() {
   return this.options;
  }
  /// <summary>Gets keyword that initiates a statement ('LOADFOLDER').</summary>
  public string M() {
    string keyword = "LOADFOLDER";
    return keyword;
  }
  /// <summary>Accepts visitor.</summary>
  public override void vn(Enw visitor) {
  }
  /// <summary>Creates a deep copy of the statement.</summary>
  public override object XS() {
    LoadFolderStatement copy = new LoadFolderStatement(((cIP)(null)));
    copy.vI(this);
    object result = copy;
    return result;
  }
  /// <summary>Sets variant independent members of the statement.</summary>
  protected override void vI(EnZ other) {
    base.vI(other);
    LoadFolderStatement original = (LoadFolderStatement)(other);
    items = ((original.items == null) ? null : ((EIT<EIn>)(original.items.XS())));
    projection = ((original.projection == null) ? null : ((EIT<EIJ>)(original.projection.XS())));
    options = ((original.options == null) ? null : ((EIT<EIa>)(original.options.XS())));
  }
}
}
