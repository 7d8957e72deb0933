/*
 * Builds an ASP.NET Menu tree of content menu items and marks the current item as selected.
 * CreateMenuItemWithChildren and PopulateContentMenu call each other: an item that refers to
 * another menu fetches that menu's items and adds them as children, one level deeper each time,
 * until the depth reaches MaxNode. SetSelectedContentMenuItem then walks a tree that has already
 * been built. The current item's ID, its name and the depth limit are kept in ViewState, so they
 * persist across postbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio;
using Torvalio.Shared;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Contents;
using Content = Torvalio.Domain.Contents.Content;
using Torvalio.Domain;
using Torvalio.WebUI.International;

namespace Torvalio.WebUI.Contents
{
    public class BaseContentMenuNavListUserControl : BaseLanguageUserControl
    {
        /// <summary>
        /// Loads the items of the menu parentContentMenuID in the store culture with the ShowTrue
        /// filter, ordered by SortOrder. Each one is appended to item as a child built at
        /// nodeDepth, and building it may recurse further.
        /// </summary>
        private void PopulateContentMenu( int nodeDepth, MenuItem item, string parentContentMenuID )
        {
            IList<ContentMenuItem> list = DataAccessContext.ContentMenuItemRepository.GetByContentMenuID(
                StoreContext.Culture,
                parentContentMenuID,
                "SortOrder",
                BoolFilter.ShowTrue );

            foreach( ContentMenuItem contentMenuItem in list )
            {
                item.ChildItems.Add( CreateMenuItemWithChildren( nodeDepth, contentMenuItem ) );
            }
        }

        /// <summary>
        /// An item matches when its Value equals contentMenuItemID or its Text equals
        /// contentMenuItemName. It is marked selected only when it also matches this control's own
        /// ContentMenuItemID or ContentMenuItemName. Nodes that do not match are searched
        /// depth-first through their children.
        /// </summary>
        protected void SetSelectedContentMenuItem( MenuItem menuItem, string contentMenuItemID, string contentMenuItemName )
        {
            // Checking the current node
            if( menuItem.Value == contentMenuItemID || menuItem.Text == contentMenuItemName )
            {
                if( menuItem.Value == this.ContentMenuItemID || menuItem.Text == this.ContentMenuItemName )
                    menuItem.Selected = true;
            }
            else
            {
                // Checking its children
                foreach( MenuItem childNode in menuItem.ChildItems )
                {
                    if( childNode.Value == contentMenuItemID || childNode.Text == contentMenuItemName )
                    {
                        if( childNode.Value == this.ContentMenuItemID || childNode.Text == this.ContentMenuItemName )
                            childNode.Selected = true;
                        // childNode.Parent is menuItem here, so this call re-enters the first
                        // branch for menuItem and selects the parent too when it matches the
                        // control's own values. The return then stops the scan of the remaining
                        // siblings.
                        SetSelectedContentMenuItem( menuItem, childNode.Parent.Value, childNode.Parent.Text );
                        return;
                    }
                    else
                        SetSelectedContentMenuItem( childNode, contentMenuItemID, contentMenuItemName );
                }
            }
        }

        protected MenuItem CreateMenuItemWithChildren( int nodeDepth, ContentMenuItem contentMenuItem )
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Text = contentMenuItem.Name;
            menuItem.Value = contentMenuItem.ContentMenuItemID;
            menuItem.ToolTip = contentMenuItem.Description;

            // An item whose ReferringMenuID is not "0" links to a sub-menu and may expand it. An
            // item with "0" links straight to one content page, which is loaded to build its URL.
            if( contentMenuItem.ReferringMenuID != "0" )
            {
                menuItem.NavigateUrl = UrlManager.GetContentMenuUrl( contentMenuItem.ContentMenuItemID,
                                                                  contentMenuItem.UrlName );

                // With the default MaxNode of 0 nothing expands. With MaxNode 2 and a root built
                // at depth 1, the root gets depth-2 children, but those children stop there
                // because 2 < 2 is false.
                if( nodeDepth < MaxNode )
                    PopulateContentMenu( nodeDepth + 1, menuItem, contentMenuItem.ReferringMenuID );
            }
            else
            {
                Content content = DataAccessContext.ContentRepository.GetOne( StoreContext.Culture, contentMenuItem.ContentID.ToString() );
                menuItem.NavigateUrl = UrlManager.GetContentUrl( content.ContentID, content.UrlName );
            }

            return menuItem;
        }

        /// <summary>
        /// Reads as "0" until a value is stored, and is compared against item Values in
        /// SetSelectedContentMenuItem.
        /// </summary>
        public string ContentMenuItemID
        {
            get
            {
                if( this.ViewState["ContentMenuItemID"] == null )
                    return "0";
                else
                    return this.ViewState["ContentMenuItemID"].ToString();
            }
            set { this.ViewState["ContentMenuItemID"] = value; }
        }

        public string ContentMenuItemName
        {
            get
            {
                if( this.ViewState["ContentMenuItemName"] == null )
                    return string.Empty;
                else
                    return this.ViewState["ContentMenuItemName"].ToString();
            }
            set { this.ViewState["ContentMenuItemName"] = value; }
        }

        public int MaxNode
        {
            get
            {
                if( this.ViewState["MaxNode"] == null )
                    return 0;
                else
                    return Convert.ToInt32( this.ViewState["MaxNode"] );
            }
            set { this.ViewState["MaxNode"] = value; }
        }
    }
}
