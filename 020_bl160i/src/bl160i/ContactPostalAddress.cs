/*
 * Holds one postal address made of a formatted text, five structured parts, a CwC type and a
 * primary flag. ToXml emits a gd:structuredPostalAddress element that contains only the formatted
 * text, while WriteTo sends the formatted text and all five parts to a Vsm row. In both methods,
 * type.w() chooses between a free label from g() and a fixed rel from c(), and between fixed
 * custom keys and keys built from the type text.
 */
using System;
using System.Security;

namespace bl160i;

internal sealed class ContactPostalAddress
{
    private CwC type = CwC.x;

    private string formattedAddress = "";

    private string street = "";

    private string postcode = "";

    private string city = "";

    private string region = "";

    private string country = "";

    private bool primary;

    /// <summary>
    /// The structured parts may be null. GoogleContact.AddPostalAddress passes null for all five,
    /// and those nulls reach row.Gi unchanged.
    /// </summary>
    public ContactPostalAddress(string formattedAddress, string street, string postcode, string city, string region, string country, CwC type, bool primary)
    {
        this.formattedAddress = formattedAddress;
        this.street = street;
        this.postcode = postcode;
        this.city = city;
        this.region = region;
        this.country = country;
        this.type = type;
        this.primary = primary;
    }

    public string ToXml()
    {
        string result;
        // The structured parts never reach the XML. When Lg.Qe(formattedAddress) holds, the result
        // is an empty string even if street or city are set.
        if (!Lg.Qe(formattedAddress))
        {
            if (type.w())
                result = "<gd:structuredPostalAddress label='" + SecurityElement.Escape(type.g()) + "' " + (primary ? "primary='true'" : "") + "><gd:formattedAddress>" + Lg.tK(formattedAddress) + "</gd:formattedAddress></gd:structuredPostalAddress>";
            else
                result = "<gd:structuredPostalAddress rel='" + type.c() + "' " + (primary ? "primary='true'" : "") + "><gd:formattedAddress>" + Lg.tK(formattedAddress) + "</gd:formattedAddress></gd:structuredPostalAddress>";
        }
        else
            result = "";

        return result;
    }

    public CwC GetAddressType()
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
        string text;
        // A custom type uses fixed key names and records the lowercased type text separately under
        // "address_customtype#".
        if (type.w())
        {
            row.Gi("address_customtype#", type.g().ToLower());
            row.Gi("address_custom#", formattedAddress);
            row.Gi("address_custom_street#", street);
            row.Gi("address_custom_postcode#", postcode);
            row.Gi("address_custom_city#", city);
            row.Gi("address_custom_region#", region);
            row.Gi("address_custom_country#", country);

        }
        else
        {
            // Built-in keys embed the lowercased g() text, so g() "Home" gives "address_home#",
            // then "address_home_street#" and so on through "address_home_country#", six calls in
            // all.
            text = "address_" + type.g().ToLower() + "#";
            row.Gi(text, formattedAddress);
            text = "address_" + type.g().ToLower() + "_street#";
            row.Gi(text, street);
            text = "address_" + type.g().ToLower() + "_postcode#";
            row.Gi(text, postcode);
            text = "address_" + type.g().ToLower() + "_city#";
            row.Gi(text, city);
            text = "address_" + type.g().ToLower() + "_region#";
            row.Gi(text, region);
            text = "address_" + type.g().ToLower() + "_country#";
            row.Gi(text, country);
        }
    }
}
