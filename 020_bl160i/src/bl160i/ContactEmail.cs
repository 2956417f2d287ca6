/*
 * Holds one email address for a contact and renders it two ways: ToXml builds a gd:email element
 * string, and WriteTo passes the address to a Vsm row under keys chosen from its CwC type. Both
 * methods branch on type.w(). When it is true, the g() text of the type is used as a free label;
 * otherwise a fixed rel value or key name is used.
 */
using System;
using System.Security;

namespace bl160i;

internal sealed class ContactEmail
{
    private bool primary;

    private string address = "";

    private CwC type = CwC.x;

    public ContactEmail(string address, CwC type, bool primary)
    {
        this.address = address;
        this.primary = primary;
        this.type = type;
    }

    public string ToXml()
    {
        string result;
        if (!Lg.Qe(address))
        {
            // The label text and the address go through SecurityElement.Escape, which turns
            // quotes, ampersands and angle brackets into entities. The rel value from type.c() is
            // inserted unescaped.
            if (type.w())
                result = "<gd:email label='" + SecurityElement.Escape(type.g()) + "' address='" + SecurityElement.Escape(address) + "' " + (primary ? "primary='true'" : "") + "/>";
            else
                result = "<gd:email rel='" + type.c() + "' address='" + SecurityElement.Escape(address) + "' " + (primary ? "primary='true'" : "") + "/>";
        }
        else
            result = "";

        return result;
    }

    public CwC GetEmailType()
    {
        CwC result = type;
        return result;
    }

    public bool IsPrimary()
    {
        bool result = primary;
        return result;
    }

    public void WriteTo(Vsm row)
    {
        if (type.w())
        {
            // A custom type writes two keys, one for the lowercased type text and one for the
            // address. A built-in type folds its lowercased g() text into the key name, so g()
            // "Work" gives "email_work#".
            row.Gi("email_customtype#", type.g().ToLower());
            row.Gi("email_custom#", address);
        }
        else
            row.Gi("email_" + type.g().ToLower() + "#", address);

        // A primary entry is written a second time under "primaryemail", so that key is written
        // once for each entry flagged primary.
        if (IsPrimary())
            row.Gi("primaryemail", address);
    }
}
