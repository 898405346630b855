using System;

namespace LanbeFen.MainParamCtrls.Utils.NovelRules
{
    /// <summary>
    /// The range a numeric parameter accepts, and the message shown outside it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NumberRuleAttribute : Attribute
    {
        public NumberRuleAttribute(double min, double max, string message)
        {
            Min = min;
            Max = max;
            Message = message;
        }

        public double Min { get; }

        public double Max { get; }

        public string Message { get; }
    }
}
