/*
 * Exposes the current HTTP request's Items dictionary, so stored values last only for that request
 * and need HttpContext.Current set.
 */
using System.Collections;
using System.Web;
using Torvalio.Shared.Domain.SystemServices;

namespace Torvalio.Shared.SystemServices
{
    public class HttpContextPerRequestDataStorage : IPerRequestDataStorage
    {
        public IDictionary Items
        {
            get
            {
                return HttpContext.Current.Items;
            }
        }
    }
}
