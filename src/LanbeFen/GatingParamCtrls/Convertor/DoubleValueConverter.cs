using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LanbeFen.GatingParamCtrls.Convertor
{
    /// <summary>
    /// Double浮点数转换类
    /// </summary>
    public class DoubleValueConverter : IValueConverter
    {
        /// <summary>
        /// IValueConverter转换接口实现:转换到UI
        /// </summary>
        /// <param name="value">绑定的数据源</param>
        /// <param name="targetType">绑定数据的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">地域信息</param>
        /// <returns>转换后的数据</returns>
        public object Convert(object value, Type targetType,object parameter, CultureInfo culture)
        {
            // Source-to-UI conversion passes the value through unchanged.
            return value;
        }

        /// <summary>
        /// IValueConverter反向转换接口实现:将UI改变的数值回写到数据源中
        /// </summary>
        /// <param name="value">UI传回值</param>
        /// <param name="targetType">绑定数据的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">地域信息</param>
        /// <returns>转换后的数据</returns>
        public object ConvertBack(object value,Type targetType,
                                object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (string.IsNullOrEmpty(str))
            {
                // Empty text writes null back to the source.
                return null;
            }

            // Only the first '.' and the first '0' are checked. "1." and "10" are held back, while
            // "100" and "1.5" go on to parse.
            if (str.IndexOf('.') != str.Length - 1 && str.IndexOf('0') != str.Length - 1)
            {
                decimal result;
                if (!decimal.TryParse(str, out result))
                {
                    // UnsetValue means the source keeps its previous value.
                    return DependencyProperty.UnsetValue;
                }
                // The result written back is a decimal, not a double.
                return result;

            }

            return DependencyProperty.UnsetValue;
        }
    }
}
