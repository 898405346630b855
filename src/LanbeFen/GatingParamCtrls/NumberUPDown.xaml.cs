/*
 * A numeric up/down box that holds a double in the NumTextValue dependency property and exposes it
 * as Value with a change notification. The up and down buttons move Value by Increment, clamp it
 * to MaxValue or MinValue, and write the result back into ValueText. Typed text is parsed both
 * while it changes and when focus leaves. An in-range number is taken, an out-of-range one is
 * ignored, and unparsable text resets Value to 0. A key filter lets through only digits, editing
 * and navigation keys, the decimal point and keypad minus.
 */
namespace LanbeFen.GatingParamCtrls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// NumberUPDown.xaml 的交互逻辑
    /// 时间范围显示控件
    /// </summary>
    public partial class NumberUPDown : UserControl
    {
        /// <summary>
        /// 时间范围值（默认业面宽度），用于输入框中显示。
        /// </summary>
        public static readonly DependencyProperty NumTextValueProperty =
            DependencyProperty.Register("NumTextValue", typeof(double), typeof(NumberUPDown),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberUPDown"/> class.
        /// </summary>
        public NumberUPDown()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// 时间范围值（默认业面宽度），用于输入框中显示。
        /// </summary>
        public double NumTextValue
        {
            get { return (double)this.GetValue(NumTextValueProperty); }
            set { this.SetValue(NumTextValueProperty, value); }
        }

        /// <summary>
        /// 时间步进
        /// </summary>
        public double Increment { get; set; }

        /// <summary>
        /// 最大值
        /// </summary>
        public double MaxValue { get; set; }

        /// <summary>
        /// 最小值
        /// </summary>
        public double MinValue { get; set; }

        /// <summary>
        /// 屏幕显示窗宽
        /// </summary>
        public double Value
        {
            get
            {
                // Value has no storage of its own; it reads and writes NumTextValue. A change made
                // directly to NumTextValue, for example through a binding, raises no "Value"
                // notification.
                return this.NumTextValue;
            }

            set
            {
                this.NumTextValue = value;
                this.NotifyPropertyChanged("Value");
            }
        }
        /// <summary>
        /// Upbutton点击响应函数
        /// </summary>
        /// <param name="sender">响应者Gui对象</param>
        /// <param name="e">事件对象参数</param>
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // This adds one step and clamps at MaxValue, so Value 9.5 with Increment 1 and
            // MaxValue 10 gives 10, not 10.5. Increment, MaxValue and MinValue are plain
            // properties that stay 0 until set.
            var up = this.Value + this.Increment;
            if (up > this.MaxValue)
            {
                this.Value = this.MaxValue;
            }
            else
            {
                this.Value = up;
            }

            // Value is written back as text so the box shows the clamped result; setting Text also
            // raises the box's TextChanged event.
            this.ValueText.Text = this.Value.ToString();
        }
        /// <summary>
        /// ValueText失去焦点响应函数
        /// </summary>
        /// <param name="sender">响应者Gui对象</param>
        /// <param name="e">事件对象参数</param>
        private void ValueText_LostFocus(object sender, RoutedEventArgs e)
        {
            var current = 0.0;
            try
            {
                // double.Parse uses the current culture and throws on empty or non-numeric text,
                // which is caught below.
                current = double.Parse(this.ValueText.Text);
                if (current >= this.MinValue && current <= this.MaxValue)
                {
                    this.Value = current;
                }
            }
            catch (Exception)
            {
                // Any parse failure sets Value to 0, whether or not 0 lies between MinValue and
                // MaxValue.
                this.Value = 0;
            }
        }

        /// <summary>
        /// Downbutton点击响应函数
        /// </summary>
        /// <param name="sender">响应者Gui对象</param>
        /// <param name="e">事件对象参数</param>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // This mirrors the up button: it subtracts one step and clamps at MinValue.
            var up = this.Value - this.Increment;
            if (up < this.MinValue)
            {
                this.Value = this.MinValue;
            }
            else
            {
                this.Value = up;
            }

            this.ValueText.Text = this.Value.ToString();
        }

        /// <summary>
        /// 属性更改事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性更改通知
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 文本修改事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ValueText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var current = 0.0;
            try
            {
                // This runs on every edit, so each in-range intermediate text, such as "1" on the
                // way to "15", is stored at once. Clearing the box makes Parse throw and sets
                // Value to 0.
                current = double.Parse(this.ValueText.Text);
                if (current >= this.MinValue && current <= this.MaxValue)
                {
                    this.Value = current;
                }
            }
            catch (Exception)
            {
                this.Value = 0;
            }
        }
        /// <summary>
        /// 预览键盘事件
        /// </summary>
        /// <param name="sender">操作按键所在控件</param>
        /// <param name="e">按键事件</param>
        private void ValueText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Allowed keys are unshifted top-row and keypad digits, Back, Left, Right, Return,
            // keypad Decimal, period and keypad Subtract. Every other key, including a shifted
            // digit, is marked handled so the text box never receives it.
            if ((((e.Key >= Key.D0 && e.Key <= Key.D9) && e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                || (e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Return || e.Key == Key.Decimal || e.Key == Key.OemPeriod)) || e.Key == Key.Subtract)
            {
                // Allowed keys are never marked handled here, so they reach the text box; when a
                // modifier is held, Handled is explicitly cleared.
                if (e.KeyboardDevice.Modifiers!=ModifierKeys.None)
                {
                    e.Handled = false;
                }
            }
            else
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// 预览文本事件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">e</param>
        private void ValueText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        } 
    }
}
