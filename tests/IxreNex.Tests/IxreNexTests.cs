using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using PluginHost;
using StringResources;
using Xunit;
using ZipTextUtilities;

public class IxreNexTests
{
    /// <summary>
    /// Commands are taken from the assembly that holds ProcessInfoFunction.
    /// </summary>
    private readonly Host host = new Host(typeof(ProcessInfo.ProcessInfoFunction).Assembly);

    [Fact]
    public void ProcessInfoReturnsTheHostsIdAndNameAndKeepsTheLastValueForAnUnknownItem()
    {
        Process self = Process.GetCurrentProcess();
        Assert.Equal(self.Id.ToString(), host.Run("ProcessInfo|!Process Info:=!Process Id"));
        Assert.Equal(self.ProcessName, host.Run("ProcessInfo|!Process Info:=!Name"));
        // Without the leading "!" the item is not recognised and the last value is returned, so
        // this check must stay right after the Name check.
        Assert.Equal(self.ProcessName, host.Run("ProcessInfo|!Process Info:=Name"));
        Assert.Equal(Path.GetFileName(self.MainModule.FileName), host.Run("ProcessInfo|!Process Info:=!File Name"));
    }

    [Fact]
    public void ComparisonsParseNumbersAndFallBackToTextForEquality()
    {
        // The operators are hidden strings, looked up by number like every caller does.
        string equal = StringTable.Get(11554), notEqual = StringTable.Get(11562), greater = StringTable.Get(11570),
            less = StringTable.Get(11576), atLeast = StringTable.Get(11582), atMost = StringTable.Get(11590),
            and = StringTable.Get(11598), or = StringTable.Get(11606);
        // Both sides parse as the number 2, so "2.0" equals "2".
        Assert.True(UtilityHelpers.EvaluateComparison(equal, "2.0", "2"));
        Assert.True(UtilityHelpers.EvaluateComparison(notEqual, "2", "3"));
        Assert.True(UtilityHelpers.EvaluateComparison(greater, "10", "9"));
        Assert.False(UtilityHelpers.EvaluateComparison(less, "10", "9"));
        Assert.True(UtilityHelpers.EvaluateComparison(atLeast, "9", "9"));
        Assert.True(UtilityHelpers.EvaluateComparison(atMost, "8", "9"));
        // Both sides read as true even though their case differs.
        Assert.True(UtilityHelpers.EvaluateComparison(and, "True", "true"));
        Assert.False(UtilityHelpers.EvaluateComparison(and, "True", "False"));
        Assert.True(UtilityHelpers.EvaluateComparison(or, "False", "True"));
        // Text that is not a number: equality compares the text, other operators give false.
        Assert.True(UtilityHelpers.EvaluateComparison(equal, "abc", "abc"));
        Assert.True(UtilityHelpers.EvaluateComparison(notEqual, "abc", "abd"));
        Assert.False(UtilityHelpers.EvaluateComparison(greater, "abc", "abd"));
        // An operator that is not in the table gives false.
        Assert.False(UtilityHelpers.EvaluateComparison("unknown", "1", "1"));
    }

    [Fact]
    public void ZipTextIsReadFromTextEntriesAndOneLevelOfNestedArchives()
    {
        string text = StringTable.Get(11614), archive = StringTable.Get(11634);
        var inner = new MemoryStream();
        // The nested archive also holds a .bin entry, which must be skipped.
        WriteZip(inner, ("deep." + text, "inner text"), ("skipped.bin", "no"));
        string path = Path.GetTempFileName();
        using (var file = File.Create(path))
            WriteZip(file, ("a." + text, "outer text"), ("b.bin", "no"), ("nested." + archive, inner.ToArray()));
        string result = UtilityHelpers.ReadTextFromZipFile(path);
        File.Delete(path);
        // The outer text entry comes before the nested archive's text. Empty pieces are removed,
        // so a trailing newline does not count.
        Assert.Equal(new[] { "outer text", "inner text" }, result.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void NamesAreSplitAtCapitalsAndEnumsParsedIgnoringCase()
    {
        Assert.Equal("Hello World", UtilityHelpers.SplitCamelCase("HelloWorld"));
        // A run of capitals stays together up to the capital that starts the next word.
        Assert.Equal("ABC Def", UtilityHelpers.SplitCamelCase("ABCDef"));
        Assert.Equal("ABCDef", UtilityHelpers.SplitCamelCase("ABCDef", false));
        // Input that is only whitespace gives an empty string.
        Assert.Equal("", UtilityHelpers.SplitCamelCase(" "));
        Assert.Equal(new[] { "", "Read", "Write", "Read Write" }, UtilityHelpers.GetEnumNames<FileAccess>());
        Assert.Equal(FileAccess.ReadWrite, UtilityHelpers.ParseEnumValue<FileAccess>("readwrite"));
        // Text matching no member gives default(FileAccess), which is 0.
        Assert.Equal(default(FileAccess), UtilityHelpers.ParseEnumValue<FileAccess>("none of them"));
    }

    [Fact]
    public void FormatAsStringWrapsValuesThatAreNotText()
    {
        // A value that is not text comes back between two table strings.
        Assert.Equal(StringTable.Get(11538) + "42" + StringTable.Get(11546), 42.FormatAsString());
    }

    private static void WriteZip(Stream stream, params (string name, object content)[] entries)
    {
        // IsStreamOwner is false, so disposing the writer finishes the archive but leaves the
        // caller's stream open.
        using (var zip = new ZipOutputStream(stream) { IsStreamOwner = false })
        {
            foreach (var (name, content) in entries)
            {
                zip.PutNextEntry(new ZipEntry(name));
                // A nested archive is passed as raw bytes, while text entries are encoded as
                // UTF-8.
                byte[] bytes = content as byte[] ?? System.Text.Encoding.UTF8.GetBytes((string)content);
                zip.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
