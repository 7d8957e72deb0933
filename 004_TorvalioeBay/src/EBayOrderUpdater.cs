/*
 * Imports recent eBay orders as store orders when they include at least one item the store has
 * listed on eBay. CreateUpdateOrdersFromEBayOrder drives the run: it stops early unless a config
 * token is set and more than 30 minutes have passed since the saved update time. It then fetches
 * orders from one day before that time until now, and skips orders that already have link rows.
 * For each remaining order it creates a store order with one summary item, links the order to its
 * listings and refreshes the totals. The saved time in configuration is read by the gate and the
 * window start, and rewritten at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using eBay.Service;
using eBay.Service.Core.Soap;
using Torvalio.Deluxe.Domain.EBay;
using Torvalio.Shared.Utilities;
using Torvalio.Deluxe.Domain.Orders;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.Deluxe.Domain;
using Torvalio.Domain.Tax;
using Torvalio.WebUI;

namespace Torvalio.eBay
{
    public class EBayOrderUpdater
    {
        public EBayOrderUpdater()
        {
            
        }

        private bool IsEBayConfigReady()
        {
            // An empty token means eBay access is not configured, so the whole import is skipped.
            if (DataAccessContext.Configurations.GetValue("eBayConfigToken").ToString().Length <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A missing or unparsable saved time returns true, so bad config never blocks the import.
        /// </summary>
        private bool CheckPastTimeLimit()
        {
            String lastUpdateTimeString = DataAccessContext.Configurations.GetValue("eBayOrderLastestUpdateTime").ToString();
            DateTime lastUpdateTime;

            try
            {
                // This pattern must match the one in SaveUpdateTime so stored values parse back; a
                // null provider means the current culture is used.
                lastUpdateTime = DateTime.ParseExact(lastUpdateTimeString, "yyyy-MM-dd HH:mm tt", null);
            }
            catch
            {
                return true;
            }
            
            // If the saved time is 10:00, a call at 10:20 returns false and the caller stops; a
            // call at 10:31 returns true.
            if (DateTime.Now - lastUpdateTime > TimeSpan.FromMinutes(30))
                return true;
            else
                return false;
        }

        /// <summary>
        /// On a parse failure this seeds a start 30 days back and persists it, so later calls parse
        /// successfully.
        /// </summary>
        private DateTime GetLastestUpdateTime()
        {
            String lastUpdateTimeString = DataAccessContext.Configurations.GetValue("eBayOrderLastestUpdateTime").ToString();
            DateTime lastUpdateTime;
            try
            {
                lastUpdateTime = DateTime.ParseExact(lastUpdateTimeString, "yyyy-MM-dd HH:mm tt", null);
            }
            catch
            {
                // then create one
                DateTime newTime = DateTime.Now.AddDays(-30);
                SaveUpdateTime(newTime); // and save it
                lastUpdateTime = newTime;
            }
            return lastUpdateTime;
        }

        private void SaveUpdateTime(DateTime time)
        {
            String newUpateTimeString = time.ToString("yyyy-MM-dd HH:mm tt");
            DataAccessContext.ConfigurationRepository.UpdateValue(DataAccessContext.Configurations["eBayOrderLastestUpdateTime"], newUpateTimeString);
        }

        public void CreateUpdateOrdersFromEBayOrder()
        {
            if (!IsEBayConfigReady()) return;

            if (!CheckPastTimeLimit()) return;

            EBayAccess ebay = new EBayAccess();
            // Starting one day before the saved time refetches orders near the boundary; the link
            // check in the first loop keeps them from being imported twice.
            DateTime lastUpdateTime = GetLastestUpdateTime().AddDays(-1);

            IList<EBayOrder> orders;

            DateTime now = DateTime.Now;
            
            try
            {
                orders = ebay.GetOrders(lastUpdateTime, now);
            }
            catch (Exception e)
            {
                // The update time is not saved here, so the next call retries the same window.
                SaveLogFile.SaveLog(e);
                return;
            }
            List<EBayOrder> completedOrders = new List<EBayOrder>();
            foreach (EBayOrder order in orders)
            {
                // Link rows exist only for orders this method already imported, so an empty result
                // marks the order as new.
                IList<EBayListOrder> torvalioListOrder = DataAccessContextDeluxe.EBayListRepository.GetEBayListOrderByID(order.OrderID);
                if (torvalioListOrder.Count == 0)
                {
                // This order does not exist
                // then check if the ebay order have any transaction that seen in the eBay Shop inventory
                    foreach (Torvalio.Deluxe.Domain.EBay.EBayOrderTransaction item in order.ItemTransactions)
                    {
                        IList<Torvalio.Deluxe.Domain.EBay.EBayList> eBayLists = DataAccessContextDeluxe.EBayListRepository.GetEBayListByItemNumber(item.ItemNumber);

                        // One matching transaction is enough; the break keeps an order from being
                        // added once per matching item.
                        if (eBayLists.Count > 0)
                        {
                            completedOrders.Add(order);                            
                            break;
                        }
                    }                    
                }
            }

            // Create at least 1 culture needed to create orders
            String cultureID = DataAccessContext.CultureRepository.GetIDByName("en-US");
            Culture culture = DataAccessContext.CultureRepository.GetOne(cultureID);

            foreach (EBayOrder order in completedOrders)
            {
                
                CheckoutDetails details = new CheckoutDetails();
                if (order.CheckoutMessage != null)
                    details.CustomerComments = order.CheckoutMessage;
                else
                    details.CustomerComments = String.Empty;
                details.IsCreatedByAdmin = true;
                details.ShippingAddress = order.ShippingAddress;
                // Orders are placed against store ID "0" with an empty cart, so the computed
                // amount comes from no cart items.
                details.StoreID = "0";
                
                String viewUrls = String.Empty;
                foreach (Torvalio.Deluxe.Domain.EBay.EBayOrderTransaction item in order.ItemTransactions)
                {
                    IList<Torvalio.Deluxe.Domain.EBay.EBayList> eBayLists = DataAccessContextDeluxe.EBayListRepository.GetEBayListByItemNumber(item.ItemNumber);

                    if (eBayLists.Count > 0)
                        viewUrls += eBayLists[0].ViewUrl + "<BR>";
                }
                // Comments are built as HTML with BR tags, and the listing URLs follow a fixed
                // lead-in line.
                viewUrls = "<BR><BR>You can see full detail of order in following URL(s):<BR>" + viewUrls;

                details.CustomerComments += viewUrls;

                Currency currency = DataAccessContext.CurrencyRepository.GetOne(order.Currency);

                OrderCreateService orderCreateService = new OrderCreateService(Cart.Null, details, StoreContext.Culture, currency, String.Empty, String.Empty);
                OrderAmount orderAmount = orderCreateService.GetOrderAmount(Customer.Null).Add(CartItemPromotion.CalculatePromotionShippingAndTax(details, Cart.Null.SeparateCartItemGroups(), Customer.Null));
                Order newOrder = orderCreateService.PlaceOrder(orderAmount, Customer.Null, DataAccessContext.StoreRetriever, StoreContext.Culture);
                newOrder.PaymentMethod = "eBay Payment";
                newOrder.UserName = order.BuyerID + " (eBay user)";
                newOrder.PaymentComplete = order.IsCheckoutCompleted;
                // Save supplies the OrderID that the order item, the link rows and the amount
                // refresh below all depend on.
                newOrder = DataAccessContext.OrderRepository.Save(newOrder);
                OrderItem orderItem = new OrderItem();
                orderItem.OrderID = newOrder.OrderID;

                List<String> itemNameList = new List<String>();
                foreach (Torvalio.Deluxe.Domain.EBay.EBayOrderTransaction item in order.ItemTransactions)
                    itemNameList.Add(item.ItemName + "(" + item.ItemNumber + ")");
                orderItem.Name = "eBay Products :" +
                    string.Join(", ", itemNameList.ToArray());

                // The whole eBay total becomes one line's unit price, converted by the currency's
                // rate: Total 50 with rate 1.25 gives 40.
                orderItem.UnitPrice = ConvertUtilities.ToDecimal(ConvertUtilities.ToDouble(order.Total) / currency.ConversionRate); 

                orderItem.Quantity = 1;
                newOrder.OrderItems.Add(orderItem);
                DataAccessContext.OrderItemRepository.Save(orderItem);

                // Save eBay ListID, orderID to the eBayListOrder table.
                foreach (Torvalio.Deluxe.Domain.EBay.EBayOrderTransaction item in order.ItemTransactions)
                {
                    // Each listing that matches each item number gets its own link row, and these
                    // rows are what the first loop checks on later runs.
                    IList<Torvalio.Deluxe.Domain.EBay.EBayList> eBayLists = DataAccessContextDeluxe.EBayListRepository.GetEBayListByItemNumber(item.ItemNumber);

                    foreach (EBayList eBayList in eBayLists)
                    {
                        EBayListOrder eBayListOrder = new EBayListOrder();
                        eBayListOrder.OrderID = newOrder.OrderID;
                        eBayListOrder.EBayOrderID = order.OrderID;
                        eBayListOrder.ListID = eBayList.ListID;
                        eBayList.EBayListOrders.Add(eBayListOrder);
                        DataAccessContextDeluxe.EBayListRepository.Save(eBayList);
                    }
                }

                OrderEditService orderEditSrvice = new OrderEditService();
                // The refresh runs after the item is saved, so the order totals reflect the single
                // eBay line instead of the empty cart.
                orderEditSrvice.RefreshOrderAmount(newOrder.OrderID);
                        
            }

            // The time is saved only after every order is processed. If an exception escapes the
            // loop, the next call refetches the window, and the link rows skip orders already
            // imported.
            SaveUpdateTime(DateTime.Now);
        }
    }
}
