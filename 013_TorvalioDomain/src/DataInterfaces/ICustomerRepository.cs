/*
 * Declares storage for customers and their shipping addresses. Customers are saved, fetched by ID,
 * user name, e-mail or FBUserID, deleted, searched, exported and listed. Other members update
 * wholesale levels, select by QB export state, set QB data and clear a customer cache. A separate
 * group lists, searches and deletes shipping addresses.
 */
using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ICustomerRepository
    {
        Customer Save( Customer customer );
        Customer GetOne( string customerID );
        string GetIDFromUserName( string userName );
        void Delete( string customerID );
        IList<Customer> SearchCustomer( string sortBy, SearchFilter searchFilter, BoolFilter isWholesale, int startIndex, int endIndex, out int howManyItems );
        /// <summary>
        /// Same filters as SearchCustomer but without index bounds or an out count, so it returns
        /// every match in one list.
        /// </summary>
        IList<Customer> ExportCustomer( string sortBy, SearchFilter searchFilter, BoolFilter isWholesale );
        IList<Customer> GetCustomerByEmail( string email );
        IList<TableSchemaItem> GetTableSchema();
        void UpdateWholesalesLevel( int wholesaleLevel );
        IList<Customer> GetAll( string sortBy );
        IList<Customer> GetLastestCustomers( int limitCount );
        /// <summary>
        /// Takes an export flag and a string named existList, both handed on to the implementation.
        /// </summary>
        IList<Customer> GetByIsQBExported( bool isQBExported, string existList );
        void SetDefaultQBData( string qbListID );
        Customer GetOneByFBUserID( string FBUserID );
        /// <summary>
        /// Shipping address members have their own schema and paged search, keyed by customer ID.
        /// </summary>
        IList<ShippingAddress> GetShippingAddressByCustomerID( string customerID );
        IList<TableSchemaItem> GetShippingAddressTableSchemas();
        IList<ShippingAddress> SearchShippingAddress( String customerID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        void ClearCustomerCache();
        IList<ShippingAddress> GetAllShippingAddress( string sortBy );
        void DeleteAllShippingAddress();
    }
}
