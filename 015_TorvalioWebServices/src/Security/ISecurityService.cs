/*
 * WCF contract whose two operations use plain strings rather than message types: Login returns a
 * string and Logout returns nothing.
 */
using System;
using System.ServiceModel;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Security
{
    [ServiceContract( Name = "ISecurityService" )]
    public interface ISecurityService
    {
        [OperationContract]
        String Login( String UserName, String Password );

        [OperationContract]
        void Logout( string Ticket );
    }
}
