/*
 * Shows a fixed 160 by 30 dotted grey box with the control's ID in the designer instead of
 * rendering the control itself, and turns off resizing there.
 */
using System.Web.UI;
using System.Web.UI.Design;
using System.Text;

namespace DalvaRix.Web.Controls
{
    public class ControlsDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            Control ctl = (Control)(this.Component);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<span style=\"display:block; text-align:center; font-size:14px; font-family: Arial; background-color: #eeeeee; padding:2px; border: #cccccc dotted 2px; width:160px; height:30px;line-height:30px;\">{0}</span>", ctl.ID);
            return sb.ToString();
        }

        public override bool AllowResize
        {
            get { return false; }
        }
    }
}
