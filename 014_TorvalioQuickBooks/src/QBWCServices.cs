using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Web.Security;
using log4net;
using Torvalio.Deluxe.Domain;
using Torvalio.Deluxe.Domain.QuickBooks;
using Torvalio.Domain;
using Torvalio.QuickBooks.States;

namespace Torvalio.QuickBooks
{
    /// <summary>
    /// The SOAP service that QuickBooks Web Connector calls, with the Web Connector's operations,
    /// names and namespace. authenticate opens a session on the customer verify state;
    /// sendRequestXML hands out the qbXML of the current state and receiveResponseXML gives the
    /// answer to the state that follows it, returning how far the export is (100 when done).
    /// </summary>
    [ServiceContract( Namespace = "http://developer.intuit.com/" )]
    [XmlSerializerFormat]
    public class QBWCServices
    {
        private static readonly ILog _logger = LogManager.GetLogger( typeof( QBWCServices ) );
        private static readonly Dictionary<String, QBWCSession> _sessions = new Dictionary<String, QBWCSession>();

        private static QBWCSession GetSession( String ticket )
        {
            lock ( _sessions )
            {
                QBWCSession session;
                _sessions.TryGetValue( ticket ?? String.Empty, out session );
                return session;
            }
        }

        /// <summary>
        /// The same check as the back-office Login after its licence check: an Administrators
        /// member with a valid password, named as the QBTorvalioAdminUser setting.
        /// </summary>
        private static bool IsAuthenticateUser( String userName, String password )
        {
            return Roles.IsUserInRole( userName, "Administrators" ) &&
                Membership.ValidateUser( userName, password ) &&
                DataAccessContext.Configurations.GetValue( "QBTorvalioAdminUser" ).ToLower() == userName.ToLower();
        }

        /// <summary>
        /// Answers { ticket, "" } and opens a session with a new export log, or { "", "nvu" }
        /// (not a valid user).
        /// </summary>
        // Mono takes XmlSerializerFormat from the operation only; with it the array goes out as
        // the Web Connector reads it, <string> elements in the service's namespace.
        [OperationContract( Action = "http://developer.intuit.com/authenticate" )]
        [XmlSerializerFormat]
        public String[] authenticate( String strUserName, String strPassword )
        {
            try
            {
                if ( !IsAuthenticateUser( strUserName, strPassword ) )
                {
                    _logger.Info( "authenticate: refused " + strUserName );
                    return new String[] { String.Empty, "nvu" };
                }

                QuickBooksLog qbLog = DataAccessContextDeluxe.QuickBooksLogRepository.Save( new QuickBooksLog() );
                QBWCSession session = new QBWCSession();
                session.QBLogID = qbLog.QBLogID;
                session.CurrentState = new CustomerVerifyRequestState( session );

                String ticket = Guid.NewGuid().ToString();
                lock ( _sessions )
                    _sessions.Add( ticket, session );
                _logger.Info( "authenticate: session " + ticket + ", log " + qbLog.QBLogID );

                return new String[] { ticket, String.Empty };
            }
            catch ( Exception ex )
            {
                _logger.Error( "authenticate", ex );
                return new String[] { String.Empty, "nvu" };
            }
        }

        /// <summary>
        /// A request state with nothing to send moves on by itself, so states are asked in turn
        /// until one has a request or the state stays where it is. An empty answer sends the Web
        /// Connector to getLastError.
        /// </summary>
        [OperationContract( Action = "http://developer.intuit.com/sendRequestXML" )]
        public String sendRequestXML( String ticket, String strHCPResponse, String strCompanyFileName,
            String qbXMLCountry, int qbXMLMajorVers, int qbXMLMinorVers )
        {
            QBWCSession session = GetSession( ticket );
            if ( session == null )
                return String.Empty;

            try
            {
                Boolean xmlReady;
                QBWCState state;
                String requestXml;
                do
                {
                    state = session.CurrentState;
                    requestXml = state.OnSendRequestXml( out xmlReady );
                }
                while ( !xmlReady && session.CurrentState != state );

                if ( !xmlReady )
                    session.LastError = "Nothing more to export.";
                return requestXml;
            }
            catch ( Exception ex )
            {
                _logger.Error( "sendRequestXML", ex );
                session.LastError = ex.Message;
                return String.Empty;
            }
        }

        /// <summary>
        /// Answers the progress the state reports, or -1 when QuickBooks reported an error or the
        /// answer could not be taken (the Web Connector then calls getLastError).
        /// </summary>
        [OperationContract( Action = "http://developer.intuit.com/receiveResponseXML" )]
        public int receiveResponseXML( String ticket, String response, String hresult, String message )
        {
            QBWCSession session = GetSession( ticket );
            if ( session == null )
                return -1;

            if ( !String.IsNullOrEmpty( hresult ) )
            {
                _logger.Error( "receiveResponseXML: " + hresult + " " + message );
                session.LastError = message;
                return -1;
            }

            try
            {
                return session.CurrentState.OnReceiveResponseXml( response );
            }
            catch ( Exception ex )
            {
                _logger.Error( "receiveResponseXML", ex );
                session.LastError = ex.Message;
                return -1;
            }
        }

        [OperationContract( Action = "http://developer.intuit.com/connectionError" )]
        public String connectionError( String ticket, String hresult, String message )
        {
            _logger.Error( "connectionError: " + hresult + " " + message );
            CloseSession( ticket );
            return "done";
        }

        [OperationContract( Action = "http://developer.intuit.com/getLastError" )]
        public String getLastError( String ticket )
        {
            QBWCSession session = GetSession( ticket );
            return session == null ? "Invalid ticket." : session.LastError;
        }

        [OperationContract( Action = "http://developer.intuit.com/closeConnection" )]
        public String closeConnection( String ticket )
        {
            CloseSession( ticket );
            return "OK";
        }

        [OperationContract( Action = "http://developer.intuit.com/serverVersion" )]
        public String serverVersion()
        {
            return SystemConst.CurrentTorvalioCartVersionNumber();
        }

        /// <summary>
        /// Every Web Connector version is accepted.
        /// </summary>
        [OperationContract( Action = "http://developer.intuit.com/clientVersion" )]
        public String clientVersion( String strVersion )
        {
            return String.Empty;
        }

        private static void CloseSession( String ticket )
        {
            lock ( _sessions )
                _sessions.Remove( ticket ?? String.Empty );
        }
    }
}
