/*
 * Supplies the default LivePerson chat-button widget. The constructor stores the name, five empty
 * default parameters and an HTML table snippet. It then builds the Widget from these values and
 * uses the name as the widget type. BuildCode leaves an existing widget as it is.
 */
namespace Torvalio.WebUI.Widget
{
	public class LivePersonBuilder : WidgetBuilder
	{
		#region Constructor

		public LivePersonBuilder()
		{
			_defaultWidgetName = "LivePerson";
			// There are five empty slots, and Widget.ParameterCode appears five times in the
			// snippet below: twice in the link URL, once in the link target and twice in the image
			// URL.
			_defaultParameter = new string[] { "", "", "", "", "" };
			_defaultCode = "<!-- BEGIN LivePerson Button Code --><div ><table border='0' cellspacing='2' cellpadding='2'><tr><td align='center'><a id=\"_lpChatBtn\" href='https://server.iad.liveperson.net/hc/" + Widget.ParameterCode + "/?cmd=file&file=visitorWantsToChat&site=" + Widget.ParameterCode + "&byhref=1&imageUrl=https://server.iad.liveperson.net/hcp/Gallery/ChatButton-Gallery/English/General/1a' target='chat" + Widget.ParameterCode + "' ><img src='https://server.iad.liveperson.net/hc/" + Widget.ParameterCode + "/?cmd=repstate&site=" + Widget.ParameterCode + "&channel=web&&ver=1&imageUrl=https://server.iad.liveperson.net/hcp/Gallery/ChatButton-Gallery/English/General/1a' name='hcIcon' alt='Chat Button' border=0></a></td> </tr><tr><td align='center'><div style=\"margin-top:5px;\"><span style=\"font-size:10px; font-family:Arial, Helvetica, sans-serif;\"><a href=\"http://solutions.liveperson.com/live-chat\" style=\"text-decoration:none; color:#000\" target=\"_blank\"><b>Live Chat</b></a><span style=\"color:#000\"> by </span><a href=\"http://solutions.liveperson.com/\" style=\"text-decoration:none; color:#FF9900\" target=\"_blank\">LivePerson</a></span></div></td>  </tr> <TR><td align=\"center\"></td></TR></table></div><!-- END LivePerson Button code -->";

			_widgetType = _defaultWidgetName;
			_widget = new Widget( _defaultWidgetName, _defaultCode, _defaultParameter );
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The constructor has already set _widget, so this builds a new widget only when that
		/// field is null.
		/// </summary>
		public override void BuildCode()
		{
			if ( _widget == null )
				_widget = new Widget( _defaultWidgetName, _defaultCode, _defaultParameter );
		}

		#endregion

	}
}
