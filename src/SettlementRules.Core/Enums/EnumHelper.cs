/*
 * Extension that returns the text of an enum value's Description attribute, or the member's own
 * name when the attribute is absent.
 */
using System;
using System.ComponentModel;

namespace SettlementRules.Core.Enums
{
    public static class EnumHelper
    {
        public static string ToDescription(this Enum value)
        {
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length == 0 ? value.ToString() : attributes[0].Description;
        }
    }
}
