using System;

namespace LanbeFen.MainParamCtrls.Utils
{
    /// <summary>
    /// 数值参数类型
    /// </summary>
    public enum NumberType
    {
        /// <summary>
        /// 无限制
        /// </summary>
        None,

        /// <summary>
        /// 整数
        /// </summary>
        Num,

        /// <summary>
        /// 小数
        /// </summary>
        Decimal
    };
}
