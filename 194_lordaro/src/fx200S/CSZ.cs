/*
 * Configures a Cvb reader over X that records /json/[@odata.nextLink] as nextLink. Its push prefix
 * and repeat-element setting come from the pushprefix and pushRepeatElementName inputs.
 */
namespace fx200S {
    internal class CSZ: Cvl {
        public override CvC Od() {
            Cvb reader = new Cvb(this.X);
            Cb settings = reader.s;
            reader.A.o("/json/[@odata.nextLink]", "nextLink");
            reader.Om();
            settings.rw(true);
            djC inputs = this.X.wV();
            bool repeatName = lQ.e(inputs.KJ("pushRepeatElementName"), false);
            settings.q(inputs.KJ("pushprefix"));
            settings.ru(repeatName);
            settings.rr(false);
            return reader;
        }
    }
}
