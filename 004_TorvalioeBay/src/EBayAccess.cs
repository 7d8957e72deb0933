/*
 * Builds eBay Trading API requests from store products and listing templates, then maps the
 * responses back into store domain objects. Each public call method first checks the domain
 * licence and returns an empty value when it fails. Otherwise it creates an ApiContext from stored
 * configuration, runs one SDK call and converts the result. ConvertProductToItemType is the
 * central path: it pulls pricing, category, image, return and shipping settings from an
 * EBayTemplate, and the shipping helpers convert template amounts into the template's currency.
 * Failures in VerifyAddItem, AddItem and GetItemDetail are copied onto this instance, and callers
 * read them afterwards through HasError, HasWarning and ErrorTypeList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using eBay.Service.Core.Soap;
using eBay.Service.Core.Sdk;
using eBay.Service.Call;
using Torvalio;
using Torvalio.Shared.Utilities;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.WebUI;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.EBay;
using Torvalio.Deluxe.Domain;

namespace Torvalio.eBay
{
    /// <summary>
    /// Error fields belong to the instance, so a caller must read them from the same instance it
    /// used for the call.
    /// </summary>
    public class EBayAccess
    {
        /// <summary>
        /// Prefix joined to the first product image path in ConvertProductToItemType. With the
        /// parameterless constructor it stays empty, so the picture URL is just the image path.
        /// </summary>
        private string _storefrontURL = string.Empty;
        /// <summary>
        /// Written only inside the catch blocks of VerifyAddItem, AddItem and GetItemDetail, from
        /// the SDK call's HasWarning and HasError. A later successful call leaves both flags as
        /// they were.
        /// </summary>
        private bool _eBayHasWarning = false;
        private bool _eBayHasError = false;
        /// <summary>
        /// Null until a failure path runs. Each failure replaces it with a new list, so entries
        /// never pile up across calls.
        /// </summary>
        private IList<EBayErrorType> _eBayErrorTypeList;

        public EBayAccess()
        {
        }

        /// <summary>
        /// The URL is prefixed verbatim, so any separator between it and the image path must
        /// already be present in one of the two strings.
        /// </summary>
        public EBayAccess( string storefrontURL)
        {
            _storefrontURL = storefrontURL;
        }

        #region Private Methods

        /// <summary>
        /// Maps the template's list site to a listing currency: "UK" gives GBP, "Germany" gives
        /// EUR, and any other value, including null, falls to USD. The currency name also serves as
        /// the lookup key in the currency repository.
        /// </summary>
        private CurrencyCodeType GetCurrencyCodeType( EBayTemplate template )
        {
            switch (template.EBayListSite)
            {
                case "UK":
                    return CurrencyCodeType.GBP;
                case "Germany":
                    return CurrencyCodeType.EUR;
                default:
                    return CurrencyCodeType.USD;
            }
        }

        /// <summary>
        /// Whole pounds by truncation toward zero, for example 2.75 gives 2.
        /// </summary>
        private int GetPounds( double weight )
        {
            return Convert.ToInt32( Math.Truncate( weight ) );
        }

        /// <summary>
        /// Fraction of a pound expressed in ounces, rounded to two places. For example, 2.75 gives
        /// 0.75 × 16 = 12.0 and 3.26 gives 0.26 × 16 = 4.16. Together with GetPounds this splits
        /// one weight into the major/minor pair set on the calculated rate.
        /// </summary>
        private double GetOunces( double weight )
        {
            int pounds = GetPounds( weight );
            double temp = weight - pounds;
            return Math.Round( temp * 16, 2 );
        }

        /// <summary>
        /// Returns the product weight in pounds. When the store's WeightUnit setting is "KG" the
        /// weight is converted first; otherwise it is passed through unchanged. GetShippingRateType
        /// calls this before splitting the weight.
        /// </summary>
        private double GetWeightInPounds( double weight )
        {
            double newWeight = weight;
            if (DataAccessContext.Configurations.GetValue( "WeightUnit" ) == "KG")
                return ConvertUtilities.ToDouble( WeightUtilities.ConvertKgToPounds( newWeight ) );
            else
                return newWeight;
        }

        /// <summary>
        /// Chooses the listing's shipping type from the domestic and international type strings
        /// only; IsInternationalShippingEnabled is not consulted. For example, domestic
        /// "Calculated" with an empty international type gives Calculated. The same test is used in
        /// BuildShippingDetails to decide whether a calculated rate block is attached.
        /// </summary>
        private ShippingTypeCodeType SetUpShippingType( EBayTemplate eBayTemplate )
        {
            if (eBayTemplate.DomesticShippingType != "Flat")
            {
                // A null or empty international type is not "Flat", so a calculated domestic type
                // with no international type yields Calculated.
                if (eBayTemplate.InternationalShippingType == "Flat")
                {
                    return ShippingTypeCodeType.CalculatedDomesticFlatInternational;
                }
                else
                {
                    return ShippingTypeCodeType.Calculated;
                }
            }
            else
            {
                // Here an empty or null international type counts like "Flat", so a flat domestic
                // template with no international type stays Flat.
                if (!String.IsNullOrEmpty( eBayTemplate.InternationalShippingType ) &&
                    eBayTemplate.InternationalShippingType != "Flat")
                {
                    return ShippingTypeCodeType.FlatDomesticCalculatedInternational;
                }
                else
                {
                    return ShippingTypeCodeType.Flat;
                }
            }
        }

        /// <summary>
        /// Builds a local pick-up option at the given priority, with cost 0 in the template
        /// currency. SetUpDomesticShipping uses it for a slot whose method is "LocalDelivery".
        /// </summary>
        private ShippingServiceOptionsType SetUpDomesticLocalPickUp( EBayTemplate template, int priority )
        {
            ShippingServiceOptionsType domesticPickUp = new ShippingServiceOptionsType();
            domesticPickUp.ShippingServicePriority = priority;
            domesticPickUp.ShippingService = ShippingServiceCodeType.LocalPickup.ToString();
            domesticPickUp.ShippingServiceCost =
                (ConvertDoubleToAmoutType( template, 0.0 ));
            return domesticPickUp;
        }

        /// <summary>
        /// Looks up the currency whose code matches the template currency (for example "GBP") and
        /// multiplies by its ConversionRate. For example, 20.00 at a rate of 0.8 gives 16.00.
        /// </summary>
        private double ConvertToTemplateCurrency( EBayTemplate template, double price )
        {
            Currency currency = DataAccessContext.CurrencyRepository.GetOne( GetCurrencyCodeType( template ).ToString() );
            return price * currency.ConversionRate;
        }

        /// <summary>
        /// Performs the same conversion as ConvertToTemplateCurrency but wraps the result in an
        /// AmountType tagged with the template currency. Template shipping amounts pass through
        /// here, so a 5.00 handling cost at rate 0.8 is sent as 4.00.
        /// </summary>
        private AmountType ConvertDoubleToAmoutType( EBayTemplate template, double price )
        {
            Currency currency = DataAccessContext.CurrencyRepository.GetOne( GetCurrencyCodeType( template ).ToString() );
            AmountType amoutType = new AmountType();
            amoutType.currencyID = GetCurrencyCodeType( template );
            amoutType.Value = price * currency.ConversionRate;
            return amoutType;
        }

        /// <summary>
        /// Builds the calculated-shipping block. When domestic shipping is calculated, the package
        /// type and handling cost come from the domestic settings. When international is enabled
        /// and calculated, the international handling cost is added. The weight is always sent in
        /// English units as whole pounds plus ounces.
        /// </summary>
        private CalculatedShippingRateType GetShippingRateType(
            EBayTemplate eBayTemplate, Product product )
        {
            double weight = GetWeightInPounds( product.Weight );

            CalculatedShippingRateType shippingRate = new CalculatedShippingRateType();

            if (eBayTemplate.DomesticShippingType != "Flat")
            {
                // Enum.Parse with ignoreCase true accepts any casing of a ShippingPackageCodeType
                // member name. Anything else, including an empty package setting, throws
                // ArgumentException.
                shippingRate.ShippingPackage = (ShippingPackageCodeType) Enum.Parse(
                    typeof( ShippingPackageCodeType ), eBayTemplate.DomesticShippingPackage, true );

                shippingRate.PackagingHandlingCosts =
                    ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.DomesticShippingHandlingCost );
            }

            if (eBayTemplate.IsInternationalShippingEnabled &&
                eBayTemplate.InternationalShippingType != "Flat")
            {
                // With flat domestic shipping no package was set above, so the international
                // package fills it. With calculated domestic shipping the domestic package stays.
                if (eBayTemplate.DomesticShippingType == "Flat")
                {
                    shippingRate.ShippingPackage = (ShippingPackageCodeType) Enum.Parse(
                   typeof( ShippingPackageCodeType ), eBayTemplate.InternationalShippingPackage, true );
                }

                if (eBayTemplate.IsInternationalShippingEnabled)
                {
                    shippingRate.InternationalPackagingHandlingCosts =
                        ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.InternationalShippingHandlingCost );
                }
            }

            // Example: 2.75 lb gives WeightMajor 2 and WeightMinor 12. A KG store weight has
            // already been converted to pounds before this split.
            MeasureType weightMajor = new MeasureType();
            weightMajor.measurementSystemSpecified = true;
            weightMajor.Value = GetPounds( weight );

            MeasureType weightMinor = new MeasureType();
            weightMinor.measurementSystemSpecified = true;
            weightMinor.Value = (decimal) GetOunces( weight );

            shippingRate.MeasurementUnit = MeasurementSystemCodeType.English;
            shippingRate.WeightMajor = weightMajor;
            shippingRate.WeightMinor = weightMinor;
            return shippingRate;
        }

        /// <summary>
        /// Builds up to three international options. Option 1 is always added, while options 2 and
        /// 3 are added only when their ship-to value is not "None", so those ship-to fields must be
        /// non-null. Each method name is parsed into ShippingServiceCodeType and turned back into a
        /// string, which normalises its casing and rejects unknown names with ArgumentException.
        /// Costs are set only for "Flat" international shipping; calculated options leave them
        /// unset.
        /// </summary>
        private InternationalShippingServiceOptionsTypeCollection SetUpInternationalShipping(
            EBayTemplate eBayTemplate, Product product )
        {
            InternationalShippingServiceOptionsTypeCollection internationalOption
                = new InternationalShippingServiceOptionsTypeCollection();

            InternationalShippingServiceOptionsType optionType = new InternationalShippingServiceOptionsType();
            optionType.ShippingServicePriority = 1;
            optionType.ShippingService =
                ((ShippingServiceCodeType) Enum.Parse( typeof( ShippingServiceCodeType ),
                                                       eBayTemplate.InternationalShippingMethod1, true )).ToString();

            if (eBayTemplate.InternationalShippingType == "Flat")
            {
                optionType.ShippingServiceCost =
                    ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.InternationalShippingFirstItem1 );
                optionType.ShippingServiceAdditionalCost =
                    ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.InternationalShippingNextItem1 );
            }

            // Each option gets a single ship-to location, taken verbatim from the template.
            StringCollection shippingToLocation = new StringCollection();
            shippingToLocation.Add( eBayTemplate.InternationalShippingShipTo1 );
            optionType.ShipToLocation = shippingToLocation;
            internationalOption.Add( optionType );

            // Priorities are fixed at 1, 2 and 3, so when option 2 is skipped option 3 still gets
            // priority 3.
            if (!eBayTemplate.InternationalShippingShipTo2.Equals("None"))
            {
                InternationalShippingServiceOptionsType optionType2 = new InternationalShippingServiceOptionsType();
                optionType2.ShippingServicePriority = 2;
                optionType2.ShippingService =
                    ((ShippingServiceCodeType) Enum.Parse( typeof( ShippingServiceCodeType ),
                                                           eBayTemplate.InternationalShippingMethod2, true )).
                        ToString();

                if (eBayTemplate.InternationalShippingType == "Flat")
                {
                    optionType2.ShippingServiceCost =
                        ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.InternationalShippingFirstItem2 );
                    optionType2.ShippingServiceAdditionalCost =
                        ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.InternationalShippingNextItem2 );
                }

                StringCollection shippingToLocation2 = new StringCollection();
                shippingToLocation2.Add( eBayTemplate.InternationalShippingShipTo2 );
                optionType2.ShipToLocation = shippingToLocation2;
                internationalOption.Add( optionType2 );
            }

            if (!eBayTemplate.InternationalShippingShipTo3.Equals("None"))
            {
                InternationalShippingServiceOptionsType optionType3 = new InternationalShippingServiceOptionsType();
                optionType3.ShippingServicePriority = 3;
                optionType3.ShippingService =
                    ((ShippingServiceCodeType) Enum.Parse( typeof( ShippingServiceCodeType ),
                                                           eBayTemplate.InternationalShippingMethod3, true )).
                        ToString();

                if (eBayTemplate.InternationalShippingType == "Flat")
                {
                    optionType3.ShippingServiceCost =
                        ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.InternationalShippingFirstItem3 );
                    optionType3.ShippingServiceAdditionalCost =
                        ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.InternationalShippingNextItem3 );
                }

                StringCollection shippingToLocation3 = new StringCollection();
                shippingToLocation3.Add( eBayTemplate.InternationalShippingShipTo3 );
                optionType3.ShipToLocation = shippingToLocation3;

                internationalOption.Add( optionType3 );
            }

            return internationalOption;
        }

        /// <summary>
        /// Builds up to three domestic options in slot order. A "LocalDelivery" method becomes a
        /// zero-cost pick-up option instead of a parsed service. Other methods are parsed into
        /// ShippingServiceCodeType and get first-item and next-item costs only for "Flat" domestic
        /// shipping. Each option keeps its slot number as its priority. Method2 and Method3 must be
        /// non-null because Equals is called on them.
        /// </summary>
        private ShippingServiceOptionsTypeCollection SetUpDomesticShipping( EBayTemplate eBayTemplate,
                                                                            Product product )
        {
            ShippingServiceOptionsTypeCollection domesticOption =
                new ShippingServiceOptionsTypeCollection();

            if (eBayTemplate.DomesticShippingMethod1.Equals("LocalDelivery"))
            {
                ShippingServiceOptionsType pickUp1 = SetUpDomesticLocalPickUp( eBayTemplate, 1 );
                domesticOption.Add( pickUp1 );
            }
            else
            {
                ShippingServiceOptionsType serviceOption = new ShippingServiceOptionsType();
                serviceOption.ShippingServicePriority = 1;
                serviceOption.ShippingService =
                    ((ShippingServiceCodeType) Enum.Parse( typeof( ShippingServiceCodeType ),
                                                           eBayTemplate.DomesticShippingMethod1, true )).ToString();

                if (eBayTemplate.DomesticShippingType == "Flat")
                {
                    serviceOption.ShippingServiceCost =
                        ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.DomesticShippingFirstItem1 );
                    serviceOption.ShippingServiceAdditionalCost =
                        ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.DomesticShippingNextItem1 );
                }

                // Free shipping can only be set on a slot-1 service; slots 2 and 3 never set it,
                // and a slot-1 pick-up skips this branch.
                if (eBayTemplate.IsFreeDomesticShippingCost)
                    serviceOption.FreeShipping = true;

                domesticOption.Add( serviceOption );
            }

            // "None" leaves the slot out entirely. Priorities are not renumbered, so slot 3 keeps
            // priority 3 even when slot 2 is empty.
            if (!eBayTemplate.DomesticShippingMethod2.Equals("None"))
            {
                if (eBayTemplate.DomesticShippingMethod2.Equals("LocalDelivery"))
                {
                    // A slot-2 pick-up is added only when neither slot 1 nor slot 3 is
                    // "LocalDelivery". For example, with Method1 and Method2 both "LocalDelivery",
                    // only the slot-1 pick-up is added.
                    if (!eBayTemplate.DomesticShippingMethod1.Equals("LocalDelivery") &&
                        !eBayTemplate.DomesticShippingMethod3.Equals("LocalDelivery"))
                    {
                        ShippingServiceOptionsType pickUp2 = SetUpDomesticLocalPickUp( eBayTemplate, 2 );
                        domesticOption.Add( pickUp2 );
                    }
                }
                else
                {
                    ShippingServiceOptionsType serviceoption = new ShippingServiceOptionsType();
                    serviceoption.ShippingServicePriority = 2;
                    serviceoption.ShippingService =
                        ((ShippingServiceCodeType) Enum.Parse( typeof( ShippingServiceCodeType ),
                                                               eBayTemplate.DomesticShippingMethod2, true )).
                            ToString();

                    if (eBayTemplate.DomesticShippingType == "Flat")
                    {
                        serviceoption.ShippingServiceCost =
                            ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.DomesticShippingFirstItem2 );
                        serviceoption.ShippingServiceAdditionalCost =
                            ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.DomesticShippingNextItem2 );
                    }

                    domesticOption.Add( serviceoption );
                }
            }

            if (!eBayTemplate.DomesticShippingMethod3.Equals("None"))
            {
                if (eBayTemplate.DomesticShippingMethod3.Equals("LocalDelivery"))
                {
                    // Same rule from slot 3's side: it adds a pick-up only when neither slot 1 nor
                    // slot 2 is "LocalDelivery".
                    if (!eBayTemplate.DomesticShippingMethod1.Equals("LocalDelivery") &&
                        !eBayTemplate.DomesticShippingMethod2.Equals("LocalDelivery"))
                    {
                        ShippingServiceOptionsType pick3 = SetUpDomesticLocalPickUp( eBayTemplate, 3 );
                        domesticOption.Add( pick3 );
                    }
                }
                else
                {
                    ShippingServiceOptionsType serviceOption = new ShippingServiceOptionsType();
                    serviceOption.ShippingServicePriority = 3;
                    serviceOption.ShippingService =
                        ((ShippingServiceCodeType) Enum.Parse( typeof( ShippingServiceCodeType ),
                                                               eBayTemplate.DomesticShippingMethod3, true )).
                            ToString();

                    if (eBayTemplate.DomesticShippingType == "Flat")
                    {
                        serviceOption.ShippingServiceCost =
                            ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.DomesticShippingFirstItem3 );
                        serviceOption.ShippingServiceAdditionalCost =
                            ConvertDoubleToAmoutType( eBayTemplate, eBayTemplate.DomesticShippingNextItem3 );
                    }

                    domesticOption.Add( serviceOption );
                }
            }

            return domesticOption;
        }

        /// <summary>
        /// Assembles the shipping section attached to the item. Domestic options are always
        /// included. International options are included only when international shipping is
        /// enabled. The calculated-rate block is included only when SetUpShippingType would pick a
        /// non-Flat type. Sales tax is included only when SalesTaxType is "Charge".
        /// </summary>
        private ShippingDetailsType BuildShippingDetails( EBayTemplate template, Product product )
        {
            double weight = GetWeightInPounds( product.Weight );

            ShippingDetailsType shipping = new ShippingDetailsType();
            shipping.GetItFast = template.DomesticShippingShowGetItFast;
            shipping.PaymentInstructions = template.CheckoutInstruction;
            shipping.ShippingType = SetUpShippingType( template );
            shipping.ShippingServiceOptions = SetUpDomesticShipping( template, product );

            if (template.IsInternationalShippingEnabled)
            {
                shipping.InternationalShippingServiceOption =
                    SetUpInternationalShipping( template, product );
            }

            // This condition does not test IsInternationalShippingEnabled. A calculated
            // international type alone therefore adds the rate block, and GetShippingRateType then
            // skips its international part when international shipping is disabled.
            if (template.DomesticShippingType != "Flat" ||
                (!string.IsNullOrEmpty( template.InternationalShippingType ) && template.InternationalShippingType != "Flat"))
            {
                shipping.CalculatedShippingRate = GetShippingRateType( template, product );
            }

            if (template.SalesTaxType == "Charge")
            {
                // SalesTaxValue round-trips through its current-culture text form before
                // float.Parse, so 8.25 becomes 8.25f.
                float salesTaxValue = float.Parse( template.SalesTaxValue.ToString() );
                SalesTaxType salesTax = new SalesTaxType();
                salesTax.SalesTaxPercent = salesTaxValue;
                salesTax.SalesTaxState = template.SalesTaxState;
                salesTax.ShippingIncludedInTax = template.IsTaxableShippingCost;

                shipping.SalesTax = salesTax;
            }

            return shipping;
        }

        /// <summary>
        /// Turns a product plus a template into the ItemType sent by VerifyAddItem and AddItem.
        /// Title and description come from the product. An "Online Auction" selling method gives an
        /// auction with start, optional reserve and optional Buy It Now prices and quantity 1. Any
        /// other method gives a fixed-price listing priced by the Buy It Now settings, with the
        /// template quantity. It then adds schedule, location, categories, payment methods,
        /// condition, picture, dispatch time, shipping, return policy, counter and bold title.
        /// </summary>
        private ItemType ConvertProductToItemType( Product product, EBayTemplate template, EBayCategory category,
                                                   bool isScheduleDate, DateTime schedultDateTime, bool isVerifyAddItem )
        {
            ItemType item = new ItemType();
            item.Title = product.Name;
            item.Description = product.ShortDescription;
            item.Currency = GetCurrencyCodeType( template );

            double productPrice = 0;
            // The first price with StoreID "0" is used and the rest are ignored; if no such price
            // exists, the price stays 0. For example, prices of 20 for store "0" and 18 for store
            // "2" give 20.
            foreach (ProductPrice price in product.ProductPrices)
            {
                if (price.StoreID.Equals("0"))
                {
                    productPrice = (double) price.Price;
                    break;
                }
            }

            // "Online Auction" maps to ListingTypeCodeType.Chinese, which is also the type name
            // that SetEBayItem tests for before filling the bidding fields.
            if (template.SellingMethod.Equals("Online Auction"))
            {
                item.ListingType = ListingTypeCodeType.Chinese;

                if (template.UseBuyItNowPrice)
                {
                    item.BuyItNowPrice = new AmountType();
                    item.BuyItNowPrice.currencyID = GetCurrencyCodeType( template );
                    double value = ConvertUtilities.ToDouble( template.BuyItNowPriceValue );
                    // Price rule shared by the Buy It Now, reserve and start prices.
                    // "ProductPrice" uses the store price, "PricePlusAmount" adds the value,
                    // "PricePlusPercentage" adds that percentage, "CustomPrice" uses the value
                    // alone, and anything else falls back to the store price. The result is then
                    // converted to the template currency. For example, a price of 20 with value 10
                    // and "PricePlusPercentage" gives 22, which at rate 0.8 is sent as 17.60.
                    switch (template.BuyItNowPriceType)
                    {
                        case "ProductPrice":
                            item.BuyItNowPrice.Value = ConvertToTemplateCurrency( template, productPrice );
                            break;
                        case "PricePlusAmount":
                            item.BuyItNowPrice.Value = ConvertToTemplateCurrency( template, productPrice + value );
                            break;
                        case "PricePlusPercentage":
                            item.BuyItNowPrice.Value = ConvertToTemplateCurrency( template,
                                                                                  productPrice + (productPrice * (value / 100)) );
                            break;
                        case "CustomPrice":
                            item.BuyItNowPrice.Value = ConvertToTemplateCurrency( template, value );
                            break;
                        default:
                            item.BuyItNowPrice.Value = ConvertToTemplateCurrency( template, productPrice );
                            break;
                    }
                }

                // The reserve price uses the same rule with its own type and value fields, and is
                // set only when UseReservePrice is on.
                if (template.UseReservePrice)
                {
                    item.ReservePrice = new AmountType();
                    item.ReservePrice.currencyID = GetCurrencyCodeType( template );

                    double value = ConvertUtilities.ToDouble( template.ReservePriceValue );
                    switch (template.ReservePriceType)
                    {
                        case "ProductPrice":
                            item.ReservePrice.Value = ConvertToTemplateCurrency( template, productPrice );
                            break;
                        case "PricePlusAmount":
                            item.ReservePrice.Value = ConvertToTemplateCurrency( template, productPrice + value );
                            break;
                        case "PricePlusPercentage":
                            item.ReservePrice.Value = ConvertToTemplateCurrency( template,
                                                                                 productPrice + (productPrice * (value / 100)) );
                            break;
                        case "CustomPrice":
                            item.ReservePrice.Value = ConvertToTemplateCurrency( template, value );
                            break;
                        default:
                            item.ReservePrice.Value = ConvertToTemplateCurrency( template, productPrice );
                            break;
                    }
                }

                // For auctions the start price is always set, whatever the Buy It Now and reserve
                // flags say.
                item.StartPrice = new AmountType();
                item.StartPrice.currencyID = GetCurrencyCodeType( template );

                double dValue = ConvertUtilities.ToDouble( template.StartingPriceValue );
                switch (template.StartingPriceType)
                {
                    case "ProductPrice":
                        item.StartPrice.Value = ConvertToTemplateCurrency( template, productPrice );
                        break;
                    case "PricePlusAmount":
                        item.StartPrice.Value = ConvertToTemplateCurrency( template, productPrice + dValue );
                        break;
                    case "PricePlusPercentage":
                        item.StartPrice.Value = ConvertToTemplateCurrency( template,
                                                                         productPrice + (productPrice * (dValue / 100)) );
                        break;
                    case "CustomPrice":
                        item.StartPrice.Value = ConvertToTemplateCurrency( template, dValue );
                        break;
                    default:
                        item.StartPrice.Value = ConvertToTemplateCurrency( template, productPrice );
                        break;
                }

                // Auctions are listed as a single unit; template Quantity applies only to
                // fixed-price listings.
                item.Quantity = 1;
            }
            else
            {
                // Fixed-price listings have no separate Buy It Now field here. The Buy It Now type
                // and value decide StartPrice instead, and that becomes the selling price.
                item.ListingType = ListingTypeCodeType.FixedPriceItem;

                item.StartPrice = new AmountType();
                item.StartPrice.currencyID = GetCurrencyCodeType( template );

                double dValue = ConvertUtilities.ToDouble( template.BuyItNowPriceValue );
                switch (template.BuyItNowPriceType)
                {
                    case "ProductPrice":
                        item.StartPrice.Value = ConvertToTemplateCurrency( template, productPrice );
                        break;
                    case "PricePlusAmount":
                        item.StartPrice.Value = ConvertToTemplateCurrency( template, productPrice + dValue );
                        break;
                    case "PricePlusPercentage":
                        item.StartPrice.Value
                            = ConvertToTemplateCurrency( template, productPrice + (productPrice * (dValue / 100)) );
                        break;
                    case "CustomPrice":
                        item.StartPrice.Value = ConvertToTemplateCurrency( template, template.BuyItNowPriceValue );
                        break;
                    default:
                        item.StartPrice.Value = ConvertToTemplateCurrency( template, productPrice );
                        break;
                }
                item.Quantity = template.Quantity;
            }

            // Duration is the "Days_" prefix plus the template value, so 7 becomes "Days_7".
            item.ListingDuration = "Days_" + template.ListingDuration;

            // The schedule time is sent only when requested. ScheduleTimeSpecified must be true or
            // the serialiser leaves ScheduleTime out.
            if (isScheduleDate)
            {
                item.ScheduleTimeSpecified = true;
                item.ScheduleTime = schedultDateTime;
            }

            item.PrivateListing = template.IsPrivateListing;
            item.Location = template.ProductState;
            // ProductCountry must name a CountryCodeType member (case-insensitive match) or
            // Enum.Parse throws before the item is finished.
            item.Country = (CountryCodeType) Enum.Parse( typeof( CountryCodeType ),
                                                         template.ProductCountry, true );
            item.PostalCode = template.ProductZip;

            CategoryType category1 = new CategoryType();
            category1.CategoryID = category.PimaryCategoryID;
            item.PrimaryCategory = category1;

            // The secondary category is optional, and an empty or null ID leaves it unset.
            if (!String.IsNullOrEmpty( category.SecondaryCategoryID ))
            {
                CategoryType category2 = new CategoryType();
                category2.CategoryID = category.SecondaryCategoryID;

                item.SecondaryCategory = category2;
            }

            BuyerPaymentMethodCodeTypeCollection paymentOption = new BuyerPaymentMethodCodeTypeCollection();
            // PaymentMethod holds comma-separated BuyerPaymentMethodCodeType names, each parsed
            // case-insensitively. An unknown name, or an empty piece from a doubled or trailing
            // comma, throws ArgumentException.
            string[] paymentMethodLines = template.PaymentMethod.Split( ',' );
            foreach (string paymentCode in paymentMethodLines)
            {
                paymentOption.Add(
                    (BuyerPaymentMethodCodeType) Enum.Parse(
                        typeof( BuyerPaymentMethodCodeType ), paymentCode, true ) );
            }
            item.PaymentMethods = new BuyerPaymentMethodCodeTypeCollection();
            item.PaymentMethods.AddRange( paymentOption );
            item.PayPalEmailAddress = template.PayPalEmailAddress;

            item.ConditionID = ConvertUtilities.ToInt32( template.ProductConditionID );
            item.ConditionDisplayName = template.ProductConditionName;

            //Product Image
            if (template.IsShowImage)
            {
                // Only the first product image is used, and only when the template shows images
                // and the product has at least one.
                if (product.ProductImages.Count > 0)
                {
                    string URL = _storefrontURL;
                    // Every "https" in the storefront URL becomes "http" before the image path is
                    // appended, so a secure storefront still yields an http picture link.
                    if (_storefrontURL.Contains( "https" )) URL = _storefrontURL.Replace( "https", "http" );
                    string pictureUrl = URL + (product.ProductImages[ 0 ]).RegularImage;

                    PictureDetailsType galleryType = new PictureDetailsType();

                    // GalleryURL is filled only when the configured listing endpoint equals the
                    // fixed endpoint string compared here and the gallery type is not "None".
                    // Under any other endpoint setting the gallery carries no URL.
                    if (DataAccessContext.Configurations.GetValue( "eBayConfigListingMode" ).ToString().Equals("https://api.ebay.com/wsapi"))
                    {
                        if (!template.GalleryType.Equals("None"))
                            galleryType.GalleryURL = pictureUrl;
                    }

                    // "Featured" also copies GalleryDuration. Any other value, including "None",
                    // is parsed into GalleryTypeCodeType and must match a member name.
                    if (template.GalleryType.Equals("Featured"))
                    {
                        galleryType.GalleryType = GalleryTypeCodeType.Featured;
                        galleryType.GalleryDuration = template.GalleryDuration;
                    }
                    else
                    {
                        galleryType.GalleryType =
                          (GalleryTypeCodeType) Enum.Parse( typeof( GalleryTypeCodeType ), template.GalleryType, true );
                    }

                    // Spaces are percent-encoded here, after GalleryURL was assigned, so for image
                    // paths with spaces the external picture URL and the gallery URL differ.
                    pictureUrl = pictureUrl.Replace(" ", "%20");
                    StringCollection imageList = new StringCollection();
                    imageList.Add( pictureUrl );
                    galleryType.ExternalPictureURL = imageList;

                    galleryType.PhotoDisplay = PhotoDisplayCodeType.None;
                    item.PictureDetails = galleryType;
                }
            }

            // Get It Fast forces a dispatch time of 1 and ignores HandlingTime; otherwise
            // HandlingTime is converted to an integer.
            if (template.DomesticShippingShowGetItFast)
            {
                item.GetItFast = true;
                item.DispatchTimeMax = 1;
            }
            else
            {
                item.DispatchTimeMax = ConvertUtilities.ToInt32( template.HandlingTime );
            }

            // Which shipping blocks appear depends on the template's shipping types; see
            // BuildShippingDetails.
            item.ShippingDetails = BuildShippingDetails( template, product );

            item.ReturnPolicy = new ReturnPolicyType();

            // When returns are accepted, the refund option, period, payer and description are sent
            // as given, with the period built as "Days_" plus ReturnPeriod (30 gives "Days_30").
            // Otherwise only ReturnsNotAccepted is sent.
            if (template.IsAcceptReturn)
            {
                item.ReturnPolicy.ReturnsAcceptedOption = "ReturnsAccepted";
                item.ReturnPolicy.RefundOption = template.ReturnOffered;
                item.ReturnPolicy.ReturnsWithinOption = "Days_" + template.ReturnPeriod;
                item.ReturnPolicy.ShippingCostPaidByOption = template.ReturnShippingPaidBy;
                item.ReturnPolicy.Description = template.ReturnPolicyAdditionInfo;
            }
            else
            {
                item.ReturnPolicy.ReturnsAcceptedOption = "ReturnsNotAccepted";
            }

            // "None" omits the counter. Any other value must be a HitCounterCodeType member name.
            if (!template.CounterStyle.Equals("None"))
            {
                item.HitCounter =
                    (HitCounterCodeType) Enum.Parse( typeof( HitCounterCodeType ),
                                                     template.CounterStyle, true );
            }

            if (template.IsBoldListingTitle)
            {
                ListingEnhancementsCodeTypeCollection enhancementType
                    = new ListingEnhancementsCodeTypeCollection();
                enhancementType.Add( ListingEnhancementsCodeType.BoldTitle );
                item.ListingEnhancement = enhancementType;
            }

            return item;
        }

        /// <summary>
        /// Copies each fee's name, amount and currency code into an EBayFee, keeping the SDK order.
        /// An empty collection gives an empty list.
        /// </summary>
        private IList<EBayFee> ConvertFeeCollectionToList( FeeTypeCollection feeCollection )
        {
            IList<EBayFee> eBayFeeList = new List<EBayFee>();

            foreach (FeeType fee in feeCollection)
            {
                EBayFee eBayFee = new EBayFee();
                eBayFee.Name = fee.Name;
                eBayFee.Value = fee.Fee.Value;
                eBayFee.Currency = fee.Fee.currencyID.ToString();
                eBayFeeList.Add( eBayFee );
            }
            return eBayFeeList;
        }

        /// <summary>
        /// Maps SDK categories to EBayCategory, copying the parent IDs element by element into a
        /// new array of the same length.
        /// </summary>
        private IList<EBayCategory> ConvertCategoryCollectionToList( CategoryTypeCollection catCollection )
        {
            IList<EBayCategory> eBayCategoryList = new List<EBayCategory>();

            foreach (CategoryType cat in catCollection)
            {
                EBayCategory eBayCat = new EBayCategory();
                eBayCat.PimaryCategoryID = cat.CategoryID;
                eBayCat.CategoryLevel = cat.CategoryLevel;
                eBayCat.PimaryCategoryName = cat.CategoryName;
                string[] parentIDList = new string[cat.CategoryParentID.Count];
                for (int i = 0; i < parentIDList.Length; i++)
                {
                    parentIDList[ i ] = cat.CategoryParentID[ i ];
                }

                eBayCat.CategoryParentID = parentIDList;
                eBayCat.IsExpire = cat.Expired;
                eBayCat.IsLeafCategory = cat.LeafCategory;
                eBayCat.IsLSD = cat.LSD;
                eBayCat.IsVirtual = cat.Virtual;

                eBayCategoryList.Add( eBayCat );
            }

            return eBayCategoryList;
        }

        /// <summary>
        /// Maps each feature to an EBayCategoryFeature. Condition values are read only when
        /// ConditionEnabled is anything other than Disabled; each condition's numeric ID then
        /// becomes a string paired with its display name. For a Disabled category,
        /// IsProductConditionEnabled and ProductCondition stay at their defaults.
        /// </summary>
        private IList<EBayCategoryFeature> ConvertCategoryFeatureCollectionToList( CategoryFeatureTypeCollection featureCollection )
        {
            IList<EBayCategoryFeature> eBayCategoryFeatureList = new List<EBayCategoryFeature>();

            foreach (CategoryFeatureType feature in featureCollection)
            {
                EBayCategoryFeature eBayFeature = new EBayCategoryFeature();
                eBayFeature.IsPayPalRequired = feature.PayPalRequired;
                eBayFeature.IsProductVariationEnabled = feature.VariationsEnabled;
                eBayFeature.IsReturnPolicyEnabled = feature.ReturnPolicyEnabled;
                eBayFeature.MinimumReservePrice = feature.MinimumReservePrice;

                if (feature.ConditionEnabled != ConditionEnabledCodeType.Disabled)
                {
                    eBayFeature.IsProductConditionEnabled = true;
                    ConditionValuesType conditionValue = feature.ConditionValues;
                    ConditionTypeCollection conditionTypeCollection = conditionValue.Condition;
                    IList<EBayProductCondition> productConList = new List<EBayProductCondition>();
                    foreach (ConditionType conType in conditionTypeCollection)
                    {
                        EBayProductCondition productCon = new EBayProductCondition();
                        productCon.ConditionID = conType.ID.ToString();
                        productCon.ConditionName = conType.DisplayName;
                        productConList.Add( productCon );
                    }
                    eBayFeature.ProductCondition = productConList;
                }

                eBayCategoryFeatureList.Add( eBayFeature );
            }

            return eBayCategoryFeatureList;
        }

        /// <summary>
        /// Flattens an SDK item into an EBayItem for GetItemDetail. PrimaryCategory,
        /// ListingDetails, SellingStatus and StartPrice are dereferenced without checks, so the
        /// response must carry them. Bidding fields are filled only for the "Chinese" type, and
        /// BuyItNowPrice is always taken from StartPrice.
        /// </summary>
        private EBayItem SetEBayItem( ItemType eBayItemType )
        {
            EBayItem eBayItem = new EBayItem();

            eBayItem.ID = eBayItemType.ItemID;
            eBayItem.Title = eBayItemType.Title;
            eBayItem.PrimaryCategoryID = eBayItemType.PrimaryCategory.CategoryID;
            if (eBayItemType.SecondaryCategory != null)
                eBayItem.SecondaryCategoryID = eBayItemType.SecondaryCategory.CategoryID;
            eBayItem.ViewUrl = eBayItemType.ListingDetails.ViewItemURL;
            eBayItem.QuantityLeft = eBayItemType.Quantity;
            eBayItem.Type = eBayItemType.ListingType.ToString();

            if (eBayItem.Type.Equals( "Chinese" ))
            {
                eBayItem.Bidding_Count = eBayItemType.SellingStatus.BidCount;
                eBayItem.Bidding_CurrentPrice = eBayItemType.SellingStatus.CurrentPrice.Value;

                if (eBayItemType.ReservePrice != null)
                    eBayItem.Bidding_ReservePrice = eBayItemType.ReservePrice.Value;

                if (eBayItemType.BuyItNowPrice != null)
                    eBayItem.Bidding_BuyItNowPrice = eBayItemType.BuyItNowPrice.Value;

                eBayItem.Bidding_StartingPrice = eBayItemType.StartPrice.Value;
            }

            eBayItem.ListingStatus = eBayItemType.SellingStatus.ListingStatus.ToString();
            eBayItem.BuyItNowPrice = eBayItemType.StartPrice.Value;
            eBayItem.StartTime = eBayItemType.ListingDetails.StartTime;
            eBayItem.IsBuyItNowAvailable = eBayItemType.ListingDetails.BuyItNowAvailable;
            eBayItem.LotSize = eBayItemType.LotSize;
            eBayItem.Currency = eBayItemType.StartPrice.currencyID.ToString();

            return eBayItem;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a context from the stored eBayConfigListingMode server URL and eBayConfigToken
        /// settings, without choosing a site. EndListing, GetOrders and GetListUpdateFromItem use
        /// this form.
        /// </summary>
        public ApiContext GetApiContext()
        {
            ApiContext apiContext = new ApiContext();

            apiContext.SoapApiServerUrl =
                DataAccessContext.Configurations.GetValue( "eBayConfigListingMode" ).ToString();

            ApiCredential apiCredential = new ApiCredential();

            apiCredential.eBayToken =
                DataAccessContext.Configurations.GetValue( "eBayConfigToken" ).ToString();

            apiContext.ApiCredential = apiCredential;

            return apiContext;
        }

        /// <summary>
        /// Same as the parameterless form, plus a site parsed case-insensitively from listSite into
        /// SiteCodeType. An unknown name throws ArgumentException.
        /// </summary>
        public ApiContext GetApiContext( string listSite )
        {
            ApiContext apiContext = new ApiContext();

            apiContext.SoapApiServerUrl =
                DataAccessContext.Configurations.GetValue( "eBayConfigListingMode" ).ToString();

            ApiCredential apiCredential = new ApiCredential();

            apiCredential.eBayToken =
                DataAccessContext.Configurations.GetValue( "eBayConfigToken" ).ToString();

            apiContext.ApiCredential = apiCredential;
            apiContext.Site = (SiteCodeType) Enum.Parse( typeof( SiteCodeType ), listSite, true );

            return apiContext;
        }

        /// <summary>
        /// Errors from the last failing VerifyAddItem, AddItem or GetItemDetail call on this
        /// instance; null if none has failed yet.
        /// </summary>
        public IList<EBayErrorType> ErrorTypeList
        {
            get { return _eBayErrorTypeList; }
        }

        public bool HasWarning
        {
            get { return _eBayHasWarning; }
        }

        public bool HasError
        {
            get { return _eBayHasError; }
        }

        /// <summary>
        /// Returns eBay's official time as text in the current culture's format and passes the
        /// response's Ack out through ack. Without a deluxe licence both are empty and no call is
        /// made. SDK exceptions are not caught here.
        /// </summary>
        public string GetOfficialTime( EBayTemplate template, out string ack )
        {
            if( !KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
            {
                ack = string.Empty;
                return string.Empty;
            }

            ApiContext apiContext = GetApiContext(template.EBayListSite);
            GeteBayOfficialTimeCall officialTime = new GeteBayOfficialTimeCall( apiContext);
            officialTime.GeteBayOfficialTime();

            GeteBayOfficialTimeResponseType officialTimeResponse = officialTime.ApiResponse;
            ack = officialTimeResponse.Ack.ToString();
            DateTime  date = officialTimeResponse.Timestamp;

            return date.ToString();
        }

        /// <summary>
        /// Asks eBay to validate the built item without listing it and returns the fees it reports.
        /// Any exception from the call is caught; the call's HasError, HasWarning and API errors
        /// are copied to this instance and an empty list is returned. An empty result alone
        /// therefore does not show whether the call failed.
        /// </summary>
        public IList<EBayFee> VerifyAddItem( Product product, EBayTemplate template, EBayCategory category, bool isScheduleDate, DateTime scheduleDateTime )
        {
            if( !KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
            {
                return new List<EBayFee>();
            }

            ApiContext apiContext = GetApiContext(template.EBayListSite);
            // Item building sits outside the try, so parse failures from template values propagate
            // to the caller instead of filling the error fields.
            ItemType item = ConvertProductToItemType( product, template, category, isScheduleDate, scheduleDateTime, true );

            VerifyAddItemCall verifyItem = new VerifyAddItemCall(apiContext);
            FeeTypeCollection fees = new FeeTypeCollection();
            try
            {
                fees = verifyItem.VerifyAddItem(item);
            }

            catch 
            {
                _eBayHasError = verifyItem.HasError;
                _eBayHasWarning = verifyItem.HasWarning;

                ApiException ex = verifyItem.ApiException;
                _eBayErrorTypeList = new List<EBayErrorType>();

                // When the call exposes no ApiException, the list is still replaced but stays
                // empty.
                if ( ex != null )
                foreach ( ErrorType error in ex.Errors)
                {
                    EBayErrorType errorType = new EBayErrorType();

                    errorType.ErrorCode = error.ErrorCode;
                    errorType.ErrorLongMessage = error.LongMessage;
                    errorType.ErrorShortMessage = error.ShortMessage;
                    _eBayErrorTypeList.Add( errorType );
                }

              return new List<EBayFee>();
            }
           
            return ConvertFeeCollectionToList( fees );
        }

        /// <summary>
        /// Lists the item and returns the ItemID held by the item object after the call, or an
        /// empty string on failure or without a licence. On failure it logs the response message
        /// through SaveLogFile when a response exists, otherwise the caught exception. It then
        /// fills the error fields as VerifyAddItem does.
        /// </summary>
        public string AddItem( Product product, EBayTemplate template, EBayCategory category, bool isScheduleDate, DateTime scheduleDateTime )
        {
            if( !KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
            {
                return string.Empty;
            }

            ApiContext apiContext = GetApiContext(template.EBayListSite);
            ItemType item = ConvertProductToItemType( product, template, category, isScheduleDate, scheduleDateTime, false );

            AddItemCall addItem = new AddItemCall(apiContext);
            try
            {
                addItem.AddItem( item );
            }
            catch (Exception caught)
            {
                Exception ex = addItem.AbstractResponse != null ? new Exception(addItem.AbstractResponse.Message) : caught;
                SaveLogFile.SaveLog( ex );

                _eBayHasError = addItem.HasError;
                _eBayHasWarning = addItem.HasWarning;

                ApiException Eex = addItem.ApiException;
                _eBayErrorTypeList = new List<EBayErrorType>();

                if (Eex != null)
                foreach (ErrorType error in Eex.Errors)
                {
                    EBayErrorType errorType = new EBayErrorType();

                    errorType.ErrorCode = error.ErrorCode;
                    errorType.ErrorLongMessage = error.LongMessage;
                    errorType.ErrorShortMessage = error.ShortMessage;
                    _eBayErrorTypeList.Add( errorType );
                }

                return "";
            }
            return item.ItemID;
        }

        /// <summary>
        /// Ends a listing using the site-less context. The reason's enum member name is converted
        /// to EndReasonCodeType inside the try, so a reason with no matching member is logged and
        /// returns false like an API failure. The error fields are not touched here.
        /// </summary>
        public bool EndListing( string itemNumber, EBayList.EBayListEndListingReason type )
        {
            if( !KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
            {
                return false;
            }

            ApiContext apiContext = GetApiContext();
            EndItemCall endItem = new EndItemCall(apiContext);
            try
            {
                string strType = type.ToString();
                EndReasonCodeType endType = (EndReasonCodeType) Enum.Parse( typeof( EndReasonCodeType ), strType, true );
                endItem.EndItem( itemNumber, endType );
            }

            catch (Exception caught)
            {
                Exception ex = endItem.AbstractResponse != null ? new Exception(endItem.AbstractResponse.Message) : caught;
                SaveLogFile.SaveLog( ex );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches one item with the caller's context and flattens it through SetEBayItem. It
        /// returns EBayItem.Null without a licence or on any exception, recording the error fields
        /// in the latter case. SetEBayItem runs outside the try, so null response parts throw to
        /// the caller.
        /// </summary>
        public EBayItem GetItemDetail( string itemID, ApiContext apiContext)
        {
            if( !KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
            {
                return EBayItem.Null;
            }

            GetItemCall itemCall = new GetItemCall(apiContext);
            ItemType item = new ItemType();
            EBayItem eBayItem = EBayItem.Null;
            try
            {
                item = itemCall.GetItem(itemID);
            }
            catch 
            {
                _eBayHasError = itemCall.HasError;
                _eBayHasWarning = itemCall.HasWarning;

                ApiException ex = itemCall.ApiException;
                _eBayErrorTypeList = new List<EBayErrorType>();

                if (ex != null)
                foreach (ErrorType error in ex.Errors)
                {
                    EBayErrorType errorType = new EBayErrorType();

                    errorType.ErrorCode = error.ErrorCode;
                    errorType.ErrorLongMessage = error.LongMessage;
                    errorType.ErrorShortMessage = error.ShortMessage;
                    _eBayErrorTypeList.Add( errorType );
                }

                return EBayItem.Null;
            }

            return SetEBayItem( item );
        }

        /// <summary>
        /// Refreshes a stored listing record. It fetches the item by ItemNumber and returns
        /// EBayList.Null if the fetch yields EBayItem.Null. Otherwise it returns a clone of inList
        /// with name, number, status, type, dates, quantity and bid values overwritten on the
        /// clone.
        /// </summary>
        public EBayList GetListUpdateFromItem( EBayList inList )
        {
            if( !KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
            {
                return EBayList.Null;
            }

            EBayItem outItem;

            // Only the context comes from a new instance; GetItemDetail runs on this instance, so
            // its error fields land here.
            outItem = GetItemDetail( inList.ItemNumber, new EBayAccess().GetApiContext() );
            if (outItem == EBayItem.Null)
                return EBayList.Null;

            EBayList outList = (EBayList) inList.Clone();
            outList.ItemName = outItem.Title;
            outList.ItemNumber = outItem.ID;
            // ListingStatus and Type must match EBayListStatus and EBayListType member names or
            // Enum.Parse throws; for example, the SDK type "Chinese" needs a "Chinese" member.
            outList.LastStatus = ( EBayList.EBayListStatus ) Enum.Parse( typeof( EBayList.EBayListStatus ), outItem.ListingStatus, true );
            outList.LastUpdate = DateTime.Now;
            outList.ListDate = outItem.StartTime;
            outList.ListType = ( EBayList.EBayListType ) Enum.Parse( typeof( EBayList.EBayListType ), outItem.Type, true );
            outList.QtyLeft = outItem.QuantityLeft;
            outList.BidAmount = outItem.Bidding_Count;
            outList.BidPrice = (decimal) outItem.Bidding_CurrentPrice;

            // Auctions take the separate Buy It Now price from the bidding fields. Fixed-price
            // listings take BuyItNowPrice, which SetEBayItem copied from StartPrice.
            if( outList.ListType.ToString().Equals( "Chinese" ) )
            {
                outList.BuyItNowPrice = (decimal) outItem.Bidding_BuyItNowPrice;
            }
            else
            {
                outList.BuyItNowPrice = (decimal) outItem.BuyItNowPrice;
            }

            return outList;
        }

        /// <summary>
        /// Returns orders in any status where this account is the seller, within the start to end
        /// window, using the site-less context. No exception is caught. Each order's amount,
        /// checkout status and shipping address are read without null checks.
        /// </summary>
        public IList<EBayOrder> GetOrders( DateTime start, DateTime end )
        {
            if( !KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
            {
                return new List<EBayOrder>();
            }

            ApiContext apiContext = GetApiContext();
            GetOrdersCall getOrders = new GetOrdersCall(apiContext);
            TimeFilter orderFilter = new TimeFilter();
            orderFilter.TimeFrom = start;
            orderFilter.TimeTo = end;

            OrderTypeCollection orders = getOrders.GetOrders( orderFilter, TradingRoleCodeType.Seller, OrderStatusCodeType.All );
            List<EBayOrder> eBayOrders = new List<EBayOrder>();

            foreach (OrderType order in orders)
            {
                EBayOrder eBayOrder = new EBayOrder();
                eBayOrder.OrderID = order.OrderID;
                eBayOrder.BuyerID = order.BuyerUserID;
                eBayOrder.CheckoutMessage = order.BuyerCheckoutMessage;
                eBayOrder.AdjustmentAmount = (decimal) order.AdjustmentAmount.Value;
                eBayOrder.AmountPaid = (decimal) order.AmountPaid.Value;
                eBayOrder.AmountSaved = (decimal) order.AmountSaved.Value;
                eBayOrder.SubTotal = (decimal) order.Subtotal.Value;
                eBayOrder.Total = (decimal) order.Total.Value;
                eBayOrder.CreatedTime = order.CreatedTime;
                eBayOrder.Currency = order.AmountPaid.currencyID.ToString();

                // Only Complete counts as a completed checkout; every other status maps to false.
                if (order.CheckoutStatus.Status == CompleteStatusCodeType.Complete)
                {
                    eBayOrder.IsCheckoutCompleted = true;
                }
                else
                {
                    eBayOrder.IsCheckoutCompleted = false;
                }

                // The eBay shipping address is copied field by field into a store Address, which
                // is then wrapped in a ShippingAddress.
                Address address = new Address(
                    order.ShippingAddress.FirstName,
                    order.ShippingAddress.LastName,
                    order.ShippingAddress.CompanyName,
                    order.ShippingAddress.Street1,
                    order.ShippingAddress.Street2,
                    order.ShippingAddress.CityName,
                    order.ShippingAddress.StateOrProvince,
                    order.ShippingAddress.PostalCode,
                    order.ShippingAddress.CountryName,
                    order.ShippingAddress.Phone,
                    order.ShippingAddress.Phone2
                );
                ShippingAddress shippingAdress = new ShippingAddress( address, true );
                eBayOrder.ShippingAddress = shippingAdress;

                List<EBayOrderTransaction> transactionList = new List<EBayOrderTransaction>();

                // Creates one EBayOrderTransaction per transaction, carrying the order ID and the
                // item's title and ID.
                foreach (TransactionType transaction in order.TransactionArray)
                {
                    EBayOrderTransaction eBayTransaction = new EBayOrderTransaction();

                    eBayTransaction.EBayOrderID = order.OrderID;
                    eBayTransaction.ItemName = transaction.Item.Title;
                    eBayTransaction.ItemNumber = transaction.Item.ItemID;

                    transactionList.Add( eBayTransaction );
                }

                eBayOrder.ItemTransactions = transactionList;
                eBayOrders.Add( eBayOrder );
            }

            return eBayOrders;
        }

        /// <summary>
        /// Top-level overload: passes "-1" as the parent with level 0, so LevelLimit becomes 1.
        /// </summary>
        public IList<EBayCategory> GetCategories( string site )
        {
            return GetCategories( "-1", 0, site );
        }

        /// <summary>
        /// Requests categories under parentCategoryID down to one level below parentCategoryLevel,
        /// with all details and all nodes; for example, parent level 2 gives LevelLimit 3.
        /// CategorySiteID is fixed at "0", while the context's site comes from site.
        /// </summary>
        public IList<EBayCategory> GetCategories( string parentCategoryID, int parentCategoryLevel, string site )
        {
            if( !KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
            {
                return new List<EBayCategory>();
            }

            ApiContext apiContext = GetApiContext(site);
            StringCollection parentCategory = new StringCollection();
            parentCategory.Add( parentCategoryID );

            DetailLevelCodeTypeCollection detailLevel = new DetailLevelCodeTypeCollection();
            detailLevel.Add( DetailLevelCodeType.ReturnAll );

            GetCategoriesCall getCategories = new GetCategoriesCall(apiContext);
            getCategories.CategorySiteID = "0";
            getCategories.CategoryParent = parentCategory;
            getCategories.DetailLevelList = detailLevel;
            getCategories.LevelLimit = parentCategoryLevel + 1;
            getCategories.ViewAllNodes = true;

            CategoryTypeCollection categories = getCategories.GetCategories();

            return ConvertCategoryCollectionToList( categories );
        }

        /// <summary>
        /// Fetches categories for categoryID with no level limit and returns the first one in the
        /// response, or an empty EBayCategory when there is none.
        /// </summary>
        public EBayCategory GetCategoriesDetailsByID( string categoryID, string site )
        {
            if( !KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
            {
                return new EBayCategory();
            }

            ApiContext apiContext = GetApiContext(site);
            StringCollection parentCategory = new StringCollection();
            parentCategory.Add( categoryID );

            DetailLevelCodeTypeCollection detailLevel = new DetailLevelCodeTypeCollection();
            detailLevel.Add( DetailLevelCodeType.ReturnAll );

            GetCategoriesCall getCategories = new GetCategoriesCall(apiContext);
            getCategories.CategorySiteID = "0";
            getCategories.CategoryParent = parentCategory;
            getCategories.DetailLevelList = detailLevel;
            getCategories.ViewAllNodes = true;

            CategoryTypeCollection categories = getCategories.GetCategories();

            IList<EBayCategory> categoryList = ConvertCategoryCollectionToList( categories );
            EBayCategory eBayCategory = new EBayCategory();

            // Breaking after the first pass keeps the first element.
            foreach (EBayCategory cate in categoryList)
            {
                eBayCategory = cate;
                break;
            }
            return eBayCategory;
        }

        /// <summary>
        /// Fetches all feature data for parentCategoryID, with LevelLimit equal to
        /// parentCategoryLevel rather than one more as in GetCategories. It returns the last
        /// feature in the converted list, or an empty EBayCategoryFeature when the response has
        /// none.
        /// </summary>
        public EBayCategoryFeature GetCategoryFeatureDetail( string parentCategoryID, int parentCategoryLevel,
                                                             string site )
        {
            if( !KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
            {
                return new EBayCategoryFeature();
            }

            ApiContext apiContext = GetApiContext(site);

            GetCategoryFeaturesCall categoryFeatures = new GetCategoryFeaturesCall(apiContext);
            categoryFeatures.CategoryID = parentCategoryID;
            categoryFeatures.LevelLimit = parentCategoryLevel;
            categoryFeatures.ViewAllNodes = true;
            categoryFeatures.AllFeaturesForCategory = true;
            DetailLevelCodeTypeCollection detail = new DetailLevelCodeTypeCollection();
            detail.Add( DetailLevelCodeType.ReturnAll );
            categoryFeatures.DetailLevelList = detail;

            CategoryFeatureTypeCollection features = categoryFeatures.GetCategoryFeatures();

            IList<EBayCategoryFeature> eBayCategoryFeatureList
                = ConvertCategoryFeatureCollectionToList( features );

            EBayCategoryFeature eBayCategoryFeature = new EBayCategoryFeature();
            // Each pass overwrites the result, so the last element wins; three features yield the
            // third.
            foreach (EBayCategoryFeature feature in eBayCategoryFeatureList)
            {
                eBayCategoryFeature = feature;
            }

            return eBayCategoryFeature;
        }
        #endregion
    }
}
