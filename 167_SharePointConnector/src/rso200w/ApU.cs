namespace rso200w
{
    /// <summary>
    ///  Класс для запросов UPSERT. Позволяет представлять и работать с данными с помощью запроса
    ///  UPSERT.Сохраняет и обрабатывает структуру запроса, задает алгоритмы обработки
    /// </summary>
    public class ApU : AMO
    {
        public ApU(UB node)
            : base(node)
        {
            // Assigned after the base constructor has run, so this value is the one left in place.
            this.j = "UPSERT";
        }

        public ApU(ApM parser, UB node)
            : base(parser, node)
        {
            this.j = "UPSERT";
        }

        public override object cl()
        {
            // Built without a tree node; all state comes from Vy.
            ApU copy = new ApU((UB)null);
            copy.Vy(this);
            object result = copy;
            return result;
        }
    }
}
