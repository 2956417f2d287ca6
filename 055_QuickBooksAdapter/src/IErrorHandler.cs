/*
 * Exception handler with a CanHandle test alongside Handle.
 */
using System;

namespace QuickBooksAdapter {
    interface IErrorHandler {
        bool CanHandle(System.Exception error);
        void Handle(System.Exception error);
    }
}
