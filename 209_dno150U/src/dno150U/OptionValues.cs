/*
 * Holds fourteen text settings and six flags with fixed defaults, and copies all of them from one
 * instance onto another.
 */
namespace dno150U
{
    internal sealed class OptionValues
    {
        /// <summary>
        /// Copies all twenty fields onto target and overwrites its values; a null target throws
        /// NullReferenceException at the first assignment.
        /// </summary>
        public void CopyTo(OptionValues target)
        {
            target.Text1 = this.Text1;
            target.Text12 = this.Text12;
            target.Text3 = this.Text3;
            target.Text13 = this.Text13;
            target.Text2 = this.Text2;
            target.Text4 = this.Text4;
            target.Text5 = this.Text5;
            target.Text6 = this.Text6;
            target.Text7 = this.Text7;
            target.Text8 = this.Text8;
            target.Text9 = this.Text9;
            target.Text10 = this.Text10;
            target.Text11 = this.Text11;
            target.Text14 = this.Text14;
            target.Flag1 = this.Flag1;
            target.Flag2 = this.Flag2;
            target.Flag3 = this.Flag3;
            target.Flag4 = this.Flag4;
            target.Flag5 = this.Flag5;
            target.Flag6 = this.Flag6;
        }
        /// <summary>
        /// Every text setting starts as an empty string rather than null.
        /// </summary>
        public string Text1 = "";
        public string Text2 = "";
        public string Text3 = "";
        public string Text4 = "";
        public string Text5 = "";
        public string Text6 = "";
        public string Text7 = "";
        public string Text8 = "";
        public string Text9 = "";
        public string Text10 = "";
        public string Text11 = "";
        public string Text12 = "";
        public string Text13 = "";
        public string Text14 = "";
        /// <summary>
        /// Flag1 and Flag6 start true; the other four flags start false.
        /// </summary>
        public bool Flag1 = true;
        public bool Flag2 = false;
        public bool Flag3 = false;
        public bool Flag4 = false;
        public bool Flag5 = false;
        public bool Flag6 = true;
    }
}
