/*
 * Renders a box that looks like a fieldset: a bold title div placed over the top border of a
 * bordered content div, all wrapped in a Panel that carries this control's style attributes. Every
 * property is stored in ViewState under the control ID plus a "$" suffix. The content comes from
 * the FieldsetContent text when that is set. Otherwise the control's own child controls, kept from
 * the inner markup because of ParseChildren(false), are moved into the panel. Width, height and
 * border colour are turned into one inline style string on the content div.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.ComponentModel;


namespace DalvaRix.Web.Controls
{
    [ToolboxData("<{0}:DivFieldset runat=server FieldsetTitle=\"这里是标题\" FieldsetContent=\"这里是内容\"></{0}:DivFieldset>")]
    [DataBindingHandler("System.Web.UI.Design.TextDataBindingHandler, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [PersistChildren(true), ParseChildren(false)]
    [DefaultProperty("FieldsetContent")]
    public class DivFieldset : WebControl
    {
        
        #region enums
        #endregion
        #region constructors

        public DivFieldset()
        { }
        #endregion
        #region properties

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Black")]
        [Description("Fieldset的边框颜色")]
        [Browsable(true)]
        public Color FieldsetBorderColor
        {
            get
            {
                // The key is the ID plus "$Color", so the value depends on the ID in effect when
                // it was set.
                if (this.ViewState[this.ID + "$Color"] != null)
                {
                    return (Color)this.ViewState[this.ID + "$Color"];
                }
                else
                {
                    return Color.Black;
                }
            }
            set
            {
                this.ViewState[this.ID + "$Color"] = value;
            }
        }


        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Description("Fieldset的标题")]
        [Browsable(true)]
        [Localizable(true)]
        public string FieldsetTitle
        {
            get
            {
                if (this.ViewState[this.ID+"$Title"] != null)
                {
                    return this.ViewState[this.ID + "$Title"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "$Title"] = value;
            }
        }

        
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Description("Fieldset的内容")]
        [Browsable(true)]
        [Localizable(true)]
        public string FieldsetContent
        {
            get
            {
                if (this.ViewState[this.ID + "$Content"] != null)
                {
                    return this.ViewState[this.ID + "$Content"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "$Content"] = value;
            }
        }


        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(System.Web.UI.WebControls.Unit), "")]
        [Description("Fieldset的宽度")]
        [Browsable(true)]
        public System.Web.UI.WebControls.Unit FieldsetWidth
        {
            get
            {
                if (this.ViewState[this.ID + "$Width"] != null)
                {
                    return (System.Web.UI.WebControls.Unit)this.ViewState[this.ID + "$Width"];
                }
                else
                {
                    return Unit.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "$Width"] = value;
            }
        }


        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(System.Web.UI.WebControls.Unit), "")]
        [Description("Fieldset的高度")]
        [Browsable(true)]
        public System.Web.UI.WebControls.Unit FieldsetHeight
        {
            get
            {
                if (this.ViewState[this.ID + "$Height"] != null)
                {
                    return (System.Web.UI.WebControls.Unit)this.ViewState[this.ID + "$Height"];
                }
                else
                {
                    return Unit.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "$Height"] = value;
            }
        }
        #endregion
        #region methods
        #endregion
        #region events
        #endregion


        /// <summary>
        /// Created once per instance and filled in during Render.
        /// </summary>
        private Panel panel = new Panel();
        protected override void Render(HtmlTextWriter output)
        {
            panel.ID = this.ID;
            panel.Style.Add("display", "block");
            panel.Style.Add("clear", "left");
            panel.Style.Add("padding", "0");
            panel.Style.Add("margin", "0");

            // Writes this control's style attributes onto the writer, where they attach to the
            // next opening tag, the panel's div.
            this.ControlStyle.AddAttributesToRender(output, panel);

            string contentStyle = "border:";
            // Builds a hex colour from red, green and blue only, leaving out alpha: Color.Black
            // gives "#000000" and pure red gives "#FF0000".
            contentStyle += string.Format("#{0:X2}{1:X2}{2:X2}", FieldsetBorderColor.R, FieldsetBorderColor.G, FieldsetBorderColor.B);
            contentStyle += " 1px solid;";

            // Width and then height are put in front, so the final style reads
            // "height:…;width:…;border:…", using each Unit's string form such as "200px".
            if (!FieldsetWidth.IsEmpty)
            {
                contentStyle = "width:" + FieldsetWidth + ";" + contentStyle;
            }
            if (!FieldsetHeight.IsEmpty)
            {
                contentStyle = "height:" + FieldsetHeight + ";" + contentStyle;
            }

            // Relative positioning moves the title 10px right and 8px down, and its white
            // background covers the border line behind it, much like a legend.
            panel.Controls.Add(new LiteralControl("<div id=\"" + this.ClientID + "_title\" style=\"position:relative;display:inline;left:10px;top:8px;white-space:nowrap;text-align:center;background-color:#ffffff;font-weight:bold\">" + FieldsetTitle + "</div>"));
            panel.Controls.Add(new LiteralControl("<div id=\"" + this.ClientID + "_content\" style=\"" + contentStyle + "\">"));
            // The top margin leaves room for the title that overlaps from above.
            panel.Controls.Add(new LiteralControl("<div style=\"margin:15px 5px 8px 10px;overflow:auto\">"));
            // A non-empty FieldsetContent takes precedence, and the child controls are not
            // rendered.
            if (!string.IsNullOrEmpty(FieldsetContent))
            {
                panel.Controls.Add(new LiteralControl(FieldsetContent));
            }
            else
            {
                if (this.Controls.Count > 0)
                {
                    // Copying into an ArrayList first is needed because adding a control to the
                    // panel removes it from this.Controls, which would change the collection while
                    // it is being enumerated.
                    foreach (Control control in new System.Collections.ArrayList(this.Controls))
                    {
                        panel.Controls.Add(control);
                    }
                }
            } 
            // Closes both the margin div and the content div opened above.
            panel.Controls.Add(new LiteralControl("</div></div>"));

            panel.RenderControl(output);
        }
    }
}
