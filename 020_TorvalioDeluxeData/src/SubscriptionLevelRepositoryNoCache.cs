using System;
using System.Data;
using System.Data.Common;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Deluxe.Data
{
    public class SubscriptionLevelRepositoryNoCache : ISubscriptionLevelRepository
    {
        public SubscriptionLevelRepositoryNoCache()
        {
        }

        public SubscriptionLevel GetOne( string subscriptionLevelID )
        {
            string textCommand =
                "SELECT [Level] FROM [SubscriptionLevel] " +
                "WHERE SubscriptionLevelID = @SubscriptionLevelID;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( subscriptionLevelID );

            DataTable table = DataAccess.ExecuteSelect( textCommand, parameters );

            // An unknown ID still yields a SubscriptionLevel, left with the Level its constructor
            // gives, never null.
            SubscriptionLevel subscriptionLevel = new SubscriptionLevel();
            if ( table.Rows.Count > 0 )
                subscriptionLevel.Level = ConvertUtilities.ToInt32( table.Rows[0]["Level"] );

            return subscriptionLevel;
        }
    }
}
