using System;
using System.Collections.Generic;
using System.Threading;
using CefSharp;

namespace ElveDex
{
    /// <summary>
    /// Collects the names and values of the cookies the engine visits. The engine releases the visitor
    /// when it has visited them all (or found none), which ends WaitForAllCookies.
    /// </summary>
    class CookieCollector : ICookieVisitor
    {
        private readonly List<Tuple<string, string>> namesValues = new List<Tuple<string, string>>();
        private readonly ManualResetEvent visited = new ManualResetEvent(false);

        public IEnumerable<Tuple<string, string>> NamesValues
        {
            get { return namesValues; }
        }

        public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            namesValues.Add(Tuple.Create(cookie.Name, cookie.Value));
            if (count == total - 1)
                visited.Set();
            return true;
        }

        public void WaitForAllCookies()
        {
            visited.WaitOne();
        }

        public void Dispose()
        {
            visited.Set();
        }
    }
}
