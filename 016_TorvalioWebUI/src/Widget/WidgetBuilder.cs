/*
 * Base for widget builders. Subclass constructors fill the protected default fields and _widget,
 * and the read-only properties expose them. BuildCode is the step that WidgetDirector.Construct
 * calls.
 */
namespace Torvalio.WebUI.Widget
{
	public abstract class WidgetBuilder
	{
		#region Fields

		/// <summary>
		/// WidgetDirector reads Widget's configuration names, so this field must be set before the
		/// director's configuration properties are read.
		/// </summary>
		protected Widget _widget;
        protected string _widgetType;

        protected string _defaultCode;
        protected string _defaultWidgetName;
        protected string[] _defaultParameter;

        #endregion

        #region Public Properties

        public Widget Widget
        {
            get { return _widget; }
        }

        public string WidgetType
        {
            get { return _widgetType; }
        }

        public string DefaultCode
        {
            get { return _defaultCode; }
        }

        public string DefaultWidgetName
        {
            get { return _defaultWidgetName; }
        }

        public string[] DefaultParameter
        {
            get { return _defaultParameter; }
        }
        #endregion

        #region Public Methods

        public abstract void BuildCode();

        #endregion
	}
}
