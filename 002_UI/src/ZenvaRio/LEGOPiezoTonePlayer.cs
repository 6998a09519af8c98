namespace ZenvaRio
{
    /// <summary>
    /// The hub's tone player. The host sends no data of its own for it, so it holds only what
    /// every service holds.
    /// </summary>
    public class LEGOPiezoTonePlayer : LEGOService
    {
        public LEGOPiezoTonePlayer(JSONNode jsonData, ILEGODevice legoDevice) : base(jsonData, legoDevice)
        {
        }
    }
}
