using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Deluxe.Domain.BundlePromotion;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Deluxe.Data
{
    public class PromotionGroupRepositoryNoCache : IPromotionGroupRepository
    {
        public PromotionGroupRepositoryNoCache()
        {
        }

        /// <summary>
        /// Always returns a list, empty when the group has no sub-groups, sorted by sub-group ID.
        /// </summary>
        public IList<PromotionGroupSubGroup> GetPromotionGroupSubGroup( string promotionGroupID )
        {
            string textCommand =
                "SELECT PromotionGroupID, PromotionSubGroupID " +
                "FROM [PromotionGroupSubGroup] " +
                "WHERE PromotionGroupID = @PromotionGroupID " +
                "ORDER BY PromotionSubGroupID;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( promotionGroupID );

            DataTable table = DataAccess.ExecuteSelect( textCommand, parameters );

            IList<PromotionGroupSubGroup> list = new List<PromotionGroupSubGroup>();
            foreach ( DataRow row in table.Rows )
            {
                PromotionGroupSubGroup subGroup = new PromotionGroupSubGroup();
                subGroup.PromotionGroupID = row["PromotionGroupID"].ToString();
                subGroup.PromotionSubGroupID = row["PromotionSubGroupID"].ToString();
                list.Add( subGroup );
            }

            return list;
        }
    }
}
