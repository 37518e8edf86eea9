/*
 * Gives a web control its design-time behavior. It blocks resizing on the design surface. It also
 * replaces the control's real rendering with a gray dotted placeholder that shows the control's
 * ID.
 */
using System.Text;
namespace DalvaRix.Web.Controls {
    using System.ComponentModel;
    using System.ComponentModel.Design;

    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class WebControlsDesigner : ControlDesigner {
        #region 重载属性
        //禁止改变控件大小 
        public override bool AllowResize {
            get {
                return false;
            }
        }

        #endregion

        #region 重载方法
        //产生呈现给设计时生成的HTML。 

        public override string GetDesignTimeHtml() {
            //获取当前的WebControl控件。 
            WebControl currentControl = (WebControl)this.Component;
            // Because of the cast above, only WebControl-derived controls can use this designer.
            // The placeholder takes its width and height from the control's Width and Height.
            StringBuilder sb = new StringBuilder();
            //重新定义控件的显示样式。 
            sb.AppendFormat(@"<span style=""display:block; align:center; valign:middle; font-size:small; font-family: Arial; background-color: #eeeeee; padding:2px; border: #cccccc dotted 2px; width:{0}; height:{1};""><center>{2}</center></span>",
                currentControl.Width, currentControl.Height, currentControl.ID);
            return sb.ToString();
        }
        #endregion
    }
}
