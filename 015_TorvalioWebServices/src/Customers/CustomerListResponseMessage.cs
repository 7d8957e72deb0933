/*
 * Customer list response. The inherited ErrorMessage reports failures, and the required Customers
 * member carries the customer records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;


using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Customers
{
    [DataContract(Name = "CustomerListResponseMessage")]
    public class CustomerListResponseMessage : ResponseMessage
    {
        #region Public properties with Copy Methods

        [DataMember(IsRequired = true)]
        public IList<CustomerConstraints> Customers;
        #endregion
    }
}
