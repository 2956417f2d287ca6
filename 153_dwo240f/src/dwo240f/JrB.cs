/*
 * Returns the text of LA.Tk called with a data center id from args[0] and a worker id from
 * args[1]. Info names this the snowflake formatter. The attribute value is not read, and the class
 * derives from JEI rather than JEP.
 */
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JrB : JEI, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            int dataCenterId = 0;
            int workerId = 0;

            // A null args is treated as zero arguments, so both ids keep their default of 0.
            int numParams = args != null ? args.Length : 0;

            if (numParams > 0)
                dataCenterId = LA.LQ(args[0], dataCenterId);

            if (numParams > 1)
                workerId = LA.LQ(args[1], workerId);

            string result = LA.GG(LA.Tk(dataCenterId, workerId));

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | snowflake([dataCenterId][,workerId])]' desc='Get next Snowflake unique Id.'>" +
                "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                "<input name='dataCenterId' desc='The Data Center Id.' def='0' />" +
                "<input name='workerId' desc='The Worker Id.' def='0' />" +
                "<output desc='The next Snowflake unique Id.'/>" + "</rsb:info>";

            return result;
        }
    }
}
