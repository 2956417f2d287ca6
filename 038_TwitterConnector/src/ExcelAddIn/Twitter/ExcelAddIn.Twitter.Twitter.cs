/*
 * Stores a resource's name, id, folder and alias, builds its folder path, and tests a string
 * against the alias, the name or that path.
 */
using System;
using System.Web;
using System.Windows.Forms;
using gto170b;
namespace ExcelAddIn.Twitter{
internal sealed class ResourceEntry
{
    // Fields
    public string Name;
    public string Id;
    public string Folder;
    public string Alias;

    // Methods
    public ResourceEntry()
    {
        this.Name = "";
        this.Id = "";
        this.Folder = "";
        this.Alias = "";
    }

    /// <summary>
    /// The alias defaults to the name.
    /// </summary>
    public ResourceEntry(string name)
    {
        this.Name = name;
        this.Id = "";
        this.Folder = "";
        this.Alias = name;
    }

    public ResourceEntry(string id, string name, string folder, string alias)
    {
        this.Name = name;
        this.Id = id;
        this.Folder = folder;
        this.Alias = alias;
    }

    public string GetPath()
    {
        string path = this.Name;
        // A slash is added only for a non-empty Folder without a trailing one: "docs" plus "a.txt"
        // gives "docs/a.txt", and an empty Folder gives "a.txt".
        if (!((this.Folder.Length <= 0) || this.Folder.EndsWith("/")))
        {
            path = "/" + path;
        }
        string fullPath = this.Folder + path;
        return fullPath;
    }

    public bool Matches(string value)
    {
        bool flag = Jix.C(this.Alias, value) || Jix.C(this.Name, value);
        // The path is built only when both the alias and name checks fail.
        if (!flag)
        {
            flag = Jix.C(value, this.GetPath());
        }
        return flag;
    }

}

}
