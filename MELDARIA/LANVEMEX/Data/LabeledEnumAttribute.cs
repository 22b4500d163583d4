using System;
using System.Reflection;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// The display label of an enum member: <c>[LabeledEnum("D-2008SP")]</c>. GetLabel reads it
    /// back; a member without the attribute has no label (null).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class LabeledEnumAttribute : Attribute
    {
        public LabeledEnumAttribute(string sLabel)
        {
            Label = sLabel;
        }

        public string Label { get; private set; }

        /// <summary>The label of the enum value, or null when its member carries none.</summary>
        public static string GetLabel(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            if (fi == null)
            {
                return null;
            }
            LabeledEnumAttribute attr = (LabeledEnumAttribute)Attribute.GetCustomAttribute(fi, typeof(LabeledEnumAttribute));
            return attr == null ? null : attr.Label;
        }
    }
}
