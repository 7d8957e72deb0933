/*
 * Turns a checked-out cart into a saved order. PlaceOrder or PlaceOrderAnonymous builds the Order
 * from the checkout details, then CreateOrder saves it and walks the cart items in turn. For each
 * item it creates a recurring profile when the item recurs, saves an order item, moves uploaded
 * option files, issues gift certificates and deducts stock. After the loop it records coupon use
 * once and lowers the applied gift certificate's balance once. The cart, checkout details,
 * culture, currency and recurring payment result are set by the constructor and shared by every
 * step.
 */
#region using
using System;
using System.Transactions;
using LumenWorks.Framework.IO.Csv;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Products;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Shipping;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Base.Domain;
#endregion

namespace Torvalio.Domain.Orders
{
    public class OrderCreateService
    {
        public enum RecurringDate
        {
            RegularBegin, RegularEnd, TrialBegin, TrialEnd
        };

        public enum RecurringUnit
        {
            day, week, month, year
        };

        // Ensure that the Recurring Name doesn't exceed this max length when creating Recurring Payments
        private const int MaximumRecurringDescriptionLength = 254;

        private Cart _shoppingCart;
        private CheckoutDetails _checkoutDetails;
        private Culture _culture;
        private Currency _currency;
        private string _affiliateCode;
        private string _visitorIP;
        /// <summary>
        /// Gives the gateway reference ID for each recurring cart item. The six-argument
        /// constructor leaves it at its default null, and CreateOrder reads it only for cart items
        /// whose IsRecurring is true.
        /// </summary>
        private RecurringPaymentResult _recurringPaymentResult;

        /// <summary>
        /// Returns the period a recurring item starts in: "Trial" when it has at least one trial
        /// cycle, otherwise "Regular". CreateOrderItem stores this on the order item's recurring
        /// record.
        /// </summary>
        private string ItemRecurringPeriod( ICartItem cartItem )
        {
            if ( cartItem.RecurringNumberOfTrialCycles > 0 )
                return "Trial";
            else
                return "Regular";
        }

        /// <summary>
        /// Runs the calculator on a group holding only this cart item, so the amounts handed to the
        /// cart item's name builder cover this item alone and not the whole cart.
        /// </summary>
        private string GetOrderItemName( ICartItem cartItem, Customer customer )
        {
            OrderCalculator calculator = new OrderCalculator();

            OrderAmountPackage package = calculator.CalculatePackage(
                _checkoutDetails, new CartItemGroup( new ICartItem[] { cartItem } ), customer );

            return cartItem.GetOrderItemName( _culture, _currency, package );
        }

        /// <summary>
        /// Builds the summary text stored on a recurring profile. Shipping and handling are added
        /// together, so shipping 5 and handling 1.5 give "RegularShipping: 6.50". Trial figures are
        /// appended only when the item has trial cycles.
        /// </summary>
        private string CreateRecurringDescription( ICartItem cartItem, OrderAmountPackage orderAmountPackage )
        {
            string returnString = String.Format( "RegularShipping: {0:f2}, RegularTax: {1:f2}, Discount: {2:f2}",
                orderAmountPackage.RecurringRegularAmount.ShippingCost +
                orderAmountPackage.RecurringRegularAmount.HandlingFee,
                orderAmountPackage.RecurringRegularAmount.Tax,
                orderAmountPackage.RecurringRegularAmount.Discount );

            if ( cartItem.RecurringNumberOfTrialCycles > 0 )
            {
                returnString += String.Format( ", TrialShipping: {0:f2}, TrialDiscount: {1:f2}, TrialTax: {2:f2}",
                    orderAmountPackage.RecurringTrialAmount.ShippingCost +
                    orderAmountPackage.RecurringTrialAmount.HandlingFee,
                    orderAmountPackage.RecurringTrialAmount.Discount,
                    orderAmountPackage.RecurringTrialAmount.Tax );
            }

            // Keeps the text within 254 characters: a longer string is cut to its first 251
            // characters and "..." is appended, giving exactly 254.
            if ( returnString.Length > MaximumRecurringDescriptionLength )
                returnString = String.Format( "{0}...", returnString.Substring( 0, MaximumRecurringDescriptionLength - 3 ) );

            return returnString;
        }

