/*
 * Holds one instant-messenger address with its CwJ protocol and a primary flag, and renders it as
 * a gd:im element string in ToXml or as keys on a Vsm row in WriteTo. Both methods branch on
 * protocol.a(). When it is true, the protocol text from h() is written as a free label; otherwise
 * fixed values are used.
 */
using System;
using System.Security;

namespace bl160i;

internal sealed class ContactInstantMessenger
{
    /// <summary>
    /// The constructor does not set this field, so every instance keeps CwC.dda. ToXml uses its c()
    /// text as the rel attribute of non-custom entries.
    /// </summary>
    private CwC relType = CwC.dda;

    private string address = "";

    private CwJ protocol = CwJ.M;

    private bool primary;

    public ContactInstantMessenger(string address, CwJ protocol, bool primary)
    {
        this.address = address;
        this.protocol = protocol;
        this.primary = primary;
    }

    public string ToXml()
    {
        string result;
        if (!Lg.Qe(address))
        {
            // In the custom branch, the escaped h() text fills both the protocol and label
            // attributes. Otherwise the protocol attribute takes N() unescaped and rel comes from
            // relType.
            if (protocol.a())
                result = "<gd:im address='" + SecurityElement.Escape(address) + "' protocol='" + SecurityElement.Escape(protocol.h()) + "' " + (primary ? "primary='true'" : "") + " label='" + SecurityElement.Escape(protocol.h()) + "' />";
            else
                result = "<gd:im address='" + SecurityElement.Escape(address) + "' protocol='" + protocol.N() + "' " + (primary ? "primary='true'" : "") + " rel='" + relType.c() + "' />";
        }
        else
            result = "";

        return result;
    }

    public CwJ GetProtocol()
    {
        CwJ result = protocol;
        return result;
    }

    public bool IsPrimary()
    {
        bool result = primary;
        return result;
    }

    public void WriteTo(Vsm row)
    {
        // The built-in key lowercases h() and strips underscores, so text "AB_CD" becomes key
        // "im_abcd#"; the custom branch keeps the underscores. Unlike email, no primary key is
        // written, so the flag does not change the row output.
        string text = protocol.h().ToLower().Replace("_", "");
        if (protocol.a())
        {
            row.Gi("im_customtype#", protocol.h().ToLower());
            row.Gi("im_custom#", address);
        }
        else
            row.Gi("im_" + text + "#", address);
    }
}
