/*
 * Exposes a list of attribute rows, a value by position, and an ADO.NET schema table.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace SapConnector
{
    interface IColumnSource
    {
        List<SapConnector.IAttributeRow> GetColumnList();

        Object GetValue(Int32 index);

        DataTable GetScriptSchema();
    }
}
