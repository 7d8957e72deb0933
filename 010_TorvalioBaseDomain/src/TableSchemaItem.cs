/*
 * Pairs a column name with a CLR Type. Both are set only by the constructor and stored as given,
 * so passing null for the name replaces its empty-string default.
 */
using System;

namespace Torvalio.Base.Domain
{
    public class TableSchemaItem
    {
        #region Public Properties

        public string ColumnName
        {
            get
            {
                return _columnName;
            }
        }
        public Type DataType
        {
            get
            {
                return _dataType;
            }
        }

        #endregion

        #region Public Methods

        public TableSchemaItem( string columnName, Type dataType )
        {
            _columnName = columnName;
            _dataType = dataType;
        }

        #endregion

        #region Private Variables

        private Type _dataType;
        private string _columnName = string.Empty;

        #endregion
    }
}
