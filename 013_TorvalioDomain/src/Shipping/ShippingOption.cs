/*
 * Models a configured shipping option: its pricing fields for the custom methods, its
 * free-shipping settings, a handling fee, an enabled flag, the zones it allows or denies, and its
 * per-culture names. Its type and its zone list are loaded lazily from DataAccessContext
 * repositories on first read and cached after that. The option also acts as a factory. It reads
 * class names from its type and uses reflection to create either a real-time gateway that fetches
 * carrier quotes or a ShippingMethod subclass bound to itself and a choice. A null-object subclass
 * with an empty zone list and a null shipping method stands in when no option exists.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Exceptions;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.Shipping
{
    [Serializable]
    public class ShippingOption : ILocaleLoader, ICloneable
    {
        /// <summary>
        /// The values are numbered explicitly. CanShipTo treats Unknown and Worldwide alike,
        /// allowing every address.
        /// </summary>
        public enum ShippingZoneAllowedType
        {
            Unknown = 0,
            Worldwide = 1,
            Allow = 2,
            Deny = 3
        }

        /// <summary>
        /// A new option starts with the ID "0" and the type ID "0" until real IDs are assigned.
        /// </summary>
        string _shippingID = "0";
        string _shippingOptionTypeID = "0";
        bool _freeShipping = false;
        decimal _freeShippingValue = 0;

        decimal _fixedShippingCost = 0;
        decimal _shippingCostFirstItem = 0;
        decimal _shippingCostNextItem = 0;
        /// <summary>
        /// A new option starts enabled and allowed worldwide.
        /// </summary>
        bool _isEnabled = true;
        decimal _handlingFee = 0;
        ShippingZoneAllowedType _allowedType = ShippingZoneAllowedType.Worldwide;

        Culture _defaultCulture;
        LocaleCollection<ShippingOptionLocale> _locales;

        ShippingOptionType _shippingOptionType;
        /// <summary>
        /// Stays null until the ShippingZone getter first loads it. The null-instance constructor
        /// fills it with an empty list, so the null option never queries the repository for zones.
        /// </summary>
        IList<ShippingZone> _shippingZone;

        #region Private

        /// <summary>
        /// Type.GetType resolves a bare type name only in the calling assembly and mscorlib; any
        /// other type needs an assembly-qualified name. An unresolved name raises DomainException.
        /// The arguments must fit a public constructor of the named type.
        /// </summary>
        private object CreateObject( string typeName, params object[] constructorParameters )
        {
            Type type = Type.GetType( typeName );
            if ( type == null )
                throw new DomainException( "Invalid Type Name: " + typeName );

            return Activator.CreateInstance( type, constructorParameters );
        }

        /// <summary>
        /// Returns true as soon as any zone's group matches the address. Each zone costs one
        /// repository lookup, and an empty zone list gives false.
        /// </summary>
        private bool IsAddressMatchShipppingZone( ShippingAddress shippingAddress )
        {
            foreach ( ShippingZone shippingZone in ShippingZone )
            {
                ShippingZoneGroup zoneGroup = DataAccessContext.ShippingZoneGroupRepository.GetOne( shippingZone.ZoneGroupID );
                if ( zoneGroup.IsAddressMatch( shippingAddress ) )
                    return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Chains to the public constructor first, so the culture and locales are set before the
        /// null instance's empty zone list.
        /// </summary>
        protected ShippingOption( Culture defaultCulture, bool isNullInstance )
            : this( defaultCulture )
        {
            if ( isNullInstance )
            {
                _shippingZone = new List<ShippingZone>();
            }
        }

        public ShippingOption( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            // The collection receives this option, which implements ILocaleLoader through
            // GetLocales.
            _locales = new LocaleCollection<ShippingOptionLocale>( this );
        }

        #region Public

        public static ShippingOption Null
        {
            get { return NullShippingOption.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }
                
        public string ShippingID
        {
            get { return _shippingID; }
            set { _shippingID = value; }
        }

        public string ShippingOptionTypeID
        {
            get { return _shippingOptionTypeID; }
            set { _shippingOptionTypeID = value; }
        }

        public bool FreeShipping
        {
            get { return _freeShipping; }
            set { _freeShipping = value; }
        }

        public decimal FreeShippingValue
        {
            get { return _freeShippingValue; }
            set { _freeShippingValue = value; }
        }

        public decimal FixedShippingCost
        {
            get { return _fixedShippingCost; }
            set { _fixedShippingCost = value; }
        }

        public decimal ShippingCostFirstItem
        {
            get { return _shippingCostFirstItem; }
            set { _shippingCostFirstItem = value; }
        }

        public decimal ShippingCostNextItem
        {
            get { return _shippingCostNextItem; }
            set { _shippingCostNextItem = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public decimal HandlingFee
        {
            get { return _handlingFee; }
            set { _handlingFee = value; }
        }

        public ShippingZoneAllowedType AllowedType
        {
            get { return _allowedType; }
            set { _allowedType = value; }
        }

        /// <summary>
        /// Loaded from the repository by ShippingID on first read and cached. Changing ShippingID
        /// afterwards does not reload it.
        /// </summary>
        public IList<ShippingZone> ShippingZone
        {
            get
            {
                if ( _shippingZone == null )
                    _shippingZone = new EntityList<ShippingZone>( DataAccessContext.ShippingOptionRepository.GetShippingZone( ShippingID ) );

                return _shippingZone;
            }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public LocaleCollection<ShippingOptionLocale> Locales
        {
            get { return _locales; }
        }

        /// <summary>
        /// The getter goes through the collection's indexer and the setter through GetNoLoad, both
        /// for the same DefaultCulture.
        /// </summary>
        public string ShippingName
        {
            get { return Locales[DefaultCulture].ShippingName; }
            set { Locales.GetNoLoad( DefaultCulture ).ShippingName = value; }
        }

        /// <summary>
        /// Looked up by ShippingOptionTypeID on first read and cached. Changing
        /// ShippingOptionTypeID afterwards does not refresh it.
        /// </summary>
        public ShippingOptionType ShippingOptionType
        {
            get
            {
                if ( _shippingOptionType == null )
                    _shippingOptionType = DataAccessContext.ShippingOptionTypeRepository.GetOne( ShippingOptionTypeID );

                return _shippingOptionType;
            }
        }

        /// <summary>
        /// Copies each locale the repository returns for this ShippingID into a new list typed as
        /// ILocale.
        /// </summary>
        public IList<ILocale> GetLocales()
        {
            List<ILocale> list = new List<ILocale>();
            foreach ( ShippingOptionLocale shippingOptionLocale in DataAccessContext.ShippingOptionRepository.GetLocales( ShippingID ) )
            {
                list.Add( shippingOptionLocale );
            }
            return list;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone is a shallow copy, so the clone shares the zone list, the cached type
        /// and the culture with the original. Only the locale collection is replaced, by its own
        /// Clone.
        /// </summary>
        public object Clone()
        {
            ShippingOption shippingOption = ( ShippingOption ) MemberwiseClone();
            shippingOption._locales = ( LocaleCollection<ShippingOptionLocale> ) Locales.Clone();

            return shippingOption;
        }

        #endregion

        /// <summary>
        /// Allow ships only to addresses inside a listed zone, and Deny only to addresses outside
        /// every listed zone. Worldwide and Unknown ship to every address.
        /// </summary>
        public bool CanShipTo( ShippingAddress shippingAddress )
        {
            switch ( AllowedType )
            {
                case ShippingZoneAllowedType.Allow:
                    return IsAddressMatchShipppingZone( shippingAddress );

                case ShippingZoneAllowedType.Deny:
                    return !IsAddressMatchShipppingZone( shippingAddress );

                default:
                    return true;
            }
        }

        public IList<ShippingChoice> RequestRealTimeShippingChoices(
                ShippingAddress shippingAddress,
                Cart shoppingCart,
                decimal subtotal,
                bool isContainFreeShippingItem,
                Coupon coupon,
                out string errorMessage,
                out string restriction
            )
        {
            // The gateway class named by the type is built with this option as its single
            // constructor argument and then asked for quotes. The error message and restriction
            // come back from the gateway through the out parameters.
            string gatewayClassName = ShippingOptionType.RealTimeGatewayClassName;

            IShippingGateway gateway = ( IShippingGateway ) CreateObject( gatewayClassName,
                                              this );

            return gateway.RequestShippingChoices(
                                  shippingAddress,
                                  shoppingCart,
                                  subtotal,
                                  isContainFreeShippingItem,
                                  coupon,
                                  out errorMessage,
                                  out restriction );
        }

        /// <summary>
        /// Passes a null choice. The Fixed, PerItem and ByWeight constructors accept it without
        /// reading it.
        /// </summary>
        public ShippingMethod CreateNonRealTimeShippingMethod()
        {
            string providerClassName = ShippingOptionType.ProviderClassName;

            return ( ShippingMethod ) CreateObject( providerClassName,
                                       this,
                                       null );
        }

        /// <summary>
        /// Virtual so that NullShippingOption can skip reflection and return ShippingMethod.Null.
        /// </summary>
        public virtual ShippingMethod CreateShippingMethod( ShippingChoice shippingChoice )
        {
            string providerClassName = ShippingOptionType.ProviderClassName;

            return ( ShippingMethod ) CreateObject( providerClassName,
                                       this,
                                       shippingChoice );
        }


        /// <summary>
        /// Returns zero when the fee is switched off or no shipping is charged, so a cost of 0 with
        /// a fee of 2.50 gives 0. Otherwise the whole fee is returned, whatever the shipping cost.
        /// </summary>
        public decimal GetHandlingFee( bool isHandlingFeeEnabled, decimal shippingCost )
        {
            if ( !isHandlingFeeEnabled || shippingCost == 0 )
                return 0;
            else
                return HandlingFee;
        }
    }

    /// <summary>
    /// A single shared null option, built with a null culture and an empty zone list. It reports
    /// IsNull as true and creates ShippingMethod.Null as its shipping method.
    /// </summary>
    public class NullShippingOption : ShippingOption
    {
        /// <summary>
        /// Created eagerly when the type is initialised and returned by Instance from then on.
        /// </summary>
        static NullShippingOption _instance = new NullShippingOption();

        private NullShippingOption()
            : base( Culture.Null, true )
        {

        }

        public static ShippingOption Instance
        {
            get { return _instance; }
        }

        public override ShippingMethod CreateShippingMethod( ShippingChoice shippingChoice )
        {
            return ShippingMethod.Null;
        }

        public override bool IsNull
        {
            get
            {
                return true;
            }
        }
    }
}
