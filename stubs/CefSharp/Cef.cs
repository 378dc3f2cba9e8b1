namespace CefSharp { }
