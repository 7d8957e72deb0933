/*
 * Currency list response. Currencies is null after a failed session check and may hold a partial
 * list when ErrorMessage reports a conversion failure.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Currencies
{
    [DataContract(Name = "CurrencyListResponseMessage")]
    public class CurrencyListResponseMessage : ResponseMessage
    {
        #region Public properties with Copy Methods

        [DataMember(IsRequired = true)]
        public IList<CurrencyConstraints> Currencies;
        #endregion
    }
}
