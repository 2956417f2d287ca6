/*
 * Keeps extra properties in a flat RQE<string> in which each key is followed by its value, so
 * pairs sit at even and odd slots. Merge fills or updates such a list from a Roo, Lookup finds a
 * value by key with a second try under an "OTHER:" prefix, and Keys returns the keys alone.
 */
namespace draleRex {

    internal sealed class ExtraProperties
    {
        private static string[] EmptyKeys = new string[0];

        public static RQE<string> Merge(RQE<string> target, Roo source)
        {
            // This is worked out before any list is created: only a list that already had entries
            // is searched for keys to overwrite, and a new list simply gets each pair appended.
            bool replaceExisting = target != null && target.Y() > 0;

            if (source == null || source.t() <= 0) {
                return target;
            }

            if (target == null) {
                target = new RQE<string>(source.t() * 2);
            }

            Roa keys = source.H();

            while (keys.Mx()) {
                string key = (string)keys.MD();
                string value = (string)source.F(key);

                if (replaceExisting) {
                    int index = ExtraProperties.IndexOfKey(target, key, false);

                    if (index > -1) {
                        // The value slot follows its key, so a key matched at index 4 has its
                        // value overwritten at index 5.
                        target.J(index + 1, value);
                        continue;
                    }
                }

                target.Add(key);
                target.Add(value);
            }

            return target;
        }

        private static int IndexOfKey(RQE<string> list, string key, bool tryOtherPrefix)
        {
            if (list == null || key == null) {
                return -1;
            }

            int count = list.Y();

            for (int i = 0; i < count; i += 2) {
                if (key.Equals(list.sB(i), System.StringComparison.OrdinalIgnoreCase)) {
                    return i;
                }
            }

            // The retry passes false, so it runs at most once; Lookup(list, "Title") with only
            // "OTHER:title" stored misses first, then finds it as "OTHER:Title".
            if (tryOtherPrefix && !ExtraProperties.HasPrefix(key, "OTHER:")) {
                return ExtraProperties.IndexOfKey(list, "OTHER:" + key, false);
            }

            return -1;
        }

        public static string Lookup(RQE<string> list, string key)
        {
            int index = ExtraProperties.IndexOfKey(list, key, true);

            if (index > -1) {
                return list.sB(index + 1);
            }

            return null;
        }

        public static string[] Keys(RQE<string> list)
        {
            if (list == null) {
                return ExtraProperties.EmptyKeys;
            }

            string[] keys = new string[list.Y() / 2];

            for (int i = 0; i < list.Y(); i += 2) {
                keys[i / 2] = list.sB(i);
            }

            return keys;
        }

        private static bool HasPrefix(string text, string prefix)
        {
            if (text == null || prefix == null) {
                return false;
            }

            // The text must be longer than the prefix and contain a colon, so "OTHER:" by itself
            // does not count as prefixed.
            if (text.Length <= prefix.Length) {
                return false;
            }

            if (text.IndexOf(":") == -1) {
                return false;
            }

            return text.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase);
        }

    }

}
