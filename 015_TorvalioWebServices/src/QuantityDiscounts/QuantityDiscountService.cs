/*
 * Lists discount groups for a caller that holds a valid session. ListQuantityDiscounts checks the
 * ticket, converts the request's filter into a domain search filter, and queries the discount
 * group repository for the requested index window. It then maps each DiscountGroup, with its
 * rules, to wire contracts through ConvertQuantityDiscountToConstraints. Failures inside the try
 * come back in ErrorMessage instead of as exceptions.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Discounts;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Cultures;
using Torvalio.WebServices.Products;
using Torvalio.WebServices.Security;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.QuantityDiscounts
{
    public class QuantityDiscountService : IQuantityDiscountService
    {
        #region Private Methods

        /// <summary>
        /// Copies the group's fields and then each rule in enumeration order. A group with two
        /// rules yields two rule contracts; a group with none leaves DiscountRules null.
        /// </summary>
        private QuantityDiscountConstraints ConvertQuantityDiscountToConstraints( DiscountGroup quantityDiscount )
        {
            QuantityDiscountConstraints result = new QuantityDiscountConstraints();

            result.DiscountGroupID = quantityDiscount.DiscountGroupID;
            result.DiscountType = quantityDiscount.DiscountType;
            result.GroupName = quantityDiscount.GroupName;

            result.ProductOptionDiscount = quantityDiscount.ProductOptionDiscount;

            foreach (DiscountRule rule in quantityDiscount.DiscountRules)
            {
                QuantityDiscountRuleConstraints ruleConstraints = new QuantityDiscountRuleConstraints();
                ruleConstraints.Amount = rule.Amount;
                ruleConstraints.DiscountGroupID = rule.DiscountGroupID;
                ruleConstraints.DiscountRuleID = rule.DiscountRuleID;
                ruleConstraints.Percentage = rule.Percentage;
                ruleConstraints.ToItems = rule.ToItems;

                // The list is created on the first rule, so it exists only once at least one rule
                // has been copied.
                if (result.DiscountRules == null)
                    result.DiscountRules = new List<QuantityDiscountRuleConstraints>();

                result.DiscountRules.Add( ruleConstraints );
            }

            return result;
        }

        #endregion

        #region IQuantityDiscountService Members

        public QuantityDiscountListResponseMessage ListQuantityDiscounts( QuantityDiscountListRequestMessage ListMessage )
        {
            // This check runs outside the try, so anything thrown here, such as from a null
            // ListMessage, reaches the caller. A null session returns early with QuantityDiscounts
            // unset.
            if (WcfSessionPool.GetSession( ListMessage.Ticket ) == null)
            {
                QuantityDiscountListResponseMessage errorResult = new QuantityDiscountListResponseMessage();
                errorResult.ErrorMessage = "Error: Authentication is failed.";
                return errorResult;
            }

            QuantityDiscountListResponseMessage result = new QuantityDiscountListResponseMessage();

            try
            {
                Torvalio.Base.Domain.SearchFilter searchFilter = SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );

                int totalCount = 0;
                // StartIndex and EndIndex are read straight from the request's SearchFilter, so a
                // null SearchFilter fails by this line at the latest and ends in the catch below.
                IList<DiscountGroup> objs = DataAccessContext.DiscountGroupRepository.SearchDiscountGroup( "DiscountGroupID", searchFilter, ListMessage.SearchFilter.StartIndex, ListMessage.SearchFilter.EndIndex, out totalCount );

                // The list is assigned before the loop, so if a conversion throws, the groups
                // already added stay in the response next to the error message.
                result.QuantityDiscounts = new List<QuantityDiscountConstraints>();

                foreach (DiscountGroup obj in objs)
                {
                    result.QuantityDiscounts.Add(
                        ConvertQuantityDiscountToConstraints( obj ) );
                }
            }
            catch (Exception ex)
            {
                WebUtilities.LogError( ex );
                result.ErrorMessage = "Error: Cannot get quantity discounts from repository";
            }

            return result;
        }

        #endregion
    }
}
