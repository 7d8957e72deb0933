/*
 * Computes a date window that starts updateRange (30) days before now and ends now.
 * getLastestUpdate returns the start, and that span is then taken back off the current time.
 */
using System;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain.Users;
using Torvalio.Domain.Stores;

namespace Torvalio.Domain.Orders
{
	public class OrderEBayUpdater
	{
        private int updateRange = 30;//days

        private DateTime getLastestUpdate()
        {   
            return DateTime.Now.AddDays(-updateRange);
        }
        
        public void CreateUpdateOrdersFromEBayOrder()
        {
            TimeSpan span = DateTime.Now - getLastestUpdate();
            DateTime dateStart = DateTime.Now.Subtract(span);
            DateTime dateEnd = DateTime.Now;
            
        }
    }
}
