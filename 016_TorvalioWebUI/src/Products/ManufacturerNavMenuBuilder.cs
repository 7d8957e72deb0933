/*
 * Maps a single manufacturer to a flat ASP.NET menu item: the name as text, the ID as value, and a
 * link built by the URL callback passed to the constructor. No child items are ever added.
 */
using System.Web.UI.WebControls;
using Torvalio.Domain.Products;

namespace Torvalio.WebUI.Products
{
    public class ManufacturerNavMenuBuilder
    {
        public delegate string GetManufacturerUrlFunc( object manufacturerID, object urlName );

        GetManufacturerUrlFunc _getManufacturerUrl;

        public ManufacturerNavMenuBuilder( GetManufacturerUrlFunc getManufacturerUrl )
        {
            _getManufacturerUrl = getManufacturerUrl;
        }

        public MenuItem CreateMenuItem( Manufacturer manufacturer )
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Text = manufacturer.Name;
            menuItem.Value = manufacturer.ManufacturerID;

            menuItem.NavigateUrl = _getManufacturerUrl( manufacturer.ManufacturerID, manufacturer.UrlName );
            return menuItem;
        }
    }
}
