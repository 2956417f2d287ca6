/*
 * Holds one phone number with its CwN type and a primary flag, and renders it as a gd:phoneNumber
 * element in ToXml or as a keyed value on a Vsm row in WriteTo. In ToXml, type.g() chooses a free
 * label from d() over a fixed rel from P(). WriteTo maps particular CwN instances to fixed key
 * names by reference identity.
 */
using System;
using System.Security;

namespace bl160i;

internal sealed class ContactPhoneNumber
{
    private string number = "";

    private bool primary;

    private CwN type = CwN.n;

    public ContactPhoneNumber(string number, CwN type, bool primary)
    {
        this.number = number;
        this.type = type;
        this.primary = primary;
    }

    public string ToXml()
    {
        string result;
        // When Lg.Qe(number) holds, the result is an empty string. Otherwise the number becomes
        // element text passed through Lg.tK, while the label goes through SecurityElement.Escape.
        if (!Lg.Qe(number))
        {
            if (type.g())
                result = "<gd:phoneNumber label='" + SecurityElement.Escape(type.d()) + "' " + (primary ? "primary='true'" : "") + ">" + Lg.tK(number) + "</gd:phoneNumber>";
            else
                result = "<gd:phoneNumber rel='" + type.P() + "' " + (primary ? "primary='true'" : "") + ">" + Lg.tK(number) + "</gd:phoneNumber>";
        }
        else
            result = "";

        return result;
    }

    public CwN GetPhoneType()
    {
        CwN result = type;
        return result;
    }

    public bool IsPrimary()
    {
        bool result = primary;
        return result;
    }

    public void WriteTo(Vsm row)
    {
        string text = "";
        // Matching uses ReferenceEquals, so only these exact shared CwN instances map to their
        // keys, and any other instance falls through to "phonenumber_customtype#". For example,
        // CwN.V with g() false writes the number under "phonenumber_work#".
        if (ReferenceEquals(type, CwN.f))
            text = "phonenumber_home#";
        else if (ReferenceEquals(type, CwN.n))
            text = "phonenumber_mobile#";
        else if (ReferenceEquals(type, CwN.V))
            text = "phonenumber_work#";
        else if (ReferenceEquals(type, CwN.q))
            text = "homefax#";
        else if (ReferenceEquals(type, CwN.S))
            text = "workfax#";
        else if (ReferenceEquals(type, CwN.L))
            text = "pager#";
        else if (ReferenceEquals(type, CwN.ddf))
            text = "phonenumber_googlevoice#";
        else
            text = "phonenumber_customtype#";
        // A custom type writes its lowercased d() label and the number under two keys. CwN.ddf is
        // the exception: it keeps its own key even when g() is true.
        if (type.g() && !ReferenceEquals(type, CwN.ddf))
        {
            row.Gi("phonenumber_customtype#", type.d().ToLower());
            row.Gi("phonenumber_custom#", number);
        }
        else
            row.Gi(text, number);
    }
}
