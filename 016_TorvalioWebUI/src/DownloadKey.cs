/*
 * Creates and checks encrypted download keys that tie a product to a user, an expiry day and,
 * optionally, an order item. The plain key is productID|userName|expiry date, with |orderItemID
 * added when the item is not "0", and it is encrypted with a shared secret. VerifyKey decrypts the
 * key and compares its parts with the values this instance was built with. It also enforces the
 * expiry and, when downloads are limited, the stored download count.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio;
using Torvalio.Shared.Utilities;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Orders;
using Torvalio.Shared.WebUI;

namespace Torvalio.WebUI
{
    public class DownloadKey
    {
        public enum VerifyStatus
        {
            OK,
            UnknownError,
            Expired,
            InvalidProductID,
            InvalidUser,
            InvalidOrderItemID,
            OverDownloadLimit,
        }

        private string _productID = string.Empty;
        private string _userName = string.Empty;
        private string _orderItemID = string.Empty;
        private string _secretKey = string.Empty;

        /// <summary>
        /// Uses the data layer's secret key; a key verifies only with the same secret it was made
        /// with.
        /// </summary>
        public DownloadKey(string productID, string userName, string orderItemID)
        {
            _productID = productID;
            _userName = userName;
            _orderItemID = orderItemID;
            _secretKey = Torvalio.Shared.DataAccess.DataAccessHelper.SecretKey;
        }

        public DownloadKey(string productID, string userName, string orderItemID, string secretKey)
        {
            _productID = productID;
            _userName = userName;
            _orderItemID = orderItemID;
            _secretKey = secretKey;
        }

        #region Public

        public string GetProductDownloadKey()
        {
            string keyUnencrypted;

            // Expiry is today plus DownloadExpirePeriod days, written in the US short date pattern
            // so that VerifyKey parses it back the same way.
            DateTime dt = DateTime.Today;
            dt = dt.AddDays(DataAccessContext.Configurations.GetDoubleValue("DownloadExpirePeriod"));
            string expireDate = dt.ToString("d", CultureUtilities.USCultureInfo);
            keyUnencrypted = _productID + "|" + _userName + "|" + expireDate;
            if(_orderItemID != "0")
                keyUnencrypted = keyUnencrypted + "|" + _orderItemID;

            return SymmetricEncryption.Encrypt(keyUnencrypted, _secretKey);
        }

        public VerifyStatus VerifyKey(string key, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                string keyUnencrypted = SymmetricEncryption.Decrypt(key, _secretKey);
                // Any failure to decrypt, parse or find a part throws and is caught below as
                // UnknownError. For example, an instance with a non-zero order item fails on
                // data[3] when the key has only three parts.
                string[] data = keyUnencrypted.Split('|');

                string productID = data[0];
                string userName = data[1];
                DateTime dt = DateTime.Parse(data[2], CultureUtilities.USCultureInfo);

                // Checks run in the order user, product, expiry, order item, download limit, and
                // the first failure decides the status; comparisons are case-sensitive.
                if (String.Compare(userName, _userName, false) != 0)
                {
                    errorMessage = "Invalid User. Please log in with the user account that purchased this product";
                    return VerifyStatus.InvalidUser;
                }
                if (String.Compare(productID, _productID, false) != 0)
                {
                    errorMessage = "Invalid download URL.";
                    return VerifyStatus.InvalidProductID;
                }

                // The key stays valid through its whole expiry day: with a period of 3, a key made
                // on day D still works on D+3 and reports Expired from D+4.
                if (DateTime.Today > dt)
                {
                    errorMessage = "This download link has been expired.<br/><br/>";
                    return VerifyStatus.Expired;
                }
                // Whether the order item is checked depends on this instance's value, not on the
                // key.
                if (_orderItemID != "0")
                {
                    string orderItemID = data[3];

                    if (String.Compare(orderItemID, _orderItemID, false) != 0)
                    {
                        errorMessage = "Invalid download URL.";
                        return VerifyStatus.InvalidOrderItemID;
                    }

                    if (!DataAccessContext.Configurations.GetBoolValue("IsUnlimitDownload"))
                    {
                        OrderItem orderItem = DataAccessContext.OrderItemRepository.GetOne(_orderItemID);
                        // The limit is hit once the count equals the setting; with a limit of 5, a
                        // recorded count of 5 already fails.
                        if (orderItem.DownloadCount >= DataAccessContext.Configurations.GetIntValue("NumberOfDownloadCount"))
                        {
                            errorMessage = "This download link has been over download limit.<br/><br/>";
                            return VerifyStatus.OverDownloadLimit;
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                errorMessage = "Error: " + e.Message;
                return VerifyStatus.UnknownError;
            }

            return VerifyStatus.OK;
        }

        #endregion
    }
}
