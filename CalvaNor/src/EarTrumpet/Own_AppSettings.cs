namespace CalvaNor.EarTrumpet
{
    /// <summary>
    /// Direct copy of EarTrumpet.AppSettings - but without binding to its.
    /// Especially without binding to property ApplicationData.Current.LocalSettings .
    /// </summary>
    public static class Own_AppSettings
    {
        /// <summary>
        /// Constant, so volume is always treated as linear.
        /// </summary>
        public const bool UseLogarithmicVolume = false;
    } // Class
} // Ns
