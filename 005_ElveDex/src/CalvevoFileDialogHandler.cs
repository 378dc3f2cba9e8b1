using System;
using System.Collections.Generic;
using CefSharp;

namespace ElveDex
{
    class CalvevoFileDialogHandler : IDialogHandler
    {
        CalveVoWebBrowser _browser;

        public CalvevoFileDialogHandler(CalveVoWebBrowser browser)
        {
            _browser = browser;
            
        }

        /// <summary>
        /// A preset FileResponse answers exactly one dialog and is then cleared. Otherwise the
        /// page's element info decides. Returning true in both cases means the engine shows no
        /// dialog of its own.
        /// </summary>
        public bool OnFileDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFileDialogMode mode, CefFileDialogFlags flags, string title, string defaultFilePath, List<string> acceptFilters, int selectedAcceptFilter, IFileDialogCallback callback)
        {
            if (!string.IsNullOrWhiteSpace(_browser.FileResponse))
            {
                string fileChosen = _browser.FileResponse;
                _browser.FileResponse = "";
                Program.AddBrowserCommand("file_chooser_requested", _browser, fileChosen, "");
                callback.Continue(selectedAcceptFilter, new List<string>() { fileChosen });
                return true;
            }

            // This continuation runs after OnFileDialog has returned. The callback is either
            // handed to the host through JsCallBack or continued with no files.
            _browser.EvaluateScriptAsync("uscript.getCurrentElementInfo()").ContinueWith(s =>
            {
                if (s.Result.Success)
                {
                    object result = s.Result.Result;
                    string variable = "";
                    string dialogtype = "";
                    string type = "";
                    
                    if (result is System.Dynamic.ExpandoObject)
                    {
                        IDictionary<string, Object> d = (IDictionary<string, object>)result;

                        if (d.ContainsKey("variable"))
                        {
                            variable = d["variable"].ToString();
                        }
                        if (d.ContainsKey("dialogtype"))
                        {
                            dialogtype = d["dialogtype"].ToString();
                        }
                        _browser.JsCallBack = callback;
                        // dialogtype falls back to the type entry, and to "open" when type exists
                        // but is blank.
                        if (string.IsNullOrWhiteSpace(dialogtype))
                        {
                            if (d.ContainsKey("type"))
                            {
                                dialogtype = d["type"].ToString();
                            }
                        }

                        if (string.IsNullOrWhiteSpace(dialogtype) && d.ContainsKey("type"))
                        {
                            dialogtype = "open";
                        }

                        // Multiple selection is sent to the host as "1" or "0".
                        string multiple = (mode == CefFileDialogMode.OpenMultiple) ? "1" : "0";

                        Program.WriteInCommand(_browser, new List<string>() {
                        dialogtype,
                        variable,
                        selectedAcceptFilter.ToString(),
                        multiple,
                        });
                        return;
                    }
                }
                callback.Continue(selectedAcceptFilter, new List<string>());
            });
            
            return true;

        }
    }
}
