/*
 * Base class for the steps of a QuickBooks exchange. Each concrete state overrides only the event
 * it expects, either sending a request or receiving a response, and moves the shared QBWCSession
 * to the next state. It also holds the shared helpers: building the empty QBXML envelope, turning
 * it into request text, and reading a response back into its message set. Further helpers make
 * customer names unique against the session's name list and write results to the QuickBooks log
 * named by the session's QBLogID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Torvalio;
using Torvalio.QuickBooks.Qbxml70;
using log4net;
using Torvalio.Deluxe.Domain.QuickBooks;
using Torvalio.Deluxe.Domain;
using Torvalio.Domain.Users;

namespace Torvalio.QuickBooks.States
{
    public abstract class QBWCState
    {
        #region private

        private QBWCSession _session;
        private ILog _logger;

        private String GetQbExportedTypeID( QBExportType qbExportType )
        {
            return ( ( int )qbExportType ).ToString();
        }

        #endregion

        #region protected

        /// <summary>
        /// Created on first use. The logger is named after QBWCServices, so every state writes
        /// under that one logger.
        /// </summary>
        protected ILog Logger
        {
            get
            {
                if ( _logger == null )
                {
                    _logger = LogManager.GetLogger( typeof( QBWCServices ) );
                }
                return _logger;
            }
        }

        #endregion

        #region Public Methods

        public QBWCSession QBWCSession
        {
            get
            {
                return _session;
            }
        }

        public QBWCState( QBWCSession session )
        {
            _session = session;
        }

        /// <summary>
        /// Reached only when a state gets an event it does not override, such as a response state
        /// being asked for a request. The exception names the state type.
        /// </summary>
        public virtual String OnSendRequestXml( out Boolean xmlReady )
        {
            String error = String.Format( "Invalid Event: State - {0}, Event - OnSendRequestXml", GetType().Name );
            throw new ApplicationException( error );
        }

        public virtual int OnReceiveResponseXml( String responseXml )
        {
            String error = String.Format( "Invalid Event: State - {0}, Event - OnReceiveResponseXml", GetType().Name );
            throw new ApplicationException( error );
        }

        /// <summary>
        /// The envelope holds exactly one QBXMLMsgsRq at Items[0], which callers cast and fill with
        /// their request objects.
        /// </summary>
        public Torvalio.QuickBooks.Qbxml70.QBXML CreateRequestQbxml()
        {
            Torvalio.QuickBooks.Qbxml70.QBXML qbxml = new Torvalio.QuickBooks.Qbxml70.QBXML();

            qbxml.Items = new object[] { new QBXMLMsgsRq() };
            qbxml.ItemsElementName = new ItemsChoiceType88[] { ItemsChoiceType88.QBXMLMsgsRq };

            return qbxml;
        }

        public String CreateRequestXml( Torvalio.QuickBooks.Qbxml70.QBXML qbxml )
        {
            StringBuilder output = new StringBuilder();
            StringWriter writer = new StringWriter( output );

            XmlSerializer x = new XmlSerializer( typeof( Torvalio.QuickBooks.Qbxml70.QBXML ) );
            x.Serialize( writer, qbxml );

            String requestXML = output.ToString();

            // XmlSerializer writing to a StringWriter declares UTF-16. That declaration is
            // replaced with a Windows-1252 one followed by the qbxml 7.0 processing instruction.
            // The match is on the exact text, so any different serializer output would pass
            // through unchanged.
            requestXML = requestXML.Replace( "<?xml version=\"1.0\" encoding=\"utf-16\"?>",
                "<?xml version=\"1.0\" encoding=\"Windows-1252\"?>\r\n<?qbxml version=\"7.0\"?>" );
            // The xsi and xsd namespace declarations that the serializer adds to the root are
            // removed from the request.
            requestXML = requestXML.Replace( " xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", String.Empty );
            requestXML = requestXML.Replace( " xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", String.Empty );

            return requestXML;
        }

        public QBXMLMsgsRs CreateResponse( String responseXml )
        {
            StringReader reader = new StringReader( responseXml );
            XmlSerializer oSerializer = new XmlSerializer( typeof( QBXML ) );
            Torvalio.QuickBooks.Qbxml70.QBXML response =
                ( Torvalio.QuickBooks.Qbxml70.QBXML )oSerializer.Deserialize( reader );
            // Takes the first item of the response as the message set. Callers then cast its items
            // to the result type they expect.
            QBXMLMsgsRs msg = ( QBXMLMsgsRs )response.Items[0];

            return msg;
        }

        public String CreateUniqueName( String name )
        {
            return CreateUniqueName( name, null );
        }

        /// <summary>
        /// Loops until it finds a name not in the session list, trying the name, then name + " 0",
        /// name + " 1" and so on. Each suffix is added to the original name, not to the previous
        /// try. A name already mapped to the given listID counts as free, so a customer keeps its
        /// own name. Example: with "Jane Doe" and "Jane Doe 0" held by other IDs, the result is
        /// "Jane Doe 1".
        /// </summary>
        public String CreateUniqueName( String name, Object listID )
        {
            Boolean isUnique = false;
            int iteration = 0;
            String tempName = name;
            Dictionary<String, String> nameList = QBWCSession.GetNameList();
            while ( !isUnique )
            {
                if ( nameList.ContainsKey( tempName ) )
                {
                    if ( listID != null && nameList[tempName] == listID.ToString() )
                        isUnique = true;
                    else
                    {
                        tempName = name + " " + iteration;
                        iteration++;
                    }
                }
                else
                    isUnique = true;
            }
            return tempName;
        }

        public void CreateResponseConnection()
        {
        }

        /// <summary>
        /// Loads the log by the session's QBLogID, appends one summary row for the export type
        /// (stored as the enum name) and saves it. Called once per response batch.
        /// </summary>
        public void CreateQBLogSummary( QBExportType qbExportType, int successCount, int failureCount )
        {
            QuickBooksLogSummary qbLogSummary = new QuickBooksLogSummary();
            qbLogSummary.QBLogID = QBWCSession.QBLogID;
            qbLogSummary.QBExportType = qbExportType.ToString();
            qbLogSummary.SuccessCount = successCount;
            qbLogSummary.FailureCount = failureCount;

            QuickBooksLog qbLog = DataAccessContextDeluxe.QuickBooksLogRepository.GetOne( QBWCSession.QBLogID );
            qbLog.QuickBooksLogSummary.Add( qbLogSummary );
            DataAccessContextDeluxe.QuickBooksLogRepository.Save( qbLog );
        }

        /// <summary>
        /// Uses the same load-append-save pattern for a single failed result, with debug lines
        /// before and after the save.
        /// </summary>
        public void CreateQBLogItem( String statusCode, String statusSeverity, String statusMessage, QBExportType qbExportedType )
        {
            QuickBooksLogItem qbLogItem = new QuickBooksLogItem();

            qbLogItem.QBLogID = QBWCSession.QBLogID;
            qbLogItem.StatusCode = statusCode;
            qbLogItem.StatusSeverity = statusSeverity;
            qbLogItem.StatusMessage = statusMessage;
            qbLogItem.QBExportType = qbExportedType.ToString();

            QuickBooksLog qbLog = DataAccessContextDeluxe.QuickBooksLogRepository.GetOne( QBWCSession.QBLogID );
            qbLog.QuickBooksLogItem.Add( qbLogItem );
            Logger.Debug( "Logging: CreateQBLogItem LogID:" + QBWCSession.QBLogID );
            DataAccessContextDeluxe.QuickBooksLogRepository.Save( qbLog );
            Logger.Debug( "Logging CreateQBLogItem ID:" + QBWCSession.QBLogID + " Successfully" );
        }

        #endregion Public Methods
    }
}
