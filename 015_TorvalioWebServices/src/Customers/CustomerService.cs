/*
 * Serves customer listings through the web service. Each list call checks the caller's ticket
 * against WcfSessionPool, turns the request's filter constraints into a SearchFilter, asks
 * CustomerRepository for one page of customers, and maps each domain Customer into a
 * CustomerConstraints contract. ListCustomers and ListWholesales differ only in the BoolFilter
 * they pass to the shared CustomListCustomers. The mapping also reads each customer's
 * subscriptions from the deluxe data context, so every listed customer costs one more repository
 * call. Failures after the ticket check are logged and reported through ErrorMessage.
 */
using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain;
using Torvalio.Deluxe.Domain.Users;
using Torvalio.Domain;
using Torvalio.Domain.Users;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using Torvalio.WebUI;

namespace Torvalio.WebServices.Customers
{
    public class CustomerService : ICustomerService
    {
        /// <summary>
        /// Copies the scalar and tax-exemption fields, the billing address, every shipping address
        /// and every subscription into a new contract. customer.BillingAddress is dereferenced
        /// without a check, so a null billing address throws here; when CustomListCustomers is the
        /// caller, that exception ends up in its catch block.
        /// </summary>
        private CustomerConstraints ConvertCustomerToConstraints( Customer customer )
        {
            CustomerConstraints con = new CustomerConstraints();
            con.AffiliateCode = customer.AffiliateCode;
            con.AffiliateExpireDate = customer.AffiliateExpireDate;
            con.CustomerID = customer.CustomerID;
            con.Email = customer.Email;
            con.IsEnabled = customer.IsEnabled;
            con.IsQBExported = customer.IsQBExported;
            con.IsWholesale = customer.IsWholesale;
            con.MerchantNotes = customer.MerchantNotes;
            con.QBListID = customer.QBListID;
            con.RegisterDate = customer.RegisterDate;
            con.UseBillingAsShipping = customer.UseBillingAsShipping;
            con.UserName = customer.UserName;
            con.WholesaleLevel = customer.WholesaleLevel;

            con.IsTaxExempt = customer.IsTaxExempt;
            con.TaxExemptID = customer.TaxExemptID;
            con.TaxExemptCountry = customer.TaxExemptCountry;
            con.TaxExemptState = customer.TaxExemptState;

            con.BillingAddress = new AddressConstraints();
            con.BillingAddress.Address1 = customer.BillingAddress.Address1;
            con.BillingAddress.Address2 = customer.BillingAddress.Address2;
            con.BillingAddress.City = customer.BillingAddress.City;
            con.BillingAddress.Company = customer.BillingAddress.Company;
            con.BillingAddress.Country = customer.BillingAddress.Country;
            con.BillingAddress.Fax = customer.BillingAddress.Fax;
            con.BillingAddress.FirstName = customer.BillingAddress.FirstName;
            con.BillingAddress.LastName = customer.BillingAddress.LastName;
            con.BillingAddress.Phone = customer.BillingAddress.Phone;
            con.BillingAddress.State = customer.BillingAddress.State;
            con.BillingAddress.Zip = customer.BillingAddress.Zip;

            foreach (Torvalio.Base.Domain.ShippingAddress address in customer.ShippingAddresses)
            {
                ShippingAddressConstraints shippingCon = new ShippingAddressConstraints();

                shippingCon.AliasName = address.AliasName;
                shippingCon.Address1 = address.Address1;
                shippingCon.Address2 = address.Address2;
                shippingCon.City = address.City;
                shippingCon.Company = address.Company;
                shippingCon.Country = address.Country;
                shippingCon.CustomerID = address.CustomerID;
                shippingCon.Fax = address.Fax;
                shippingCon.FirstName = address.FirstName;
                // The domain property is named Residential, while the contract calls it
                // IsResidential.
                shippingCon.IsResidential = address.Residential;
                shippingCon.ShippingAddressID = address.ShippingAddressID;
                shippingCon.IsSameAsBillingAddress = address.IsSameAsBillingAddress;
                shippingCon.LastName = address.LastName;
                shippingCon.Phone = address.Phone;
                shippingCon.State = address.State;
                shippingCon.Zip = address.Zip;

                // The list is created only for the first address, so a customer with no shipping
                // addresses leaves this field as the CustomerConstraints constructor set it.
                if (con.ShippingAddress == null)
                    con.ShippingAddress = new List<ShippingAddressConstraints>();

                con.ShippingAddress.Add( shippingCon );
            }

            // Subscriptions are read from DataAccessContextDeluxe by CustomerID rather than from
            // the customer object, one call per converted customer.
            foreach ( CustomerSubscription customerSub in DataAccessContextDeluxe.CustomerSubscriptionRepository.GetCustomerSubscriptionsByCustomerID(customer.CustomerID) )
            {
                CustomerSubscriptionConstraints customerSubCon = new CustomerSubscriptionConstraints();

                // CustomerID comes from the customer, not the subscription record, so every entry
                // carries the ID the query used.
                customerSubCon.CustomerID = customer.CustomerID;
                customerSubCon.SubscriptionLevelID = customerSub.SubscriptionLevelID;
                customerSubCon.StartDate = customerSub.StartDate;
                customerSubCon.EndDate = customerSub.EndDate;
                customerSubCon.IsActive = customerSub.IsActive;

                // This uses the same lazy creation as the shipping list: zero subscriptions leave
                // CustomerSubscriptions untouched.
                if (con.CustomerSubscriptions == null)
                    con.CustomerSubscriptions = new List<CustomerSubscriptionConstraints>();

                con.CustomerSubscriptions.Add( customerSubCon );
            }

            return con;
        }

