/*
 * Holds one related-person value with a CwB type, and renders it as a gContact:relation element in
 * ToXml or as keys on a Vsm row in WriteTo. In both methods, type.v() chooses a free label from
 * I() over a fixed rel from O(). Unlike the other entries, a relation has no primary flag.
 */
using System;
using System.Security;

namespace bl160i;

internal sealed class ContactRelation
{
    private string value = "";

    private CwB type = CwB.V;

    public ContactRelation(string value, CwB type)
    {
        this.value = value;
        this.type = type;
    }

    public string ToXml()
    {
        string result;
        if (!Lg.Qe(value))
        {
            if (type.v())
                result = "<gContact:relation label='" + SecurityElement.Escape(type.I()) + "'>" + Lg.tK(value) + "</gContact:relation>";
            else
                result = "<gContact:relation rel='" + type.O() + "'>" + Lg.tK(value) + "</gContact:relation>";
        }
        else
            result = "";

        return result;
    }

    public CwB GetRelationType()
    {
        CwB result = type;
        return result;
    }

    public void WriteTo(Vsm row)
    {
        // Only hyphens are removed from I(), and case is kept, so text "a-b" becomes key
        // "relation_ab#". A custom type stores that same hyphen-free text as its custom type.
        string text = type.I().Replace("-", "");
        if (type.v())
        {
            row.Gi("relation_customtype#", text);
            row.Gi("relation_custom#", value);
        }
        else
            row.Gi("relation_" + text + "#", value);
    }
}
