/*
 * Maps a nullable side to bool?: null stays null, Left is false, others true.
 */
namespace smartALF.Hardware
{
    public static class Enm_SideToBool
    {
        public static bool? ConvertEnm_SideToBool(this Enm_Side? side)
        {
            if (side == null) return null;
            if (side == Enm_Side.Left) return false;
            return true;
        }
    }
}
