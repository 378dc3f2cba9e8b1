/*
 * Declares an empty class with no members or behaviour.
 */
using CefSharp;

namespace ElveDex
{
    public class UbotWebBrowserBasicFacts
    {

    }
}