        /// <summary>
        /// Marks the stored PayPal IPN as having created its profile and saves it. It then writes a
        /// payment log against the order that copies the IPN's raw response. The IPN ID must come
        /// from GetIpnIDByReferenceID, as CreateRecurringProfile does.
        /// </summary>
        private void ProcessPayPalIpn( string ipnID, Order order )
        {
            PayPalIpn ipn = DataAccessContext.PayPalIpnRepository.GetOne( ipnID );
            ipn.IsRecurringProfileCreated = true;

            DataAccessContext.PayPalIpnRepository.Save( ipn );

            PaymentLog paymentLog = new PaymentLog();
            paymentLog.OrderID = order.OrderID;
            paymentLog.PaymentResponse = ipn.IpnResponse;
            paymentLog.PaymentGateway = "PayPal Pro";
            paymentLog.PaymentType = "PayPalRecurringCreate";

            DataAccessContext.PaymentLogRepository.Save( paymentLog );
        }

        /// <summary>
        /// Fills a new profile from the cart item's schedule and from the single-item amount
        /// package, with status New and sequence 0. Shipping fields are shipping cost plus handling
        /// fee.
        /// </summary>
        private RecurringProfile CreateRecurringProfile( ICartItem cartItem, OrderAmountPackage orderAmountPackage, RecurringPaymentResult paymentRecurringResult, int index, Order order )
        {
            RecurringProfile recurringProfile = new RecurringProfile();
            recurringProfile.ReferenceID = paymentRecurringResult.GetRecurringIDByCartItemID( cartItem.CartItemID );
            recurringProfile.RecurringStatus = SystemConst.RecurringStatus.New.ToString();
            recurringProfile.RecurringInterval = cartItem.RecurringInterval;
            recurringProfile.RecurringIntervalUnit = cartItem.RecurringIntervalUnit;
            recurringProfile.RecurringNumberOfCycles = cartItem.RecurringNumberOfCycles;
            recurringProfile.RecurringNumberOfTrialCycles = cartItem.RecurringNumberOfTrialCycles;
            recurringProfile.SetRecurringPeriod( cartItem.RecurringInterval, cartItem.RecurringIntervalUnit, cartItem.RecurringNumberOfCycles, cartItem.RecurringNumberOfTrialCycles );
            recurringProfile.RecurringSequence = 0;
            recurringProfile.UpdateTime = DateTime.Now;
            recurringProfile.TrialPrice = orderAmountPackage.RecurringTrialAmount.Total;
            recurringProfile.RegularPrice = orderAmountPackage.RecurringRegularAmount.Total;
            recurringProfile.RecurringDescription = CreateRecurringDescription( cartItem, orderAmountPackage );
            recurringProfile.RegularShipping = orderAmountPackage.RecurringRegularAmount.ShippingCost + orderAmountPackage.RecurringRegularAmount.HandlingFee;
            recurringProfile.RegularTax = orderAmountPackage.RecurringRegularAmount.Tax;
            recurringProfile.RegularDiscount = orderAmountPackage.RecurringRegularAmount.Discount;
            recurringProfile.TrialShipping = orderAmountPackage.RecurringTrialAmount.ShippingCost + orderAmountPackage.RecurringTrialAmount.HandlingFee;
            recurringProfile.TrialTax = orderAmountPackage.RecurringTrialAmount.Tax;
            recurringProfile.TrialDiscount = orderAmountPackage.RecurringTrialAmount.Discount;

            // The repository's return value replaces the local object, so the second save below
            // works on the persisted profile.
            recurringProfile = DataAccessContext.RecurringProfileRepository.Save( recurringProfile );
            String ipnID = DataAccessContext.PayPalIpnRepository.GetIpnIDByReferenceID( recurringProfile.ReferenceID );

            // Only when an IPN is already stored under this reference ID is it processed and the
            // profile moved to CreateVerified and saved again. Otherwise the profile stays New.
            if ( !String.IsNullOrEmpty( ipnID ) )
            {
                ProcessPayPalIpn( ipnID, order );

                recurringProfile.RecurringStatus = SystemConst.RecurringStatus.CreateVerified.ToString();
                recurringProfile = DataAccessContext.RecurringProfileRepository.Save( recurringProfile );
            }

            return recurringProfile;
        }

