/*
 * Keeps three parallel StringLists under one shared cursor: the column index picks the same
 * position in ids, titles and created, and getters and setters work at that position.
 * ListsWebServiceClient fills a row with AppendRow, then SetId with a field name and SetTitle with
 * its value, and reads the row back by moving the cursor with SetColumnIndex.
 */
using System;
using System.Security.Authentication;

namespace SharePointProvider
{
    internal sealed class ListRow
        : ICloneable
    {
        public ListRow()
        {
            index = 0;
        }    
        
        public int GetColumnCount()
        {
            int l = this.ids.m();

            return l;
        }

        public string GetCurrentId()
        {
            string l = this.ids.iX( this.index );

            return l;
        }

        public string GetCurrentTitle()
        {
            string l = this.titles.iX( this.index );

            return l;
        }

        public string GetCurrentCreated()
        {
            string l = this.created.iX( this.index );

            return l;
        }

        public void InsertColumn(int count)
        {
            this.ids.iW( count );
            this.titles.iW( count );
            this.created.iW( count );
        }

        public void SetColumnIndex(int value)
        {
            this.index = value;
        }

        public void SetId(string value)
        {
            this.ids.w( this.index, value );
        }

        public void SetTitle(string value)
        {
            this.titles.w( this.index, value );
        }

        /// <summary>
        /// The cursor comes from the count read after InsertColumn, so it lands on the last column
        /// then present: if the count grows from 2 to 3, index becomes 2.
        /// </summary>
        public void AppendRow()
        {
            this.InsertColumn( this.GetColumnCount() + 1 );
            this.index = this.GetColumnCount() - 1;
        }

        /// <summary>
        /// MemberwiseClone copies index but shares the three StringList instances, so writes
        /// through the clone also reach the original.
        /// </summary>
        public Object Clone()
        {
            Object l = this.MemberwiseClone();

            return l;
        }

        private int index = 0;
        private StringList ids = new StringList();
        private StringList titles = new StringList();
        private StringList created = new StringList();
    }
};
