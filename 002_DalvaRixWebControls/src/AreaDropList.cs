/*
 * Builds a province, city and county picker by wrapping one CascadeDropList child and feeding it a
 * table parsed from an XML resource embedded in the assembly. CreateChildControls sets up the
 * child: its column names match the columns AreaDataTable creates, and its list of select boxes is
 * cut down to ShowLevel levels by GetSelectItems. The parsed table goes into the application-wide
 * HttpRuntime cache under a key built from the control ID, a fixed suffix and ShowLevel. Each
 * distinct ID and level pair is therefore parsed at most once per hour. SelectedValues and
 * SelectedTexts read straight through to the child, found by its ID "DP1", and rendering is handed
 * entirely to that child.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;
using System.Data;
using System.Reflection;
using System.IO;
using System.Xml;

namespace DalvaRix.Web.Controls
{
    [ToolboxData("<{0}:AreaDropList runat=server></{0}:AreaDropList>")]
    [DefaultProperty("SelectedValues")]
    public class AreaDropList : CompositeControl
    {
        #region Properties
        /// <summary>
        /// 选定值
        /// </summary>
        [Browsable(true)]
        [Category("AreaDropList")]
        public string SelectedValues
        {
            get
            {
                // The child is looked up by the ID assigned in CreateChildControls, so both
                // accessors depend on that ID staying "DP1".
                CascadeDropList dp1 = (CascadeDropList)FindControl("DP1");
                return dp1.Text;
            }
            set
            {
                CascadeDropList dp1 = (CascadeDropList)FindControl("DP1");
                // The value lands in the child's ViewState; the child later splits it on commas to
                // mark which items start out selected.
                dp1.Text = value;
            }
        }

        [Browsable(false)]
        [Category("AreaDropList")]
        public string SelectedTexts
        {
            get
            {
                CascadeDropList dp1 = (CascadeDropList)FindControl("DP1");
                // SText holds the option texts that client script copies into the child's hidden
                // field when a bound button is clicked.
                return dp1.SText;
            }
        }

        /// <summary>
        /// 获取触发提交的按钮列表
        /// </summary>
        [Browsable(false)]
        [Category("AreaDropList")]
        [Description("获取触发提交的按钮列表")]
        public string BindButtonsID
        {
            get
            {
                // The key includes the control's ID, so a value set before ID is assigned is
                // stored under a different key than the one read later.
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
                // The child copies this value only when CreateChildControls runs, so it must be
                // set before the child controls are created.
                ViewState[this.ID + "BindButtonsID"] = value;
            }
        }

        [Browsable(true)]
        [Category("AreaDropList")]
        public int ShowLevel
        {
            // 0 or unset shows all three levels, 1 shows provinces only, 2 shows provinces and
            // cities, and 3 or above shows all three.
            get
            {
                if (ViewState[this.ID + "ShowLevel"] != null)
                {
                    return int.Parse(ViewState[this.ID + "ShowLevel"].ToString());
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                ViewState[this.ID + "ShowLevel"] = value;
            }
        }

        [Browsable(true)]
        [Category("AreaDropList")]
        [Description("是否使用Cookie")]
        public bool UseCookie
        {
            get
            {
                // An unset value counts as true, so cookies are on by default.
                return ViewState[this.ID + "UseCookie"] == null || bool.Parse(ViewState[this.ID + "UseCookie"].ToString());
            }
            set
            {
                ViewState[this.ID + "UseCookie"] = value;
            }
        }
        #endregion
        public override ControlCollection Controls
        {
            get
            {
                // Ensuring the children exist here guarantees that DP1 is present for FindControl
                // in the properties and for Render.
                EnsureChildControls();
                return base.Controls;
            }
        }

        CascadeDropList _DP1 = null;
        protected override void CreateChildControls()
        {
            // Clearing first keeps a repeated call from adding a second DP1.
            Controls.Clear();

            _DP1 = new CascadeDropList();
            _DP1.ID = "DP1";
            // Both this list and AreaDataTable depend on ShowLevel, so ShowLevel has to be set
            // before the child controls are built.
            _DP1.SelectItems = GetSelectItems();
            // These four field names must match the column names that AreaDataTable creates.
            _DP1.ParentField = "ParentArea";
            _DP1.PleaseSelect = "- 请选择 -";
            _DP1.ValueField = "PK_Area";
            _DP1.TextField = "AreaName";
            // This is passed to the client-side DropList as its top parent value; province rows
            // take their ParentArea from the enclosing country element's code attribute.
            _DP1.TopParentValue = "86";
            _DP1.UseCookie = this.UseCookie;
            _DP1.BindButtonsID = this.BindButtonsID;

            // The table comes from the shared cache and is then stored in the child's ViewState.
            _DP1.ListDataTable = this.AreaDataTable;

            Controls.Add(_DP1);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Only the child is written, so this control adds no wrapping tag of its own.
            _DP1.RenderControl(writer);
        }

        /// <summary>
        /// Parses the XML in a single forward pass into rows of code, name and parent code. With
        /// ShowLevel 2, county elements fail the inner level check and are skipped, so the table
        /// holds only provinces and cities.
        /// </summary>
        private DataTable AreaDataTable
        {
            get
            {
                DataTable dt = null;

                // Example key: ID "Area1" with ShowLevel 2 gives "Area1DropAreaDataTable2", so
                // different levels never share a table.
                if (GetCache(this.ID + "DropAreaDataTable" + ShowLevel) == null)
                {
                    dt = new DataTable();
                    dt.Columns.Add(new DataColumn("PK_Area", System.Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("AreaName", System.Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("ParentArea", System.Type.GetType("System.String")));

                    string fileName = "DalvaRix.Web.Controls.Area.Area.xml";
                    Assembly assem = Assembly.GetExecutingAssembly();
                    Stream stream = assem.GetManifestResourceStream(fileName);

                    XmlTextReader reader = new XmlTextReader(stream);

                    // Each code keeps its last value across reads, so a child row takes the code
                    // of the nearest ancestor seen before it. This relies on parent elements
                    // coming before their children in document order.
                    string countryCode = string.Empty;
                    string provinceCode = string.Empty;
                    string cityCode = string.Empty;
                    string countyCode = string.Empty;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "country")
                        {
                            countryCode = reader.GetAttribute("code");
                        }

                        // Province rows are added whatever ShowLevel is.
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "province")
                        {
                            provinceCode = reader.GetAttribute("code");
                            DataRow dr = dt.NewRow();
                            dr["PK_Area"] = provinceCode;
                            dr["ParentArea"] = countryCode;
                            dr["AreaName"] = reader.GetAttribute("name");
                            dt.Rows.Add(dr);
                        }

                        // City rows are added at level 0 or above 1, and county rows at level 0 or
                        // above 2.
                        if (ShowLevel == 0 || ShowLevel > 1)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "city")
                            {
                                cityCode = reader.GetAttribute("code");
                                DataRow dr = dt.NewRow();
                                dr["PK_Area"] = cityCode;
                                dr["ParentArea"] = provinceCode;
                                dr["AreaName"] = reader.GetAttribute("name");
                                dt.Rows.Add(dr);
                            }

                            if (ShowLevel == 0 || ShowLevel > 2)
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "county")
                                {
                                    countyCode = reader.GetAttribute("code");
                                    DataRow dr = dt.NewRow();
                                    dr["PK_Area"] = countyCode;
                                    dr["ParentArea"] = cityCode;
                                    dr["AreaName"] = reader.GetAttribute("name");
                                    dt.Rows.Add(dr);
                                }
                            }
                        }
                    }

                    reader.Close();

                    // Stored with an absolute expiry one hour from now; Insert replaces any entry
                    // already under that key.
                    SetCache(this.ID + "DropAreaDataTable" + ShowLevel, dt);
                }
                else
                {
                    // The cached table is one instance shared by every request that uses the same
                    // key.
                    dt = (DataTable)GetCache(this.ID + "DropAreaDataTable" + ShowLevel);
                }

                return dt;
            }
        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            output.Write(HttpUtility.HtmlEncode(SelectedValues));
        }

        /// <summary>
        /// Builds the comma list of select suffixes. ShowLevel 2 gives "prov,city," and the trim
        /// yields "prov,city". ShowLevel 0 or below gives the full list, and any value above 3
        /// gives all three.
        /// </summary>
        private string GetSelectItems()
        {
            string SelectItems = "prov,city,county";
            string[] selectItems = SelectItems.Split(',');
            string newSelectItems = string.Empty;

            if (selectItems.Length > 0)
            {
                if (ShowLevel <= 0)
                {
                    newSelectItems = SelectItems;
                }
                else
                {
                    if (ShowLevel > 0)
                    {
                        newSelectItems += selectItems[0] + ",";
                        if (ShowLevel > 1)
                        {
                            newSelectItems += selectItems[1] + ",";
                        }
                        if (ShowLevel > 2)
                        {
                            newSelectItems += selectItems[2] + ",";
                        }
                    }
                    if (newSelectItems != string.Empty)
                    {
                        // Removes the trailing comma left by the loop above.
                        newSelectItems = newSelectItems.Substring(0, newSelectItems.Length - 1);
                    }
                }
            }
            return newSelectItems;
        }

        private static object GetCache(string key)
        {
            // HttpRuntime.Cache is application-wide, so entries are shared across users and pages.
            System.Web.Caching.Cache objCache = HttpRuntime.Cache;
            return objCache[key];
        }

        private static void SetCache(string key, object obj)
        {
            System.Web.Caching.Cache objCache = HttpRuntime.Cache;
            // TimeSpan.Zero as the sliding value means only the absolute one-hour expiry applies.
            objCache.Insert(key, obj, null, DateTime.Now.AddHours(1), TimeSpan.Zero);
        }
    }
}
