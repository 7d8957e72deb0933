/*
 * Culture list response. Cultures is null after a failed session check, and ErrorMessage is set
 * when the repository read fails.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Cultures
{
    [DataContract(Name = "CultureListResponseMessage")]
    public class CultureListResponseMessage : ResponseMessage
    {
        #region Public properties with Copy Methods

        [DataMember(IsRequired = true)]
        public IList<CultureConstraints> Cultures;

        #endregion
    }
}
