/*
 * Serializable copy of a currency for the currency list operation. CurrencyCode and Enabled must
 * be present in an incoming message, and CurrencyService fills all five fields.
 */
using System.Runtime.Serialization;
using System.Web;

namespace Torvalio.WebServices.Currencies
{
        [DataContract(Name = "CurrencyConstraints")]
    public class CurrencyConstraints
    {
        # region Public Copy Properties

        [DataMember(IsRequired = true)]
        public string CurrencyCode;
        [DataMember]
        public double ConversionRate;
        [DataMember]
        public string CurrencySymbol;
        [DataMember(IsRequired = true)]
        public bool Enabled;
        [DataMember]
        public string Name;

        # endregion
    }
}
