/*
 * Base user control that finds a message control anywhere on the page by the ID set through
 * MessageControlID. When none is found, derived controls get NullMessageControl.Instance, so they
 * can report messages without null checks.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Torvalio.Domain.Products;
using Torvalio.Domain.Stores;
using Torvalio.Domain;
using Torvalio.WebAppLib;
using Torvalio.Deluxe.Domain.Orders;

namespace Torvalio.WebUI.BaseControls
{
    public class BaseUserControl : BaseAjaxUserControl
    {
        private string _messageControlID;
        private IMessageControl _messageControl;

        #region Private
        private IMessageControl GetMessageControl()
        {
            IMessageControl messageControl;

            if ( !string.IsNullOrEmpty( _messageControlID ) )
            {
                messageControl = ( IMessageControl )WebUtilities.FindControlRecursive( Page, _messageControlID );

                if ( messageControl != null )
                    return messageControl;
            }

            return null;
        }
        #endregion

        #region Protected

        /// <summary>
        /// A found control is cached for the life of this instance, so set MessageControlID before
        /// the first access. A miss is not cached, and the page is searched again next time.
        /// </summary>
        protected IMessageControl MessageControl
        {
            get
            {
                if ( _messageControl == null )
                    _messageControl = GetMessageControl();

                if ( _messageControl == null )
                    return NullMessageControl.Instance;

                return _messageControl;
            }
        }

        #endregion

        public string MessageControlID
        {
            get { return _messageControlID; }
            // Surrounding spaces are trimmed; a blank ID makes the lookup skip the search.
            set { _messageControlID = value.ToString().Trim(); }
        }
    }
}
