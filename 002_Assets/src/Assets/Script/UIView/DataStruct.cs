/*
 * Defines the reasons the screen can be locked, the kinds of floating UI element, and nine anchor
 * directions for floating UI.
 */
using System.Runtime.Serialization.Formatters.Binary;
namespace Assets.Script.UIView
{
	enum ScreenLockedType
	{
		conn_srv,
		recv_msg,
		popup_ui,
		loading_ui,
		max,
	}
	public enum 浮动UI元素类型
	{
		字体,
		图片字,
		max,
	}
	public enum 浮动UI锚定方向
	{
		左下,
		左,
		左上,
		上,
		右上,
		右,
		右下,
		下,
		中间,
	}
}
