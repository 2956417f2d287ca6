/*
 * Copies chosen options of the current query into an input collection. The options come from the
 * _query item of the language service. orderby becomes sortattributes, and sizelimit copies limit
 * into SizeLimit. Any other name copies the query value only when the input has none yet, so an
 * existing input value wins.
 */
using System;
namespace rjo150g {
	internal class XWp {
	    //Copies the requested query options into the input
        public static void w(XHy context,Xaa input,string[] names) {
        	Xyi language = (Xyi) context.iN("language.service");
            Xaa query = language.iW("_query");
        	for (int index = 0;index < names.Length;index++) {
        		string name = names[index];
                if (Xry.K(name,"orderby")) {
                    if (!Xor.Xk(query.Qh("orderby"))) {
                        Xms orderBy = Xor.EM(query.Qh("orderby"));
                        Xra sort = new Xra();
                        // Items are joined with spaces, descending items get a leading -, and id
                        // or rdn sort as dn. For example, cn ascending then id descending gives cn
                        // -dn.
                        for (int position = 0;position < orderBy.f();position++) {
                        	Xoy item = (Xoy) orderBy.K(position);
                            String attribute = item.n();
                            if (Xry.K(attribute,"id") ||  Xry.K(attribute,"rdn")) { attribute = "dn"; }
                            if (sort.P() > 0) { sort.pW(" "); }
                            if (!item.m()) { sort.pW("-"); }
                            sort.pW(attribute);
                        }
                        input.Wk("sortattributes",sort.ToString());
                    }
                } else if (Xry.K(name, "sizelimit")) {
                    if (!Xor.Xk(query.Qh("limit"))) {
                        input.Wk("SizeLimit",query.Qh("limit"));
                    }
                } else {
                    String value = query.Qh(name);
                    if (!Xor.Xk(value) && Xor.Xk(input.Qh(name))) {
                        input.Wk(name,value);
                    }
                }
        	}
        }
	}
}
