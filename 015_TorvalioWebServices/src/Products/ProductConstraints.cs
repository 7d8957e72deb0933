/*
 * Describes a whole product for the web service and is returned in product list responses. Flat
 * fields hold scalar values, with IDs sent as strings, while nested contracts and lists carry
 * stock, prices, images, option groups, shipping costs, specifications, subscriptions and kits.
 * Field initializers set defaults only for objects built in code. DataContractSerializer does not
 * run them when deserializing, so an optional member left out of a message arrives as null, zero
 * or false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.Domain.Products;
using Torvalio.WebServices.Cultures;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using System.Data.Common;
using Torvalio.Data;

using System.Web;
using Torvalio.Deluxe.Domain;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductConstraints" )]
    public class ProductConstraints
    {
        /// <summary>
        /// ProductID, DiscountGroupID and TaxClassID default to the string "0" and are optional in
        /// incoming messages, unlike SKU and Name.
        /// </summary>
        [DataMember]
        public string ProductID = "0";

        /// <summary>
        /// A message lacking SKU or Name fails to deserialize, because both are marked IsRequired.
        /// </summary>
        [DataMember( IsRequired = true )]
        public string SKU = String.Empty;

        [DataMember( IsRequired = true )]
        public string Name = String.Empty;

        [DataMember]
        public string ShortDescription = String.Empty;

        [DataMember]
        public string LongDescription = String.Empty;

        [DataMember]
        public string Model = String.Empty;

        [DataMember]
        public string ImageSecondary = String.Empty;

        [DataMember]
        public Double Weight = 0;

        [DataMember]
        public Boolean FixedShippingCost = false;

        [DataMember]
        public decimal ShippingCost = decimal.Zero;

        [DataMember]
        public String Manufacturer = String.Empty;

        [DataMember]
        public string Keywords = String.Empty;

        [DataMember]
        public bool IsTodaySpecial;

        [DataMember]
        public bool IsDownloadable;

        /// <summary>
        /// CategoryIDs and DepartmentIDs start as empty lists in objects built in code, whereas the
        /// later lists start null.
        /// </summary>
        [DataMember]
        public IList<string> CategoryIDs = new List<string>();

        [DataMember]
        public IList<string> DepartmentIDs = new List<string>();

        [DataMember]
        public string UrlName = String.Empty;

        [DataMember]
        public Double MerchantRating;

        [DataMember]
        public string DownloadPath = String.Empty;

        [DataMember]
        public bool IsGiftCertificate;

        [DataMember]
        public bool IsRecurring;

        [DataMember]
        public bool IsAffiliate;

        /// <summary>
        /// IsEnabled, IsFixedPrice, IsParentVisible and UseInventory start true in objects built in
        /// code; every other flag here starts false.
        /// </summary>
        [DataMember]
        public bool IsEnabled = true;

        [DataMember]
        public string RelatedProducts = String.Empty;

        [DataMember]
        public string DiscountGroupID = "0";

        [DataMember]
        public bool IsFixedPrice = true;

        [DataMember]
        public bool FreeShippingCost;

        [DataMember]
        public string ManufacturerPartNumber = String.Empty;

        [DataMember]
        public string Upc = String.Empty;

        [DataMember]
        public string TaxClassID = "0";

        [DataMember]
        public bool IsParentVisible = true;

        [DataMember]
        public int MinQuantity;

        [DataMember]
        public int MaxQuantity;        

        [DataMember]
        public string Other1 = String.Empty;

        [DataMember]
        public string Other2 = String.Empty;

        [DataMember]
        public string Other3 = String.Empty;

        [DataMember]
        public string Other4 = String.Empty;

        [DataMember]
        public string Other5 = String.Empty;

        /// <summary>
        /// UseInventory is required in incoming messages, so leaving it out is a deserialization
        /// error rather than a silent false.
        /// </summary>
        [DataMember ( IsRequired = true )]
        public bool UseInventory = true;

        [DataMember]
        public bool IsCustomPrice;

        [DataMember]
        public bool IsCallForPrice;
        
        [DataMember]
        public string ProductDetailsLayoutPath = String.Empty;

        /// <summary>
        /// The nested contracts below start null. ProductStocks and ProductPrices are required, but
        /// required only means the element must be present, so an explicit nil still deserializes
        /// as null.
        /// </summary>
        [DataMember]
        public ProductRecurringConstraints ProductRecurring;

        [DataMember]
        public ProductMetaInformationConstraints MetaInformation;

        [DataMember( IsRequired = true )]
        public ProductStockConstraints ProductStocks;

        [DataMember( IsRequired = true )]
        public ProductPriceConstraints ProductPrices;

        [DataMember]
        public ProductCustomPriceConstraints ProductCustomPrice;

        /// <summary>
        /// Each of these lists is null until assigned, so check for null before iterating.
        /// </summary>
        [DataMember]
        public IList<ProductOptionGroupConstraints> ProductOptionGroups;

        [DataMember]
        public IList<ProductImageConstraints> ProductImages;

        [DataMember]
        public IList<ProductShippingCostConstraints> ProductShippingCosts;
        
        [DataMember]
        public IList<ProductSpecificationConstraints> ProductSpecifications;

        [DataMember]
        public IList<ProductSubscriptionConstraints> ProductSubscriptions;

        [DataMember]
        public string Brand;

        [DataMember]
        public int ReturnTime;

        [DataMember]
        public IList<ProductKitConstraints> ProductKits;

        [DataMember]
        public bool IsProductKit;

        [DataMember]
        public bool IsDynamicProductKitPrice;

        [DataMember]
        public bool IsDynamicProductKitWeight;

        [DataMember]
        public string QBListID = String.Empty;

        [DataMember]
        public bool IsQBExported = false;

        /// <summary>
        /// CreateDate has no initializer, so it stays DateTime.MinValue unless set.
        /// </summary>
        [DataMember]
        public DateTime CreateDate;

        [DataMember]
        public int ViewCount;
    }
}
