namespace LanbeFen.GatingParamCtrls.BarCharCtrl
{
    /// <summary>
    /// 柱状图数据类型
    /// </summary>
    internal enum ChartType
    {
        /// <summary>
        /// 心率
        /// </summary>
        Type_HeartRate,

        /// <summary>
        /// 心跳周期
        /// </summary>
        Type_HeartBeatCycle
    }
}
