using System.Collections.Generic;
using NovelSPECTAcqDefine;

namespace LanbeFen.MainParamCtrls.Data
{
    /// <summary>
    /// Fixed choices of the acquisition panels.
    /// </summary>
    public static class NovelAcqData
    {
        /// <summary>
        /// The known detectors: "0" and "1" for one detector, "2" for both.
        /// </summary>
        public static List<NovelValue> DetectorInfos { get; } = new List<NovelValue>
        {
            new NovelValue { Name = "探头1", Value = "0" },
            new NovelValue { Name = "探头2", Value = "1" },
            new NovelValue { Name = "双探头", Value = "2" }
        };
    }
}
