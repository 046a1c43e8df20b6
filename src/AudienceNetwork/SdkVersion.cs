namespace AudienceNetwork
{
    /// <summary>
    /// Reports the Audience Network SDK version as a fixed string.
    /// </summary>
    public class SdkVersion
    {
        // The SDK version.
        public static string Build { get { return "4.99.3"; } }
    }
}
