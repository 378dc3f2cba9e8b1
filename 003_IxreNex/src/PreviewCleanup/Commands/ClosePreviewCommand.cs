/*
 * Implements a UBot command that closes and disposes the splash form and disposes the image held
 * in static fields of SplashOverlayCommand, after an activation check, and sends any failure to
 * ErrorReporter. Execute stores the studio and parameters before that work. The metadata
 * properties return strings fetched from StringTable by numeric id. The constructor runs
 * ResetState, sets default field values, then hands the instance to
 * Bootstrapper.InitializeInstance, while the static constructor runs ModuleInitializer.Initialize
 * once for the type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Bootstrap;
using Guards;
using SplashOverlay;
using Startup;
using StringResources;
using UBotPlugin;

namespace PreviewCleanup.Commands
{
    internal partial class ClosePreviewCommand : IUBotCommand
    {
        private object sourceValue;

        public object Studio;

        public Dictionary<string, string> Parameters;

        private readonly List<UBotParameterDefinition> parameterDefinitions;

        public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
        {
            // When the warning check returns true, nothing is closed and Studio and Parameters
            // keep whatever they held before.
            if (UpdateManager.WarnIfNotActivated())
            {
                return;
            }
            Studio = studio;
            Parameters = parameters;
            try
            {
                // Close runs before Dispose so the form's closing events fire while its handle
                // still exists, both on the form's own thread when it has one. Both fields are
                // static, so another command may still hold them.
                if (SplashOverlayCommand.SplashForm != null)
                {
                    Form splash = (Form)SplashOverlayCommand.SplashForm;
                    Action close = () => { splash.Close(); splash.Dispose(); };
                    // Invoke runs the close on the form's UI thread when called from another
                    // thread and waits until it finishes.
                    if (splash.InvokeRequired) splash.Invoke(close); else close();
                }
                // The image is disposed whether or not a splash form was present.
                if (SplashOverlayCommand.LoadedImage != null)
                {
                    ((Image)SplashOverlayCommand.LoadedImage).Dispose();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from closing or disposing go to the reporter with this command as the
                // source instead of propagating to the studio.
                global::ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        public string Category
        {
            get
            {
                // A null result from GetInterface means the runtime type lacks the named
                // interface, which selects suffix 7372; otherwise 7348 follows prefix 9240.
                return (string)ConcatStrings(LookupString(9240), TypesEqual(GetObjectType(this).GetInterface((string)LookupString(7318)), null) ? LookupString(7372) : LookupString(7348));
            }
        }

        public string CommandName
        {
            get
            {
                return (string)LookupString(18448);
            }
        }

        public string FunctionName
        {
            get
            {
                return (string)LookupString(18490);
            }
        }

        public object GetSourceValue()
        {
            return sourceValue;
        }

        public bool IsContainer => false;

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

        public UBotVersion UBotVersion => UBotVersion.Standard;

        public UBotType ResolveTargetType()
        {
            // The check works on the short type name, and the table string is tested first, so a
            // name containing both strings yields UBotTable.
            string typeName = (string)GetMemberName(sourceValue.GetType());
            if (StringContains(typeName, LookupString(7500)))
            {
                return UBotType.UBotTable;
            }
            if (StringContains(typeName, LookupString(7522)))
            {
                return UBotType.UBotList;
            }
            return UBotType.String;
        }

        public ClosePreviewCommand()
        {
            ResetState();
            // Starting as an empty string keeps sourceValue non-null for GetSourceValue and
            // ResolveTargetType.
            sourceValue = "";
            // The list stays empty, so the command declares no parameters.
            parameterDefinitions = new List<UBotParameterDefinition>();
            global::Startup.Bootstrapper.InitializeInstance(this);
        }

        static ClosePreviewCommand()
        {
            InitializeStatics();
        }

        internal static object LookupString(int id)
        {
            return StringTable.Get(id);
        }

        internal static Type GetObjectType(object value)
        {
            return value.GetType();
        }

        internal static bool TypesEqual(Type left, Type right)
        {
            return left == right;
        }

        internal static object ConcatStrings(object left, object right)
        {
            return string.Concat((string)left, (string)right);
        }

        internal static object GetMemberName(object member)
        {
            return ((MemberInfo)member).Name;
        }

        internal static bool StringContains(object text, object value)
        {
            // string.Contains here is an ordinal, case-sensitive match.
            return ((string)text).Contains((string)value);
        }

        internal static void ResetState()
        {
            Bootstrapper.Initialize();
        }

        internal static void InitializeStatics()
        {
            ModuleInitializer.Initialize();
        }
    }
}
