/*
 * Scans the direct child controls of the page header to tell whether a stylesheet link or a script
 * reference is already there, so callers add each resource only once. CheckContainStyle compares
 * an HtmlLink's Href for exact equality. CheckContainJsFile instead looks for the URL as a
 * substring of a LiteralControl's text, which matches the literal that CascadeDropList inserts.
 * Both compare exact runtime types, so subclasses of HtmlLink or LiteralControl are not examined.
 * Both stop at the first match.
 */
using System;
using System.Web;
using System.Web.UI;

namespace DalvaRix.Web.Controls
{
    internal class CheckContainFile
    {
        public static bool CheckContainStyle(string cssUrl, Page page)
        {
            bool flag = false;
            for (int i = 0; i <= page.Header.Controls.Count - 1; i++)
            {
                if (page.Header.Controls[i].GetType() == typeof(System.Web.UI.HtmlControls.HtmlLink))
                {
                    System.Web.UI.HtmlControls.HtmlLink link = (System.Web.UI.HtmlControls.HtmlLink)(page.Header.Controls[i]);
                    if (link.Href == cssUrl)
                    {
                        flag = true;
                        break;
                    }
                }
            }
            return flag;
        }

        public static bool CheckContainJsFile(string jsUrl, Page page)
        {
            bool flag = false;
            for (int i = 0; i <= page.Header.Controls.Count - 1; i++)
            {
                if (page.Header.Controls[i].GetType() == typeof(System.Web.UI.LiteralControl))
                {
                    System.Web.UI.LiteralControl literal = (System.Web.UI.LiteralControl)(page.Header.Controls[i]);
                    if (literal.Text.IndexOf(jsUrl) != -1)
                    {
                        flag = true;
                        break;
                    }
                }
            }
            return flag;
        } 
    }
}
