/*
 * These static helpers convert loosely typed values, often database fields, into DateTime,
 * decimal, float, int, bool and string, and copy a list into an array. Where the object overloads
 * check for missing values, DBNull.Value counts the same as null. The To* methods throw for null,
 * DBNull or empty text and otherwise parse or convert. The TryTo* methods never throw; they return
 * false and leave a fallback value in result. ToBoolean and ToString map missing values to false
 * or an empty string.
 */
using System;
using System.Collections.Generic;

namespace DalvaRix.Data
{
    /// <summary>
    /// 提供类型转换的辅助方法
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so it is used only
        /// through its static members.
        /// </summary>
        private Converter()
        { }

        /// <summary>
        /// 将对象转换为DateTime类型
        /// 当转换失败时将抛出ArgumentNullException或InvalidCastException异常
        /// </summary>
        /// <param name="obj">对象</param>
        public static DateTime ToDateTime(object obj)
        {
            // The value's ToString is tested as well, so an object whose text is empty is rejected
            // along with null and DBNull.
            if (obj == null || obj == DBNull.Value || String.IsNullOrEmpty(obj.ToString()))
            {
                throw new ArgumentNullException("obj", "The parameter is null, can not be converted to DateTime type!");
            }
            // Convert.ToDateTime parses string values with the current culture, and text that
            // cannot be parsed throws FormatException from Convert.
            return Convert.ToDateTime(obj);
        }

        /// <summary>
        /// 将对象转换为DateTime类型
        /// 当转换失败时将抛出ArgumentNullException或InvalidCastException异常
        /// </summary>
        /// <param name="str">作为转换源的字符串</param>
        public static DateTime ToDateTime(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str", "The parameter is null or empty, can not be converted to DateTime type!");
            }

