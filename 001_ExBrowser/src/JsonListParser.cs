using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A list of strings to and from JSON, as the cookie files hold them.
/// </summary>
internal static class JsonListParser
{
    public static string Serialize(List<string> values) => JsonConvert.SerializeObject(values);

    public static object Deserialize(string json) => JsonConvert.DeserializeObject<List<string>>(json);
}
