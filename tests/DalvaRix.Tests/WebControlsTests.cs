/*
 * Tests for the DalvaRix web controls that run them outside a real request. InForm gives each
 * control a page and a form, Render reads child collections and writes HTML, and Post feeds a
 * posted collection through IPostBackDataHandler the way the page would. The CascadeDropList tests
 * share one category table built by Kinds. That table checks which items are marked, how quotes
 * are escaped, and how posted values are joined into Text. AreaDropList, DivFieldset,
 * MultiCheckBoxList and ServerControl1 are then checked through their rendered markup or property
 * round-trips.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DalvaRix.Web.Controls;
using Xunit;

namespace DalvaRix.Tests
{
    public class WebControlsTests
    {
        /// <summary>Puts the control in a page's form, as the page parser does.</summary>
        private static T InForm<T>(T control) where T : Control
        {
            // Event validation is turned off because these tests render and post directly instead
            // of going through the page's own lifecycle. The form is given no naming role in the
            // expected IDs: a control with ID "Drop" posts under "Drop" and renders client IDs
            // such as "Drop_kind".
            var page = new Page { EnableEventValidation = false };
            var form = new HtmlForm { ID = "form1" };
            page.Controls.Add(form);
            form.Controls.Add(control);
            return control;
        }

        /// <summary>Makes the children of the control and of theirs, as the page's PreRender does.</summary>
        private static void EnsureChildren(Control control)
        {
            // Reading each level's Controls collection is the whole walk. The recursion then
            // reaches whatever children that read has put in place, down to any depth.
            foreach (Control child in control.Controls)
            {
                EnsureChildren(child);
            }
        }

        /// <summary>Renders the control as the page does after PreRender.</summary>
        private static string Render(Control control)
        {
            EnsureChildren(control);
            var text = new StringWriter();
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        /// <summary>Hands the post to the control as the page does, and tells whether it raised its change event.</summary>
        private static bool Post(Control control, NameValueCollection post)
        {
            // LoadPostData returns true only when the posted data changed the control.
            // RaisePostDataChangedEvent is called only then, just as the page pairs the two calls,
            // so a false result means no change event fires. The post key is the control's
            // UniqueID.
            var handler = (IPostBackDataHandler)control;
            if (handler.LoadPostData(control.UniqueID, post))
            {
                handler.RaisePostDataChangedEvent();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a two-level table under top parent "0": "Fruit" (1) and "Vegetable" (2) at the
        /// top, and four rows under 1. Row 111 also hangs under 1, not under 11, so a whole-value
        /// match can be told apart from a prefix match on "11". The apostrophe in "Ox'heart" checks
        /// script escaping. "text" is the comma-separated selection.
        /// </summary>
        private static CascadeDropList Kinds(string text)
        {
            var table = new DataTable();
            table.Columns.Add("Id");
            table.Columns.Add("Name");
            table.Columns.Add("Parent");
            table.Rows.Add("1", "Fruit", "0");
            table.Rows.Add("11", "Apple", "1");
            table.Rows.Add("12", "Pear", "1");
            table.Rows.Add("111", "Crab apple", "1");
            table.Rows.Add("13", "Ox'heart", "1");
            table.Rows.Add("2", "Vegetable", "0");
            return InForm(new CascadeDropList
            {
                ID = "Drop", SelectItems = "kind,item", TextField = "Name", ValueField = "Id", ParentField = "Parent",
                PKField = "Id", TopParentValue = "0", PleaseSelect = "- choose -", BindButtonsID = "Go", ListDataTable = table, Text = text,
            });
        }

        [Fact]
        public void CascadeDropList_ScriptResourceIsEmbedded()
        {
            Assembly assembly = typeof(CascadeDropList).Assembly;
            // Single throws unless the assembly carries exactly one WebResourceAttribute. That
            // resource name must also match a manifest resource, or the stream passed to
            // StreamReader is null.
            var resource = assembly.GetCustomAttributes<WebResourceAttribute>().Single();
            Assert.Equal("DalvaRix.Web.Controls.DropList.CasecadeDropList.js", resource.WebResource);
            Assert.Equal("text/javascript", resource.ContentType);
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource.WebResource)))
            {
                string script = reader.ReadToEnd();
                foreach (string name in new[] { "function DropList(", ".AddSelect =", ".AddSelectItem =", ".InitControl =", "function CasecadeDropList_AttachEvent(" })
                {
                    Assert.Contains(name, script);
                }
            }
        }

        [Fact]
        public void CascadeDropList_RendersEachLevelAndItem_MarkingThoseOfText()
        {
            string html = Render(Kinds("1,11"));

            // Each AddSelectItem call takes the item text, its parent's value, its own value and
            // an optional 'true' for selected. With Text "1,11", Fruit and Apple carry 'true'
            // while Pear and Vegetable do not. Each name in SelectItems ("kind,item") becomes one
            // select with the client ID Drop_<name> and the PleaseSelect caption.
            Assert.Contains("var Drop_dl = new DropList('Drop_dl','0',true);", html);
            Assert.Contains("Drop_dl.AddSelect(\"Drop_kind\",\"Drop_kind\",\"- choose -\");", html);
            Assert.Contains("Drop_dl.AddSelect(\"Drop_item\",\"Drop_item\",\"- choose -\");", html);
            Assert.Contains("Drop_dl.AddSelectItem('Fruit','0','1','true');", html);
            Assert.Contains("Drop_dl.AddSelectItem('Apple','1','11','true');", html);
            Assert.Contains("Drop_dl.AddSelectItem('Pear','1','12');", html);
            Assert.Contains("Drop_dl.AddSelectItem('Vegetable','0','2');", html);
            Assert.Contains("Drop_dl.AddSelectItem('Ox\\u0027heart','1','13');", html);
            Assert.Contains("Drop_dl.InitControl();", html);
            Assert.Contains("<input type='hidden' name='Drop'>", html);
            Assert.Contains("CasecadeDropList_AttachEvent(document.getElementById(\"Go\"), \"click\", SetDropListText_Drop, null);", html);

            // Text "1,111" marks Crab apple and leaves Apple unmarked, which shows that values are
            // compared whole: "11" is not picked up from inside "111".
            html = Render(Kinds("1,111"));
            Assert.Contains("Drop_dl.AddSelectItem('Apple','1','11');", html);
            Assert.Contains("Drop_dl.AddSelectItem('Crab apple','1','111','true');", html);
        }

        [Fact]
        public void CascadeDropList_LoadPostData_JoinsValuesAndRaisesTextChangedOnChange()
        {
            CascadeDropList drop = Kinds("");
            int changes = 0;
            drop.TextChanged += (sender, e) => changes++;

            // Each select posts under its own client ID, and the chosen values are joined in
            // SelectItems order into Text: "1" and "11" give "1,11". SText is read from its own
            // key.
            var post = new NameValueCollection { { "Drop_kind", "1" }, { "Drop_item", "11" }, { "SText", "Fruit,Apple" } };
            Assert.True(Post(drop, post));
            Assert.Equal("1,11", drop.Text);
            Assert.Equal("Fruit,Apple", drop.SText);
            // The same post a second time leaves Text unchanged, so LoadPostData reports no change
            // and no second event is raised.
            Assert.False(Post(drop, post));

            // An empty value for the lower level is dropped, so Text becomes "2" rather than "2,".
            // With the first post, the change count is 2.
            Assert.True(Post(drop, new NameValueCollection { { "Drop_kind", "2" }, { "Drop_item", "" }, { "SText", "Vegetable,- choose -" } }));
            Assert.Equal("2", drop.Text);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void AreaDropList_ShowLevel_ListsAreasUnderTheirParents()
        {
            // With no ShowLevel, three levels render (prov, city, county). Each area is listed
            // under its parent's code, as in 南山区 440305 under 深圳市 440300 under 广东省 440000, and
            // provinces sit under '86'.
            string all = Render(InForm(new AreaDropList { ID = "AllLevels" }));
            Assert.Contains("AddSelect(\"AllLevels_DP1_county\"", all);
            Assert.Contains("AllLevels_DP1_dl.AddSelectItem('广东省','86','440000');", all);
            Assert.Contains("AllLevels_DP1_dl.AddSelectItem('深圳市','440000','440300');", all);
            Assert.Contains("AllLevels_DP1_dl.AddSelectItem('南山区','440300','440305');", all);
            Assert.Contains("AllLevels_DP1_dl.AddSelectItem('东城区','110100','110101');", all);

            // ShowLevel 1 renders only the province select and only province items. ShowLevel 2
            // stops at cities, so county names such as 天河区 are absent.
            string provinces = Render(InForm(new AreaDropList { ID = "Provinces", ShowLevel = 1 }));
            Assert.Contains("AddSelect(\"Provinces_DP1_prov\"", provinces);
            Assert.DoesNotContain("_DP1_city", provinces);
            Assert.Contains("AddSelectItem('北京市','86','110000');", provinces);
            Assert.DoesNotContain("市辖区", provinces);

            string cities = Render(InForm(new AreaDropList { ID = "Cities", ShowLevel = 2 }));
            Assert.Contains("AddSelect(\"Cities_DP1_city\"", cities);
            Assert.DoesNotContain("_DP1_county", cities);
            Assert.Contains("AddSelectItem('广州市','440000','440100');", cities);
            Assert.DoesNotContain("天河区", cities);

            // The same ID with another ShowLevel gets its own list of areas.
            Assert.DoesNotContain("广州市", Render(InForm(new AreaDropList { ID = "Cities", ShowLevel = 1 })));
        }

        [Fact]
        public void AreaDropList_SelectedValues_SetAndReadBack()
        {
            var area = InForm(new AreaDropList { ID = "Chosen" });
            // Setting the three codes marks the county 440106 as selected in the render, and
            // reading SelectedValues back gives the same comma-joined string.
            area.SelectedValues = "440000,440100,440106";
            Assert.Equal("440000,440100,440106", area.SelectedValues);
            Assert.Contains("AddSelectItem('天河区','440100','440106','true');", Render(area));
        }

        [Fact]
        public void CascadeDropList_GetsSTextBack_DirectlyInAFormAndInsideAreaDropList()
        {
            CascadeDropList drop = Kinds("");
            // Directly in the form, the display text is posted under the bare key "SText".
            Post(drop, new NameValueCollection { { "Drop_kind", "1" }, { "Drop_item", "12" }, { "SText", "Fruit,Pear" } });
            Assert.Equal("Fruit,Pear", drop.SText);

            var area = InForm(new AreaDropList { ID = "Area" });
            // Inside AreaDropList the inner drop list is Controls[0]. Its selects post under
            // client IDs with the _DP1_ segment, while its text key is "Area$SText", built from
            // the outer control's unique ID. The parent's SelectedValues and SelectedTexts then
            // show what the child loaded.
            Post(area.Controls[0], new NameValueCollection
            {
                { "Area_DP1_prov", "110000" }, { "Area_DP1_city", "110100" }, { "Area_DP1_county", "110102" }, { "Area$SText", "北京市,市辖区,西城区" },
            });
            Assert.Equal("110000,110100,110102", area.SelectedValues);
            Assert.Equal("北京市,市辖区,西城区", area.SelectedTexts);
        }

        [Fact]
        public void DivFieldset_BoxesItsContentOrItsChildren()
        {
            // The title goes in its own div. The content div gets the ID <ID>_content and a style
            // holding the width and a 1px solid border whose colour is written as a hex code, so
            // Color.Red appears as #FF0000.
            var box = InForm(new DivFieldset { ID = "Box", FieldsetTitle = "标题", FieldsetContent = "内容", FieldsetBorderColor = System.Drawing.Color.Red, FieldsetWidth = Unit.Pixel(200) });
            string html = Render(box);
            Assert.Contains(">标题</div>", html);
            Assert.Contains("<div id=\"Box_content\" style=\"width:200px;border:#FF0000 1px solid;\">", html);
            Assert.Contains("overflow:auto\">内容</div></div>", html);

            // When FieldsetContent is empty, the child controls render inside the content div in
            // the order they were added. With no colour set, the border is #000000, and with no
            // width set, the style has no width entry.
            var parent = InForm(new DivFieldset { ID = "Parent", FieldsetTitle = "Children" });
            parent.Controls.Add(new LiteralControl("<b>one</b>"));
            parent.Controls.Add(new Label { Text = "two" });
            html = Render(parent);
            Assert.Contains("<div id=\"Parent_content\" style=\"border:#000000 1px solid;\">", html);
            Assert.Contains("overflow:auto\"><b>one</b><span>two</span></div></div>", html);
        }

        [Fact]
        public void MultiCheckBoxList_SelectedValuesTextsAndItems()
        {
            // The list is never rendered or posted, so it needs no page or form.
            var list = new MultiCheckBoxList();
            list.Items.Add(new ListItem("Red", "r"));
            list.Items.Add(new ListItem("Green", "g"));
            list.Items.Add(new ListItem("Blue", "b"));
            // With nothing selected, SelectedValues is the empty string rather than null.
            Assert.Equal(string.Empty, list.SelectedValues);

            list.SelectedValues = "r,b";
            Assert.Equal("r,b", list.SelectedValues);
            Assert.Equal("Red,Blue", list.SelectedTexts);
            // Setting SelectedTexts replaces the selection rather than adding to it: after "r,b",
            // setting "Green" leaves only g selected.
            list.SelectedTexts = "Green";
            Assert.Equal(new[] { "g" }, list.SelectedItems.Cast<ListItem>().Select(i => i.Value));
            list.SelectedValues = "";
            Assert.Equal(string.Empty, list.SelectedTexts);

            list.ClearSelection();
            // The assigned ListItem is a new instance, so it is matched to the list's own Green
            // item (ListItem equality compares text and value) rather than by reference.
            list.SelectedItems = new ListItemCollection { new ListItem("Green", "g") };
            Assert.Equal("g", list.SelectedValues);
        }

        [Fact]
        public void ServerControl1_WritesTextInABorderedDiv()
        {
            Assert.Contains("<div style=\"border:black 1px solid;\">Hi</div>", Render(InForm(new ServerControl1 { ID = "One", Text = "Hi" })));
            // With no Text set, the div shows the control's ID in brackets.
            Assert.Contains("<div style=\"border:black 1px solid;\">[Two]</div>", Render(InForm(new ServerControl1 { ID = "Two" })));
        }
    }
}
