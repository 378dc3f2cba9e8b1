/*
 * Groups small WPF and console helpers: a timed wait that keeps the dispatcher processing
 * messages, console and message-box output of objects with an optional label, a text-driven
 * comparison of two string operands, text extraction from zip archives (one level of nested
 * archives included), a typed visual-tree search, and enum-name formatting and parsing. The public
 * methods do their work through the one-line internal wrappers at the end of the class, most of
 * which cast their object arguments to the needed type, so an argument of the wrong type fails
 * with an InvalidCastException inside the wrapper. Fixed texts such as operators, labels and
 * file-name suffixes are fetched from StringResources.StringTable by number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace ZipTextUtilities
{
    internal static class UtilityHelpers
    {
        /// <summary>
        /// Waits about a milliseconds while keeping the calling thread's dispatcher responsive:
        /// each pass pumps pending messages, then checks the stopwatch. The cap of a million passes
        /// per requested millisecond is a backstop; the elapsed-time check normally ends the loop.
        /// For a = 500 the loop exits on the first pass after 500 ms have elapsed. For a of zero or
        /// less the cap is not positive, so the body never runs and the method returns at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RunTimedLoop(int a)
        {
            Stopwatch stopwatch = (Stopwatch)UtilityHelpers.StartStopwatch();
            // Widening to long keeps the cap from overflowing: with a = 3000 the product is
            // 3,000,000,000, beyond the int range.
            for (long i = 0; i < (long)a * 1000000; i++)
            {
                UtilityHelpers.PumpMessages();
                if (UtilityHelpers.GetElapsedMilliseconds(stopwatch) >= a)
                {
                    break;
                }
            }
            UtilityHelpers.StopStopwatch(stopwatch);
        }

        /// <summary>
        /// Runs a nested dispatcher loop until the work queued at priorities above Background has
        /// been processed. A Background-priority callback that clears the frame's Continue flag is
        /// queued first; PushFrame then processes messages, and because that callback runs only
        /// after higher-priority items, the nested loop ends once they are done.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void PumpDispatcherFrame()
        {
            DispatcherFrame frame = new DispatcherFrame();
            UtilityHelpers.BeginInvokeOnDispatcher(UtilityHelpers.GetCurrentDispatcher(), DispatcherPriority.Background, new DispatcherOperationCallback(delegate (object f)
            {
                UtilityHelpers.SetFrameContinue(f, false);
                return null;
            }), frame);
            // Blocks here until the queued callback sets Continue to false.
            UtilityHelpers.PushDispatcherFrame(frame);
        }

        /// <summary>
        /// Named form of the callback queued in PumpDispatcherFrame: clears Continue on the
        /// DispatcherFrame passed as state so the pushed frame exits, and returns null because
        /// DispatcherOperationCallback must return an object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object StopFrameCallback(object a)
        {
            UtilityHelpers.SetFrameContinue((DispatcherFrame)a, false);
            return null;
        }

        /// <summary>
        /// Writes a blank line and a looked-up message to the console, sounds the console beep,
        /// then blocks until a key is pressed; the key read is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeepAndWaitForKey()
        {
            UtilityHelpers.WriteEmptyLine();
            UtilityHelpers.WriteLine(UtilityHelpers.LookUpString(11488));
            UtilityHelpers.Beep();
            UtilityHelpers.ReadKey();
        }

        /// <summary>
        /// Console.WriteLine(object) prints an empty line for a null value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteObject(this object a)
        {
            UtilityHelpers.WriteObjectLine(a);
        }

        /// <summary>
        /// With a non-empty label b the line is the label, a looked-up separator and the value's
        /// text; with the default empty label only the value's text is written. string.Concat turns
        /// a null value into an empty string, so a null prints as an empty part instead of failing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteLabeled(this object a, string b = "")
        {
            UtilityHelpers.WriteLine(UtilityHelpers.IsNotEqualString(b, "") ? UtilityHelpers.ConcatThree(b, UtilityHelpers.LookUpString(11530), a) : UtilityHelpers.ConcatObject(a));
        }

        /// <summary>
        /// Shows the value's text in a MessageBox, which blocks until dismissed; a null value shows
        /// an empty message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowObjectMessage(this object a)
        {
            UtilityHelpers.ShowMessage(UtilityHelpers.ConcatObject(a));
        }

        /// <summary>
        /// Message-box counterpart of WriteLabeled, building the same label, separator and value
        /// text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowLabeledMessage(this object a, string b = "")
        {
            UtilityHelpers.ShowMessage(UtilityHelpers.IsNotEqualString(b, "") ? UtilityHelpers.ConcatThree(b, UtilityHelpers.LookUpString(11530), a) : UtilityHelpers.ConcatObject(a));
        }

        /// <summary>
        /// Returns the value's text placed between two looked-up strings; a null value yields just
        /// the two strings joined.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatAsString(this object a)
        {
            return (string)UtilityHelpers.ConcatThree(UtilityHelpers.LookUpString(11538), a, UtilityHelpers.LookUpString(11546));
        }

        /// <summary>
        /// Evaluates b and c under the operator text a, matched against eight looked-up operator
        /// strings: two equality tests and four orderings on the operands converted to double, and
        /// two boolean combinations on the operands converted to bool. Operands must be strings or
        /// null, and null converts to 0 or false. An operator matching none of the eight gives
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EvaluateComparison(object a, object b, object c)
        {
            bool result = false;
            try
            {
                if (UtilityHelpers.StringEquals(a, UtilityHelpers.LookUpString(11554)))
                {
                    // object.Equals on the two boxed doubles compares their values, so "1.0" and
                    // "1" count as equal.
                    result = UtilityHelpers.ObjectEquals(UtilityHelpers.ToDoubleValue(b), UtilityHelpers.ToDoubleValue(c));
                }
                else if (UtilityHelpers.StringEquals(a, UtilityHelpers.LookUpString(11562)))
                {
                    result = !UtilityHelpers.ObjectEquals(UtilityHelpers.ToDoubleValue(b), UtilityHelpers.ToDoubleValue(c));
                }
                else if (UtilityHelpers.StringEquals(a, UtilityHelpers.LookUpString(11570)))
                {
                    result = (UtilityHelpers.ToDoubleValue(b) > UtilityHelpers.ToDoubleValue(c));
                }
                else if (UtilityHelpers.StringEquals(a, UtilityHelpers.LookUpString(11576)))
                {
                    result = (UtilityHelpers.ToDoubleValue(b) < UtilityHelpers.ToDoubleValue(c));
                }
                else if (UtilityHelpers.StringEquals(a, UtilityHelpers.LookUpString(11582)))
                {
                    result = (UtilityHelpers.ToDoubleValue(b) >= UtilityHelpers.ToDoubleValue(c));
                }
                else if (UtilityHelpers.StringEquals(a, UtilityHelpers.LookUpString(11590)))
                {
                    result = (UtilityHelpers.ToDoubleValue(b) <= UtilityHelpers.ToDoubleValue(c));
                }
                else if (UtilityHelpers.StringEquals(a, UtilityHelpers.LookUpString(11598)))
                {
                    result = (UtilityHelpers.ToBooleanValue(b) && UtilityHelpers.ToBooleanValue(c));
                }
                else if (UtilityHelpers.StringEquals(a, UtilityHelpers.LookUpString(11606)))
                {
                    result = (UtilityHelpers.ToBooleanValue(b) || UtilityHelpers.ToBooleanValue(c));
                }
            }
            catch (Exception)
            {
                if (!UtilityHelpers.StringEquals(a, UtilityHelpers.LookUpString(11554)))
                {
                    if (UtilityHelpers.StringEquals(a, UtilityHelpers.LookUpString(11562)))
                    {
                        result = !UtilityHelpers.ObjectEquals(b, c);
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = UtilityHelpers.ObjectEquals(b, c);
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the file at path a as a zip archive, using password b when it is non-empty, and
        /// returns the UTF-8 text of each file entry whose name ends with one looked-up suffix,
        /// each followed by a line break, in entry order. Entries ending with a second looked-up
        /// suffix are read as nested archives through ReadTextFromZipStream without a password;
        /// that method opens no further archives, so only one level of nesting is read. Errors such
        /// as a missing file propagate after the finally blocks have cleaned up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadTextFromZipFile(object a, string b = "")
        {
            StringBuilder stringBuilder = new StringBuilder();
            ICSharpCode.SharpZipLib.Zip.ZipFile zipFile = null;
            try
            {
                using (FileStream baseStream = (FileStream)UtilityHelpers.OpenFileStream(a))
                {
                    zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(baseStream);
                    if (!UtilityHelpers.IsNullOrEmptyString(b))
                    {
                        UtilityHelpers.SetZipPassword(zipFile, b);
                    }
                    // The enumerator is walked by hand, with a finally that disposes it when it is
                    // IDisposable, the same cleanup a foreach performs.
                    System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)UtilityHelpers.GetZipEnumerator(zipFile);
                    try
                    {
                        while (UtilityHelpers.MoveNextItem(enumerator))
                        {
                            ICSharpCode.SharpZipLib.Zip.ZipEntry zipEntry = (ICSharpCode.SharpZipLib.Zip.ZipEntry)UtilityHelpers.GetCurrentItem(enumerator);
                            // Directory entries are skipped.
                            if (UtilityHelpers.IsZipFileEntry(zipEntry))
                            {
                                if (UtilityHelpers.EndsWithString(UtilityHelpers.GetEntryName(zipEntry), UtilityHelpers.LookUpString(11614)))
                                {
                                    using (System.IO.Stream stream = (System.IO.Stream)UtilityHelpers.GetZipInputStream(zipFile, zipEntry))
                                    {
                                        using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, (System.Text.Encoding)UtilityHelpers.GetUtf8Encoding()))
                                        {
                                            UtilityHelpers.AppendLineToBuilder(stringBuilder, UtilityHelpers.ReadToEnd(streamReader));
                                        }
                                    }
                                }
                                if (UtilityHelpers.EndsWithString(UtilityHelpers.GetEntryName(zipEntry), UtilityHelpers.LookUpString(11634)))
                                {
                                    // The nested archive is copied into memory because ZipFile
                                    // reads the directory at the end of the archive and needs a
                                    // seekable stream; rewinding to 0 lets it parse the copy from
                                    // the start.
                                    using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                                    {
                                        UtilityHelpers.CopyStreamTo(UtilityHelpers.GetZipInputStream(zipFile, zipEntry), memoryStream);
                                        UtilityHelpers.SetStreamPosition(memoryStream, 0L);
                                        // ReadTextFromZipStream closes the memory stream itself;
                                        // the using block disposing it again is harmless for a
                                        // MemoryStream.
                                        UtilityHelpers.AppendLineToBuilder(stringBuilder, UtilityHelpers.ReadTextFromZipStream(memoryStream, ""));
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            UtilityHelpers.DisposeObject(disposable);
                        }
                    }
                }
            }
            finally
            {
                if (zipFile != null)
                {
                    // Setting IsStreamOwner before Close makes the ZipFile close its underlying
                    // stream as well.
                    UtilityHelpers.SetZipStreamOwner(zipFile, true);
                    UtilityHelpers.CloseZipFile(zipFile);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Stream counterpart of ReadTextFromZipFile for an archive already held in a readable,
        /// seekable stream a: appends the UTF-8 text of each file entry whose name ends with the
        /// first looked-up suffix, each followed by a line break. Nested archives are not opened
        /// here. The finally block closes the given stream, so a caller cannot reuse it after this
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadTextFromZipStream(object a, string b = "")
        {
            StringBuilder stringBuilder = new StringBuilder();
            ICSharpCode.SharpZipLib.Zip.ZipFile zipFile = null;
            try
            {
                zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile((System.IO.Stream)a);
                if (!UtilityHelpers.IsNullOrEmptyString(b))
                {
                    UtilityHelpers.SetZipPassword(zipFile, b);
                }
                System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)UtilityHelpers.GetZipEnumerator(zipFile);
                try
                {
                    while (UtilityHelpers.MoveNextItem(enumerator))
                    {
                        ICSharpCode.SharpZipLib.Zip.ZipEntry zipEntry = (ICSharpCode.SharpZipLib.Zip.ZipEntry)UtilityHelpers.GetCurrentItem(enumerator);
                        if (UtilityHelpers.IsZipFileEntry(zipEntry) && UtilityHelpers.EndsWithString(UtilityHelpers.GetEntryName(zipEntry), UtilityHelpers.LookUpString(11614)))
                        {
                            using (System.IO.Stream stream = (System.IO.Stream)UtilityHelpers.GetZipInputStream(zipFile, zipEntry))
                            {
                                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, (System.Text.Encoding)UtilityHelpers.GetUtf8Encoding()))
                                {
                                    UtilityHelpers.AppendLineToBuilder(stringBuilder, UtilityHelpers.ReadToEnd(streamReader));
                                }
                            }
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        UtilityHelpers.DisposeObject(disposable);
                    }
                }
            }
            finally
            {
                if (zipFile != null)
                {
                    UtilityHelpers.SetZipStreamOwner(zipFile, true);
                    UtilityHelpers.CloseZipFile(zipFile);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Lazily yields every visual descendant of a that is a T, depth first: each child is
        /// yielded before its own descendants, and siblings are visited in index order. For a Grid
        /// holding a Button whose content is a TextBlock, asking for FrameworkElement yields the
        /// Button before the TextBlock. A null root yields nothing; the tree is read only as the
        /// sequence is enumerated, and each level adds one nested iterator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> GetVisualDescendants<T>(object a) where T : DependencyObject
        {
            DependencyObject root = (DependencyObject)a;
            if (root != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(root, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }
                    foreach (T descendant in UtilityHelpers.GetVisualDescendants<T>(child))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Builds display names for enum T: the list starts with an empty string, followed by each
        /// member name split into words by SplitCamelCase. For members FirstValue and HTTPServer
        /// the result is "", "First Value", "HTTP Server". When ReturnPrefix gives a non-empty
        /// prefix, it is removed from each name before splitting. If T is not an enum,
        /// Enum.GetNames throws and null is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string[] GetEnumNames<T>()
        {
            string prefixOrReplace = UtilityHelpers.ReturnPrefix<T>("");
            string[] result;
            try
            {
                List<string> list = new List<string>();
                list.Add("");
                // AddRange enumerates the lazy Select inside the try, so exceptions from the
                // lambdas are caught too.
                list.AddRange((prefixOrReplace == "") ? System.Linq.Enumerable.Select<string, string>(Enum.GetNames(typeof(T)), name => UtilityHelpers.SplitCamelCase(name, true)) : System.Linq.Enumerable.Select<string, string>(Enum.GetNames(typeof(T)), name => UtilityHelpers.SplitCamelCase(name.Replace(prefixOrReplace, ""), true)));
                result = list.ToArray();
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Inserts a space before an uppercase letter that follows a character that is neither a
        /// space nor uppercase, and, when b is true, before an uppercase letter that follows an
        /// uppercase one and precedes a non-uppercase one, which keeps acronyms together. Traces:
        /// "firstValue" gives "first Value"; "HTTPServer" gives "HTTP Server" with b true (the
        /// space goes before S, between P and e) and stays unchanged with b false. Null, empty or
        /// all-whitespace input returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SplitCamelCase(object a, bool b = true)
        {
            if (UtilityHelpers.IsNullOrWhiteSpaceString(a))
            {
                return string.Empty;
            }
            // Twice the length is an upper bound on the result, since at most one space is added
            // per character.
            StringBuilder stringBuilder = new StringBuilder(UtilityHelpers.GetStringLength(a) * 2);
            // The first character is copied as is, so no space is ever added at the start.
            UtilityHelpers.AppendCharToBuilder(stringBuilder, UtilityHelpers.GetCharAt(a, 0));
            for (int i = 1; i < UtilityHelpers.GetStringLength(a); i++)
            {
                if (UtilityHelpers.IsUpperChar(UtilityHelpers.GetCharAt(a, i)))
                {
                    if ((UtilityHelpers.GetCharAt(a, i - 1) != ' ' && !UtilityHelpers.IsUpperChar(UtilityHelpers.GetCharAt(a, i - 1))) || (b && UtilityHelpers.IsUpperChar(UtilityHelpers.GetCharAt(a, i - 1)) && i < UtilityHelpers.GetStringLength(a) - 1 && !UtilityHelpers.IsUpperChar(UtilityHelpers.GetCharAt(a, i + 1))))
                    {
                        UtilityHelpers.AppendCharToBuilder(stringBuilder, ' ');
                    }
                }
                UtilityHelpers.AppendCharToBuilder(stringBuilder, UtilityHelpers.GetCharAt(a, i));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Parses text a into a member of T, ignoring case, after removing every occurrence of a
        /// looked-up string from it; a non-empty prefix from ReturnPrefix is put in front before
        /// parsing. Any failure, such as null or empty text or a name not in T, returns default(T),
        /// the zero value for an enum.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T ParseEnumValue<T>(object a)
        {
            string a2 = UtilityHelpers.ReturnPrefix<T>("");
            T result;
            try
            {
                result = ((a2 == "") ? ((T)Enum.Parse(typeof(T), ((string)a).Replace(StringResources.StringTable.Get(5136), ""), true)) : ((T)Enum.Parse(typeof(T), string.Concat(a2, ((string)a).Replace(StringResources.StringTable.Get(5136), "")), true)));
            }
            catch (Exception)
            {
                result = default(T);
            }
            return result;
        }

        /// <summary>
        /// Returns its argument unchanged; GetEnumNames and ParseEnumValue pass an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReturnPrefix<T>(string a = "")
        {
            return a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object StartStopwatch()
        {
            return Stopwatch.StartNew();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PumpMessages()
        {
            UtilityHelpers.PumpDispatcherFrame();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetElapsedMilliseconds(object a)
        {
            return ((Stopwatch)a).ElapsedMilliseconds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StopStopwatch(object a)
        {
            ((Stopwatch)a).Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentDispatcher()
        {
            return Dispatcher.CurrentDispatcher;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginInvokeOnDispatcher(object a, DispatcherPriority b, object c, object e)
        {
            return ((Dispatcher)a).BeginInvoke(b, (Delegate)c, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PushDispatcherFrame(object a)
        {
            Dispatcher.PushFrame((DispatcherFrame)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFrameContinue(object a, bool b)
        {
            ((DispatcherFrame)a).Continue = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteEmptyLine()
        {
            Console.WriteLine();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookUpString(int a)
        {
            return StringResources.StringTable.Get(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteLine(object a)
        {
            Console.WriteLine((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Beep()
        {
            Console.Beep();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ConsoleKeyInfo ReadKey()
        {
            return Console.ReadKey();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteObjectLine(object a)
        {
            Console.WriteLine(a);
        }

        /// <summary>
        /// Compares string contents, not references.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNotEqualString(object a, object b)
        {
            return (string)a != (string)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatObject(object a)
        {
            return string.Concat(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThree(object a, object b, object c)
        {
            return string.Concat(a, b, c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowMessage(object a)
        {
            return MessageBox.Show((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(object a, object b, object c)
        {
            return string.Concat((string)a, (string)b, (string)c);
        }

        /// <summary>
        /// Ordinal comparison of contents; two nulls are equal, and a non-string argument throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object a, object b)
        {
            return (string)a == (string)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double ToDoubleValue(object a)
        {
            return Convert.ToDouble((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ObjectEquals(object a, object b)
        {
            return object.Equals(a, b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ToBooleanValue(object a)
        {
            // Convert.ToBoolean(string) accepts "True" or "False" in any case and returns false
            // for null; any other text throws FormatException.
            return Convert.ToBoolean((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenFileStream(object a)
        {
            // Opens the file read-only; a missing file throws FileNotFoundException.
            return File.OpenRead((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyString(object a)
        {
            return string.IsNullOrEmpty((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetZipPassword(object a, object b)
        {
            ((ICSharpCode.SharpZipLib.Zip.ZipFile)a).Password = (string)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetZipEnumerator(object a)
        {
            return ((ICSharpCode.SharpZipLib.Zip.ZipFile)a).GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentItem(object a)
        {
            return ((System.Collections.IEnumerator)a).Current;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsZipFileEntry(object a)
        {
            return ((ICSharpCode.SharpZipLib.Zip.ZipEntry)a).IsFile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryName(object a)
        {
            return ((ICSharpCode.SharpZipLib.Zip.ZipEntry)a).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EndsWithString(object a, object b)
        {
            // String.EndsWith(string) without a comparison argument compares using the current
            // culture.
            return ((string)a).EndsWith((string)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetZipInputStream(object a, object b)
        {
            return ((ICSharpCode.SharpZipLib.Zip.ZipFile)a).GetInputStream((ICSharpCode.SharpZipLib.Zip.ZipEntry)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUtf8Encoding()
        {
            return Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadToEnd(object a)
        {
            return ((System.IO.TextReader)a).ReadToEnd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendLineToBuilder(object a, object b)
        {
            // AppendLine adds Environment.NewLine after the text, so each entry's text ends with a
            // line break even when it had none.
            return ((StringBuilder)a).AppendLine((string)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object a)
        {
            ((IDisposable)a).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyStreamTo(object a, object b)
        {
            ((System.IO.Stream)a).CopyTo((System.IO.Stream)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStreamPosition(object a, long b)
        {
            ((System.IO.Stream)a).Position = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveNextItem(object a)
        {
            return ((System.Collections.IEnumerator)a).MoveNext();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetZipStreamOwner(object a, bool b)
        {
            ((ICSharpCode.SharpZipLib.Zip.ZipFile)a).IsStreamOwner = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseZipFile(object a)
        {
            ((ICSharpCode.SharpZipLib.Zip.ZipFile)a).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrWhiteSpaceString(object a)
        {
            return string.IsNullOrWhiteSpace((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStringLength(object a)
        {
            return ((string)a).Length;
        }

        /// <summary>
        /// An index outside the string throws IndexOutOfRangeException; SplitCamelCase reads i + 1
        /// only after checking that i is below length - 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static char GetCharAt(object a, int b)
        {
            return ((string)a)[b];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendCharToBuilder(object a, char b)
        {
            return ((StringBuilder)a).Append(b);
        }

        /// <summary>
        /// char.IsUpper goes by Unicode category, so accented capitals such as É also count as
        /// uppercase.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsUpperChar(char a)
        {
            return char.IsUpper(a);
        }
    }
}