        /// <summary>
        /// Builds the order item from three sources: the cart item gives quantity, options and a
        /// price based on the customer's wholesale status, the product read for this store gives
        /// Sku and Model, and the checkout map gives the gift registry item. The returned item is
        /// not saved here; CreateOrder saves it.
        /// </summary>
        private OrderItem CreateOrderItem( string orderID, ICartItem cartItem, Customer customer, RecurringProfile recurringProfile, String storeID )
        {
            OrderItem orderItem = new OrderItem();
            Product product = DataAccessContext.ProductRepository.GetOne( _culture, cartItem.ProductID, storeID );

            orderItem.OrderID = orderID;
            orderItem.ProductID = cartItem.ProductID;
            orderItem.Name = GetOrderItemName( cartItem, customer );
            orderItem.Quantity = cartItem.Quantity;
            orderItem.Sku = product.Sku;
            orderItem.Model = product.Model;
            orderItem.UnitPrice = cartItem.GetCheckoutUnitPrice( customer.GetWholesaleStatus() );
            orderItem.GiftRegistryItemID = ConvertUtilities.ToInt32( _checkoutDetails.CartItemIDToGiftRegistryIDMap[cartItem.CartItemID] ).ToString();

            orderItem.UploadFile = cartItem.Options.GetUploadedListString( _culture, _currency );

            // Recurring fields are set only for recurring items; RecurringProfile.Null is passed
            // for the others, so this check uses the cart item's recurring flag.
            if ( cartItem.IsRecurring )
            {
                orderItem.RecurringID = recurringProfile.RecurringID;
                orderItem.OrderItemRecurring.RecurringStatus = SystemConst.RecurringStatus.New.ToString();
                orderItem.OrderItemRecurring.RecurringPeriod = ItemRecurringPeriod( cartItem );
                orderItem.OrderItemRecurring.UpdateTime = DateTime.Now;
            }

            return orderItem;
        }

        /// <summary>
        /// For each option that holds a temporary upload, moves the file under a name built from
        /// the saved order item. A trailing " (...)" part is dropped first.
        /// </summary>
        private void MoveUploadedFilesToActualFolder( OrderItem orderItem, ICartItem cartItem )
        {
            // Move the user uploaded files to appropriate folders
            foreach ( OptionItemValue value in cartItem.Options )
            {
                if ( value.TempUploadedFile != null )
                {
                    string fileName = orderItem.GenerateUploadedFileName( value.GetDisplayedName( _culture, _currency ) );
                    // Example: "photo.jpg (12)" splits into "photo.jpg" and "12)"; the last piece
                    // ends with ")", so the pieces before it are joined without a separator,
                    // giving "photo.jpg". "my (1) pic.jpg" ends in "pic.jpg", so the name stays
                    // whole.
                    string[] splitString = fileName.Split( new string[] { " (" }, StringSplitOptions.None );
                    string fileNameWithoutAID = String.Empty;
                    if ( splitString[splitString.Length - 1].EndsWith( ")" ) )
                    {
                        for ( int i = 0; i < splitString.Length - 1; i++ )
                        {
                            fileNameWithoutAID += splitString[i];
                        }
                    }
                    else
                    {
                        fileNameWithoutAID = fileName;
                    }

                    value.TempUploadedFile.MoveToActualFolder( fileNameWithoutAID );
                }
            }
        }

        /// <summary>
        /// Only gift certificate items produce certificates, and the product is cast to
        /// GiftCertificateProduct for them. One certificate is created per unit, so quantity 3
        /// gives three certificates, each tied to the same saved OrderItemID.
        /// </summary>
        private void CreateGiftCertificates( OrderItem orderItem, ICartItem cartItem )
        {
            if ( cartItem.IsGiftCertificate )
            {
                GiftCertificateProduct product = (GiftCertificateProduct)cartItem.Product;
                for ( int i = 0; i < cartItem.Quantity; i++ )
                {
                    GiftCertificate giftCertificate = product.GenerateGiftCertificate( orderItem.OrderItemID, cartItem.GiftDetails );
                    DataAccessContext.GiftCertificateRepository.Create( giftCertificate );
                }

            }
        }

