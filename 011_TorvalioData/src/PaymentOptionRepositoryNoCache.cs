/*
 * Loads and updates payment options and their per-culture text with SQL through DataAccess,
 * without caching. Reads left-join PaymentOption to the PaymentOptionLocale rows of one culture,
 * so each option comes back with that culture's text, and map rows through CreateOneFromRow.
 * GetOne also attaches the locales of every culture. Update changes four columns and rewrites all
 * locale rows of the option inside one DataTransactionScope. The PaymentOptionStore calls pass
 * straight through to PaymentOptionStoreAccess.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Domain;
using Torvalio.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Base.Data;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Payments;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class PaymentOptionRepositoryNoCache : IPaymentOptionRepository
    {
        #region Private

        /// <summary>
        /// Only Name is qualified, because the joined locale subquery also has a Name column. The
        /// other names must stay unique across both sides of the join or the SELECT becomes
        /// ambiguous. The trailing space keeps the list apart from the FROM appended after it.
        /// </summary>
        private const string AllPaymentOptionFields =
            @" PaymentOption.Name,
               DisplayName, Description, PaymentImage, 
               IsEnabled, Currencies, ShowPayment, ShowButton,
               ButtonUserControl, AdminUserControl, SortOrder,
               ProviderClassName, SystemUseOnly, AuthenticationConfigs,
                CanUseRecurring, IsCreditCardNumberSaved,
               SupportedCreditCards, SupportedCreditCardValues,
               PaymentMethodSelectionAllowed, AnonymousCheckoutAllowed,
               BillingAddressRequired, CreditCardRequired,
               ShownAsCreditCard, Cvv2Required, IntegratedProviderClassName ";

        /// <summary>
        /// The trailing space separates this list from the FROM that GetLocales appends.
        /// </summary>
        private const string AllPaymentOptionLocaleFields =
            @" Name, CultureID, DisplayName, Description ";

        /// <summary>
        /// Makes Name the table's key. DataTable rejects a key over duplicate values, so the list
        /// query throws if the join yields two rows for one option, for example two locale rows
        /// with the same Name and CultureID.
        /// </summary>
        private void SetPrimaryKey( DataTable table )
        {
            DataColumn[] primaryKey = new DataColumn[1];

            primaryKey[0] = table.Columns["Name"];
            table.PrimaryKey = primaryKey;
        }

        #region Localization

        private PaymentOptionLocale CreateOneLocaleFromRow( DataRow row )
        {
            PaymentOptionLocale paymentLocale = new PaymentOptionLocale();

            // The selected Name column is not copied, so the locale carries only the culture and
            // its text.
            paymentLocale.CultureID = row["CultureID"].ToString();
            paymentLocale.DisplayName = row["DisplayName"].ToString();
            paymentLocale.Description = row["Description"].ToString();

            return paymentLocale;
        }

        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> resultList = new List<ILocale>();

            // Returns an empty list when the table has no rows.
            foreach (DataRow row in localeTable.Rows)
                resultList.Add( CreateOneLocaleFromRow( row ) );

            return resultList;
        }

        /// <summary>
        /// Replaces rather than merges: every stored locale of the option is deleted and the given
        /// collection is inserted. A culture left out of the collection loses its stored text.
        /// </summary>
        private void LocalesSaveAll( string paymentName,
            LocaleCollection<PaymentOptionLocale> paymentOptionLocales )
        {
            DeleteLocales( paymentName );
            InsertLocales( paymentName, paymentOptionLocales );
        }

        private void DeleteLocales( string name )
        {
            string sqlCommand = "DELETE FROM PaymentOptionLocale " +
                                "WHERE Name = @Name; ";

            DataAccess.ExecuteNonQuery( sqlCommand,
                 DataAccess.CreateParameterString( name ) );
        }

        private void InsertLocales( string paymentName, LocaleCollection<PaymentOptionLocale> paymentOptionLocales )
        {
            // Issues one INSERT per locale. An empty collection leaves the option with no locale
            // rows after DeleteLocales.
            foreach (PaymentOptionLocale locale in paymentOptionLocales)
            {
                string sqlCommand = "INSERT INTO PaymentOptionLocale ( " +
                    "Name, CultureID, DisplayName, Description ) " +
                    "VALUES ( @Name, @CultureID, @DisplayName, @Description ) ";

                DataAccess.ExecuteNonQuery( sqlCommand,
                    DataAccess.CreateParameterString( paymentName ),
                    DataAccess.CreateParameterString( locale.CultureID ),
                    DataAccess.CreateParameterString( locale.DisplayName ),
                    DataAccess.CreateParameterString( locale.Description ));
            }
        }

        #endregion

        #region PaymentOption

        private PaymentOption UpdatePaymentOption( PaymentOption paymentOption )
        {
            // Only these four columns are written. The other fields, including those set through
            // IntializeReadOnlyProperties, stay as stored.
            string sqlCommand = "UPDATE PaymentOption " +
                "SET " +
                "    PaymentImage = @PaymentImage, " +
                "    SortOrder = @SortOrder, " +
                "    IsEnabled = @IsEnabled, " +
                "    Cvv2Required = @Cvv2Required " +
                "WHERE Name = @Name; ";

            // The values follow the placeholder order in the SQL, with Name last for the WHERE
            // clause, because the parameter helpers take no names.
            DataAccess.ExecuteNonQuery( sqlCommand,
                DataAccess.CreateParameterString( paymentOption.PaymentImage ),
                DataAccess.CreateParameterInt32( paymentOption.SortOrder ),
                DataAccess.CreateParameterBool( paymentOption.IsEnabled ),
                DataAccess.CreateParameterBool( paymentOption.Cvv2Required ),
                DataAccess.CreateParameterString( paymentOption.Name ) );

            // Runs after the row update on the same Name. When called from Update, both steps
            // share one transaction scope.
            LocalesSaveAll( paymentOption.Name, paymentOption.Locales );

            return paymentOption;
        }

        private PaymentOption CreateOneFromRow( Culture culture, DataRow row )
        {
            PaymentOption paymentOption = new PaymentOption( culture );

            // The arguments are passed by position, so their order must follow the parameter order
            // of IntializeReadOnlyProperties. Currencies is stored as one string and is split on
            // commas.
            paymentOption.IntializeReadOnlyProperties(
                ConvertUtilities.ToString( row["Name"] ),
                StringUtilities.SplitString( row["Currencies"].ToString(), new char[] { ',' } ),
                ConvertUtilities.ToBoolean( row[ "ShowPayment" ] ),
                ConvertUtilities.ToBoolean( row[ "ShowButton" ] ),
                ConvertUtilities.ToString( row[ "ButtonUserControl" ] ),
                ConvertUtilities.ToString( row[ "AdminUserControl" ] ),
                ConvertUtilities.ToString( row[ "ProviderClassName" ] ),
                ConvertUtilities.ToString( row[ "IntegratedProviderClassName" ]),
                ConvertUtilities.ToBoolean( row[ "SystemUseOnly" ] ),
                ConvertUtilities.ToString( row[ "AuthenticationConfigs" ] ),
                ConvertUtilities.ToBoolean( row[ "CanUseRecurring" ] ),
                ConvertUtilities.ToBoolean( row[ "IsCreditCardNumberSaved" ] ),
                ConvertUtilities.ToString( row[ "SupportedCreditCards" ] ),
                ConvertUtilities.ToString( row[ "SupportedCreditCardValues" ] ),
                ConvertUtilities.ToBoolean( row["PaymentMethodSelectionAllowed"]),
                ConvertUtilities.ToBoolean( row["AnonymousCheckoutAllowed"]),
                ConvertUtilities.ToBoolean( row["BillingAddressRequired"]),
                ConvertUtilities.ToBoolean( row["CreditCardRequired"]),
                ConvertUtilities.ToBoolean( row["ShownAsCreditCard"]));

                // The settable properties are assigned after the read-only ones. DisplayName and
                // Description take the text of the joined culture's locale row, because those
                // columns are selected unqualified.
                paymentOption.PaymentImage = ConvertUtilities.ToString( row[ "PaymentImage" ] );
                paymentOption.IsEnabled = ConvertUtilities.ToBoolean( row[ "IsEnabled" ] );
                paymentOption.SortOrder = ConvertUtilities.ToInt32( row[ "SortOrder" ] );
                paymentOption.Cvv2Required = ConvertUtilities.ToBoolean( row["Cvv2Required"] );
                paymentOption.Description = ConvertUtilities.ToString( row[ "Description" ] );
                paymentOption.DisplayName = ConvertUtilities.ToString( row[ "DisplayName" ] );
           
            return paymentOption;
        }

        private IList<PaymentOption> ConvertTableToList( Culture culture, DataTable table )
        {
            IList<PaymentOption> list = new List<PaymentOption>();

            // Keeps the table's row order, which is the ORDER BY SortOrder of the list query.
            for (int i = 0; i < table.Rows.Count; i++)
                list.Add( CreateOneFromRow( culture, table.Rows[i] ) );

            return list;
        }

        private IList<PaymentOption> GetPaymentOptionList( Culture culture,
            BoolFilter isEnabled, BoolFilter showPayment, BoolFilter showButton )
        {
            // Each BoolFilter adds a condition on its flag column through FlagFilterHelper, after
            // the fixed SystemUseOnly condition. The filtered columns are IsEnabled, ShowPayment
            // and ShowButton, in that order.
            string sqlCommand = "SELECT " +
                AllPaymentOptionFields +
                "FROM PaymentOption " +
                "LEFT JOIN " +
                "(SELECT * FROM PaymentOptionLocale WHERE CultureID = @CultureID) AS L " +
                "ON PaymentOption.Name = L.Name " +
                "WHERE SystemUseOnly = @SystemUseOnly " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled",
                    RepositoryUtilities.ConvertToFlagFilter(isEnabled)) +
                FlagFilterHelper.CreateFlagFilterWithAnd( "ShowPayment",
                    RepositoryUtilities.ConvertToFlagFilter(showPayment)) +
                FlagFilterHelper.CreateFlagFilterWithAnd( "ShowButton",
                    RepositoryUtilities.ConvertToFlagFilter(showButton)) +
                "ORDER BY SortOrder; ";

            // The values follow placeholder order: @CultureID first, then @SystemUseOnly as false,
            // so options marked for system use only are never listed.
            DataTable paymentOptionTable = DataAccess.ExecuteSelect( sqlCommand,
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterBool( false ) );

            SetPrimaryKey( paymentOptionTable );

            return ConvertTableToList( culture , paymentOptionTable );
        }

        private void CopyPaymentOptionLocales(
            PaymentOption paymentOption, IList<ILocale> locales )
        {
            // The foreach casts each ILocale to PaymentOptionLocale, so any other implementation
            // throws InvalidCastException. Locales are appended to whatever the option already
            // holds.
            foreach ( PaymentOptionLocale local in locales)
            {
                paymentOption.Locales.Add( local );
            }
        }
        #endregion

        #endregion

        #region IPaymentOptionRepository Members

        public PaymentOption Update( PaymentOption paymentOption )
        {
            PaymentOption returnValue;

            // Complete is reached only after the update, the locale delete and the inserts all
            // return. An exception skips it.
            using (DataTransactionScope scope = new DataTransactionScope())
            {
                returnValue = UpdatePaymentOption( paymentOption );

                scope.Complete();
            }

            return returnValue;
        }

        public PaymentOption GetOne( Culture culture, string name )
        {
            string sqlCommand = "SELECT " + AllPaymentOptionFields + " " +
                "FROM PaymentOption " +
                "LEFT JOIN " +
                " (SELECT * FROM PaymentOptionLocale WHERE CultureID = @CultureID) AS L " +
                "ON PaymentOption.Name = L.Name " +
                "WHERE PaymentOption.Name = @Name; ";

            // The culture ID parameter comes first because @CultureID appears before @Name in the
            // SQL.
            DataTable paymentOptionTable = DataAccess.ExecuteSelect( sqlCommand,
                DataAccess.CreateParameterString(
                RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterString( name ) );

            PaymentOption returnItem;

            if (paymentOptionTable.Rows.Count > 0)
            {
                returnItem = CreateOneFromRow( culture, paymentOptionTable.Rows[0] );
                // Unlike the list reads, GetOne runs a second query and loads the locales of every
                // culture into the option's Locales.
                CopyPaymentOptionLocales( returnItem, GetLocales( name ) );
                return returnItem;
            }
            else
                return PaymentOption.Null;
        }

        public IList<ILocale> GetLocales( string name )
        {
            // Reads the row of every culture for the option, not just one culture.
            string sqlCommand = "SELECT " + AllPaymentOptionLocaleFields +
                "FROM PaymentOptionLocale " +
                "WHERE Name = @Name; ";

            DataTable paymentOptionLocaleTable = DataAccess.ExecuteSelect( sqlCommand,
                DataAccess.CreateParameterString( name ) );

            return ConvertLocaleTableToList( paymentOptionLocaleTable );
        }

        /// <summary>
        /// BoolFilter.ShowAll for ShowPayment and ShowButton means those flags are not filtered, so
        /// hidden options and options without a button are included too.
        /// </summary>
        public IList<PaymentOption> GetAll( Culture culture, BoolFilter isEnabled )
        {
            return GetPaymentOptionList( culture, isEnabled,
                BoolFilter.ShowAll, BoolFilter.ShowAll );
        }

        /// <summary>
        /// Filters ShowPayment with ShowTrue and leaves ShowButton at ShowAll. GetButtonList is the
        /// mirror case.
        /// </summary>
        public IList<PaymentOption> GetShownPaymentList( Culture culture, BoolFilter isEnabled )
        {
            return GetPaymentOptionList( culture, isEnabled,
                BoolFilter.ShowTrue, BoolFilter.ShowAll );
        }

        public IList<PaymentOption> GetButtonList( Culture culture, BoolFilter isEnabled )
        {
            return GetPaymentOptionList( culture, isEnabled,
                BoolFilter.ShowAll, BoolFilter.ShowTrue );
        }

        #region PaymentOptionStore

        /// <summary>
        /// Created with the repository and shared by the store methods below, which pass their
        /// calls through unchanged.
        /// </summary>
        PaymentOptionStoreAccess _paymentOptionStoreAccess = new PaymentOptionStoreAccess();

        public PaymentOptionStore CreatePaymentOptionStore( PaymentOptionStore poStore )
        {
            return _paymentOptionStoreAccess.Create( poStore );
        }

        public void DeletePaymentOptionStore( string storeID )
        {
            _paymentOptionStoreAccess.Delete( storeID );
        }

        public void DeletePaymentOptionStoreByName( string name )
        {
            _paymentOptionStoreAccess.DeleteByName( name );
        }

        public IList<PaymentOptionStore> GetAllPaymentOptionStore()
        {
            return _paymentOptionStoreAccess.GetAll();
        }

        public IList<PaymentOptionStore> GetAllPaymentOptionStoreByName( string name )
        {
            return _paymentOptionStoreAccess.GetAllByName( name );
        }

        #endregion

        #endregion

    }
}
