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

            // Text still being typed is held back: "1." and a decimal ending in zero such as "1.0".
            // Whole numbers such as "10" and "0" go on to parse.
            if (str.IndexOf('.') != str.Length - 1 && !(str.Contains(".") && str.EndsWith("0")))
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
