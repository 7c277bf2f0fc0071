/*
 * Defines the Position values that place the pager, and an empty Utils class.
 */
using System.Web;

namespace OBDELIA.Web.UI.WebControls
{
    /// <summary>
    /// 控件定位
    /// </summary>
    public enum Position
    {
        Top,
        Bottom,
        Both
    }
   

    public class Utils
    {
         
        public Utils()
        {
            
        }
    }
}
