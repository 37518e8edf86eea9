/*
 * Check and Filter are two independent routines. Check only reports whether the text contains a
 * listed keyword next to a space or any listed character. Filter only rewrites the text: it
 * removes certain characters and whole listed words and repeats the removals until a pass changes
 * nothing.
 */
using System;
using System.Text.RegularExpressions;

namespace DalvaRix.Database
{
    /// <summary>
    /// SQL注入检测与过滤
    /// </summary>
    public class SqlInjectDetection
    {
        //关键字
        private const string KEYWORD = "select|insert|delete|from|declare|count\\(|drop table|update|truncate|asc\\(|mid\\(|char\\(|xp_cmdshell|exec master|netlocalgroup administrators|:|net user|string.Empty|or|and";
        //字符
        private const string CHARACTERS = "-|;|,|/|(|)|[|]|}|{|%|@|*|!|'";

     
        /// <summary>
        /// 输入字符串类型验证 true:有sql注入风险 false:无sql注入风险
        /// </summary>
        /// <param name="str">需要处理的字符串</param>
        public static bool Check(string str)
        {
            String[] inStrArray = KEYWORD.Split('|');
            String[] charArray = CHARACTERS.Split('|');

            foreach (string s in inStrArray)
            {
                // A keyword counts only with a space on one side, compared without regard to case,
                // so "a or b" matches through " or" while "orbit" alone does not.
                if (str.IndexOf(" " + s, StringComparison.OrdinalIgnoreCase) >= 0 || str.IndexOf(s + " ", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            foreach (string s in charArray)
            {
                // The characters are matched by plain Contains, so a single hyphen, comma or
                // parenthesis anywhere makes Check return true.
                if (str.Contains(s))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 转换会引起sql注入的特殊字符
        /// </summary>
        /// <param name="str">需要转换的字符</param>
        /// <returns>转换完的字符</returns>
       
        #region 

        public static string Filter(string str)
        {
            
            // The text is trimmed only once, so spaces left behind by later removals stay in the
            // result.
            str = str.Trim();
            // A removal can join the text around it into a new keyword, so filter until nothing changes.
            string before;
            do
            {
                // For example, "sel*ect x" becomes "select x" on the first pass because the
                // asterisk goes after the select rule has run; the second pass gives " x", and the
                // third pass changes nothing and ends the loop.
                before = str;
                str = str.Replace("'", string.Empty);
                str = str.Replace(";", string.Empty);
                str = str.Replace("--", string.Empty);
                str = str.Replace("=", string.Empty);
                // The \b word boundaries keep embedded letters, so "android" survives while a
                // standalone "AND" is removed.
                str = Regex.Replace(str, @"\band\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bexec\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\binsert\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bselect\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bdelete\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bupdate\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bchr\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bmid\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bmaster\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bor\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\btruncate\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bchar\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bdeclare\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bjoin\b", string.Empty, RegexOptions.IgnoreCase);
                str = Regex.Replace(str, @"\bcount\b", string.Empty, RegexOptions.IgnoreCase);
                str = str.Replace("*", string.Empty);
                str = str.Replace("%", string.Empty);
                str = Regex.Replace(str, @"\bunion\b", string.Empty, RegexOptions.IgnoreCase);
            }
            while (str != before);
            // The loop always ends because each pass only removes characters, so the text shrinks
            // until a pass leaves it the same.
            return str;
        }
        #endregion
    }
}
