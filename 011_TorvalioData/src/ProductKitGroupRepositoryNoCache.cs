/*
 * Reads and writes product kit groups in SQL tables: the ProductKitGroup row holds the type and
 * the required flag, ProductKitGroupLocale rows hold a name and description per culture, and kit
 * items go through a ProductKitItemAccess instance. Save picks Create or Update by whether the ID
 * is "0". Both paths write the group row, then the locales, then the items, inside one
 * DataTransactionScope. Reads join the group table to one culture's locale rows and build each
 * ProductKitGroup through CreateOneFromRow, with optional paging over an inclusive row range. Sort
 * text must match a pattern before it is added to SQL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Data.Implementation;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class ProductKitGroupRepositoryNoCache : IProductKitGroupRepository
    {
        #region private
        /// <summary>
        /// One item-access instance per repository. Create, Update and Delete use it for item rows,
        /// and the last region forwards calls to it.
        /// </summary>
        private ProductKitItemAccess _productKitItemAccess = new ProductKitItemAccess ();
        
        /// <summary>
        /// Removes every locale row of one group, whatever its culture. Update calls this before
        /// InsertLocales, so saved locales replace the old set instead of adding to it.
        /// </summary>
        private void DeleteLocales ( string productKitGroupID )
        {
            string query = "DELETE FROM ProductKitGroupLocale WHERE ProductKitGroupID = @ProductKitGroupID; ";

            DbParameter[] prams = new DbParameter[]{
                    DataAccess.CreateParameterString( productKitGroupID )
                };

            DataAccess.ExecuteNonQuery( query, prams );
        }

        /// <summary>
        /// Runs one INSERT per entry in Locales, and none if the list is empty. ProductKitGroupID
        /// must already hold the database ID, which is why Create assigns it before calling this.
        /// </summary>
        private void InsertLocales( ProductKitGroup productKitGroup )
        {
            string query;
            DbParameter[] prams;

            foreach ( ProductKitGroupLocale locale in productKitGroup.Locales )
            {
                query = "INSERT INTO ProductKitGroupLocale (ProductKitGroupID, CultureID, Name, Description ) VALUES (@ProductKitGroupID, @CultureID, @Name, @Description );";
                
                // Values are passed without names, so keep this array in the same order as the
                // placeholders in the INSERT text.
                prams = new DbParameter[4]{
                    DataAccess.CreateParameterString( productKitGroup.ProductKitGroupID),
                    DataAccess.CreateParameterString( locale.CultureID),
                    DataAccess.CreateParameterString( locale.Name),
                    DataAccess.CreateParameterString( locale.Description)
                };

                DataAccess.ExecuteNonQuery( query, prams );
            }
        }

        /// <summary>
        /// Inserts the group row and reads the new identity in the same batch. The returned value,
        /// as a string, replaces the "0" ID on the same object, which is then passed to the locale
        /// and item writes and returned.
        /// </summary>
        private ProductKitGroup Create( ProductKitGroup productKitGroup )
        {
            string query =
                "INSERT INTO ProductKitGroup ( Type, IsRequired ) VALUES ( @Type, @IsRequired );" +
                "SELECT @@Identity; ";

            string result;

            DbParameter[] prams = new DbParameter[]{
                    DataAccess.CreateParameterString( productKitGroup.Type.ToString()),
                    DataAccess.CreateParameterBool( productKitGroup.IsRequired)
                };

            result = DataAccess.ExecuteScalar( query, prams );

            // This must happen before InsertLocales and SaveAll, since both key their rows by this
            // ID.
            productKitGroup.ProductKitGroupID = result;

            InsertLocales( productKitGroup );

            _productKitItemAccess.SaveAll( productKitGroup.ProductKitGroupID, productKitGroup.ProductKitItems );

            return productKitGroup;
        }

        /// <summary>
        /// Overwrites Type and IsRequired, then deletes and re-inserts all locales, then hands the
        /// item list to SaveAll. The row count from the UPDATE is stored in result but does not
        /// change what happens next.
        /// </summary>
        private ProductKitGroup Update( ProductKitGroup productKitGroup )
        {
            string query = "UPDATE ProductKitGroup SET Type = @Type, IsRequired = @IsRequired " +
                              "WHERE ProductKitGroupID = @ProductKitGroupID; ";
            int result;

            DbParameter[] prams = new DbParameter[]{
                    DataAccess.CreateParameterString( productKitGroup.Type.ToString()),
                    DataAccess.CreateParameterBool( productKitGroup.IsRequired),
                    DataAccess.CreateParameterString( productKitGroup.ProductKitGroupID )
                };

            result = DataAccess.ExecuteNonQuery( query, prams );
            DeleteLocales( productKitGroup.ProductKitGroupID );
            InsertLocales( productKitGroup );

            _productKitItemAccess.SaveAll( productKitGroup.ProductKitGroupID, productKitGroup.ProductKitItems );

            return productKitGroup;
        }

        /// <summary>
        /// Enum.Parse matches member names case-sensitively and throws ArgumentException for a name
        /// that is not a member.
        /// </summary>
        private ProductKitGroup.ProductKitGroupType GetProductKitGroupType( string productKitGroupType )
        {
            // A null or empty type maps to Unknown instead of throwing.
            if ( String.IsNullOrEmpty ( productKitGroupType ) )
                return ProductKitGroup.ProductKitGroupType.Unknown;

            return (ProductKitGroup.ProductKitGroupType) Enum.Parse ( typeof ( ProductKitGroup.ProductKitGroupType ),
                productKitGroupType );
        }

        /// <summary>
        /// Name and Description come from a LEFT JOIN, so they may be DBNull when the group has no
        /// locale in that culture. DBNull.ToString() gives an empty string, so those properties
        /// become "" rather than null.
        /// </summary>
        private ProductKitGroup CreateOneFromRow( Culture culture, DataRow row )
        {
            ProductKitGroup productKitGroup = new ProductKitGroup( culture );

            productKitGroup.ProductKitGroupID = row[ "ProductKitGroupID" ].ToString();
            productKitGroup.Name = row[ "Name" ].ToString();
            productKitGroup.IsRequired = ConvertUtilities.ToBoolean( row[ "IsRequired" ] );
            // Type is parsed here directly, not through GetProductKitGroupType. An empty or
            // unknown value therefore throws instead of mapping to Unknown.
            productKitGroup.Type = (ProductKitGroup.ProductKitGroupType) Enum.Parse ( typeof ( ProductKitGroup.ProductKitGroupType ),
                row[ "Type" ].ToString() );
            productKitGroup.Description = row["Description"].ToString ();

            return productKitGroup;
        }

        private ProductKitGroupLocale CreateOneLocaleFromRow( DataRow row )
        {
            ProductKitGroupLocale locale = new ProductKitGroupLocale();

            locale.CultureID = row[ "CultureID" ].ToString();
            locale.Name = row[ "Name" ].ToString();
            locale.Description = row[ "Description" ].ToString();

            return locale;
        }

        /// <summary>
        /// Builds one ProductKitGroupLocale per row. An empty table gives an empty list.
        /// </summary>
        private List < ILocale > ConvertLocaleTableToList( DataTable localeTable )
        {
            List < ILocale > locales = new List < ILocale > ();

            foreach ( DataRow row in localeTable.Rows )
                locales.Add ( CreateOneLocaleFromRow ( row ) );

            return locales;
        }

        /// <summary>
        /// Qualifies the ID column, in any letter case, with its table name because both joined
        /// tables have a ProductKitGroupID column. Any other field name is returned unchanged, for
        /// example "Name" stays "Name".
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch ( fieldName.ToLower () )
            {
                case "productkitgroupid":
                    return "ProductKitGroup.ProductKitGroupID";

                default:
                    return fieldName;
            }
        }

        private IList<ProductKitGroup> ConvertTableToList( Culture defaultCulture, DataTable table )
        {
            IList<ProductKitGroup> list = new List<ProductKitGroup> ();

            foreach ( DataRow row in table.Rows )
                list.Add( CreateOneFromRow( defaultCulture, row ) );

            return list;
        }

        /// <summary>
        /// endIndex is inclusive and is clipped to the row count. For example, with 25 rows, 0 and
        /// 9 give rows 0 to 9, which is ten groups, while 20 and 29 give rows 20 to 24. Callers
        /// that want every row pass Rows.Count as endIndex.
        /// </summary>
        private IList<ProductKitGroup> ConvertTableToList( Culture culture, DataTable table, int startIndex, int endIndex )
        {
            IList<ProductKitGroup> list = new List<ProductKitGroup>();
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( culture, table.Rows[i] ) );
            return list;
        }

        /// <summary>
        /// Returns "" for null, blank or non-matching input, so the query runs unsorted. The
        /// pattern allows comma-separated names made of word characters, dots and brackets, each
        /// with an optional ASC or DESC.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else if ( sortBy.Trim().ToLower().StartsWith ( "productkitgroupid" ) )
                return "ORDER BY ProductKitGroup." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// The foreach casts each ILocale to ProductKitGroupLocale, so an entry of another ILocale
        /// type throws InvalidCastException.
        /// </summary>
        private void CopyProductKitGroupLocales ( ProductKitGroup productKitGroup, IList<ILocale> locales )
        {
            foreach ( ProductKitGroupLocale locale in locales )
            {
                productKitGroup.Locales.Add( locale );
            }
        }
        #endregion

        #region IProductKitGroupRepository member

        public ProductKitGroup Save( ProductKitGroup productKitGroup )
        {
            ProductKitGroup result;
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                // The string "0" marks a group not yet stored. Any other ID is treated as an
                // existing row.
                if ( productKitGroup.ProductKitGroupID == "0" )
                    result = Create( productKitGroup );
                else
                    result = Update( productKitGroup );

                // Complete is reached only after the group, locale and item writes have all
                // returned without throwing.
                scope.Complete();
            }

            return result;
        }

        /// <summary>
        /// Removes the group row, all its locales and all its items inside one scope. The scope is
        /// completed only if all three calls return.
        /// </summary>
        public void Delete( string productKitGroupID )
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                string query = "DELETE FROM ProductKitGroup WHERE ProductKitGroupID = @ProductKitGroupID;";

                DbParameter[] prams = new DbParameter[]{
                            DataAccess.CreateParameterString( productKitGroupID )
                        };

                DataAccess.ExecuteNonQuery( query, prams );

                DeleteLocales( productKitGroupID );

                _productKitItemAccess.DeleteByProductKitGroupID( productKitGroupID );

                scope.Complete();
            }
        }

        /// <summary>
        /// Removes the locale rows of one culture across all groups. The group rows are left
        /// untouched.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            string query = "DELETE FROM ProductKitGroupLocale WHERE CultureID = @CultureID;";

            DbParameter[] prams = new DbParameter[]{
                    DataAccess.CreateParameterString( cultureID )
                };

            DataAccess.ExecuteNonQuery( query, prams );
        }

        public IList<ILocale> GetLocales( string productKitGroupID )
        {
            string query = "SELECT ProductKitGroupID, CultureID, Name, " +
                "Description FROM ProductKitGroupLocale " +
                "WHERE ProductKitGroupID = @ProductKitGroupID; ";

            DataTable table;

            DbParameter[] prams = new DbParameter[]{
                    DataAccess.CreateParameterString( productKitGroupID )
                };

            table = DataAccess.ExecuteSelect( query, prams );

            return ConvertLocaleTableToList( table );
        }

        /// <summary>
        /// Returns ProductKitGroup.Null when no row matches. Otherwise the culture's name and
        /// description come from the join, and GetLocales then adds every locale of the group in
        /// all cultures.
        /// </summary>
        public ProductKitGroup GetOne( Culture culture, string productKitGroupID )
        {
            string query =
                "SELECT ProductKitGroup.ProductKitGroupID, Type, Name, Description, IsRequired " +
                "FROM ProductKitGroup " +
                "LEFT JOIN " +
                "   (SELECT * FROM ProductKitGroupLocale WHERE CultureID = @CultureID) AS L " +
                "   ON ProductKitGroup.ProductKitGroupID = L.ProductKitGroupID " +
                "WHERE ProductKitGroup.ProductKitGroupID = @ProductKitGroup;";

            DataTable table;
            ProductKitGroup productKitGroup;

            // The culture value comes first because @CultureID appears before @ProductKitGroup in
            // the query text.
            DbParameter[] prams = new DbParameter[]{
                    DataAccess.CreateParameterString (culture.CultureID ),
                    DataAccess.CreateParameterString ( productKitGroupID )
                };

            table = DataAccess.ExecuteSelect( query, prams );

            if ( table.Rows.Count > 0 )
            {
                productKitGroup = CreateOneFromRow ( culture, table.Rows [ 0 ] );
                CopyProductKitGroupLocales(productKitGroup, GetLocales(productKitGroupID));
                return productKitGroup;
            }
            else
                return ProductKitGroup.Null;
        }

        /// <summary>
        /// Starts from ProductKit link rows for the product. The INNER JOIN on the locale table
        /// means a linked group with no locale in this culture is left out, unlike the LEFT JOIN
        /// reads.
        /// </summary>
        public IList<ProductKitGroup> GetByProductID( Culture culture, string productID )
        {
            string query =
                "SELECT ProductKitGroup.ProductKitGroupID, Type, Name, Description, IsRequired " +
                "FROM (ProductKit " +
                "INNER JOIN ProductKitGroup ON ProductKit.ProductKitGroupID = ProductKitGroup.ProductKitGroupID) " +
                "INNER JOIN ProductKitGroupLocale ON ProductKitGroup.ProductKitGroupID = ProductKitGroupLocale.ProductKitGroupID " +
                "WHERE ProductID = @ProductID " +
                "AND ProductKitGroupLocale.CultureID = @CultureID;";

            DataTable table;

            DbParameter[] prams = new DbParameter[]
            {
                DataAccess.CreateParameterString ( productID ),
                DataAccess.CreateParameterString ( culture.CultureID )
            };

            table = DataAccess.ExecuteSelect( query, prams );
            return ConvertTableToList( culture, table );
        }

        public IList<ProductKitGroup> GetAll( Culture culture )
        {
            return GetAll( culture, string.Empty );
        }

        /// <summary>
        /// Every group is returned, including those with no locale in the culture, whose Name and
        /// Description become "". Passing Rows.Count as endIndex makes the range helper return all
        /// rows.
        /// </summary>
        public IList<ProductKitGroup> GetAll( Culture culture, string sortBy )
        {
            string query =
                "SELECT ProductKitGroup.ProductKitGroupID, Type, Name, Description, IsRequired " +
                "FROM ProductKitGroup " +
                "LEFT JOIN " +
                "   (SELECT * FROM ProductKitGroupLocale WHERE CultureID = @CultureID) AS L " +
                "   ON ProductKitGroup.ProductKitGroupID = L.ProductKitGroupID " +
                CreateSortByText( sortBy ) + "; ";

            DataTable table;

            DbParameter[] prams = new DbParameter[]{
                    DataAccess.CreateParameterString( culture.CultureID )
                };

            table = DataAccess.ExecuteSelect( query, prams );

            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Joins each group to its locale for the culture in a derived table named ProductKitGroup,
        /// so the outer SELECT and a qualified sort field still resolve. It then keeps only groups
        /// with a ProductKit row for the product.
        /// </summary>
        public IList<ProductKitGroup> GetAllByProductID ( Culture culture, string productID, string sortBy )
        {
            string query =
                "SELECT ProductKitGroup.ProductKitGroupID, Type, Name, Description, IsRequired " +
                "FROM ( SELECT pg.*, CultureID, Name, Description 	    FROM ProductKitGroup pg LEFT JOIN ( " +
                "           SELECT * FROM ProductKitGroupLocale WHERE CultureID = @CultureID " +
                "         ) AS pl ON pg.ProductKitGroupID = pl.ProductKitGroupID " +
                "	  ) AS ProductKitGroup " +
                "	LEFT JOIN ProductKit pk ON ProductKitGroup.ProductKitGroupID = pk.ProductKitGroupID " +
                "WHERE ProductID = @ProductID " + CreateSortByText( sortBy ) + "; ";

            DataTable table;

            DbParameter[] prams = new DbParameter[]{
                    DataAccess.CreateParameterString( culture.CultureID ),
                    DataAccess.CreateParameterString( productID )
                };

            table = DataAccess.ExecuteSelect( query, prams );

            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Keeps groups that have at least one ProductKitItem row, none of which refers to the
        /// given product. A group with no items is never returned.
        /// </summary>
        public IList<ProductKitGroup> GetAllExceptBaseProduct( Culture culture, string productID )
        {
            string query =
                "SELECT ProductKitGroup.ProductKitGroupID, Type, IsRequired, Name, Description " +
                "FROM ProductKitGroup " +
                "   LEFT JOIN " +
                "   (SELECT * FROM ProductKitGroupLocale WHERE CultureID = @CultureID) AS L " +
                "   ON L.ProductKitGroupID = ProductKitGroup.ProductKitGroupID " +
                "WHERE ProductKitGroup.ProductKitGroupID NOT IN " +
                "   (SELECT  ProductKitGroupID " +
                "    FROM ProductKitItem WHERE ProductID in ( @ProductID )) " +
                "AND ProductKitGroup.ProductKitGroupID IN (SELECT DISTINCT ProductKitGroupID FROM ProductKitItem); ";


            DataTable table;

            DbParameter[] prams = new DbParameter[]{
                    DataAccess.CreateParameterString( culture.CultureID ),
                    DataAccess.CreateParameterString( productID )
                };

            table = DataAccess.ExecuteSelect( query, prams );

            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        /// <summary>
        /// index is increased before each UPDATE, so sort orders start at 1. For example, {"7",
        /// "3"} gives group 7 order 1 and group 3 order 2 for that product. A group ID with no
        /// ProductKit row for the product updates nothing.
        /// </summary>
        public void UpdateProductKitSortOrder( string productKit, string[] sortedProductKitGroup )
        {
            int index = 0;
            foreach ( string item in sortedProductKitGroup )
            {
                index++;
                string query = "UPDATE ProductKit SET SortOrder = @SortOrder " +
                                "WHERE ProductID = @ProductID " +
                                "AND ProductKitGroupID = @ProductKitGroupID;";

                DbParameter[] prams = new DbParameter[]{
                        DataAccess.CreateParameterString( index.ToString() ),
                        DataAccess.CreateParameterString( productKit ),
                        DataAccess.CreateParameterString( item )                    
                    };

                DataAccess.ExecuteNonQuery( query, prams );
            }
        }

        /// <summary>
        /// WHERE 1 = 0 returns no rows but still yields the column set, which is turned into schema
        /// items.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            DataTable table = DataAccess.ExecuteSelect( "SELECT ProductKitGroup.ProductKitGroupID, " +
                "Type, Name, Description, IsRequired " +
                "FROM ProductKitGroup " +
                "LEFT JOIN " +
                "   (SELECT * FROM ProductKitGroupLocale) AS L " +
                "   ON ProductKitGroup.ProductKitGroupID = L.ProductKitGroupID " +
                "WHERE 1 = 0 " );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        public IList<ProductKitGroup> SearchProductKitGroup( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList parameters = new ArrayList();
            parameters.Add ( DataAccess.CreateParameterString ( RepositoryUtilities.GetCultureID ( culture ) ) );

            SearchFilterHelperNew helper = new SearchFilterHelperNew ();

            string fieldName = ConvertFieldName( searchFilter.FieldName );
            string where = helper.CreateCommandWithWhere ( searchFilter, fieldName, parameters );

            string query =
                "SELECT ProductKitGroup.ProductKitGroupID, Type, Name, Description, IsRequired " +
                "FROM ProductKitGroup " +
                "LEFT JOIN " +
                "   (SELECT * FROM ProductKitGroupLocale WHERE CultureID = @CultureID) AS L " +
                "   ON ProductKitGroup.ProductKitGroupID = L.ProductKitGroupID " + where + CreateSortByText( sortBy ) + "; ";

            DataTable table;

            table = DataAccess.ExecuteSelect( query, DataAccess.ConvertArrayListToDbParameters( parameters ) );
            // This is the count of all matching rows before the page range is applied, so callers
            // can size paging from it.
            howManyItems = table.Rows.Count;

            DataColumn[] keys = new DataColumn[1];
            keys [ 0 ] = table.Columns[ "ProductKitGroup.ProductKitGroupID" ];
            table.PrimaryKey = keys;

            return ConvertTableToList( culture, table, startIndex, endIndex );
        }

        #endregion

        #region ProductKitGroup and ProductKitItem access methods

        /// <summary>
        /// Item methods below forward to the shared ProductKitItemAccess without adding logic or
        /// transactions.
        /// </summary>
        public ProductKitItem GetOneItem( string productKitGroupID, string productID )
        {
            return _productKitItemAccess.GetOne( productKitGroupID, productID );
        }

        public IList<ProductKitItem> GetAllProductKitItems()
        {
            return _productKitItemAccess.GetAll();
        }

        public IList<ProductKitItem> GetProductKitItems( string productKitGroupID, Culture culture )
        {
            return _productKitItemAccess.GetByProductKitGroupID( productKitGroupID, culture );
        }

        public IList<ProductKitItem> GetProductKitItems( string productKitGroupID, string sortBy, Culture culture )
        {
            return _productKitItemAccess.GetByProductKitGroupID( productKitGroupID, sortBy, culture );
        }

        public void DeleteProductKitItemByGroupID( string productKitGroupID )
        {
            _productKitItemAccess.DeleteByProductKitGroupID( productKitGroupID );
        }

        public ProductKitItem GetProductKitItem( string productID )
        {
            return _productKitItemAccess.GetByProductID( productID );
        }

        public void DeleteProductKitItem( string productID, string productKitGroupID )
        {
            _productKitItemAccess.DeleteProductKitItem( productID, productKitGroupID );
        }

        public void DeleteProductKitItemByProductID( string productID )
        {
            _productKitItemAccess.DeleteByProductID( productID );
        }

        /// <summary>
        /// Sort values are assigned by the item-access class from the order of the array.
        /// </summary>
        public void UpdateProductKitItemSortOrder( string productKitGroup, string[] sortedProductKitItems )
        {
            _productKitItemAccess.UpdateSortOrder( productKitGroup, sortedProductKitItems );
        }

        #endregion
    }
}
