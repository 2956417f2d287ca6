namespace DataProvider {
    class JsonEscaper
    {
        public static string EscapeJson(string value)
        {
            SqlBuilder builder = new SqlBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char ch = value[i];
                if (ch < ' ' || ch > '~' || ch == '"' || ch == '\\')
                {
                    builder.NM("\\u");
                    builder.NM(string.Format("{0:x4}", (int)ch));
                }
                else
                {
                    builder.NM(ch);
                }
            }
            return builder.ToString();
        }
    }
}
