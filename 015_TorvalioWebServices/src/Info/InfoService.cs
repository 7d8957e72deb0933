/*
 * Returns version and culture information to a caller whose ticket maps to a session in
 * WcfSessionPool; any other caller gets only an error message.
 */
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Security;
using Torvalio.Domain;

namespace Torvalio.WebServices.Info
{
    public class InfoService : IInfoService
    {
        public InfoMessage GetInfo( RequestMessage request )
        {
            InfoMessage infoMessage = new InfoMessage();

            if ( WcfSessionPool.GetSession( request.Ticket ) == null )
            {
                infoMessage.ErrorMessage = "Authentication is failed.";

                return infoMessage;
            }

            // Two of the version strings come from SystemConst at call time, while the version
            // number and both culture names are fixed in code.
            infoMessage.Information.CurrentVersion = SystemConst.CurrentVersion();
            infoMessage.Information.CurrentVersionNumber = "6.1.0";
            infoMessage.Information.FullDetailVersion = SystemConst.CurrentTorvalioCartVersionNumber();
            infoMessage.Information.AdminDefaultCultureName = "en-US";
            infoMessage.Information.DefaultUrlCultureName = "en-US";

            return infoMessage;
        }
    }
}
