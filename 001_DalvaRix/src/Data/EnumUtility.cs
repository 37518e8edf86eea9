/*
 * These helpers read an enum's fields through reflection to get each member's display text, which
 * is the Description of a DescriptionAttribute when one is present and the field name otherwise.
 * GetEnumList builds a two-column DataTable of text and numeric value for every member, and
 * GetEnumDescription returns the text for one value.
 */
using System;
using System.Reflection;
using System.Data;
using System.ComponentModel;

namespace DalvaRix.Data
{
    /// <summary>
    /// 枚举辅助方法类
    /// </summary>
    public class EnumUtility
    {
        /// <summary>
        /// The private constructor leaves only the static members usable.
        /// </summary>
        private EnumUtility()
        { }
        #region 添加获取枚举值的列表的方法
        /// <summary>
        /// 得到枚举列表
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <returns>包含Text和Value两列的数据表</returns>
        public static DataTable GetEnumList(Type enumType)
        {
            if (!enumType.IsEnum)
            {
                throw new InvalidOperationException("参数不是枚举类型。");
            }
            DataTable dt = new DataTable();
            try
            {
                dt.Columns.Add("Text", typeof(String));
                dt.Columns.Add("Value", typeof(String));
                Type DescriptionAttributeType = typeof(DescriptionAttribute);
                // GetFields also returns the instance field that holds the underlying value; its
                // type is not the enum, so the check below skips it.
                FieldInfo[] fieldInfos = enumType.GetFields();
                foreach (FieldInfo field in fieldInfos)
                {
                    if (field.FieldType.IsEnum)
                    {
                        DataRow row = dt.NewRow();
                        // Format "D" writes the member's number, so a member equal to 3 is stored
                        // as "3".
                        row["Value"] = ((Enum)enumType.InvokeMember(field.Name, BindingFlags.GetField, null, null, null)).ToString("D");
                        //获取描述属性
                        object[] objs = field.GetCustomAttributes(DescriptionAttributeType, true);
                        if (objs.Length > 0)
                        {
                            DescriptionAttribute description = (DescriptionAttribute)objs[0];
                            row["Text"] = description.Description;
                        }
                        else
                        {
                            row["Text"] = field.Name;
                        }
                        dt.Rows.Add(row);
                    }
                }
            }
            catch
            {
            }
            return dt;
        }

        #endregion

        #region 获取枚举类子项描述信息
        /// <summary>
        /// 获取枚举类子项描述信息
        /// </summary>
        /// <param name="obj">枚举类子项</param>
        /// <param name="enumType">枚举类型</param>
        public static string GetEnumDescription(object obj, Type enumType)
        {
            FieldInfo[] fields = enumType.GetFields();
            foreach (FieldInfo field in fields)
            {
                // The match is by name against obj.ToString(), so a combined flags value such as
                // "A, B" or an undefined number such as "5" matches no field and is returned as
                // is.
                if (field.Name != obj.ToString()) continue;
                Attribute[] arr = Attribute.GetCustomAttributes(field, true);
                foreach (Attribute item in arr)
                {
                    DescriptionAttribute info = item as DescriptionAttribute;
                    if (info != null)
                    {
                        return info.Description;
                    }
                }
            }
            return obj.ToString();
        }

        public static string GetEnumDescription(object obj)
        {
            // The enum type is taken from the value's runtime type.
            return GetEnumDescription(obj, obj.GetType());
        }
        #endregion
    }
}
