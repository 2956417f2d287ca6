/*
 * Models one contact group: a title, self and edit links, a system-group flag and a list of CwV
 * extended properties. ToXml emits an Atom group entry carrying only the title and the extended
 * properties. WriteTo sends every field, including the links and the flag, to a Vsm row.
 * RemoveExtendedProperty filters the list the same keep-then-clear way that GoogleContact does.
 */
using System;
using System.Windows.Forms;
namespace bl160i;

internal sealed class GoogleContactGroup : CaX
{
    private CCz extendedProperties = new CCz();

    private string title = "";

    private string selfLink = "";

    private string editLink = "";

    private bool systemGroup;

    public GoogleContactGroup()
    {
    }

    public void SetTitle(string value)
    {
        title = value;
    }

    public string GetTitle()
    {
        string result = title;
        return result;
    }

    public bool IsSystemGroup()
    {
        bool result = systemGroup;
        return result;
    }

    public void SetSystemGroup(bool value)
    {
        systemGroup = value;
    }

    public void AddExtendedProperty(string name, string value, Cwh kind)
    {
        extendedProperties.Add(new CwV(name, value, kind));
    }

    public void RemoveExtendedProperty(string name)
    {
        CCz kept = new CCz();
        for (int index = 0; index < extendedProperties.y(); index++)
        {
            CwV property = (CwV)extendedProperties.x(index);
            // Both sides are lowercased, so every property whose v() text differs from name only
            // in case is removed.
            if (!property.v().ToLower().Equals(name.ToLower()))
                kept.Add(property);
        }

        extendedProperties.Clear();
        extendedProperties.m(kept);
    }

    public string ToXml()
    {
        CJU xml = new CJU();
        // Only the atom and gd namespaces are declared, unlike a contact entry, so no gContact
        // elements can appear here.
        xml.eZ("<atom:entry xmlns:atom='http://www.w3.org/2005/Atom' xmlns:gd='http://schemas.google.com/g/2005'>");
        xml.eZ("<atom:category scheme='http://schemas.google.com/g/2005#kind' term='http://schemas.google.com/contact/2008#group'/>");
        // The title element is written with no Lg.Qe check, unlike the optional contact fields.
        xml.eZ("<atom:title type='text'>" + Lg.tK(title) + "</atom:title>");
        for (int index = 0; index < extendedProperties.y(); index++)
            xml.eZ(((CwV)extendedProperties.x(index)).x());

        xml.eZ("</atom:entry>");
        string result = xml.ToString();
        return result;
    }

    public void SetSelfLink(string value)
    {
        selfLink = value;
    }

    public string GetSelfLink()
    {
        string result = selfLink;
        return result;
    }

    public void SetEditLink(string value)
    {
        editLink = value;
    }

    public string GetEditLink()
    {
        string result = editLink;
        return result;
    }

    public void WriteTo(Vsm row)
    {
        row.Gi("group", GetTitle());
        row.Gi("selflink", GetSelfLink());
        row.Gi("editlink", GetEditLink());
        // string.Concat on a bool uses Boolean.ToString, so the flag is written as "True" or
        // "False".
        row.Gi("systemgroup", string.Concat(IsSystemGroup()));
        for (int index = 0; index < extendedProperties.y(); index++)
            ((CwV)extendedProperties.x(index)).Q(row);
    }
}