        /// <summary>
        /// This is the shared body of both public list methods; boolFiler is handed straight to
        /// SearchCustomer and is the only thing that varies between them.
        /// </summary>
        private CustomerListResponseMessage CustomListCustomers( CustomerListRequestMessage ListMessage, BoolFilter boolFiler )
        {
            CustomerListResponseMessage responseMessage = new CustomerListResponseMessage();

            // A ticket with no session ends the call here, before any repository access, with
            // Customers left unassigned. A null ListMessage throws at this point, outside the try.
            if ( WcfSessionPool.GetSession( ListMessage.Ticket ) == null )
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";

                return responseMessage;
            }

            try
            {
                // Inside the try, a missing SearchFilter reaches the catch no later than the read
                // of StartIndex, so it produces the error text instead of an exception.
                SearchFilter searchFilter = SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );
                int totalCount = 0;
                // StartIndex and EndIndex bound the page the repository returns; "CustomerID" is
                // passed as the field name argument.
                IList<Customer> customers = DataAccessContext.CustomerRepository.SearchCustomer( "CustomerID", searchFilter, boolFiler, ListMessage.SearchFilter.StartIndex,
                                                                                            ListMessage.SearchFilter.EndIndex, out totalCount );

                // The list is assigned before the loop, so an exception during conversion leaves
                // the customers converted so far in the list beside the error message.
                responseMessage.Customers = new List<CustomerConstraints>();

                foreach ( Customer customer in customers )
                {
                    responseMessage.Customers.Add( ConvertCustomerToConstraints( customer ) );
                }
            }
            catch ( Exception exc )
            {
                // Full exception detail stays in the server log; the caller sees only the fixed
                // message.
                WebUtilities.LogError( exc );
                responseMessage.ErrorMessage = "Error: Cannot get customer data from repository";
            }

            return responseMessage;
        }

        /// <summary>
        /// Lists customers with BoolFilter.ShowAll; everything else is the same as ListWholesales.
        /// </summary>
        public CustomerListResponseMessage ListCustomers( CustomerListRequestMessage ListMessage )
        {
            return CustomListCustomers( ListMessage, BoolFilter.ShowAll );
        }

        /// <summary>
        /// Same as ListCustomers except that BoolFilter.ShowTrue is passed; SearchCustomer decides
        /// which customer flag that value is tested against.
        /// </summary>
        public CustomerListResponseMessage ListWholesales( CustomerListRequestMessage ListMessage )
        {
            return CustomListCustomers( ListMessage, BoolFilter.ShowTrue );
        }
    }
}
