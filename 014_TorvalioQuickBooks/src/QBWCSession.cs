using System;
using System.Collections.Generic;
using Torvalio.QuickBooks.States;

namespace Torvalio.QuickBooks
{
    /// <summary>
    /// One Web Connector session: the state that handles the next event, the export log it
    /// writes to, and the names, list IDs and edit sequences the states have learnt from
    /// QuickBooks so far.
    /// </summary>
    public class QBWCSession
    {
        private QBWCState _currentState;
        private String _qbLogID = "0";
        private String _lastError = String.Empty;
        // Full name -> list ID ("" for a name this session has asked QuickBooks to add).
        private Dictionary<String, String> _nameList = new Dictionary<String, String>();
        // List ID -> edit sequence, as QuickBooks last reported it.
        private Dictionary<String, String> _editSequenceList = new Dictionary<String, String>();

        public QBWCState CurrentState
        {
            get { return _currentState; }
            set { _currentState = value; }
        }

        public String QBLogID
        {
            get { return _qbLogID; }
            set { _qbLogID = value; }
        }

        /// <summary>
        /// What went wrong last, for the Web Connector's getLastError.
        /// </summary>
        public String LastError
        {
            get { return _lastError; }
            set { _lastError = value; }
        }

        public Dictionary<String, String> GetNameList()
        {
            return _nameList;
        }

        public Dictionary<String, String> GetEditSequenceList()
        {
            return _editSequenceList;
        }

        /// <summary>
        /// A name seen again takes the later list ID.
        /// </summary>
        public void AddQBFullNameList( String fullName, String listID )
        {
            _nameList[fullName] = listID;
        }

        public void AddQBEditSequenceList( String listID, String editSequence )
        {
            _editSequenceList[listID] = editSequence;
        }

        /// <summary>
        /// Forgets the names and edit sequences, before the next kind of record is exported.
        /// </summary>
        public void ClearList()
        {
            _nameList.Clear();
            _editSequenceList.Clear();
        }
    }
}
