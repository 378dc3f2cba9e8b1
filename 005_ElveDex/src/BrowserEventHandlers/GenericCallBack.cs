/*
 * Wraps an optional Action as a CefSharp ICompletionCallback: each OnComplete call runs the
 * action, or does nothing if none was given.
 */
using System;

namespace ElveDex.BrowserEventHandlers
{
    class GenericCallBack : CefSharp.ICompletionCallback
    {
        System.Action _action = null;

        public GenericCallBack(Action action = null)
        {
            _action = action;
        }

        public bool IsDisposed
        {
            get
            {
                // Returns true whether or not Dispose was called.
                return true;
            }
        }

        public void Dispose()
        {
        }

        public void OnComplete()
        {
            if (_action != null)
            {
                _action.Invoke();
            }
        }
    }
}
