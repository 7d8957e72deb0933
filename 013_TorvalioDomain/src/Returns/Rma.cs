/*
 * Models one return request: which store, customer and order it concerns, the product name and
 * quantity, the reason, the chosen action, a status string, a note and a user name. Related
 * records are linked by string IDs, not object references. GetCustomer and GetRmaAction resolve
 * those IDs through DataAccessContext repositories each time they are read. Rma.Null and IsNull
 * give callers a shared placeholder in place of null. Clone copies the request for editing.
 */
using System;
using Torvalio.Domain;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Returns
{
    public class Rma : ICloneable
    {
        /// <summary>
        /// Every ID field starts as "0" and every text field starts empty, so a fresh request reads
        /// no nulls.
        /// </summary>
        private string _rmaID = "0";
        private string _storeID = "0";
        private string _customerID = "0";
        /// <summary>
        /// Captured when the object is built. DateTime.Today carries the date with a midnight time,
        /// so two requests made the same day get equal RequestDate values.
        /// </summary>
        private DateTime _requestDate = DateTime.Today;
        private string _orderID = "0";
        private string _productName = string.Empty;
        /// <summary>
        /// The quantity starts at zero. The setter accepts any int without a range check.
        /// </summary>
        private int _quantity = 0;
        private string _returnReason = string.Empty;
        private string _rmaActionID = "0";
        private string _requestStatus = string.Empty;
        private string _rmaNote = string.Empty;
        private string _userName = string.Empty;

        public Rma()
        {

        }

        public string RmaID
        {
            get
            {
                return _rmaID;
            }
            set
            {
                _rmaID = value;
            }
        }

        public string StoreID
        {
            get
            {
                return _storeID;
            }
            set
            {
                _storeID = value;
            }
        }

        public string CustomerID
        {
            get
            {
                return _customerID;
            }
            set
            {
                _customerID = value;
            }
        }

        public DateTime RequestDate
        {
            get
            {
                return _requestDate;
            }
            set
            {
                _requestDate = value;
            }
        }

        public string OrderID
        {
            get
            {
                return _orderID;
            }
            set
            {
                _orderID = value;
            }
        }

        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                _productName = value;
            }
        }

        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
            }
        }
        
        public string ReturnReason
        {
            get
            {
                return _returnReason;
            }
            set
            {
                _returnReason = value;
            }
        }

        public string RmaActionID
        {
            get
            {
                return _rmaActionID;
            }
            set
            {
                _rmaActionID = value;
            }
        }

        public string RequestStatus
        {
            get
            {
                return _requestStatus;
            }
            set
            {
                _requestStatus = value;
            }
        }

        public string RmaNote
        {
            get
            {
                return _rmaNote;
            }
            set
            {
                _rmaNote = value;
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }

        /// <summary>
        /// Always returns the same NullRma instance, so a caller can compare by reference or read
        /// IsNull.
        /// </summary>
        public static Rma Null
        {
            get
            {
                return NullRma.Instance;
            }
        }

        /// <summary>
        /// Answers false here. Only the NullRma override answers true.
        /// </summary>
        public virtual bool IsNull
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A shallow copy is enough because the fields are strings, an int and a DateTime. Edits to
        /// the copy stay separate from the original.
        /// </summary>
        public object Clone()
        {
            Rma copy = (Rma) MemberwiseClone();
            return copy;
        }

        /// <summary>
        /// Calls the customer repository with the current CustomerID on every read. Nothing is
        /// cached, so a changed ID or changed stored data shows up on the next access.
        /// </summary>
        public Customer GetCustomer
        {
            get
            {
                return DataAccessContext.CustomerRepository.GetOne( CustomerID );
            }
        }

        /// <summary>
        /// Looks up the action by RmaActionID on each access, in the same way GetCustomer resolves
        /// the customer.
        /// </summary>
        public RmaAction GetRmaAction
        {
            get
            {
                return DataAccessContext.RmaActionRepository.GetOne( RmaActionID );
            }
        }

        /// <summary>
        /// Lists five status names, with All first. RequestStatus is stored as a plain string, so
        /// any mapping to these values happens elsewhere.
        /// </summary>
        public enum RmaStatus
        {
            All,
            New,
            Processing,
            Returned,
            Rejected
        }
    }
}
