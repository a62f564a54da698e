namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Options sent with a request. AllowPrompt is false unless the engine sets it.
    /// </summary>
    public class LanraviaConnectOptions
    {
        public bool AllowPrompt { get; set; }
    }
}
