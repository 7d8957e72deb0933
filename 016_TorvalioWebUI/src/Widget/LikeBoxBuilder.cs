/*
 * Supplies the default LikeBox widget. The constructor stores the name, one empty default
 * parameter and an iframe snippet. Widget.ParameterCode appears once, as the href value. It then
 * builds the Widget, and the type is set to the name.
 */
namespace Torvalio.WebUI.Widget
{
	public class LikeBoxBuilder : WidgetBuilder
	{
		#region Constructor

		public LikeBoxBuilder()
		{
			_defaultWidgetName = "LikeBox";

			_defaultParameter = new string[] { "" };
			string keyword = Widget.ParameterCode;
			_defaultCode = "<iframe src=\"http://www.facebook.com/plugins/likebox.php?href=" + keyword + "&amp;width=214&amp;colorscheme=light&amp;show_faces=true&amp;stream=false&amp;header=false&amp;height=252\" scrolling=\"no\" frameborder=\"0\" style=\"border:none; overflow:hidden; width:214px; height:252px;\" allowTransparency=\"true\"></iframe>";

			_widgetType = _defaultWidgetName;
			_widget = new Widget( _defaultWidgetName, _defaultCode, _defaultParameter );
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// This only recreates the widget from the defaults if _widget is null.
		/// </summary>
		public override void BuildCode()
		{
			if ( _widget == null )
				_widget = new Widget( _defaultWidgetName, _defaultCode, _defaultParameter );
		}

		#endregion
	}
}
