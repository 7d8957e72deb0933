/*
 * Reads and writes email template details with SQL text run through DataAccess, over a main
 * EmailTemplateDetail table and an EmailTemplateDetailLocale table that holds a subject and body
 * per culture. Reads left-join the main row to the locale row of the requested culture and map
 * each result row to a domain object; GetOne also attaches the template's locales for every
 * culture. Save chooses insert or update by whether the ID is "0", writing the main row before its
 * locale rows, inside one DataTransactionScope; Delete uses its own scope the same way. Sort text
 * is screened before being spliced into ORDER BY.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.EmailTemplates;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data
{
    public class EmailTemplateDetailRepositoryNoCache : IEmailTemplateDetailRepository
    {
        /// <summary>
        /// Columns of a main row joined with one locale row; the ID is qualified with the table
        /// name because the joined locale set also has an EmailTemplateDetailID column.
        /// </summary>
        private const string AllFields =
            "EmailTemplateDetail.EmailTemplateDetailID, " +
            "EmailTemplateDetailName, " +
            "Description, " +
            "StoreID, " +
            "CultureID, " +
            "Subject, " +
            "Body ";

        private const string AllMainFields =
   "EmailTemplateDetailID, " +
   "EmailTemplateDetailName, " +
   "Description, " +
   "StoreID ";

        private const string AllLocaleFields =
            "EmailTemplateDetailID, " +
            "CultureID, " +
            "Subject, " +
            "Body ";


        /// <summary>
        /// Maps every locale row, in table order, to a locale object; an empty table gives an empty
        /// list.
        /// </summary>
        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> retValue = new List<ILocale>();

            foreach (DataRow row in localeTable.Rows)
                retValue.Add( CreateOneLocaleFromRow( row ) );

            return retValue;
        }

        /// <summary>
        /// Only culture, subject and body are read; the parent template ID is not copied into the
        /// locale object.
        /// </summary>
        private EmailTemplateDetailLocale CreateOneLocaleFromRow( DataRow row )
        {
            EmailTemplateDetailLocale emailTemplateDetailLocale = new EmailTemplateDetailLocale();

            emailTemplateDetailLocale.CultureID = row["CultureID"].ToString();
            emailTemplateDetailLocale.Subject = row["Subject"].ToString();
            emailTemplateDetailLocale.Body = row["Body"].ToString();

            return emailTemplateDetailLocale;
        }

        /// <summary>
        /// Removes the locale rows of one template across all cultures; used by Update before
        /// reinserting and by Delete.
        /// </summary>
        private void DeleteLocales( string emailTemplateDetailID )
        {
            string deleteLocaleSQL =
                "DELETE FROM EmailTemplateDetailLocale " +
                "WHERE EmailTemplateDetailID = @EmailTemplateDetailID; ";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( emailTemplateDetailID )
            };

            DataAccess.ExecuteNonQuery( deleteLocaleSQL, parameters );
        }

        /// <summary>
        /// Inserts one locale row per entry in Locales, each a separate statement tagged with the
        /// template's current ID, so the ID must already be set; an empty Locales collection
        /// inserts nothing.
        /// </summary>
        private void InsertLocales( EmailTemplateDetail emailTemplateDetail )
        {
            foreach (EmailTemplateDetailLocale emailTemplateDetailLocale in emailTemplateDetail.Locales)
            {
                string insertLocaleSQL =
                    "INSERT INTO EmailTemplateDetailLocale " +
                    "( " +
                        "EmailTemplateDetailID, " +
                        "CultureID, " +
                        "Subject, " +
                        "Body " +
                    " ) " +
                    "VALUES " +
                    "( " +
                        "@EmailTemplateDetailID, " +
                        "@CultureID, " +
                        "@Subject, " +
                        "@Body " +
                    "); " +
                    "SELECT @@Identity; ";
                DbParameter[] parameters =
                {
                    DataAccess.CreateParameterString( emailTemplateDetail.EmailTemplateDetailID ),
                    DataAccess.CreateParameterString( emailTemplateDetailLocale.CultureID ),
                    DataAccess.CreateParameterString( emailTemplateDetailLocale.Subject ),
                    DataAccess.CreateParameterString( emailTemplateDetailLocale.Body )
                };

                DataAccess.ExecuteNonQuery( insertLocaleSQL, parameters );
            }
        }

        private EmailTemplateDetail Create( EmailTemplateDetail emailTemplateDetail )
        {
            string insertEmailTemplateDetail =
                "INSERT INTO EmailTemplateDetail ( " +
                    "EmailTemplateDetailName, " +
                    "Description, " +
                    "StoreID " +
                ") " +
                "VALUES ( " +
                    "@EmailTemplateDetailName, " +
                    "@Description, " +
                    "@StoreID " +
                "); " +
                "SELECT @@Identity; ";
            string retID;


            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( emailTemplateDetail.EmailTemplateDetailName ),
                DataAccess.CreateParameterString( emailTemplateDetail.Description ),
                DataAccess.CreateParameterString( emailTemplateDetail.StoreID )
            };

            retID = DataAccess.ExecuteScalar( insertEmailTemplateDetail, parameters );
            // ID is assigned before InsertLocales because each locale row is written with this ID;
            // the caller's object is updated in place and returned.
            emailTemplateDetail.EmailTemplateDetailID = retID;

            InsertLocales( emailTemplateDetail );

            return emailTemplateDetail;
        }

        /// <summary>
        /// Updates the main columns and then replaces all locales by deleting and reinserting them,
        /// so any culture missing from Locales is dropped from the table.
        /// </summary>
        private EmailTemplateDetail Update( EmailTemplateDetail emailTemplateDetail )
        {
            string updateSQL =
                "UPDATE EmailTemplateDetail SET " +
                    "EmailTemplateDetailName = @EmailTemplateDetailName, " +
                    "Description=@Description, " +
                    "StoreID=@StoreID " +
                "WHERE EmailTemplateDetailID = @EmailTemplateDetailID; ";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( emailTemplateDetail.EmailTemplateDetailName ),
                DataAccess.CreateParameterString( emailTemplateDetail.Description ),
                DataAccess.CreateParameterString( emailTemplateDetail.StoreID ),
                DataAccess.CreateParameterString( emailTemplateDetail.EmailTemplateDetailID )
            };

            DataAccess.ExecuteNonQuery( updateSQL, parameters );

            DeleteLocales( emailTemplateDetail.EmailTemplateDetailID );
            InsertLocales( emailTemplateDetail );

            return emailTemplateDetail;
        }

        /// <summary>
        /// Locale columns come from a left join, so for a template without a row in the requested
        /// culture they are DBNull and ToString yields empty Subject and Body.
        /// </summary>
        private EmailTemplateDetail CreateOneFromRow( Culture culture, DataRow row )
        {
            EmailTemplateDetail emailTemplateDetail = new EmailTemplateDetail( culture );

            emailTemplateDetail.EmailTemplateDetailID = row["EmailTemplateDetailID"].ToString();
            emailTemplateDetail.EmailTemplateDetailName = row["EmailTemplateDetailName"].ToString();
            emailTemplateDetail.Description = row["Description"].ToString();
            emailTemplateDetail.StoreID = row["StoreID"].ToString(); 
            emailTemplateDetail.Subject = row["Subject"].ToString(); 
            emailTemplateDetail.Body = row["Body"].ToString(); 

            return emailTemplateDetail;
        }

        private IList<EmailTemplateDetail> ConvertTableToList( Culture culture, DataTable table )
        {
            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Both bounds apply: with 3 rows, startIndex 0 and endIndex 3, i runs 0, 1, 2 and stops at
        /// the row count, so an endIndex past the table is harmless.
        /// </summary>
        private IList<EmailTemplateDetail> ConvertTableToList( Culture culture, DataTable table, int startIndex, int endIndex )
        {
            IList<EmailTemplateDetail> retValue = new List<EmailTemplateDetail>();

            for (int i = startIndex; i <= endIndex && i < table.Rows.Count; i++)
                retValue.Add( CreateOneFromRow( culture, table.Rows[i] ) );

            return retValue;
        }

        private string GetCultureID( Culture culture )
        {
            return culture.CultureID;
        }

        /// <summary>
        /// Each entry is cast to EmailTemplateDetailLocale by the foreach, so a list holding
        /// another ILocale type throws InvalidCastException.
        /// </summary>
        private void CopyEmailTemplateDetailLocales( EmailTemplateDetail emailTemplateDetail, IList<ILocale> locales )
        {
            foreach (EmailTemplateDetailLocale locale in locales)
            {
                emailTemplateDetail.Locales.Add( locale );
            }
        }

        /// <summary>
        /// Sort text cannot be passed as a parameter, so it is concatenated into ORDER BY; it is
        /// used only if made of letters, digits, '_', '.', ',' and spaces. For example "StoreID
        /// DESC, EmailTemplateDetailName" passes unchanged, while "Name;x" or an empty string falls
        /// back to ordering by ID.
        /// </summary>
        private string GetSafeSortBy( string sortBy )
        {
            if (String.IsNullOrEmpty( sortBy ))
                return "EmailTemplateDetail.EmailTemplateDetailID";

            foreach (char c in sortBy)
            {
                if (!Char.IsLetterOrDigit( c ) && c != '_' && c != '.' && c != ',' && c != ' ')
                    return "EmailTemplateDetail.EmailTemplateDetailID";
            }

            return sortBy;
        }

        #region IEmailTemplateDetailRepository Members

        /// <summary>
        /// Returns the template's locales for all cultures, not just one.
        /// </summary>
        public IList<ILocale> GetLocales( string emailTemplateDetailID )
        {
            string sql =
                "SELECT " + AllLocaleFields +
                "FROM EmailTemplateDetailLocale " +
                "WHERE EmailTemplateDetailID = @EmailTemplateDetailID; ";


            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( emailTemplateDetailID )
            };

            DataTable dataTable;

            dataTable = DataAccess.ExecuteSelect( sql, parameters );

            return ConvertLocaleTableToList( dataTable );
        }

        public EmailTemplateDetail Save( EmailTemplateDetail emailTemplateDetail )
        {
            EmailTemplateDetail retEmailTemplateDetail;

            // Create and Update both write several statements, so they run in one scope and
            // Complete is reached only when they return without throwing.
            using (DataTransactionScope dts = new DataTransactionScope())
            {
                // "0" marks a template not yet stored, which is also what GetIDByNameAndStoreID
                // returns when no match exists.
                if (emailTemplateDetail.EmailTemplateDetailID == "0")
                    retEmailTemplateDetail = Create( emailTemplateDetail );
                else
                    retEmailTemplateDetail = Update( emailTemplateDetail );

                dts.Complete();
            }

            return retEmailTemplateDetail;
        }

        public EmailTemplateDetail GetOne( Culture culture, string emailTemplateDetailID )
        {
            // The culture filter sits inside the joined subquery rather than the outer WHERE, so
            // the template row is still found when it has no locale in that culture.
            string selectSql =
                "SELECT " + AllFields +
                "FROM EmailTemplateDetail " +
                    "LEFT JOIN (SELECT * FROM EmailTemplateDetailLocale WHERE CultureID = @CultureID) L " +
                    "ON EmailTemplateDetail.EmailTemplateDetailID = L.EmailTemplateDetailID " +
                "WHERE EmailTemplateDetail.EmailTemplateDetailID = @EmailTemplateDetailID; ";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterString( emailTemplateDetailID )
            };

            DataTable table = DataAccess.ExecuteSelect( selectSql, parameters );

            if (table.Rows.Count > 0)
            {
                // Main fields and the requested culture's subject and body come from the first
                // row; the Locales collection is then filled by a second query across all
                // cultures.
                EmailTemplateDetail emailTemplateDetail = CreateOneFromRow( culture, table.Rows[0] );
                CopyEmailTemplateDetailLocales( emailTemplateDetail, GetLocales( emailTemplateDetailID ) );
                return emailTemplateDetail;
            }
            else
                return EmailTemplateDetail.Null;
        }

        public string GetIDByNameAndStoreID( Culture culture, string emailTemplateDetailName, string storeID )
        {
            string selectSql =
                "SELECT " + AllFields +
                "FROM EmailTemplateDetail " +
                    "LEFT JOIN (SELECT * FROM EmailTemplateDetailLocale WHERE CultureID = @CultureID) L " +
                    "ON EmailTemplateDetail.EmailTemplateDetailID = L.EmailTemplateDetailID " +
                "WHERE EmailTemplateDetail.EmailTemplateDetailName = @EmailTemplateDetailName " +
                "AND StoreID = @StoreID; ";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterString( emailTemplateDetailName ),
                DataAccess.CreateParameterString( storeID )
            };

            DataTable table = DataAccess.ExecuteSelect( selectSql, parameters );

            // Only the ID of the first matching row is used; "0" means no template with that name
            // in that store.
            if (table.Rows.Count > 0) return table.Rows[0]["EmailTemplateDetailID"].ToString();
            else return "0";
        }

        public void Delete( string emailTemplateDetailID )
        {
            // The main row and its locale rows are removed in one scope, so Complete is reached
            // only after both deletes have run.
            using (DataTransactionScope dts = new DataTransactionScope())
            {
                string deleteSql =
                       "DELETE FROM EmailTemplateDetail " +
                       "WHERE EmailTemplateDetailID = @EmailTemplateDetailID; ";

                DbParameter[] parameters =
                {
                DataAccess.CreateParameterString( emailTemplateDetailID )
            };

                DataAccess.ExecuteNonQuery( deleteSql, parameters );

                DeleteLocales( emailTemplateDetailID );

                dts.Complete();
            }
        }

        /// <summary>
        /// Removes that culture's locale rows for every template at once.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            string deleteLocalesSQL =
                "DELETE FROM EmailTemplateDetailLocale " +
                "WHERE CultureID = @CultureID ;";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( cultureID )
            };

            DataAccess.ExecuteNonQuery( deleteLocalesSQL, parameters );
        }

        public IList<EmailTemplateDetail> GetAll( Culture culture, string sortBy, string storeID )
        {
            // Returns every template in the store, one row each, with the requested culture's
            // subject and body or empty ones where that culture has no locale.
            string searchSql =
                "SELECT " + AllFields +
                "FROM EmailTemplateDetail " +
                    "LEFT JOIN (SELECT * FROM EmailTemplateDetailLocale WHERE CultureID = @CultureID) L " +
                    "ON EmailTemplateDetail.EmailTemplateDetailID = L.EmailTemplateDetailID" +
                    " Where StoreID = @StoreID " +
                "ORDER BY " + GetSafeSortBy( sortBy ) + "; ";

            DbParameter[] parameters = 
            {
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterString( storeID )
            };

            // The fixed culture ID parameter is created first, matching the order of @CultureID
            // and @StoreID in the SQL text.
            DataTable table = DataAccess.ExecuteSelect( searchSql, parameters );

            return ConvertTableToList( culture, table );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 1 = 0 returns no rows but still gives the result's column layout, which is
            // turned into schema items; the inner join brings in the locale columns.
            string searchSql =
                "SELECT " + AllFields +
                "FROM EmailTemplateDetail " +
                    "INNER JOIN EmailTemplateDetailLocale L " +
                    "ON EmailTemplateDetail.EmailTemplateDetailID = L.EmailTemplateDetailID " +
                    "WHERE  1 = 0; ";

            DataTable table = DataAccess.ExecuteSelect( searchSql );
            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        #endregion
    }
}
