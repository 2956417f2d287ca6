/*
 * Sealed QT subclass adding no members beyond its constructor.
 */
using System;
using System.Security;
using System;
using System.Data.Common;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Versioning;


sealed class IdentifiedItem2 : QT
{

    /// <summary>
    /// Passes id and name unchanged to QT's constructor.
    /// </summary>
    public IdentifiedItem2(int id, String name) : base(id, name)
    {
    }
}
