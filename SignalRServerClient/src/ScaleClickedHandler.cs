namespace SignalRServerClient
{
    /// <summary>
    /// A customer's click on the loudness scale in the browser: the level and the side of the tap.
    /// </summary>
    public delegate void ScaleClickedHandler(int level, int side);
}
