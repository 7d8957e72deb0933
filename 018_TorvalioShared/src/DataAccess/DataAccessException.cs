using System;

namespace Torvalio.Shared.DataAccess
{
    public class DataAccessException : ApplicationException
    {
        public DataAccessException( string message )
            : base( message )
        {
        }
    }

    /// <summary>
    /// A row with the same key is already stored.
    /// </summary>
    public class DuplicatedPrimaryKeyException : DataAccessException
    {
        public DuplicatedPrimaryKeyException( string message )
            : base( message )
        {
        }
    }
}
