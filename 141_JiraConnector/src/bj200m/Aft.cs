using System;

namespace bj200m
{
    class Aft
    {
        public void x(string column)
        {
            if (!P(column))
                requiredColumns.Add(column);
        }

        public void I(string column)
        {
            for (int index = 0; index < requiredColumns.fN(); index++)
            {
                if (tX.Dm(column, requiredColumns.BQ(index)))
                {
                    requiredColumns.RemoveAt(index);
                }
            }

            j(column);
        }

        public void j(string column)
        {
            column = tX.os(column);
            if (czg.ContainsKey(column))
            {
                geB<string> dependents = czg.l(column);
                czg.x(column);

                foreach (string dependent in dependents)
                {
                    I(dependent);
                }
            }
        }

        public bool P(string column)
        {
            foreach (String a in this.requiredColumns)
            {
                if (tX.Dm(column, a))
                {
                    return true;
                }
            }
            return false;
        }

        internal void o()
        {
            if (requiredColumns.fN() > 0)
            {
                ULc message = new ULc("At least ");
                for (int index = 0; index < requiredColumns.fN(); index++)
                {
                    if (index > 0)
                    {
                        message.dJ(",");
                    }
                    message.dJ(requiredColumns.BQ(index));
                }
                message.dJ(" must be specified in this SQL Query");
                // The names are joined by commas without spaces. Example: "At least Key,Name must
                // be specified in this SQL Query".
                throw new mf("", message.ToString());
            }
        }

        private geB<string> requiredColumns = new geB<string>();
        internal UgZ<string, geB<string>> czg = new UgZ<string, geB<string>>();
    }
}
