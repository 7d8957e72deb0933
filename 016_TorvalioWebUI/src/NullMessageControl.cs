/*
 * An IMessageControl whose display methods discard every message, error and exception. Its private
 * constructor leaves Instance as the only object, and callers needing a message control can use
 * it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio.WebAppLib;
using Torvalio.Domain;

namespace Torvalio.WebUI
{
    public class NullMessageControl : IMessageControl
    {
        /// <summary>
        /// Created once by the static initializer, so Instance never returns null.
        /// </summary>
        private static NullMessageControl _instance = new NullMessageControl();

        private NullMessageControl()
        {
            // Do nothing.
        }

        public void DisplayMessage( String text, params object[] parameters )
        {
            // Do nothing.
        }

        public void DisplayError( String text, params object[] parameters )
        {
            // Do nothing.
        }

        public void DisplayException( Exception ex )
        {
            // Do nothing.
        }

        public static NullMessageControl Instance
        {
            get
            {
                return _instance;
            }
        }

    }
}