        /// <summary>
        /// Promotion items leave stock untouched. Otherwise the product loses the ordered quantity
        /// against its stock-tracked options, and for a kit each component is read, reduced and
        /// saved on its own before the kit product itself is saved.
        /// </summary>
        private void UpdateProductStock( ICartItem cartItem, Culture culture, String storeID )
        {
            if ( !cartItem.IsPromotion )
            {
                Product product = cartItem.Product;
                product.DeductStock( cartItem.Quantity, cartItem.Options.GetUseStockOptionItemIDs() );

                if ( product.IsProductKit )
                {
                    foreach ( ProductKitItemValue value in cartItem.ProductKits )
                    {
                        Product kitProduct = DataAccessContext.ProductRepository.GetOne( culture, value.ProductID, storeID );
                        // Component stock falls by its per-kit quantity times the kits ordered, so
                        // 2 per kit and 3 kits deduct 6. Components pass no option IDs.
                        kitProduct.DeductStock( value.Quantity * cartItem.Quantity, new string[] { } );
                        DataAccessContext.ProductRepository.Save( kitProduct );
                    }
                }

                DataAccessContext.ProductRepository.Save( product );
            }
        }

        /// <summary>
        /// A null or empty coupon ID skips this step. Otherwise the coupon's use count rises by
        /// exactly one per order, however many items used it, and the customer's user name is
        /// recorded for once-per-customer limits.
        /// </summary>
        private void UpdateCouponUsage( string couponID, Customer customer )
        {
            if ( !String.IsNullOrEmpty( couponID ) )
            {
                Coupon coupon = DataAccessContext.CouponRepository.GetOne( couponID );
                coupon.CurrentQuantity += 1;
                coupon.UpdateOnceUsageQuantityCustomer( customer.UserName );

                DataAccessContext.CouponRepository.Update( coupon );
            }
        }

        /// <summary>
        /// Subtracts the amount applied to this order from the certificate's remaining value, with
        /// a floor of zero: 20 remaining and 25 applied leaves 0. Nothing happens when no
        /// certificate was used.
        /// </summary>
        private void UpdateGiftCertificateRemainValue( OrderAmount orderAmount )
        {
            if ( !_checkoutDetails.GiftCertificate.IsNull )
            {
                GiftCertificate giftCertificate = _checkoutDetails.GiftCertificate;
                giftCertificate.RemainValue -= orderAmount.GiftCertificate;
                if ( giftCertificate.RemainValue < 0 )
                    giftCertificate.RemainValue = 0;

                DataAccessContext.GiftCertificateRepository.Update( giftCertificate );
            }
        }

