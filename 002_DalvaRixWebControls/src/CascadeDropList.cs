/*
 * Renders a set of linked client-side select boxes driven by an embedded script resource, keeping
 * server-side state in ViewState and reading posted values back through IPostBackDataHandler.
 * During pre-render the script resource is linked into the page header once per page. Render then
 * writes three things: a hidden field; an inline script that builds a DropList object with one
 * select per SelectItems entry and one item per ListDataTable row; and a second script that copies
 * the chosen option texts into the hidden field when a bound button is clicked. On postback
 * LoadPostData reads each select's value under the name ClientID + "_" + suffix and joins the
 * non-empty ones with commas into Text. It also takes the hidden field into SText and returns true
 * only when Text changed, which leads the page to call RaisePostDataChangedEvent and fire
 * TextChanged.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;

[assembly: WebResource("DalvaRix.Web.Controls.DropList.CasecadeDropList.js", "text/javascript")]

namespace DalvaRix.Web.Controls
{
    [ToolboxData("<{0}:CascadeDropList runat=server></{0}:CascadeDropList>")]
    [DefaultProperty("Text")]
    public class CascadeDropList : WebControl, IPostBackDataHandler
    {
       

        #region Properties
        /// <summary>
        /// 获取触发提交的按钮列表
        /// </summary>
        [Browsable(false)]
        [Category("CascadeDropList")]
        [Description("提交后要获取下拉框值的按钮列表")]
        public string BindButtonsID
        {
            get
            {
                // Like every property here, the ViewState key is prefixed with the control ID.
                if (ViewState[this.ID + "BindButtonsID"] != null)
                {
                    return ViewState[this.ID + "BindButtonsID"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState[this.ID + "BindButtonsID"] = value;
            }
        }

        [Category("CascadeDropList")]
        [Description("数据列表")]
        [Browsable(false)]
        public DataTable ListDataTable
        {
            get
            {
                // Kept in ViewState, so the table is serialized into the page and restored on
                // postback; it is null until set.
                return (DataTable)ViewState[this.ID + "ListDataTable"];
            }
            set
            {
                ViewState[this.ID + "ListDataTable"] = value;
            }
        }

        [Category("CascadeDropList")]
        [Description("下拉列表框列表，用“,”分割")]
        [Browsable(true)]
        public string SelectItems
        {
            get
            {
                // A comma-separated list of suffixes. Each suffix becomes a select whose id and
                // form name are ClientID + "_" + suffix.
                if (ViewState[this.ID + "SelectItems"] != null)
                {
                    return ViewState[this.ID + "SelectItems"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState[this.ID + "SelectItems"] = value;
            }
        }

        [Category("CascadeDropList")]
        [Description("请选择显示的文本")]
        [Browsable(true)]
        public string PleaseSelect
        {
            get
            {
                if (ViewState[this.ID + "PleaseSelect"] != null)
                {
                    return ViewState[this.ID + "PleaseSelect"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState[this.ID + "PleaseSelect"] = value;
            }
        }

        [Category("CascadeDropList")]
        [Description("显示文本字段，多个用 | 隔开")]
        [Browsable(true)]
        public string TextField
        {
            get
            {
                if (ViewState[this.ID + "TextField"] != null)
                {
                    return ViewState[this.ID + "TextField"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState[this.ID + "TextField"] = value;
            }
        }

        [Category("CascadeDropList")]
        [Description("数据项目值字段，多个用 | 隔开")]
        [Browsable(true)]
        public string ValueField
        {
            get
            {
                if (ViewState[this.ID + "ValueField"] != null)
                {
                    return ViewState[this.ID + "ValueField"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState[this.ID + "ValueField"] = value;
            }
        }

        [Category("CascadeDropList")]
        [Description("父字段关联字段，一般为主键")]
        [Browsable(true)]
        public string ParentField
        {
            get
            {
                if (ViewState[this.ID + "ParentField"] != null)
                {
                    return ViewState[this.ID + "ParentField"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState[this.ID + "ParentField"] = value;
            }
        }

        [Category("CascadeDropList")]
        [Description("主键")]
        [Browsable(true)]
        public string PKField
        {
            get
            {
                if (ViewState[this.ID + "PKField"] != null)
                {
                    return ViewState[this.ID + "PKField"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState[this.ID + "PKField"] = value;
            }
        }

        [Category("CascadeDropList")]
        [Description("最上级下拉列表字段")]
        [Browsable(true)]
        public string TopParentValue
        {
            get
            {
                if (ViewState[this.ID + "TopParentValue"] != null)
                {
                    return ViewState[this.ID + "TopParentValue"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState[this.ID + "TopParentValue"] = value;
            }
        }

        [Browsable(true)]
        [Category("CascadeDropList")]
        [Description("是否使用Cookie")]
        public bool UseCookie
        {
            get
            {
                // An unset value counts as true; the value is written into the DropList
                // constructor as lowercase "true" or "false".
                return ViewState[this.ID + "UseCookie"] == null || bool.Parse(ViewState[this.ID + "UseCookie"].ToString());
            }
            set
            {
                ViewState[this.ID + "UseCookie"] = value;
            }
        }

        [Browsable(false)]
        [Category("CascadeDropList")]
        [Description("获取选中项的值")]
        public string Text
        {
            get
            {
                // Holds the selected values joined by commas, one per level that posted a
                // non-empty value, such as "11,1101".
                if (ViewState[this.ID + "Text"] != null)
                {
                    return ViewState[this.ID + "Text"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState[this.ID + "Text"] = value;
            }
        }

        [Category("CascadeDropList")]
        [Description("获取选中项的文本")]
        [Browsable(false)]
        public string SText
        {
            get
            {
                if (ViewState[this.ID + "SText"] != null)
                {
                    return ViewState[this.ID + "SText"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState[this.ID + "SText"] = value;
            }
        }

        #endregion

        #region implement
        public event EventHandler TextChanged;
        /// <summary>
        /// The page calls this after LoadPostData has returned true.
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
            this.OnTextChanged(EventArgs.Empty);
        }

        protected void OnTextChanged(EventArgs e)
        {
            if (this.TextChanged != null)
            {
                this.TextChanged(this, e);
            }
        }

        public bool LoadPostData(String postDataKey, NameValueCollection postCollection)
        {
            // The previous values are captured before anything is overwritten, so the new values
            // can be compared against them.
            string pre = Text;
            string preT = SText;
            string newT = string.Empty;
            string newS = string.Empty;

            string[] selectItems = this.SelectItems.Split(',');
            string postedValue = string.Empty;
            System.Text.StringBuilder selectedValues = new System.Text.StringBuilder();
            if (selectItems.Length > 0)
            {
                for (int i = 0; i <= selectItems.Length - 1; i++)
                {
                    // Reads the field under the same ClientID-prefixed string that RenderControls
                    // passes to AddSelect.
                    postedValue = postCollection[this.ClientID + "_" + selectItems[i]];
                    // Empty values are skipped. If a province is posted but no city or county,
                    // Text becomes just the province value.
                    if (!string.IsNullOrEmpty(postedValue))
                    {
                        selectedValues.Append(postedValue).Append(",");
                    }
                }
            }
            newS = selectedValues.ToString();

            // LoadPostData can run before the hidden field exists, and _SText is needed here for
            // its UniqueID.
            EnsureChildControls();
            newT = postCollection[_SText.UniqueID];

            if (newS != string.Empty)
            {
                // Trims the trailing comma, so "11,1101," becomes "11,1101".
                newS = newS.Substring(0, newS.Length - 1);
            }

            // SText is updated on its own and does not affect the return value.
            if (preT == null || !preT.Equals(newT))
            {
                SText = newT;
            }

            // Only a change in Text makes this return true and so raise TextChanged.
            if (pre == null || !pre.Equals(newS))
            {
                Text = newS;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }
        private string JsUrl
        {
            get
            {
                // The resource URL is worked out on first access and kept in ViewState; an empty
                // stored string counts as unset.
                if (ViewState[this.ID + "JsUrl"] == null || ViewState[this.ID + "JsUrl"].ToString() == string.Empty)
                {
                    ViewState[this.ID + "JsUrl"] = Page.ClientScript.GetWebResourceUrl(this.GetType(), "DalvaRix.Web.Controls.DropList.CasecadeDropList.js");
                }
                return ViewState[this.ID + "JsUrl"].ToString();
            }
        }
        #endregion

        /// <summary>
        /// Writes the script that builds the client-side list. With ClientID "Area1_DP1" and
        /// SelectItems "prov,city", the select ids become "Area1_DP1_prov" and "Area1_DP1_city".
        /// </summary>
        private void RenderControls(HtmlTextWriter output)
        {

            string[] selectItems = this.SelectItems.Split(',');
            string selectItemsString = string.Empty;

            // The current values are split so their rows can be flagged as selected below.
            string[] selectedItem = Text.Split(',');
            string newSelecteditem = string.Empty;

            if (selectItems.Length > 0)
            {
                for (int i = 0; i <= selectItems.Length - 1; i++)
                {
                    selectItems[i] = this.ClientID + "_" + selectItems[i];
                    selectItemsString += selectItems[i] + ",";
                }
                selectItemsString = selectItemsString.Substring(0, selectItemsString.Length - 1);
            }


            output.Write("<script type=\"text/javascript\">\r\n");
            // The script variable is named ClientID + "_dl", and the constructor receives that
            // same name as a string.
            output.Write("var " + this.ClientID + "_dl = new DropList('" + this.ClientID + "_dl','" + TopParentValue + "'," + this.UseCookie.ToString().ToLower() + ");\r\n");
            foreach (string itemid in selectItems)
            {
                if (itemid != "")
                {
                    output.WriteLine(this.ClientID + "_dl.AddSelect(\"" + itemid + "\",\"" + itemid + "\",\"" + PleaseSelect + "\");");
                }
            }

            string tempString = string.Empty;
            if (selectedItem.Length > 0)
            {
                for (int i = 0; i <= selectedItem.Length - 1; i++)
                {
                    // Text "11,1101" turns into ",11,1101". Adding a final comma gives
                    // ",11,1101,", so the search below matches whole values only: "110" does not
                    // match "1101".
                    tempString += "," + selectedItem[i];
                }
            }

            if (ListDataTable.Rows.Count > 0)
            {
                for (int j = 0; j <= ListDataTable.Rows.Count - 1; j++)
                {
                    // A matching row gets 'true' as a fourth argument, which marks it as initially
                    // selected.
                    if ((tempString + ",").IndexOf("," + ListDataTable.Rows[j][this.ValueField].ToString() + ",") > -1)
                    {
                        // JavaScriptStringEncode escapes quotes and control characters so each
                        // value can sit inside a single-quoted script literal.
                        output.Write(this.ClientID + "_dl.AddSelectItem('" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[j][this.TextField].ToString()) + "'," + "'" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[j][this.ParentField].ToString()) + "'," + "'" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[j][this.ValueField].ToString()) + "'" + ",'true');\r\n");
                    }
                    else
                    {
                        output.Write(this.ClientID + "_dl.AddSelectItem('" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[j][this.TextField].ToString()) + "'," + "'" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[j][this.ParentField].ToString()) + "'," + "'" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[j][this.ValueField].ToString()) + "'" + ");\r\n");
                    }
                }
            }

            // InitControl is called only after every select and item has been registered.
            output.Write(this.ClientID + "_dl.InitControl();\r\n");

            output.Write("</script>\r\n");

            // A form field named by UniqueID lets the page find this control's key in the posted
            // form and call LoadPostData on postback.
            output.Write("<input type='hidden' name='" + this.UniqueID + "'>");
        }

        /// <summary>
        /// The function name includes ClientID, so several instances on one page each get their own
        /// text-copy function.
        /// </summary>
        private void RenderScript(HtmlTextWriter output)
        {
            string funcName = "SetDropListText_" + this.ClientID;
            output.WriteLine("<script type=\"text/javascript\">");

            output.WriteLine("function " + funcName + "(){");

            string[] selectItems = this.SelectItems.Split(',');
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (selectItems.Length > 0)
            {
                for (int i = 0; i <= selectItems.Length - 1; i++)
                {
                    selectItems[i] = this.ClientID + "_" + selectItems[i];
                    // Each term reads the text of the selected option of one select box; the terms
                    // are joined with a "," literal in the generated script.
                    sb.Append("document.getElementById(\"" + selectItems[i] + "\").options[document.getElementById(\"" + selectItems[i] + "\").selectedIndex].text");
                    sb.Append("+\",\"+");
                }
            }
            string textStr = sb.ToString();
            // Removes the last separator, +","+, which is exactly five characters.
            textStr = textStr.Substring(0, textStr.Length - 5);
            
            // When it runs, the hidden field receives something like "ProvinceName,CityName".
            output.WriteLine("document.getElementById(\"" + _SText.ClientID + "\").value=" + textStr + ";");

            output.WriteLine("}");

            if (!string.IsNullOrEmpty(this.BindButtonsID))
            {
                string[] bindButtonsID = this.BindButtonsID.Split(',');
                // Attaching waits for window load so that button elements later in the page exist;
                // the attach helper comes from the embedded script.
                output.WriteLine("CasecadeDropList_AttachEvent(window, \"load\", CascadeSubmitFormCallFunction, null);");
                output.WriteLine("function CascadeSubmitFormCallFunction(){");
                foreach (string bindID in bindButtonsID)
                {
                    // Each entry is used as a raw DOM id, so it must be the button's client-side
                    // id.
                    output.WriteLine("CasecadeDropList_AttachEvent(document.getElementById(\"" + bindID + "\"), \"click\", " + funcName + ", null);");
                }
                output.WriteLine("}");
            }
            
            output.WriteLine("</script>");
        }

        private HiddenField _SText;
        /// <summary>
        /// Because the hidden field is a child of this control, its UniqueID and ClientID are
        /// prefixed with this control's own.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();

            _SText = new HiddenField();
            _SText.ID = "SText";

            Controls.Add(_SText);
        }



        protected override void Render(HtmlTextWriter output)
        {
            // Order of output: the hidden field, then the script that builds the lists, then the
            // text-copy script.
            _SText.RenderControl(output);
            this.RenderControls(output);
            this.RenderScript(output);
            
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Header script links have to be added before rendering starts, which is why this runs
            // during pre-render; it needs a server-side head so that Page.Header is available.
            this.RenderScript();
        }

        private void RenderScript()
        {
            // The check keeps several instances on one page from adding the same script tag more
            // than once.
            if (!CheckContainFile.CheckContainJsFile(JsUrl,this.Page))
            {
                this.Page.Header.Controls.Add(new LiteralControl("<script type=\"text/javascript\" src=\"" + JsUrl + "\" ></script>"));
            }
        }
    }
}
