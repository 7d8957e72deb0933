/*
 * Response of the country list operation. The inherited ErrorMessage reports failures, and
 * Countries stays null when the session check fails.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Countries
{
    [DataContract(Name = "CountryListResponseMessage")]
    public class CountryListResponseMessage : ResponseMessage
    {
        #region Public properties with Copy Methods

        [DataMember(IsRequired = true)]
        public IList<CountryConstraints> Countries;
        #endregion
    }
}
