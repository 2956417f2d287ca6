/*
 * Plain holder for three strings, set through the three-argument constructor or directly, since
 * all three fields are public.
 */
namespace DataProvider {
    internal class StringTriple2 {
        public StringTriple2()
{
        }

        public StringTriple2(string first, string second, string third)
{
            FirstPart = first;
            this.SecondPart = second;
            ThirdPart = third;
        }

        public string FirstPart;

        public string SecondPart;

        public string ThirdPart;


    }

}
