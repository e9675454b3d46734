namespace smartALF.Hardware
{
    /// <summary>
    /// Binaural is its own value, not Left and Right combined.
    /// </summary>
    public enum Enm_Side
    {
        Left = 1,
        Right = 2,
        Binaural = 3,
    }
}
