/*
 * Supplies the default AddThis share-button widget. The constructor stores the widget name, two
 * empty default parameters and an HTML snippet that contains Widget.ParameterCode twice, then
 * builds the Widget from these values. The widget type is set to the same name.
 */
namespace Torvalio.WebUI.Widget
{
	public class AddThisBuilder : WidgetBuilder
	{
		#region Constructor

		public AddThisBuilder()
		{
			_defaultWidgetName = "AddThis";
			_defaultParameter = new string[] { "", "" };
            _defaultCode = "<a class=\"addthis_button\" href=\"http://www.addthis.com/bookmark.php?v=250&amp;username=" + Widget.ParameterCode + " \"\" ><img src=\"http://s7.addthis.com/static/btn/sm-share-en.gif\" width=\"83\" height=\"16\" alt=\"Bookmark and Share\" style=\"border:0\"/></a><script type=\"text/javascript\" src=\"http://s7.addthis.com/js/250/addthis_widget.js#username=" + Widget.ParameterCode + " \"></script>";

			_widgetType = _defaultWidgetName;
			_widget = new Widget( _defaultWidgetName, _defaultCode, _defaultParameter );
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The constructor has already set _widget, so this rebuilds from the defaults only when
		/// _widget is null.
		/// </summary>
		public override void BuildCode()
		{
			if ( _widget == null )
				_widget = new Widget( _defaultWidgetName, _defaultCode, _defaultParameter );
		}

		#endregion
	}
}
