/*
 * Describes one configured payment option: its identity and flags, its per-culture texts, and how
 * to build the PaymentMethod that handles payment for it. A loader sets the read-only settings
 * once through IntializeReadOnlyProperties, while PaymentImage, IsEnabled, SortOrder and
 * Cvv2Required stay settable. DisplayName and Description go through the LocaleCollection entry
 * for DefaultCulture, and the option passes itself to that collection as its ILocaleLoader,
 * supplying GetLocales. CreatePaymentMethod picks a provider class name, builds it by reflection
 * and links the result back to this option. Static helpers reduce decorated payment method names
 * to a base name.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Base;
using Torvalio.Deluxe.Domain;

namespace Torvalio.Domain.Payments
{
    public class PaymentOption : ILocaleLoader, ICloneable
    {
        #region Private

        /// <summary>
        /// Stays null until IntializeReadOnlyProperties supplies it; Currencies returns this same
        /// array, so callers share it.
        /// </summary>
        string[] _currencies;
        Culture _defaultCulture;
        /// <summary>
        /// Created in the constructor with this option as its loader, so it is not null after
        /// construction; Clone gives the copy a different collection.
        /// </summary>
        LocaleCollection<PaymentOptionLocale> _locales;

        /// <summary>
        /// Type.GetType returns null when it cannot resolve the name, and that case becomes a
        /// DomainException naming the type. Names of types outside this assembly and the core
        /// library must be assembly-qualified. CreatePaymentMethod passes no arguments, so a
        /// provider class needs a public parameterless constructor.
        /// </summary>
        private object CreateObject( string typeName, params object[] constructorParameters )
        {
            Type type = Type.GetType( typeName );
            if (type == null)
                throw new Exceptions.DomainException( "Invalid Type Name: " + typeName );
            return Activator.CreateInstance( type, constructorParameters );
        }
        #endregion
        /// <summary>
        /// These names are public static and not readonly: IsCustomPayment, IsNoPayment,
        /// GetSimpleName and ZeroPaymentMethod read their current values, so reassigning one
        /// changes all of those results.
        /// </summary>
        public static string CustomPaymentName = "Custom";
        public static string NoPaymentName = "No Payment";
        public static string GoogleCheckoutSessionTicketName = "GoogleCheckoutSessionTicket";
        public static string GoogleCheckoutSessionName = "GoogleCheckoutSession";

        public static string GoogleCheckout = "Google CheckOut";
        public static string PayPalProExpress = "PayPal Pro Express";

        #region Private

        /// <summary>
        /// Defaults hold until IntializeReadOnlyProperties runs; that call overwrites every field
        /// from _name through _shownAsCreditCard except _paymentImage, _isEnabled and _sortOrder,
        /// and it leaves _cvv2Required alone as well.
        /// </summary>
        private string _name = string.Empty;
        private string _paymentImage = string.Empty;
        private bool _isEnabled = true;
        private bool _showPayment = false;
        private bool _showButton = false;
        private string _buttonUserControl = string.Empty;
        private string _adminUserControl = string.Empty;
        private int _sortOrder = 1;
        private string _providerClassName = string.Empty;
        private string _integratedProviderClassName = string.Empty;
        private bool _systemUseOnly = false;
        private string _authenticationConfigs = string.Empty;
        private bool _canUseRecurring = false;
        private bool _isCreditCardNumberSaved = false;
        private string _supportedCreditCards = string.Empty;
        private string _supportedCreditCardValues = string.Empty;
        private bool _paymentMethodSelectionAllowed = true;
        private bool _anonymousCheckoutAllowed = false;
        private bool _billingAddressRequired = false;
        private bool _creditCardRequired = false;
        private bool _shownAsCreditCard = false;
        private bool _cvv2Required = false;

        #endregion

        #region Public

        /// <summary>
        /// Only the culture is set here; Name and the other read-only settings keep their defaults
        /// until IntializeReadOnlyProperties is called.
        /// </summary>
        public PaymentOption( Culture defaultCulture )
        {

            _defaultCulture = defaultCulture;

            _locales = new LocaleCollection<PaymentOptionLocale>( this );

        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string PaymentImage
        {
            get
            {
                return _paymentImage;
            }

            set
            {
                _paymentImage = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                _isEnabled = value;
            }
        }

        public string[] Currencies
        {
            get
            {
                return _currencies;
            }
        }

        public bool ShowPayment
        {
            get
            {
                return _showPayment;
            }
        }

        public bool ShowButton
        {
            get
            {
                return _showButton;
            }
        }

        public string ButtonUserControl
        {
            get
            {
                return _buttonUserControl;
            }
        }

        public string AdminUserControl
        {
            get
            {
                return _adminUserControl;
            }
        }

        public int SortOrder
        {
            get
            {
                return _sortOrder;
            }
            set
            {
                _sortOrder = value;
            }
        }

        public string ProviderClassName
        {
            get
            {
                return _providerClassName;
            }
        }

        public string IntegratedProviderClassName
        {
            get
            {
                return _integratedProviderClassName;
            }
        }

        public bool SystemUseOnly
        {
            get
            {
                return _systemUseOnly;
            }
        }

        public string AuthenticationConfigs
        {
            get
            {
                return _authenticationConfigs;
            }
        }

        public bool CanUseRecurring
        {
            get
            {
                return _canUseRecurring;
            }
        }

        public bool IsCreditCardNumberSaved
        {
            get
            {
                return _isCreditCardNumberSaved;
            }
        }

        public string SupportedCreditCards
        {
            get
            {
                return _supportedCreditCards;
            }
        }

        public string SupportedCreditCardValues
        {
            get
            {
                return _supportedCreditCardValues;
            }
        }

        public bool PaymentMethodSelectionAllowed
        {
            get
            {
                return _paymentMethodSelectionAllowed;
            }
        }

        public bool AnonymousCheckoutAllowed
        {
            get
            {
                return _anonymousCheckoutAllowed;
            }
        }

        public bool BillingAddressRequired
        {
            get
            {
                return _billingAddressRequired;
            }
        }

        public bool CreditCardRequired
        {
            get
            {
                return _creditCardRequired;
            }
        }

        public bool ShownAsCreditCard
        {
            get
            {
                return _shownAsCreditCard;
            }
        }

        /// <summary>
        /// Unlike the flags around it, this one has a public setter and is not set by
        /// IntializeReadOnlyProperties.
        /// </summary>
        public bool Cvv2Required
        {
            get { return _cvv2Required; }
            set { _cvv2Required = value; }
        }

        #endregion

        #region DomainBase Members

        /// <summary>
        /// Selects the locale entry that DisplayName and Description read and write, so changing it
        /// moves both properties to another entry of Locales.
        /// </summary>
        public Culture DefaultCulture
        {
            get
            {
                return _defaultCulture;
            }
            set
            {
                _defaultCulture = value;
            }
        }

        #endregion

        public LocaleCollection<PaymentOptionLocale> Locales
        {
            get
            {
                return _locales;
            }
        }

        /// <summary>
        /// Returns the shared NullPaymentOption instance; test it with IsNull, which that class
        /// overrides to return true.
        /// </summary>
        public static PaymentOption Null
        {
            get
            {
                return NullPaymentOption.Instance;
            }
        }

        public virtual bool IsNull
        {
            get
            {
                return false;
            }
        }



        /// <summary>
        /// The getter reads through the Locales indexer while the setter writes through GetNoLoad,
        /// both keyed by DefaultCulture; Description follows the same split.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.Locales[DefaultCulture].DisplayName;
            }
            set
            {
                this.Locales.GetNoLoad( this.DefaultCulture ).DisplayName = value;
            }
        }

        public string Description
        {
            get
            {
                return this.Locales[DefaultCulture].Description;
            }
            set
            {
                this.Locales.GetNoLoad( this.DefaultCulture ).Description = value;
            }
        }

        /// <summary>
        /// Copies the locales the repository returns for this option's Name into a list of ILocale,
        /// so it needs Name to be set by IntializeReadOnlyProperties first.
        /// </summary>
        public IList<ILocale> GetLocales()
        {
            List<ILocale> locales = new List<ILocale>();
            foreach (PaymentOptionLocale locale in DataAccessContext.PaymentOptionRepository.GetLocales(this.Name))
            {
                locales.Add( locale );
            }

            return locales;
        }
        /// <summary>
        /// MemberwiseClone copies every field shallowly, so the clone shares the _currencies array
        /// with the original; only the locale collection is replaced by the object Locales.Clone()
        /// returns, so the two options do not hold the same collection object.
        /// </summary>
        public object Clone()
        {
            PaymentOption clone = (PaymentOption) this.MemberwiseClone();
            clone._locales = (LocaleCollection<PaymentOptionLocale>) this.Locales.Clone();
            return clone;
        }

        /// <summary>
        /// Stores the nineteen settings that have no public setter, matched by parameter order and
        /// without checks, so null strings or a null currency array replace the defaults exactly as
        /// given.
        /// </summary>
        public void IntializeReadOnlyProperties( string name, string[] currencies, bool showPayment,
            bool showButton, string buttonUserControl, string adminUserControl, string providerClassName, string integratedProviderClassName, bool systemUseOnly, string authenticationConfigs, bool canUseRecurring, bool isCreditCardNumberSaved, string supportedCreditCards, string supportedCreditCardValues, bool paymentMethodSelectionAllowed, bool anonymousCheckoutAllowed, bool billingAddressRequired , bool creditCardRequired , bool shownAsCreditCard )
        {
            _name = name;
            _currencies = currencies;
            _showPayment = showPayment;
            _showButton = showButton;
            _buttonUserControl = buttonUserControl;
            _adminUserControl = adminUserControl;
            _providerClassName = providerClassName;
            _integratedProviderClassName = integratedProviderClassName;
            _systemUseOnly = systemUseOnly;
            _authenticationConfigs = authenticationConfigs;
            _canUseRecurring = canUseRecurring;
            _isCreditCardNumberSaved = isCreditCardNumberSaved;
            _supportedCreditCards = supportedCreditCards;
            _supportedCreditCardValues = supportedCreditCardValues;
            _paymentMethodSelectionAllowed = paymentMethodSelectionAllowed;
            _anonymousCheckoutAllowed = anonymousCheckoutAllowed;
            _billingAddressRequired = billingAddressRequired;
            _creditCardRequired = creditCardRequired;
            _shownAsCreditCard = shownAsCreditCard;
        }

        /// <summary>
        /// Only NullPaymentOption overrides this, returning PaymentMethod.Null without reflection;
        /// here a failed lookup throws DomainException, and a type that is not a PaymentMethod
        /// makes the cast throw InvalidCastException.
        /// </summary>
        public virtual PaymentMethod CreatePaymentMethod()
        {
            PaymentMethod paymentMethod;

            // Both the TorvalioPayPADSSMode setting and the license check must pass to enter this
            // mode.
            bool paddssProductUsageMode = DataAccessContext.Configurations.GetBoolValue( "TorvalioPayPADSSMode" ) 
                && KeyUtilities.IsDeluxeLicense(
                    Shared.DataAccess.DataAccessHelper.DomainRegistrationkey, Shared.DataAccess.DataAccessHelper.DomainName );
            // The && short-circuits, so the license check runs only when the configuration flag is
            // true.
            if (!paddssProductUsageMode)
            {
                // Example: with both class names set and the mode off, the integrated class is
                // built; with IntegratedProviderClassName null or empty, ProviderClassName is used
                // instead.
                if (!string.IsNullOrEmpty( IntegratedProviderClassName ))
                    paymentMethod = (PaymentMethod) CreateObject( IntegratedProviderClassName );
                else
                    paymentMethod = (PaymentMethod) CreateObject( ProviderClassName );
            }
            else
            {
                // In this mode IntegratedProviderClassName is ignored even when it is set.
                paymentMethod = (PaymentMethod) CreateObject( ProviderClassName );
            }

            // Links the method back to this option; OnWebsitePaymentMethod and
            // OnWebsiteRequireOrderIDPaymentMethod read their Name through it, so this must happen
            // before the caller gets the method.
            paymentMethod.PaymentOption = this;

            return paymentMethod;
        }

        /// <summary>
        /// True for a case-insensitive exact match with CustomPaymentName, or for a case-sensitive
        /// prefix of that name plus " (". Example: "custom" and "Custom (Cash)" give true; "custom
        /// (Cash)" and "Customer" give false. A null name passes the comparison and then throws
        /// NullReferenceException at StartsWith.
        /// </summary>
        public static bool IsCustomPayment( string paymentMethodName )
        {
            if ( string.Compare( paymentMethodName, CustomPaymentName, true ) == 0 ||
                paymentMethodName.StartsWith( CustomPaymentName + " (" ) )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Same rules as IsCustomPayment, applied to NoPaymentName: "NO PAYMENT" and "No Payment
        /// (Free)" give true, "No Payments" gives false.
        /// </summary>
        public static bool IsNoPayment( string paymentMethodName )
        {
            if ( string.Compare( paymentMethodName, NoPaymentName, true ) == 0 ||
                paymentMethodName.StartsWith( NoPaymentName + " (" ) )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Reduces decorated names to their base, checking the custom form first. Example: "Custom
        /// (Cash)" or "custom" gives "Custom", "No Payment (Free)" gives "No Payment", and "PayPal
        /// Pro Express" comes back unchanged.
        /// </summary>
        public static string GetSimpleName( string paymentMethodName )
        {
            if ( IsCustomPayment( paymentMethodName ) )
                return CustomPaymentName;
            else if ( IsNoPayment( paymentMethodName ) )
                return NoPaymentName;
            else
                return paymentMethodName;
        }
    }
}
