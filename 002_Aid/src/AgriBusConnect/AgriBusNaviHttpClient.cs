namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Keeps whether the app's server has been found unreachable; the network check reads it and
    /// the home screen resets it.
    /// </summary>
    public static class AgriBusNaviHttpClient
    {
        /// <summary>
        /// Gets whether the server has been found unreachable since the last reset.
        /// </summary>
        public static bool CanNotAccessToServer { get; private set; }

        /// <summary>
        /// Clears the unreachable-server flag.
        /// </summary>
        public static void ResetCanNotAccessToServerFlag()
        {
            CanNotAccessToServer = false;
        }
    }
}
