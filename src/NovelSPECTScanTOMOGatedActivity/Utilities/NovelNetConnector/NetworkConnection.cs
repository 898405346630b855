using NovelMedicalPlatformConfigNS;

namespace NovelSPECTScanTOMOGatedActivity.Utilities.NovelNetConnector
{
    /// <summary>
    /// Where the acquisition server keeps its images.
    /// </summary>
    public static class NetworkConnection
    {
        /// <summary>
        /// The image root of the acquisition server, from the platform settings.
        /// </summary>
        public static string GetServerPath()
        {
            return NovelMedicalPlatformConfig.Instance().GetAttributeValue(@"SystemConfig\NetworkConfig\AcqServer", "ImageRoot");
        }
    }
}
