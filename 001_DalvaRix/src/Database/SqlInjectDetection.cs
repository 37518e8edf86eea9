using System;

namespace DalvaRix.Database
{
    /// <summary>
    /// SQL注入检测与过滤
    /// </summary>
    public class SqlInjectDetection
    {
        //关键字
        private const string KEYWORD = ("select|insert|delete|from|declare|count\\(|drop table|update|truncate|asc\\(|mid\\(|char\\(|xp_cmdshell|exec master|netlocalgroup administrators|:|net user|string.Empty|or|and");
        //字符
        private const string REGEX = ("-|;|,|/|(|)|[|]|}|{|%|@|*|!|'");

     
        /// <summary>
        /// 输入字符串类型验证 true:有sql注入风险 false:无sql注入风险
        /// </summary>
        /// <param name="str">需要处理的字符串</param>
        public static bool Check(string str)
        {
            string inStr = str;
            String[] inStrArray = KEYWORD.Split('|');
            String[] charArray = REGEX.Split('|');

            foreach (string s in inStrArray)
            {
                if (inStr.Contains(" " + s) || inStr.Contains(s + " "))
                {
                    return true;
                }
            }
            foreach (string s in charArray)
            {
                if (inStr.Contains(s))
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
            
            str = str.Trim();
            str = str.Replace("'", string.Empty);
            str = str.Replace(";", string.Empty);
            str = str.Replace("--", string.Empty);
            str = str.Replace("=", string.Empty);
            str = str.Replace("and", string.Empty);
            str = str.Replace("exec", string.Empty);
            str = str.Replace("insert", string.Empty);
            str = str.Replace("select", string.Empty);
            str = str.Replace("delete", string.Empty);
            str = str.Replace("update", string.Empty);
            str = str.Replace("chr", string.Empty);
            str = str.Replace("mid", string.Empty);
            str = str.Replace("master", string.Empty);
            str = str.Replace("or", string.Empty);
            str = str.Replace("truncate", string.Empty);
            str = str.Replace("char", string.Empty);
            str = str.Replace("declare", string.Empty);
            str = str.Replace("join", string.Empty);
            str = str.Replace("count", string.Empty);
            str = str.Replace("*", string.Empty);
            str = str.Replace("%", string.Empty);
            str = str.Replace("union", string.Empty);
            return str;
        }
        #endregion
    }
}
