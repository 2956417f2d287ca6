namespace owo230N {
    internal class CancelFlag {
        public void S() {
            cancelled = true;
        }
        private volatile bool cancelled = false;
    }
}
