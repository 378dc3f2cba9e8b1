namespace Updater
{
    /// <summary>The request PluginUpdater sends to the licence server.</summary>
    internal enum WoocommerceAction
    {
        Status_Check,
        Plugin_Update,
        Activate
    }
}
