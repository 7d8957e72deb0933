/*
 * Describes a kind of shipping option: its identifiers and display name, whether it is quoted in
 * real time, and the class names from which ShippingOption builds a gateway or a shipping method
 * by reflection. ShippingFactory branches on IsRealTime and TypeName. A null-object subclass with
 * IsNull set to true stands in where no type exists.
 */
using System;
using System.Web.UI.WebControls;
using Torvalio.Domain;

namespace Torvalio.Domain.Shipping
{
    [Serializable]
    public class ShippingOptionType
    {
        /// <summary>
        /// The enum names match the custom type names that ShippingFactory switches on, but
        /// TypeName itself is a string compared directly.
        /// </summary>
        public enum TypeEnum
        {
            Fixed, PerItem, ByWeight, ByOrderTotal
        }

        /// <summary>
        /// Carrier type names kept as strings, in the same form as TypeName.
        /// </summary>
        public const string FedExTypeName = "FedEx";
        public const string UpsTypeName = "UPS";
        public const string UspsTypeName = "USPS";

        string _shippingOptionTypeID = "0";
        string _typeName = string.Empty;
        string _displayName = string.Empty;
        /// <summary>
        /// False by default, so ShippingFactory treats a new type as a custom method.
        /// </summary>
        bool _isRealTime = false;
        /// <summary>
        /// RequestRealTimeShippingChoices resolves this with Type.GetType. It must name an
        /// IShippingGateway implementation whose constructor takes the ShippingOption.
        /// </summary>
        string _realTimeGatewayClassName = string.Empty;
        /// <summary>
        /// CreateShippingMethod and CreateNonRealTimeShippingMethod resolve this. The named type
        /// must derive from ShippingMethod and take (ShippingOption, ShippingChoice).
        /// </summary>
        string _providerClassName = string.Empty;
        string _adminMainControl = string.Empty;

        public static ShippingOptionType Null
        {
            get { return NullShippingOptionType.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string ShippingOptionTypeID
        {
            get { return _shippingOptionTypeID; }
            set { _shippingOptionTypeID = value; }
        }

        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public bool IsRealTime
        {
            get { return _isRealTime; }
            set { _isRealTime = value; }
        }

        public string RealTimeGatewayClassName
        {
            get { return _realTimeGatewayClassName; }
            set { _realTimeGatewayClassName = value; }
        }

        public string ProviderClassName
        {
            get { return _providerClassName; }
            set { _providerClassName = value; }
        }

        public string AdminMainControl
        {
            get { return _adminMainControl; }
            set { _adminMainControl = value; }
        }
    }

    public class NullShippingOptionType : ShippingOptionType
    {
        /// <summary>
        /// Created eagerly when the type is initialised and shared through Instance.
        /// </summary>
        static NullShippingOptionType _instance = new NullShippingOptionType();

        public static ShippingOptionType Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
