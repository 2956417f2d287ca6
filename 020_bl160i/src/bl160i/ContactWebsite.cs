/*
 * Holds one website link with a CwD type and a primary flag, and renders it as a gContact:website
 * element in ToXml or as keys on a Vsm row in WriteTo. In both methods, type.v() chooses a free
 * label from c() over a fixed rel from I(). The primary flag is only reported by IsPrimary;
 * neither output writes it.
 */
using System;
using System.Security;

namespace bl160i;

internal sealed class ContactWebsite
{
    private CwD type;

    private string href = "";

    private bool primary;

    public ContactWebsite(string href, CwD type, bool primary)
    {
        this.href = href;
        this.type = type;
        this.primary = primary;
    }

    public string ToXml()
    {
        string result;
        // When Lg.Qe(href) holds, the result is an empty string. Otherwise the href and the label
        // are escaped with SecurityElement.Escape because they sit inside single-quoted
        // attributes.
        if (!Lg.Qe(href))
        {
            if (type.v())
                result = "<gContact:website href='" + SecurityElement.Escape(href) + "' label='" + SecurityElement.Escape(type.c()) + "' />";
            else
                result = "<gContact:website href='" + SecurityElement.Escape(href) + "' rel='" + type.I() + "' />";
        }
        else
            result = "";

        return result;
    }

    public CwD GetWebsiteType()
    {
        CwD result = type;
        return result;
    }

    public bool IsPrimary()
    {
        bool result = primary;
        return result;
    }

    public void WriteTo(Vsm row)
    {
        // The key text lowercases c() and drops hyphens, so "Home-Page" gives "website_homepage#".
        // The custom branch records that same text as the custom type.
        string text = type.c().ToLower().Replace("-", "");
        if (type.v())
        {
            row.Gi("website_customtype#", text);
            row.Gi("website_custom#", href);
        }
        else
            row.Gi("website_" + text + "#", href);
    }
}
