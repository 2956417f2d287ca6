namespace DataProvider {

    // internal
    internal class ProviderStub {

        //- ooooooooM Nested Classes oooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Fields oooooooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Properties oooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Constructors ooooooooooooooooooooooooooooooooooooooooooooooooo

        public ProviderStub() { }

        //- ooooooooM Object overrides oooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Delegates ooooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Events oooooooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Event Handlers ooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Methods oooooooooooooooooooooooooooooooooooooooooooooooooooooo
    }
}
