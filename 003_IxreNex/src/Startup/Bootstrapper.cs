namespace Startup
{
    /// <summary>
    /// Called first from the job classes' type initializers. The plug-in needs no set-up of its
    /// own before a job runs, so there is nothing left to do here.
    /// </summary>
    internal static class Bootstrapper
    {
        public static void Initialize()
        {
        }

        /// <summary>
        /// Called from the job classes' constructors where their base constructor runs: the base
        /// is object, whose constructor does nothing, so this does nothing either.
        /// </summary>
        public static void InitializeInstance(object instance)
        {
        }
    }
}

namespace Bootstrap
{
    /// <summary>Called from the job classes' type initializers after Startup.Bootstrapper; as it, nothing to set up.</summary>
    internal static class ModuleInitializer
    {
        public static void Initialize()
        {
        }
    }
}
