/*
 * Pairs a maximum and a minimum volume as unsigned integers.
 */
namespace Garlario.Utilities.SOE
{
    public struct TipData
    {
        public uint maxVol;
        public uint minVol;
    }
}
