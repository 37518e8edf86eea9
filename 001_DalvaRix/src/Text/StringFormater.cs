/*
 * Cuts, trims and wraps text by display width rather than by character count. A character counts 1
 * when IsHalfWord finds it encodes to one byte in the system default code page, and 2 otherwise.
 * Wrap inserts "<br />" line breaks for HTML. Left and CutStr keep text from the start and append
 * a suffix. Right keeps text from the end and prepends a prefix.
 */
using System.Linq;
using System.Text;

namespace DalvaRix.Text
{
    /// <summary>
    /// 字符串格式化处理类
    /// </summary>
    public class StringFormater
    {
        /// <summary>
        /// 将一个字符串竖着写排列
        /// </summary>
        /// <param name="str">要转换的字符串</param>
        /// <param name="numberOfEachRow">每一行的字数</param>
        /// <returns></returns>
        public static string Wrap(string str, int numberOfEachRow)
        {
            // index holds the width of the current line so far.
            int index = 0;
            StringBuilder outString = new StringBuilder();
            try
            {

                // A null str throws here, the empty catch swallows it, and an empty string is
                // returned.
                char[] chars = str.ToCharArray();
                for (int i = 0; i <= chars.Length - 1; i++)
                {
                    // The break goes in before a character once the width has reached the limit,
                    // so a width-2 character can overshoot the limit. With limit 3 and widths
                    // 1,1,2,1 the first line has width 4 and the break comes before the fourth
                    // character. No break follows the last character.
                    if (index >= numberOfEachRow) { outString.Append("<br />"); index = 0; }
                    outString.Append(chars[i]);
                    if (!IsHalfWord(chars[i].ToString())) { index = index + 2; }
                    else { index++; }
                }

            }
            catch { }
            return outString.ToString();
        }
        /// <summary>
        ///  截取指定显示的字符串
        ///  如果字符串超过参数中的长度，那么将拼合参数中的后缀字符串在结尾
        /// </summary>
        public static string CutStr(string str, int length, string suffix)
        {

            // A null str throws NullReferenceException; an empty str skips the loop and is
            // returned as is.
            char[] chars = str.ToCharArray();

            int outLength = 0;

            for (int i = 0; i < chars.Length; i++)
            {
                outLength += IsHalfWord(chars[i].ToString()) ? 1 : 2;

                // Hitting the width exactly keeps the current character and adds the suffix, unless
                // it is the last one: nothing is cut then. With length 2, "abc" returns "ab" plus the
                // suffix and "ab" returns "ab".
                if (outLength == length && i < chars.Length - 1)
                {
                    return str.Substring(0, i + 1) + suffix;
                }
                else if (outLength > length)
                {
                    return str.Substring(0, i) + suffix;
                }
            }
            // Reached only when the total width does not exceed length; the string comes back
            // unchanged, with no suffix.
            return str;
        }
        /// <summary>
        /// 截取右边的字符串
        /// </summary>
        /// <param name="str">操作的字符串</param>
        /// <param name="length">长度</param>
        /// <param name="prefix">超过length时在前面显示的字符串</param>
        /// <returns></returns>
        public static string Right(string str, int length, string prefix)
        {
            char[] chars = str.ToCharArray();

            int outLength = 0;

            // Scans from the last character backward. For "abcd" with length 2, the total reaches
            // 2 at i = 2, giving prefix + "cd".
            for (int i = chars.Length - 1; i >= 0; i--)
            {
                outLength += IsHalfWord(chars[i].ToString()) ? 1 : 2;

                if (outLength == length && i > 0)
                {
                    return prefix + str.Substring(i);
                }
                else if (outLength > length)
                {
                    // Going past the width excludes character i, so only the characters after it
                    // are kept.
                    return prefix + str.Substring(i + 1);
                }
            }
            return str;
        }
        /// <summary>
        /// 截取左边的字符串
        /// </summary>
        /// <param name="str">操作的字符串</param>
        /// <param name="length">要截取的长度</param>
        /// <param name="suffix">当发现长度比要求的长度长时，在结尾补上指定的字符串</param>
        /// <returns></returns>
        public static string Left(string str, int length, string suffix)
        {

            char[] chars = str.ToCharArray();

            int outLength = 0;

            // Measures and cuts exactly as CutStr does, adding no suffix when the width is hit
            // exactly at the last character.
            for (int i = 0; i < chars.Length; i++)
            {
                outLength += IsHalfWord(chars[i].ToString()) ? 1 : 2;

                if (outLength == length && i < chars.Length - 1)
                {
                    return str.Substring(0, i + 1) + suffix;
                }
                else if (outLength > length)
                {
                    return str.Substring(0, i) + suffix;
                }
            }

            return str;
        }
        /// <summary>
        /// 判断字符串是否为半角
        /// </summary>
        /// <param name="character">字符串</param>
        /// <returns></returns>
        public static bool IsHalfWord(string character)
        {
            // Encoding.Default is the system code page here, so the same character can count 1 or
            // 2 depending on the machine's settings.
            if (1 == System.Text.Encoding.Default.GetByteCount(character))
                return true;
            else
                return false;
        }
    }
}
