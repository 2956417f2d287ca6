/*
 * Keeps nine VGw fields and one integer, returns each field's string through its own getter, and
 * offers Reset and a shallow Clone.
 */
using System;
namespace rcp240Y
{
    internal sealed class TextFieldSet : System.ICloneable
    {
        /// <summary>
        /// Calls n on all nine fields and sets number to zero; it keeps the existing VGw instances
        /// rather than creating new ones.
        /// </summary>
        public void Reset()
        {
            text1.n();
            text2.n();
            text3.n();
            text4.n();
            number = 0;
            text5.n();
            text6.n();
            text7.n();
            text8.n();
            text9.n();
        }
        public string GetText1()
        {
            string a = text1.C();
            return a;
        }
        public string GetText2()
        {
            string a = text2.C();
            return a;
        }
        public string GetText3()
        {
            string a = text3.C();
            return a;
        }
        public string GetText4()
        {
            string a = text4.C();
            return a;
        }
        /// <summary>
        /// No member of this class assigns number any value other than zero.
        /// </summary>
        public int GetNumber()
        {
            int a = number;
            return a;
        }
        public string GetText5()
        {
            string a = text5.C();
            return a;
        }
        public string GetText6()
        {
            string a = text6.C();
            return a;
        }
        public string GetText7()
        {
            string a = text7.C();
            return a;
        }
        public string GetText8()
        {
            string a = text8.C();
            return a;
        }
        public string GetText9()
        {
            string a = text9.C();
            return a;
        }
        public object Clone()
        {
            // MemberwiseClone copies number by value but copies only the references to the VGw
            // fields, so the clone and the original share the same nine objects.
            object a = this.MemberwiseClone();
            return a;
        }
        private int number;
        /// <summary>
        /// Each field is created here, so the getters and Reset can use it without a null check.
        /// </summary>
        private VGw text1 = new VGw();
        private VGw text2 = new VGw();
        private VGw text3 = new VGw();
        private VGw text4 = new VGw();
        private VGw text5 = new VGw();
        private VGw text6 = new VGw();
        private VGw text7 = new VGw();
        private VGw text8 = new VGw();
        private VGw text9 = new VGw();
    }
}
