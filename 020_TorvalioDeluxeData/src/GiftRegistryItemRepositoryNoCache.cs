using System.Data.Common;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Deluxe.Data
{
    public class GiftRegistryItemRepositoryNoCache : IGiftRegistryItemRepository
    {
        public GiftRegistryItemRepositoryNoCache()
        {
        }

        public void AddHasQuantity( string giftRegistryItemID, int quantity )
        {
            // The increment is done in SQL on the stored value. A negative quantity lowers it, and
            // an unknown ID updates no row without any error.
            string textCommand =
                "UPDATE [GiftRegistryItem] SET HasQuantity = HasQuantity + @Quantity " +
                "WHERE GiftRegistryItemID = @GiftRegistryItemID;";

            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterInt32( quantity );
            parameters[1] = DataAccess.CreateParameterString( giftRegistryItemID );

            DataAccess.ExecuteNonQuery( textCommand, parameters );
        }
    }
}