        private bool HasAnyRecurringProduct()
        {
            foreach ( ICartItem cartItem in _shoppingCart.CartItems )
            {
                if ( cartItem.IsRecurring )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Order of steps: the recurring flag is set before the first save, so it is stored with
        /// the order. The order is saved first because each order item needs its OrderID. Per-item
        /// steps run in cart order, and coupon and gift certificate updates run once at the end.
        /// </summary>
        private Order CreateOrder( Order order, Customer customer, OrderAmount orderAmount, String storeID, Culture culture )
        {
            order.ContainsRecurring = HasAnyRecurringProduct();
            order = DataAccessContext.OrderRepository.Save( order );

            int recurringProfileIndex = 0;

            foreach ( ICartItem cartItem in _shoppingCart.CartItems )
            {
                RecurringProfile recurringProfile = RecurringProfile.Null;

                if ( cartItem.IsRecurring )
                {
                    OrderCalculator calculator = new OrderCalculator();
                    // Each recurring item gets its own single-item amount package, so its trial
                    // and regular prices cover that item alone.
                    OrderAmountPackage orderAmountPackage = calculator.CalculatePackage( _checkoutDetails, new CartItemGroup( new ICartItem[] { cartItem } ), customer );
                    recurringProfile = CreateRecurringProfile( cartItem, orderAmountPackage, _recurringPaymentResult, recurringProfileIndex, order );
                    recurringProfileIndex++;
                }

                // Non-recurring items pass RecurringProfile.Null. The saved item returned by the
                // repository is what the file move and gift certificate steps use.
                OrderItem orderItem = CreateOrderItem( order.OrderID, cartItem, customer, recurringProfile, storeID );
                orderItem = DataAccessContext.OrderItemRepository.Save( orderItem );

                MoveUploadedFilesToActualFolder( orderItem, cartItem );
                CreateGiftCertificates( orderItem, cartItem );
                UpdateProductStock( cartItem, culture, storeID );
            }

            UpdateCouponUsage( order.CouponID, customer );
            UpdateGiftCertificateRemainValue( orderAmount );

            return order;
        }

        /// <summary>
        /// Takes the recurring payment result needed when the cart holds recurring items.
        /// </summary>
        public OrderCreateService( Cart shoppingCart, CheckoutDetails checkoutDetails,
            Culture culture, Currency currency, string affiliateCode, string visitorIP, RecurringPaymentResult recurringPaymentResult )
        {
            _shoppingCart = shoppingCart;
            _checkoutDetails = checkoutDetails;
            _culture = culture;
            _currency = currency;
            _visitorIP = visitorIP;
            _affiliateCode = affiliateCode;
            _recurringPaymentResult = recurringPaymentResult;
        }

        /// <summary>
        /// Takes no recurring payment result, so _recurringPaymentResult keeps its default null.
        /// </summary>
        public OrderCreateService( Cart shoppingCart, CheckoutDetails checkoutDetails,
            Culture culture, Currency currency, string affiliateCode, string visitorIP )
        {
            _shoppingCart = shoppingCart;
            _checkoutDetails = checkoutDetails;
            _culture = culture;
            _currency = currency;
            _visitorIP = visitorIP;
            _affiliateCode = affiliateCode;

        }

        /// <summary>
        /// Totals the cart with its items split into groups by SeparateCartItemGroups. PlaceOrder
        /// and PlaceOrderAnonymous take an OrderAmount as input.
        /// </summary>
        public OrderAmount GetOrderAmount( Customer customer )
        {
            OrderCalculator calculator = new OrderCalculator();

            return calculator.Calculate( _checkoutDetails, _shoppingCart.SeparateCartItemGroups(), customer );
        }

        /// <summary>
        /// Computes the package for all cart items taken as one group, unlike GetOrderAmount's
        /// separated groups.
        /// </summary>
        public OrderAmountPackage GetOrderAmountPackage( Customer customer )
        {
            OrderCalculator calculator = new OrderCalculator();

            return calculator.CalculatePackage( _checkoutDetails, _shoppingCart.GetAllCartItems(), customer );
        }

        /// <summary>
        /// Places an order with no customer account. Customer.Null is passed on, so item names,
        /// prices and coupon use are all computed for that null customer.
        /// </summary>
        public Order PlaceOrderAnonymous( OrderAmount orderAmount, String userName, Address billingAddress, String email,
            IStoreRetriever storeRetriever, Culture culture )
        {
            Order order = _checkoutDetails.CreateOrderAnonymous(
                userName, billingAddress, email, _currency, orderAmount, _visitorIP, storeRetriever );
            return CreateOrder( order, Customer.Null, orderAmount, storeRetriever.GetCurrentStoreID(), culture );
        }

        /// <summary>
        /// Places an order for a signed-in customer, using the current store for product lookups
        /// and stock.
        /// </summary>
        public Order PlaceOrder( OrderAmount orderAmount, Customer customer, IStoreRetriever storeRetriever, Culture culture )
        {
            Order order = _checkoutDetails.CreateOrder( customer, _currency, orderAmount, _visitorIP, storeRetriever );
            return CreateOrder( order, customer, orderAmount, storeRetriever.GetCurrentStoreID(), culture );
        }
    }
}
