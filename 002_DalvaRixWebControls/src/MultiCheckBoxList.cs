/*
 * Extends the standard check box list so a page can read or set its whole selection in one step:
 * as comma-joined item values, as comma-joined item texts, or as a collection of items. Each
 * getter walks Items in order and gathers the selected ones. Each setter first clears every
 * selection and then selects the matching items, so setting replaces the old selection. All three
 * properties share only the Selected flags of Items, so a selection set through one reads back
 * through the others.
 */
using System;
namespace DalvaRix.Web.Controls {
    using System.ComponentModel;
    using System.ComponentModel.Design;

    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    /// <summary>
    /// 多选控件
    /// </summary>
    [ToolboxData("<{0}:MultiCheckBoxList runat=server></{0}:MultiCheckBoxList>")]
    public class MultiCheckBoxList : System.Web.UI.WebControls.CheckBoxList {

        /// <summary>
        /// 返回选中的项的值，以逗号分隔
        /// </summary>
        [Description("获取或设置选中项的值,以半角逗号分隔"), Bindable(true), Browsable(true)]
        public string SelectedValues {
            // Appends each selected value plus a comma in item order; e.g. items "1" (selected),
            // "2", "3" (selected) give "1,3,".
            get {
                string retValues = string.Empty;
                for (int i = 0; i <= this.Items.Count - 1; i++) {
                    if (this.Items[i].Selected) {
                        retValues += this.Items[i].Value + ",";
                    }
                }
                // Drops the trailing comma, turning "1,3," into "1,3"; with nothing selected the
                // string stays empty.
                if (retValues != string.Empty) {
                    retValues = retValues.Substring(0, retValues.Length - 1);
                }

                return retValues;
            }
            set {
                // Clearing first makes the result depend only on the new value, so an empty string
                // leaves nothing selected.
                this.ClearSelection();
                if (value != string.Empty) {
                    // Entries are compared whole, case-sensitively and untrimmed, so "1, 3"
                    // selects item "1" but not "3", since the second entry is " 3"; items sharing
                    // a value are all selected.
                    string[] selectValues = value.Split(',');
                    for (int i = 0; i <= this.Items.Count - 1; i++) {
                        for (int j = 0; j <= selectValues.Length - 1; j++) {
                            if (selectValues[j] == this.Items[i].Value) {
                                this.Items[i].Selected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 返回选中的项的文本，以逗号分隔
        /// </summary>
        [Description("获取或设置选中项的文本,以半角逗号分隔"), Browsable(true), Bindable(true)]
        public string SelectedTexts {
            get {
                string retTexts = string.Empty;
                for (int i = 0; i <= this.Items.Count - 1; i++) {
                    if (this.Items[i].Selected) {
                        retTexts += this.Items[i].Text + ",";
                    }
                }
                if (retTexts != string.Empty) {
                    retTexts = retTexts.Substring(0, retTexts.Length - 1);
                }

                return retTexts;
            }
            // Works like the SelectedValues setter but matches on Text, so all items with the same
            // text are selected whatever their values.
            set {
                this.ClearSelection();
                if (value != string.Empty) {
                    string[] selectTexts = value.Split(',');
                    for (int i = 0; i <= this.Items.Count - 1; i++) {
                        for (int j = 0; j <= selectTexts.Length - 1; j++) {
                            if (selectTexts[j] == this.Items[i].Text) {
                                this.Items[i].Selected = true;
                            }
                        }
                    }
                }

            }
        }


        /// <summary>
        /// 返回选中的项
        /// </summary>
        [Bindable(true), Browsable(true), Description("获取或设置选中项,返回ListItemCollection")]
        public ListItemCollection SelectedItems {
            get {
                ListItemCollection retSelectedItems = new ListItemCollection();
                for (int i = 0; i <= this.Items.Count - 1; i++) {
                    if (this.Items[i].Selected) {
                        retSelectedItems.Add(this.Items[i]);
                    }
                }
                return retSelectedItems;
            }
            set {
                this.ClearSelection();
                for (int i = 0; i <= this.Items.Count - 1; i++) {
                    for (int j = 0; j <= value.Count - 1; j++) {
                        // Items are matched through ListItem.Equals rather than by position, so a
                        // collection built elsewhere can still select the equal items here.
                        if (this.Items[i].Equals(value[j])) {
                            this.Items[i].Selected = true;
                        }
                    }
                }
            }
        }
    }
}
