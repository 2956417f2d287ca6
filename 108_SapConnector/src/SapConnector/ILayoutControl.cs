/*
 * Declares setters and getters for a prefix, width, height, depth, visibility and a column spec.
 * It also has two state queries, locked and read-only, that have no matching setters.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace SapConnector
{
    interface ILayoutControl
    {
        void SetPrefix(String prefix);
        String ReadPrefix();
        void SetWidth(Int32 width);
        Int32 GetWidth();
        void SetHeight(Int32 height);
        Int32 GetHeight();
        void SetDepth(Int32 depth);
        Int32 GetDepth();
        void SetVisible(bool visible);
        bool IsVisible();
        bool IsLocked();
        bool IsReadOnly();
        void SetColumn(ColumnSpec column);

        ColumnSpec GetColumn();
    }
}
