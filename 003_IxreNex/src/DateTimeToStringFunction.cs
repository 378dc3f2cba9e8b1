/*
 * Turns a piece of time text into text in a caller-chosen format and culture, as a plugin function
 * whose result is read through ReturnValue after Execute runs. The constructor declares three
 * string parameters, and their names are the keys Execute reads from the variables dictionary. Any
 * failure in reading, parsing or formatting leaves empty text as the result.
 */
using System;
using System.Collections.Generic;

class DateTimeToStringFunction : UBotPlugin.IUBotFunction
{
    private readonly List<UBotPlugin.UBotParameterDefinition> _parameterDefinitions;
    /// <summary>
    /// Holds the last result. It starts as empty text so that ReturnValue and ReturnValueType can
    /// be read before Execute is called.
    /// </summary>
    private object _returnValue;
    public DateTimeToStringFunction()
    {
        _returnValue = "";
        _parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("DateFormat", UBotPlugin.UBotType.String));
        // An empty default is the invariant culture; the listed options only fill the picker.
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Culture", UBotPlugin.UBotType.String) { Options = new[] { "en-us", "en-uk", "de-de", "fr-fr", "it-it", "es-es", "ru-ru", "zh-cn" }, DefaultValue = "" });
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Time", UBotPlugin.UBotType.String));
    }
    public string Category
    {
        get { return "Formatting & Conversions" + (GetType().GetInterface("IUBotCommand") != null ? "\\Commands" : ""); }
    }
    public string CommandName => "DateTime2String";
    public string FunctionName => "DateTimeToString";
    public object ReturnValue => _returnValue;
    public bool IsContainer => false;
    public System.Collections.Generic.IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => _parameterDefinitions;
    public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.Standard;
    public UBotPlugin.UBotType ReturnValueType
    {
        get
        {
            // _returnValue only ever holds a string in this class, so this check always ends at
            // String.
            var returnValueTypeName = _returnValue.GetType().Name;
            if (returnValueTypeName.Contains("Bool"))
            {
                return UBotPlugin.UBotType.UBotTable;
            }
            if (returnValueTypeName.Contains("DateTime"))
            {
                return UBotPlugin.UBotType.UBotList;
            }
            return UBotPlugin.UBotType.String;
        }
    }
    public void Execute(UBotPlugin.IUBotStudio ubotStudio, Dictionary<string, string> variables)
    {
        // When the guard reports true, Execute returns without changing _returnValue, so the
        // previous call's result stays in place.
        if (Guards.UpdateManager.WarnIfNotActivated())
            return;
        try
        {
            // The time text is parsed with the current culture's rules, and the Culture value only
            // controls how the result is written. An empty DateFormat falls back to the general
            // "G" pattern.
            var date = variables["DateFormat"];
            var culture = variables["Culture"];
            var time = variables["Time"];
            // Every key is read before the time is parsed, so a missing key throws and ends up as
            // empty text.
            _returnValue = DateTime.Parse(time).ToString(date, new System.Globalization.CultureInfo(culture));
        }
        catch (Exception)
        {
            _returnValue = "";
        }
    }
}
