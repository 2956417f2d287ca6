namespace fi240Q {
}
