/*
 * Base user control that raises plain and command events to its subscribers; each raise method
 * does nothing when no handler is attached.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Torvalio.WebUI.BaseControls
{
    public class BasePublisherUserControl : UserControl
    {
        public event EventHandler BubbleEvent;
        public event CommandEventHandler CommandBubbleEvent;

        protected void OnBubbleEvent(EventArgs e)
        {
            if (BubbleEvent != null)
            {
                BubbleEvent(this, e);
            }
        }

        protected void OnCommandBubbleEvent(CommandEventArgs e)
        {
            if (CommandBubbleEvent != null)
                CommandBubbleEvent(this, e);
        }
    }
}
