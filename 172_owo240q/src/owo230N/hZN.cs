namespace owo230N {
    internal class hZN {
        public void S() {
            cancelled = true;
        }
        private volatile bool cancelled = false;
    }
}
