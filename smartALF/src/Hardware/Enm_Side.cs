namespace smartALF.Hardware
{
    /// <summary>
    /// Binaural is its own value, not Left and Right combined. Undefined (0) is no side chosen.
    /// </summary>
    public enum Enm_Side
    {
        Undefined = 0,
        Left = 1,
        Right = 2,
        Binaural = 3,

        // Names of other versions, each the value with the same meaning
        Unknown = Undefined
    }
}
