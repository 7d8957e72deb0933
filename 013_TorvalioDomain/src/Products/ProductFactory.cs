/*
 * Builds a Product from loose column values held in Hashtables, choosing the concrete type and
 * filling its optional parts in a fixed order. Callers set BaseData, DefaultCulture and the parent
 * category and department lists before calling CreateProduct. They also set GiftCertificateData
 * when the row is flagged as a gift certificate. CreateProduct picks GiftCertificateProduct or
 * Product from the IsGiftCertificate flag and copies the base columns. It then adds gift
 * certificate, recurring and custom price details only when the new product calls for each of
 * them. A key missing from a Hashtable reads as null before it is passed to ConvertUtilities.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torvalio.Domain.Products
{
    public class ProductFactory
    {
        #region Public

        /// <summary>
        /// CreateObject passes this culture unchanged to the constructor of whichever product type
        /// it builds.
        /// </summary>
        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        /// <summary>
        /// Maps column names to raw values for the product row. Every populate method except the
        /// gift certificate one reads from this map.
        /// </summary>
        public Hashtable BaseData
        {
            get { return _baseData; }
            set { _baseData = value; }
        }

        /// <summary>
        /// Only PopulateGiftCertificateData reads this map, and it runs only when the created
        /// object is a GiftCertificateProduct.
        /// </summary>
        public Hashtable GiftCertificateData
        {
            get { return _giftCertificateData; }
            set { _giftCertificateData = value; }
        }

        /// <summary>
        /// Assigned to the product's CategoryIDs during PopulateBaseData.
        /// </summary>
        public IList<String> ParentCategoryIDs
        {
            get { return _parentCategoryIDs; }
            set { _parentCategoryIDs = value; }
        }

        public IList<String> ParentDepartmentIDs
        {
            get { return _parentDepartmentIDs; }
            set { _parentDepartmentIDs = value; }
        }

        /// <summary>
        /// CreateObject uses this to choose the concrete type. It re-reads BaseData on every
        /// access, so it follows any later replacement of that map.
        /// </summary>
        public bool RequiresGiftCertificateData
        {
            get { return Shared.Utilities.ConvertUtilities.ToBoolean( BaseData["IsGiftCertificate"] ); }
        }

        /// <summary>
        /// CreateProduct does not read this. It tests product.IsRecurring instead, which
        /// PopulateBaseData has just set from the same IsRecurring column.
        /// </summary>
        public bool RequiresRecurringData
        {
            get { return Shared.Utilities.ConvertUtilities.ToBoolean( BaseData["IsRecurring"] ); }
        }

        /// <summary>
        /// The order of steps matters: PopulateBaseData must run first, because the IsRecurring
        /// check and the ProductID check that follow both read values it has just set on the
        /// product.
        /// </summary>
        public Product CreateProduct( string storeID )
        {
            Product product = CreateObject();
            PopulateBaseData( product, storeID );
            // The test is on the object's type rather than the flag, so the cast on the next line
            // matches whatever CreateObject built.
            if (product is GiftCertificateProduct)
            {
                PopulateGiftCertificateData( ( GiftCertificateProduct )product );
            }
            if (product.IsRecurring)
            {
                PopulateRecurringData( product );
            }
            // The custom price decision comes from ProductCustomPrice, queried with the ProductID
            // just copied from BaseData, and not from the IsCustomPrice column.
            if (ProductCustomPrice.VerifyIsUseCustomPrice( product.ProductID ))
            {
                PopulateCustomPrice( product );
            }

            return product;
        }
        #endregion

        #region Private

        /// <summary>
        /// Turns the stored expire type into the enum and falls back to None when either the string
        /// conversion or the parse throws. A bad value therefore gives None instead of ending
        /// product creation.
        /// </summary>
        private GiftCertificateProduct.ExpireTypeEnum ConvertToExpireType( object expireTypeString )
        {
            GiftCertificateProduct.ExpireTypeEnum returnExpireType;
            try
            {
                returnExpireType = Shared.Utilities.EnumUtilities<GiftCertificateProduct.ExpireTypeEnum>
                    .Parse( Shared.Utilities.ConvertUtilities.ToString( expireTypeString ) );
            }
            catch
            {
                returnExpireType = GiftCertificateProduct.ExpireTypeEnum.None;
            }
            return returnExpireType;
        }

        /// <summary>
        /// The type is chosen from the BaseData flag alone, and GiftCertificateData is not looked
        /// at here.
        /// </summary>
        private Product CreateObject()
        {
            if (RequiresGiftCertificateData)
                return new GiftCertificateProduct( _defaultCulture );
            else
                return new Product( _defaultCulture );
        }

        /// <summary>
        /// Copies each base column onto the product through ConvertUtilities. storeID is used only
        /// for the meta keyword and meta description.
        /// </summary>
        private void PopulateBaseData( Product product, string storeID )
        {
            product.ProductID = Shared.Utilities.ConvertUtilities.ToString( _baseData["ProductID"] );
            product.Name = Shared.Utilities.ConvertUtilities.ToString( _baseData["Name"] );
            product.ShortDescription = Shared.Utilities.ConvertUtilities.ToString( _baseData["ShortDescription"] );
            product.LongDescription = Shared.Utilities.ConvertUtilities.ToString( _baseData["LongDescription"] );
            product.Sku = Shared.Utilities.ConvertUtilities.ToString( _baseData["Sku"] );
            product.Model = Shared.Utilities.ConvertUtilities.ToString( _baseData["Model"] );
            product.ImageSecondary = Shared.Utilities.ConvertUtilities.ToString( _baseData["ImageSecondary"] );
            product.UseInventory = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["UseInventory"] );
            product.Weight = Shared.Utilities.ConvertUtilities.ToDouble( _baseData["Weight"] );
            product.FixedShippingCost = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["FixedShippingCost"] );
            product.FreeShippingCost = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["FreeShippingCost"] );
            product.ShippingCost = Shared.Utilities.ConvertUtilities.ToDecimal( _baseData["ShippingCost"] );
            product.Manufacturer = Shared.Utilities.ConvertUtilities.ToString( _baseData["Manufacturer"] );
            product.Keywords = Shared.Utilities.ConvertUtilities.ToString( _baseData["Keywords"] );
            product.CategoryIDs = _parentCategoryIDs;
            product.DepartmentIDs = _parentDepartmentIDs;
            product.UrlName = Shared.Utilities.ConvertUtilities.ToString( _baseData["UrlName"] );
            product.IsTodaySpecial = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsTodaySpecial"] );
            product.MinQuantity = Shared.Utilities.ConvertUtilities.ToInt32( _baseData["MinQuantity"] );
            product.MaxQuantity = Shared.Utilities.ConvertUtilities.ToInt32( _baseData["MaxQuantity"] );
            product.IsDownloadable = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsDownloadable"] );
            product.DownloadPath = Shared.Utilities.ConvertUtilities.ToString( _baseData["DownloadPath"] );
            product.IsEnabled = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsEnabled"] );
            product.RelatedProducts = Shared.Utilities.ConvertUtilities.ToString( _baseData["RelatedProducts"] );
            product.MerchantRating = Shared.Utilities.ConvertUtilities.ToDouble( _baseData["MerchantRating"] );
            product.IsGiftCertificate = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsGiftCertificate"] );
            product.IsFixedPrice = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsFixedPrice"] );

            // A product-level discount group takes priority over the category one. For example,
            // product 0 and category 7 give "7", product 3 and category 7 give "3", and both 0
            // give "0". A non-zero ID is copied as its column text.
            if (Shared.Utilities.ConvertUtilities.ToInt32( _baseData["ProductDiscountGroupID"] ) == 0)
            {
                // When the category value is zero, the literal "0" is written instead of the
                // column text, so any input that converted to zero ends up as exactly "0".
                if (Shared.Utilities.ConvertUtilities.ToInt32( _baseData["CategoryDiscountGroupID"] ) == 0)
                    product.DiscountGroupID = "0";
                else
                    product.DiscountGroupID = Shared.Utilities.ConvertUtilities.ToString( _baseData["CategoryDiscountGroupID"] );
            }
            else
            {
                product.DiscountGroupID = Shared.Utilities.ConvertUtilities.ToString( _baseData["ProductDiscountGroupID"] );
            }
            product.ManufacturerPartNumber = Shared.Utilities.ConvertUtilities.ToString( _baseData["ManufacturerPartNumber"] );
            product.Upc = Shared.Utilities.ConvertUtilities.ToString( _baseData["Upc"] );
            product.TaxClassID = Shared.Utilities.ConvertUtilities.ToString( _baseData["TaxClassID"] );
            product.IsParentVisible = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsParentVisible"] );
            product.Other1 = Shared.Utilities.ConvertUtilities.ToString( _baseData["Other1"] );
            product.Other2 = Shared.Utilities.ConvertUtilities.ToString( _baseData["Other2"] );
            product.Other3 = Shared.Utilities.ConvertUtilities.ToString( _baseData["Other3"] );
            product.Other4 = Shared.Utilities.ConvertUtilities.ToString( _baseData["Other4"] );
            product.Other5 = Shared.Utilities.ConvertUtilities.ToString( _baseData["Other5"] );
            product.ProductDetailsLayoutPath = Shared.Utilities.ConvertUtilities.ToString( _baseData["ProductDetailsLayoutPath"] );
            // CreateProduct reads this flag right after this method returns to decide whether to
            // call PopulateRecurringData.
            product.IsRecurring = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsRecurring"] );
            product.IsAffiliate = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsAffiliate"] );
            // Meta keyword and description are set through methods that take storeID, unlike the
            // plain property assignments above.
            product.SetMetaKeyword( storeID, Shared.Utilities.ConvertUtilities.ToString( _baseData["MetaKeyword"] ) );
            product.SetMetaDescription( storeID, Shared.Utilities.ConvertUtilities.ToString( _baseData["MetaDescription"] ) );
            product.QBListID = Shared.Utilities.ConvertUtilities.ToString( _baseData["QBListID"] );
            product.IsQBExported = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsQBExported"] );
            product.IsCustomPrice = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsCustomPrice"] );
            product.IsCallForPrice = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsCallForPrice"] );
            product.Brand = Shared.Utilities.ConvertUtilities.ToString( _baseData["Brand"] );
            product.ReturnTime = Shared.Utilities.ConvertUtilities.ToInt32( _baseData["ReturnTime"] );
            product.IsProductKit = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsProductKit"] );
            product.IsDynamicProductKitPrice = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsDynamicProductKitPrice"] );
            product.IsDynamicProductKitWeight = Shared.Utilities.ConvertUtilities.ToBoolean( _baseData["IsDynamicProductKitWeight"] );
            product.CreateDate = Shared.Utilities.ConvertUtilities.ToDateTime( _baseData["CreateDate"] );
            product.ViewCount = Shared.Utilities.ConvertUtilities.ToInt32( _baseData["ViewCount"] );
            product.Length = Shared.Utilities.ConvertUtilities.ToDouble( _baseData["Length"] );
            product.Width = Shared.Utilities.ConvertUtilities.ToDouble( _baseData["Width"] );
            product.Height = Shared.Utilities.ConvertUtilities.ToDouble( _baseData["Height"] );
        }

        /// <summary>
        /// Reads only from GiftCertificateData, never from BaseData.
        /// </summary>
        private void PopulateGiftCertificateData( GiftCertificateProduct product )
        {
            product.GiftAmount = Shared.Utilities.ConvertUtilities.ToDecimal( _giftCertificateData["GiftAmount"] );
            product.ExpireType = ConvertToExpireType( _giftCertificateData["ExpireType"] );
            product.FixedExpireDate = Shared.Utilities.ConvertUtilities.ToDateTime( _giftCertificateData["FixedExpireDate"] );
            product.NumberOfDays = Shared.Utilities.ConvertUtilities.ToInt32( _giftCertificateData["NumberOfDays"] );
            product.IsElectronic = Shared.Utilities.ConvertUtilities.ToBoolean( _giftCertificateData["IsElectronic"] );
        }

        /// <summary>
        /// The recurring columns come from BaseData, not from a separate map, and a new
        /// ProductRecurring is built and assigned on each call.
        /// </summary>
        private void PopulateRecurringData( Product product )
        {
            ProductRecurring newProductRecurring = new ProductRecurring();
            newProductRecurring.RecurringInterval = Shared.Utilities.ConvertUtilities.ToInt32( _baseData["RecurringInterval"] );
            newProductRecurring.RecurringIntervalUnit = Shared.Utilities.ConvertUtilities.ToString( _baseData["RecurringIntervalUnit"] );
            newProductRecurring.RecurringNumberOfCycles = Shared.Utilities.ConvertUtilities.ToInt32( _baseData["RecurringNumberOfCycles"] );
            newProductRecurring.RecurringNumberOfTrialCycles = Shared.Utilities.ConvertUtilities.ToInt32( _baseData["RecurringNumberOfTrialCycles"] );
            newProductRecurring.RecurringTrialAmount = Shared.Utilities.ConvertUtilities.ToDecimal( _baseData["RecurringTrialAmount"] );
            product.ProductRecurring = newProductRecurring;
        }

        /// <summary>
        /// Like the recurring data, DefaultPrice and MinimumPrice are read from BaseData into a new
        /// ProductCustomPrice on each call.
        /// </summary>
        private void PopulateCustomPrice( Product product )
        {
            ProductCustomPrice newProductCustomPrice = new ProductCustomPrice();
            newProductCustomPrice.DefaultPrice = Shared.Utilities.ConvertUtilities.ToDecimal( _baseData["DefaultPrice"] );
            newProductCustomPrice.MinimumPrice = Shared.Utilities.ConvertUtilities.ToDecimal( _baseData["MinimumPrice"] );
            product.ProductCustomPrice = newProductCustomPrice;
        }

        /// <summary>
        /// Both maps start empty, so lookups on a map that was never set return null rather than
        /// failing on a null Hashtable.
        /// </summary>
        private Hashtable _baseData = new Hashtable();
        private Hashtable _giftCertificateData = new Hashtable(); //For GiftCertificates
        private IList<String> _parentCategoryIDs = new List<String>();
        private IList<String> _parentDepartmentIDs = new List<String>();
        /// <summary>
        /// Has no initializer, so it keeps its default value until DefaultCulture is assigned.
        /// </summary>
        private Culture _defaultCulture;

        #endregion
    }
}