            return Convert.ToDateTime(str);
        }

        /// <summary>
        /// 将对象转换为DateTime类型,
        /// 当转换失败时也不会抛出异常，将返回指定的结果值。
        /// </summary>
        /// <param name="obj">试图转换成DateTime的值</param>
        /// <param name="result">如果转换成功，返回试图转换的值的DateTime表示形式</param>
        /// <returns>如果 obj 参数成功转换则为 true，如果转换失败则为 false</returns>
        public static bool TryToDateTime(object obj, out DateTime result)
        {
            // An out parameter must be assigned on every path, so it starts at MinValue, which is
            // also the value returned on failure.
            result = DateTime.MinValue;
            if (obj == null || obj == DBNull.Value || String.IsNullOrEmpty(obj.ToString()))
                return false;

            // The catch turns any exception from Convert, such as bad text or a non-convertible
            // type, into a false result.
            try
            {
                result = Convert.ToDateTime(obj);
                return true;
            }
            catch
            {
                result = DateTime.MinValue;
            }

            return false;
        }

        /// <summary>
        /// 将对象转换为DateTime类型 ,
        /// 当转换失败时也不会抛出异常，将返回指定的结果值。
        /// </summary>
        /// <param name="str">试图转换成DateTime的值</param>
        /// <param name="result">如果转换成功，返回试图转换的值的DateTime表示形式</param>
        /// <returns>如果 str 参数成功转换则为 true，如果转换失败则为 false</returns>
        public static bool TryToDateTime(string str, out DateTime result)
        {
            result = DateTime.MinValue;
            if (string.IsNullOrEmpty(str))
                return false;
            // DateTime.TryParse itself leaves MinValue on failure, so result is MinValue for empty
            // and for unparseable input alike.
            if (DateTime.TryParse(str, out result))
                return true;

            return false;
        }

        /// <summary>
        /// 将对象转换为decimal类型
        /// 当转换失败时将抛出ArgumentNullException或InvalidCastException异常
        /// </summary>
        /// <param name="obj">对象</param>
        public static decimal ToDecimal(object obj)
        {
            if (obj == null || obj == DBNull.Value || String.IsNullOrEmpty(obj.ToString()))
            {
                throw new ArgumentNullException("obj", "The parameter is null or empty, can not be converted to decimal type!");
            }

            decimal result = new decimal(0);
            // This parses the object's text rather than calling Convert, so a boxed 12.5m goes
            // through "12.5" and returns 12.5 under the current culture.
            if (!decimal.TryParse(obj.ToString(), out result))
            {
                throw new InvalidCastException("The object can not be converted to decimal type！");
            }

            return result;
        }

        /// <summary>
        /// 将对象转换为decimal类型
        /// 当转换失败时将抛出ArgumentNullException或InvalidCastException异常
        /// </summary>
        /// <param name="str">作为转换源的字符串</param>
        public static decimal ToDecimal(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str", "The parameter is null or empty, can not be converted to decimal type!");
            }

            decimal result = new decimal(0);
            if (!decimal.TryParse(str, out result))
            {
                throw new InvalidCastException("The string can not be converted to decimal type！");
            }

            return result;
        }

        /// <summary>
        /// 将字符串转换为decimal 类型 ,
        /// 当转换失败时也不会抛出异常，将返回指定的结果值。
        /// </summary>
        /// <param name="str">试图转换成decimal的值</param>
        /// <param name="result">如果转换成功，返回试图转换的值的decimal表示形式</param>
        /// <returns>如果 str 参数成功转换则为 true，如果转换失败则为 false</returns>
        public static bool TryToDecimal(String str, out decimal result)
        {
            // The -1 remains only for null or empty input; decimal.TryParse sets result to 0 when
            // it fails, so "abc" returns false with result 0.
            result = -1;
            if (string.IsNullOrEmpty(str))
                return false;

            if (decimal.TryParse(str, out result))
                return true;

            return false;
        }

        /// <summary>
        /// 将字符串转换为float类型
        /// 当转换失败时将抛出 ArgumentNullException 或 InvalidCastException异常
        /// </summary>
        /// <param name="str">作为转换源的字符串</param>
        public static float ToFloat(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str", "The parameter is null or empty, can not be converted to float type!");
            }

            float result = 0.00f;
            // float.TryParse uses the current culture's number format, so the decimal separator
            // depends on the thread culture.
            if (!float.TryParse(str, out result))
            {
                throw new InvalidCastException("The string can not be converted to float type!");
            }

            return result;
        }

        /// <summary>
        /// 将字符串转换为Float类型 ,
        /// 当转换失败时也不会抛出异常，将返回指定的结果值。
        /// </summary>
        /// <param name="str">要转换的字符串</param>
        /// <param name="result">结果值</param>
        /// <returns>如果 str 参数成功转换则为 true，如果转换失败则为 false</returns>
        public static bool TryToFloat(string str, out float result)
        {
            // float.MinValue is left only for null or empty input; for "abc", float.TryParse
            // overwrites result with 0.
            result = float.MinValue;
            if (String.IsNullOrEmpty(str))
                return false;
            if (float.TryParse(str, out result))
                return true;

            return false;
        }

        /// <summary>
        /// 将字符串转换为int32类型
        /// 当转换失败时将抛出 ArgumentNullException 或 InvalidCastException异常
        /// </summary>
        /// <param name="str">作为转换源的字符串</param>
        public static int ToInt32(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str", "The parameter is null or empty, can not be converted to int type!");
            }

            int result = 0;
            // Text such as "12.5" or "2147483648" fails int.TryParse and raises
            // InvalidCastException.
            if (!int.TryParse(str, out result))
            {
                throw new InvalidCastException("The string can not be converted to int type!");
            }

            return result;
        }

        /// <summary>
        /// 将字符串转换为Int32类型 ,
        /// 当转换失败时也不会抛出异常，将返回指定的结果值。
        /// </summary>
        /// <param name="str">要转换的字符串</param>
        /// <param name="result">结果值</param>
        /// <returns>如果 str 参数成功转换则为 true，如果转换失败则为 false</returns>
        public static bool TryToInt32(String str, out int result)
        {
            // int.MinValue is left only for null or empty input; for "abc", int.TryParse
            // overwrites result with 0.
            result = int.MinValue;
            if (String.IsNullOrEmpty(str))
                return false;
            if (int.TryParse(str, out result))
                return true;
            return false;
        }

        /// <summary>
        /// 将对象转换为int32类型，
        /// 当转换失败时将抛出 ArgumentNullException 或 InvalidCastException 异常
        /// </summary>
        /// <param name="obj">作为转换源的对象</param>
        public static int ToInt32(object obj)
        {
            if (obj == null || obj == DBNull.Value || String.IsNullOrEmpty(obj.ToString()))
            {
                throw new ArgumentNullException("obj", "The parameter is null or empty, can not be converted to int type!");
            }

            int result = 0;
            // The text route rejects a boxed 2.5 because "2.5" is not an integer, unlike
            // TryToInt32(object), which goes through Convert.
            if (!int.TryParse(obj.ToString(), out result))
            {
                throw new InvalidCastException("The object can not be converted to int type!");
            }

            return result;
        }

        /// <summary>
        /// 将对象转换为int32类型 ,
        /// 当转换失败时也不会抛出异常，将返回指定的结果值。
        /// </summary>
        /// <param name="obj">试图转换成int32的值</param>
        /// <param name="result">如果转换成功，返回试图转换的值的int32表示形式</param>
        /// <returns>如果 obj 参数成功转换则为 true，如果转换失败则为 false</returns>
        public static bool TryToInt32(object obj, out int result)
        {
            result = int.MinValue;
            if (obj == null || obj == DBNull.Value || String.IsNullOrEmpty(obj.ToString()))
            {
                return false;
            }

            try
            {
                // Convert.ToInt32 rounds floating values to even, so 2.5 gives 2 and 3.5 gives 4,
                // where ToInt32(object) rejects both.
                result = Convert.ToInt32(obj);
                return true;
            }
            catch
            { }

            return false;
        }

        /// <summary>
        /// 将字符串类型转换为布尔类型，当转换失败时将返回false，而不会抛出异常
        /// </summary>
        /// <param name="str">包含要转换的值的字符串</param>
        public static bool ToBoolean(String str)
        {
            // Null becomes empty and the text is trimmed and lowercased, so " False " gives false
            // while "no" or "abc" give true.
            str = (str ?? String.Empty).Trim().ToLower();
            if (String.IsNullOrEmpty(str) || str == "0" || str == "false")
                return false;

            return true;
        }

        /// <summary>
        /// 将对象转换为布尔类型，对象为空时将返回false
        /// </summary>
        /// <param name="obj">包含要转换的值的对象</param>
        public static bool ToBoolean(object obj)
        {
            if (obj == null || obj == DBNull.Value || String.IsNullOrEmpty(obj.ToString()))
            {
                return false;
            }
            // Convert.ToBoolean accepts only "true" or "false" for strings, so an object holding
            // the string "1" throws FormatException; a numeric value gives true when nonzero.
            return Convert.ToBoolean(obj);
        }

        /// <summary>
        /// 将对象转换成字符串
        /// </summary>
        /// <param name="obj">作为转换源的对象</param>
        public static string ToString(Object obj)
        {
            // Null and DBNull both map to an empty string, so callers never get null back.
            if (obj == null || obj == DBNull.Value)
                return String.Empty;

            return Convert.ToString(obj);
        }

        /// <summary>
        /// 转换为数组
        /// </summary>
        /// <typeparam name="T">实际的结果集类型</typeparam>
        /// <param name="list">作为转换源的列表对象</param>
        /// <returns>返回转换后的数组</returns>
        /// <exception cref="ArgumentNullException">当参数list为Null引用（Visual Basic 中为 Nothing）。</exception>
        public static T[] ToArray<T>(IList<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list", "The parameter is null, can not be converted to an array!");
            }

            // The array is sized from Count and filled in enumeration order, so an empty list
            // gives an empty array.
            T[] tempArray = new T[list.Count];
            int i = 0;
            foreach (T item in list)
            {
                tempArray[i] = item;
                i++;
            }
            return tempArray;
        }
    }
}
