/*
 * A small web control that renders its Text inside a black-bordered div, keeping Text in ViewState
 * so it persists across postbacks.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace DalvaRix.Web.Controls {
  [DefaultProperty("Text"), ToolboxData("<{0}:ServerControl1 runat=server></{0}:ServerControl1>")]
  public class ServerControl1 : WebControl {

    [Bindable(true),
    Category("Appearance"),
    DefaultValue(""),
    Localizable(true)]
    public string Text {
      get {
        String s = (String)ViewState["Text"];
        // Until Text is set, the bracketed ID is shown instead, e.g. "[Label1]" for ID Label1.
        return ((s == null) ? "[" + this.ID + "]" : s);
      }

      set {
        ViewState["Text"] = value;
      }
    }

    protected override void RenderContents(HtmlTextWriter output) {
      output.Write("<div style=\"border:black 1px solid;\">");
      output.Write(Text);
      output.Write("</div>");
    }
  }
}
