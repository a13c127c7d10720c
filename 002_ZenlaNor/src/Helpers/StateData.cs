namespace ZenlaNor.Helpers
{
    /// <summary>
    /// App state kept across restarts in SELLATIXState.dat: whether the device was left in group
    /// punch (kiosk) mode, and for which account key.
    /// </summary>
    public class StateData
    {
        public string Token { get; set; }
        public bool GroupPunchOn { get; set; }
    }
}
