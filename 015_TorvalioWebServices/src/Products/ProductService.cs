/*
 * Serves product list, add, update and delete requests. Each public operation first looks up the
 * request ticket in WcfSessionPool and, on failure, returns a response whose ErrorMessage explains
 * it instead of throwing. Listing runs a paged repository search and maps each Product into a
 * ProductConstraints tree through ConvertProductToConstraints. Add and update both go through
 * SaveProductItem: add passes a new Product, update passes one loaded from the repository, and the
 * method copies the message onto it, rebuilds child collections, saves and refreshes URL names.
 * Batch calls log and record a failed item, then continue with the next.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Base.Domain;
using Torvalio.Domain.ImportExport;
using Torvalio.Domain.Products;
using Torvalio.Deluxe.Domain;
using Torvalio.Deluxe.Domain.Products;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Cultures;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;

namespace Torvalio.WebServices.Products
{    
    /// <summary>
    /// Has no fields, so each call works only from its request message and the static
    /// DataAccessContext and DataAccessContextDeluxe repositories; nothing carries over between
    /// calls.
    /// </summary>
    public class ProductService : IProductService
    {
        #region Private Page Methods

        /// <summary>
        /// Builds a new Culture from the four fields of the message form and does no repository
        /// lookup. SaveProductItem uses it for option-group cultures. A null argument throws a
        /// NullReferenceException on the first property read.
        /// </summary>
        private Culture ConvertConstraintToCulture( CultureConstraints cultureConstraints )
        {
            Culture culture = new Culture();
            culture.CultureID = cultureConstraints.CultureID;
            culture.DisplayName = cultureConstraints.Display;
            culture.Enabled = cultureConstraints.Enabled;
            culture.Name = cultureConstraints.Name;

            return culture;
        }

        /// <summary>
        /// Reverse of ConvertConstraintToCulture, copying the same four fields.
        /// ConvertProductToConstraints calls it for each option group's own culture, the culture of
        /// its OptionGroup definition and the culture of every option item. A null culture there
        /// throws.
        /// </summary>
        private CultureConstraints ConvertCultureToConstraint( Culture culture )
        {
            CultureConstraints cultureConstraints = new CultureConstraints();
            cultureConstraints.CultureID = culture.CultureID;
            cultureConstraints.Display = culture.DisplayName;
            cultureConstraints.Enabled = culture.Enabled;
            cultureConstraints.Name = culture.Name;

            return cultureConstraints;
        }

        /// <summary>
        /// Builds the full message tree for one product as seen from one store and culture. Scalar
        /// fields are copied first. Store-specific meta information and price follow, then shipping
        /// costs, stock, recurring and custom-price details, images, option groups with their
        /// definitions, specifications, subscriptions and kits. The storeID and cultureID arguments
        /// only affect meta information and price; everything else is store-independent.
        /// </summary>
        private ProductConstraints ConvertProductToConstraints( Product product, string storeID, string cultureID )
        {
            ProductConstraints productConstraint = new ProductConstraints();
            productConstraint.ProductID = product.ProductID;
            productConstraint.SKU = product.Sku;
            productConstraint.DiscountGroupID = product.DiscountGroupID;
            productConstraint.Name = product.Name;
            productConstraint.ShortDescription = product.ShortDescription;
            productConstraint.LongDescription = product.LongDescription;
            productConstraint.Model = product.Model;
            productConstraint.Weight = product.Weight;
            productConstraint.FixedShippingCost = product.FixedShippingCost;
            productConstraint.ShippingCost = product.ShippingCost;
            productConstraint.Manufacturer = product.Manufacturer;
            productConstraint.Keywords = product.Keywords;
            productConstraint.Other1 = product.Other1;
            productConstraint.Other2 = product.Other2;
            productConstraint.Other3 = product.Other3;
            productConstraint.Other4 = product.Other4;
            productConstraint.Other5 = product.Other5;
            productConstraint.IsTodaySpecial = product.IsTodaySpecial;
            productConstraint.IsDownloadable = product.IsDownloadable;
            productConstraint.DownloadPath = product.DownloadPath;
            productConstraint.IsEnabled = product.IsEnabled;
            productConstraint.RelatedProducts = product.RelatedProducts;
            productConstraint.MerchantRating = product.MerchantRating;
            productConstraint.IsFixedPrice = product.IsFixedPrice;
            productConstraint.ManufacturerPartNumber = product.ManufacturerPartNumber;
            productConstraint.Upc = product.Upc;
            productConstraint.TaxClassID = product.TaxClassID;
            productConstraint.UseInventory = product.UseInventory;
            productConstraint.IsRecurring = product.IsRecurring;
            productConstraint.IsAffiliate = product.IsAffiliate;
            productConstraint.MinQuantity = product.MinQuantity;
            productConstraint.MaxQuantity = product.MaxQuantity;
            productConstraint.FreeShippingCost = product.FreeShippingCost;
            productConstraint.IsCustomPrice = product.IsCustomPrice;
            productConstraint.IsCallForPrice = product.IsCallForPrice;
            productConstraint.Brand = product.Brand;
            // Copies the ID lists so a later change to the message list does not change the
            // product's list. A null source list makes the List constructor throw
            // ArgumentNullException.
            productConstraint.CategoryIDs = new List<string>( product.CategoryIDs );
            productConstraint.DepartmentIDs = new List<string>( product.DepartmentIDs );
            productConstraint.ReturnTime = product.ReturnTime;
            productConstraint.IsProductKit = product.IsProductKit;
            productConstraint.IsDynamicProductKitPrice = product.IsDynamicProductKitPrice;
            productConstraint.IsDynamicProductKitWeight = product.IsDynamicProductKitWeight;
            productConstraint.CreateDate = product.CreateDate;
            productConstraint.ViewCount = product.ViewCount;

            // Each entry matching cultureID replaces MetaInformation with a new object, so with
            // several matches the last one wins. With no match, MetaInformation keeps whatever the
            // new ProductConstraints holds.
            foreach (ProductMetaInformation metaInfo in product.GetMetaInformations( storeID ))
            {
                if (metaInfo.CultureID == cultureID)
                {
                    productConstraint.MetaInformation = new ProductMetaInformationConstraints();
                    productConstraint.MetaInformation.CultureID = cultureID;
                    productConstraint.MetaInformation.ProductID = product.ProductID;
                    productConstraint.MetaInformation.StoreID = storeID;
                    productConstraint.MetaInformation.MetaDescription = metaInfo.MetaDescription;
                    productConstraint.MetaInformation.MetaKeyword = metaInfo.MetaKeyword;
                    productConstraint.MetaInformation.UseDefaultMetaDescription = metaInfo.UseDefaultMetaDescription;
                    productConstraint.MetaInformation.UseDefaultMetaKeyword = metaInfo.UseDefaultMetaKeyword;
                }
            }

            // The returned price is read without a null check. Its values and UseDefault flags are
            // copied together with the storeID they were requested for.
            ProductPrice price = product.GetProductPrice( storeID );
            productConstraint.ProductPrices = new ProductPriceConstraints();
            productConstraint.ProductPrices.ProductID = product.ProductID;
            productConstraint.ProductPrices.Price = price.Price;
            productConstraint.ProductPrices.RetailPrice = price.RetailPrice;
            productConstraint.ProductPrices.StoreID = storeID;
            productConstraint.ProductPrices.UseDefaultPrice = price.UseDefaultPrice;
            productConstraint.ProductPrices.UseDefaultRetailPrice = price.UseDefaultRetailPrice;
            productConstraint.ProductPrices.UseDefaultWholeSalePrice = price.UseDefaultWholeSalePrice;
            productConstraint.ProductPrices.UseDefaultWholeSalePrice2 = price.UseDefaultWholeSalePrice2;
            productConstraint.ProductPrices.UseDefaultWholeSalePrice3 = price.UseDefaultWholeSalePrice3;
            productConstraint.ProductPrices.WholeSalePrice = price.WholesalePrice;
            productConstraint.ProductPrices.WholeSalePrice2 = price.WholesalePrice2;
            productConstraint.ProductPrices.WholeSalePrice3 = price.WholesalePrice3;

            // The list is created on the first added cost. A product without shipping costs leaves
            // ProductShippingCosts as the new ProductConstraints holds it.
            foreach (ProductShippingCost cost in product.ProductShippingCosts)
            {
                ProductShippingCostConstraints shippingCost = new ProductShippingCostConstraints();
                shippingCost.ProductID = productConstraint.ProductID;
                shippingCost.ShippingID = cost.ShippingID;
                shippingCost.FixedShippingCost = cost.FixedShippingCost;
                if (productConstraint.ProductShippingCosts == null) productConstraint.ProductShippingCosts = new List<ProductShippingCostConstraints>();
                productConstraint.ProductShippingCosts.Add( shippingCost );
            }

            // No Options
            ProductStock productStock = product.FindProductStock();
            // Without a stock record, ProductStocks is left unset. SaveProductItem only writes
            // stock when this part is present.
            if (productStock != null)
            {
                productConstraint.ProductStocks = new ProductStockConstraints();
                productConstraint.ProductStocks.Stock = productStock.Stock;
                productConstraint.ProductStocks.StockEnabled = productStock.StockEnabled;
            }

            // ProductRecurring is only read when the flag is set. A non-recurring product sends no
            // recurring block, whatever ProductRecurring holds.
            if (product.IsRecurring)
            {
                ProductRecurringConstraints productRecurring = new ProductRecurringConstraints();
                productRecurring.RecurringInterval = product.ProductRecurring.RecurringInterval;
                productRecurring.RecurringIntervalUnit = product.ProductRecurring.RecurringIntervalUnit;
                productRecurring.RecurringNumberOfCycles = product.ProductRecurring.RecurringNumberOfCycles;
                productRecurring.RecurringNumberOfTrialCycles = product.ProductRecurring.RecurringNumberOfTrialCycles;
                productRecurring.RecurringTrialAmount = product.ProductRecurring.RecurringTrialAmount;
                productConstraint.ProductRecurring = productRecurring;
            }

            // Custom price details are read under the same rule as recurring ones: only when
            // IsCustomPrice is set.
            if (product.IsCustomPrice)
            {
                ProductCustomPriceConstraints productCustomPrice = new ProductCustomPriceConstraints();
                productCustomPrice.DefaultPrice = product.ProductCustomPrice.DefaultPrice;
                productCustomPrice.MinimumPrice = product.ProductCustomPrice.MinimumPrice;
                productConstraint.ProductCustomPrice = productCustomPrice;
            }
            
            // The Count check skips the loop for an empty list, and the list is created on the
            // first image. With no images, ProductImages stays as constructed, just like shipping
            // costs.
            if (product.ProductImages != null && product.ProductImages.Count != 0)
            {
                foreach (ProductImage image in product.ProductImages)
                {
                    ProductImageConstraints productImage = new ProductImageConstraints();
                    productImage.IsEnlarge = image.IsEnlarge;
                    productImage.IsZoom = image.IsZoom;
                    productImage.LargeImage = image.LargeImage;
                    productImage.ProductImageID = image.ProductImageID;
                    productImage.RegularImage = image.RegularImage;
                    productImage.SortOrder = image.SortOrder;
                    productImage.ThumbnailImage = image.ThumbnailImage;
                    if (productConstraint.ProductImages == null) productConstraint.ProductImages = new List<ProductImageConstraints>();
                    productConstraint.ProductImages.Add( productImage );
                }
            }

            // Each group becomes three levels: the product-to-group link (culture, ID, UseStock),
            // the group definition with its locales, and each option item with its locales. Only
            // the link level is read back by SaveProductItem.
            if (productConstraint.ProductOptionGroups == null) productConstraint.ProductOptionGroups = new List<ProductOptionGroupConstraints>();
            foreach (ProductOptionGroup oneProductOptionGroup in product.ProductOptionGroups)
            {
                ProductOptionGroupConstraints productOptionGroup = new ProductOptionGroupConstraints();
                productOptionGroup.DefaultCulture = ConvertCultureToConstraint( oneProductOptionGroup.DefaultCulture );
                productOptionGroup.OptionGroupID = oneProductOptionGroup.OptionGroupID;
                productOptionGroup.UseStock = oneProductOptionGroup.UseStock;

                // Make constraint for OptionGroup
                productOptionGroup.OptionGroup = new OptionGroupConstraints();
                productOptionGroup.OptionGroup.DefaultCulture = ConvertCultureToConstraint( oneProductOptionGroup.OptionGroup.DefaultCulture );
                productOptionGroup.OptionGroup.OptionGroupID = oneProductOptionGroup.OptionGroup.OptionGroupID;
                productOptionGroup.OptionGroup.Type = oneProductOptionGroup.OptionGroup.Type;

                // The locale and item lists are created before their loops, so a definition with
                // no locales or items still sends empty lists.
                productOptionGroup.OptionGroup.Locales = new List<OptionGroupLocaleConstraints>();
                foreach (OptionGroupLocale oneLocale in oneProductOptionGroup.OptionGroup.Locales)
                {
                    OptionGroupLocaleConstraints localeOptionGroup = new OptionGroupLocaleConstraints();
                    localeOptionGroup.CultureID = oneLocale.CultureID;
                    localeOptionGroup.DisplayText = oneLocale.DisplayText;
                    localeOptionGroup.Name = oneLocale.Name;

                    productOptionGroup.OptionGroup.Locales.Add( localeOptionGroup );
                }

                // Make constraint for OptionItem
                productOptionGroup.OptionGroup.OptionItems = new List<OptionItemConstraints>();
                foreach (OptionItem oneOptionItem in oneProductOptionGroup.OptionGroup.OptionItems)
                {
                    OptionItemConstraints optionItem = new OptionItemConstraints();
                    optionItem.DefaultCulture = ConvertCultureToConstraint( oneOptionItem.DefaultCulture );
                    optionItem.ImageFile = oneOptionItem.ImageFile;
                    optionItem.OptionGroupID = oneOptionItem.OptionGroupID;
                    optionItem.OptionItemID = oneOptionItem.OptionItemID;
                    optionItem.OptionItemType = oneOptionItem.OptionItemType;
                    optionItem.PercentageChange = oneOptionItem.PercentageChange;
                    optionItem.WeightToAdd = oneOptionItem.WeightToAdd;
                    optionItem.PriceToAdd = oneOptionItem.PriceToAdd;

                    optionItem.Locales = new List<OptionItemLocaleConstraints>();
                    foreach (OptionItemLocale oneLocale in oneOptionItem.Locales)
                    {
                        OptionItemLocaleConstraints localeOptionItem = new OptionItemLocaleConstraints();
                        localeOptionItem.CultureID = oneLocale.CultureID;
                        localeOptionItem.Name = oneLocale.Name;

                        optionItem.Locales.Add( localeOptionItem );
                    }

                    productOptionGroup.OptionGroup.OptionItems.Add( optionItem );
                }

                productConstraint.ProductOptionGroups.Add( productOptionGroup );
            }
            
            // Specifications, subscriptions, kits and option groups get a list when null. Unlike
            // images and shipping costs, they are never null in the returned message.
            if (productConstraint.ProductSpecifications == null) productConstraint.ProductSpecifications = new List<ProductSpecificationConstraints>();
            foreach (ProductSpecification specification in product.ProductSpecifications)
            {
                ProductSpecificationConstraints productSpecification = new ProductSpecificationConstraints();
                productSpecification.ProductID = productConstraint.ProductID;
                productSpecification.SpecificationItemID = specification.SpecificationItemID;
                productSpecification.Value = specification.Value;
                productConstraint.ProductSpecifications.Add( productSpecification );
            }
                        
            if (productConstraint.ProductSubscriptions == null) productConstraint.ProductSubscriptions = new List<ProductSubscriptionConstraints>();
            // Subscriptions come from a separate repository query keyed on ProductID rather than
            // from the product object. Mapping a page of N products therefore runs N of these
            // queries.
            foreach (ProductSubscription subscription in DataAccessContextDeluxe.ProductSubscriptionRepository.GetProductSubscriptions( product.ProductID ))
            {
                ProductSubscriptionConstraints productSubscription = new ProductSubscriptionConstraints();
                productSubscription.ProductID = productConstraint.ProductID;
                productSubscription.SubscriptionLevelID = subscription.SubscriptionLevelID;
                productSubscription.Range = subscription.Range;
                productConstraint.ProductSubscriptions.Add( productSubscription );
            }

            // A kit is sent as its default culture's ID plus group ID and sort order.
            // SaveProductItem loads the culture back by that ID.
            if (productConstraint.ProductKits == null) productConstraint.ProductKits = new List<ProductKitConstraints>();
            foreach (ProductKit productKit in product.ProductKits)
            {
                ProductKitConstraints productKitConstraints = new ProductKitConstraints();
                productKitConstraints.CultureID = productKit.DefaultCulture.CultureID;
                productKitConstraints.ProductKitGroupID = productKit.ProductKitGroupID;
                productKitConstraints.SortOrder = productKit.SortOrder;

                productConstraint.ProductKits.Add( productKitConstraints );
            }
            
            return productConstraint;
        }

        /// <summary>
        /// Copies a message onto an existing Product and saves it. Reference-type fields are only
        /// written when the message value is non-null, so null means keep the current value.
        /// Value-type fields such as Weight, the flags and quantities are always overwritten, so an
        /// update must send all of them. Shipping costs, images, specifications and kits are
        /// cleared even when the message omits them. Option groups are only replaced when sent. The
        /// method returns true whenever it finishes; any failure reaches the caller as an
        /// exception.
        /// </summary>
        private bool SaveProductItem( Product product, ProductConstraints productConstraints, string storeID, Culture culture )
        {
            // The discount group comes from the client message; a null group keeps the product's
            // own. An empty group becomes "0".
            string discountGroupID = productConstraints.DiscountGroupID ?? product.DiscountGroupID;
            // Examples: message "5" gives "5"; message null and product "" give "0"; message "" is
            // not null, so it also gives "0".
            if ( string.IsNullOrEmpty( discountGroupID ) ) discountGroupID = "0";

            if (productConstraints.Name != null) product.Name = productConstraints.Name;
            if (productConstraints.ShortDescription != null) product.ShortDescription = productConstraints.ShortDescription;
            if (productConstraints.LongDescription != null) product.LongDescription = productConstraints.LongDescription;
            if (productConstraints.SKU != null) product.Sku = productConstraints.SKU;
            if (productConstraints.Brand != null) product.Brand = productConstraints.Brand;
            if (productConstraints.Model != null) product.Model = productConstraints.Model;
            // These value-type fields have no null form in the message, so each call overwrites
            // them. With an add, the defaults of an unfilled message become the product's values.
            product.Weight = productConstraints.Weight;
            product.FixedShippingCost = productConstraints.FixedShippingCost;
            product.ShippingCost = productConstraints.ShippingCost;
            if (productConstraints.Manufacturer != null) product.Manufacturer = productConstraints.Manufacturer;
            if (productConstraints.Keywords != null) product.Keywords = productConstraints.Keywords;
            if (productConstraints.Other1 != null) product.Other1 = productConstraints.Other1;
            if (productConstraints.Other2 != null) product.Other2 = productConstraints.Other2;
            if (productConstraints.Other3 != null) product.Other3 = productConstraints.Other3;
            if (productConstraints.Other4 != null) product.Other4 = productConstraints.Other4;
            if (productConstraints.Other5 != null) product.Other5 = productConstraints.Other5;
            product.IsTodaySpecial = productConstraints.IsTodaySpecial;
            product.IsDownloadable = productConstraints.IsDownloadable;
            if (productConstraints.DownloadPath != null) product.DownloadPath = productConstraints.DownloadPath;
            product.IsEnabled = productConstraints.IsEnabled;
            if (productConstraints.RelatedProducts != null) product.RelatedProducts = productConstraints.RelatedProducts;
            product.MerchantRating = productConstraints.MerchantRating;
            product.DiscountGroupID = discountGroupID;
            product.IsFixedPrice = productConstraints.IsFixedPrice;
            if (productConstraints.ManufacturerPartNumber != null) product.ManufacturerPartNumber = productConstraints.ManufacturerPartNumber;
            if (productConstraints.Upc != null) product.Upc = productConstraints.Upc;
            if (productConstraints.TaxClassID != null) product.TaxClassID = productConstraints.TaxClassID;
            product.UseInventory = productConstraints.UseInventory;
            product.IsRecurring = productConstraints.IsRecurring;
            product.IsAffiliate = productConstraints.IsAffiliate;
            product.MinQuantity = productConstraints.MinQuantity;
            product.MaxQuantity = productConstraints.MaxQuantity;
            product.FreeShippingCost = productConstraints.FreeShippingCost;
            product.ReturnTime = productConstraints.ReturnTime;
            product.IsProductKit = productConstraints.IsProductKit;
            product.IsDynamicProductKitWeight = productConstraints.IsDynamicProductKitWeight;
            product.IsDynamicProductKitPrice = productConstraints.IsDynamicProductKitPrice;
            // CreateDate and ViewCount come from the message too, so an update stores whatever the
            // client sends in place of the current values.
            product.CreateDate = productConstraints.CreateDate;
            product.ViewCount = productConstraints.ViewCount;
            // The lists are copied as in ConvertProductToConstraints. A null list in the message
            // throws here, before anything is saved, and the caller reports the item as failed.
            product.CategoryIDs = new List<string>( productConstraints.CategoryIDs );
            product.DepartmentIDs = new List<string>( productConstraints.DepartmentIDs );

            // The importer is built with the request culture. Its setters return the product,
            // which replaces the local reference, so later steps work on the returned object.
            ProductImporter productImporter = new ProductImporter( culture );

            // Only keyword and description are passed on; the UseDefault flags in the meta part of
            // the message are not used here.
            if (productConstraints.MetaInformation != null)
                product = productImporter.SetProductMetaInformation( product, storeID, productConstraints.MetaInformation.MetaKeyword, productConstraints.MetaInformation.MetaDescription );

            // Only the five price values are passed to the importer for this store. The UseDefault
            // flags the list call sends in ProductPrices are not copied into the new ProductPrice.
            if (productConstraints.ProductPrices != null)
            {
                ProductPrice price = new ProductPrice();
                price.Price = productConstraints.ProductPrices.Price;
                price.RetailPrice = productConstraints.ProductPrices.RetailPrice;
                price.WholesalePrice = productConstraints.ProductPrices.WholeSalePrice;
                price.WholesalePrice2 = productConstraints.ProductPrices.WholeSalePrice2;
                price.WholesalePrice3 = productConstraints.ProductPrices.WholeSalePrice3;
                product = productImporter.SetProductPrice( product, storeID, price );
            }

            // Cleared before the null check, so a message without shipping costs removes all of
            // them. Each new cost takes ProductID from the message, not from the product.
            product.ProductShippingCosts.Clear();

            if (productConstraints.ProductShippingCosts != null)
            {
                foreach (ProductShippingCostConstraints shippingCost in productConstraints.ProductShippingCosts)
                {
                    ProductShippingCost shippingCostNew = new ProductShippingCost();
                    shippingCostNew.ProductID = productConstraints.ProductID;
                    shippingCostNew.ShippingID = shippingCost.ShippingID;
                    shippingCostNew.FixedShippingCost = shippingCost.FixedShippingCost;
                    product.ProductShippingCosts.Add( shippingCostNew );
                }
            }
            
            // Case : No option product
            if (productConstraints.ProductStocks != null)
                product.SetStockWithNoOption( productConstraints.ProductStocks.Stock );
                
            // Recurring details are replaced only when the flag is on and details are sent.
            // Switching IsRecurring off leaves the existing ProductRecurring object on the
            // product.
            if (productConstraints.IsRecurring && productConstraints.ProductRecurring != null)
            {
                ProductRecurring productRecurring = new ProductRecurring();
                productRecurring.RecurringInterval = productConstraints.ProductRecurring.RecurringInterval;
                productRecurring.RecurringIntervalUnit = productConstraints.ProductRecurring.RecurringIntervalUnit;
                productRecurring.RecurringNumberOfCycles = productConstraints.ProductRecurring.RecurringNumberOfCycles;
                productRecurring.RecurringNumberOfTrialCycles = productConstraints.ProductRecurring.RecurringNumberOfTrialCycles;
                productRecurring.RecurringTrialAmount = productConstraints.ProductRecurring.RecurringTrialAmount;
                product.ProductRecurring = productRecurring;
            }

            // Images are cleared without condition and rebuilt. ProductImageID is not copied, so
            // every image is added as a new one.
            product.ProductImages.Clear();
            if (productConstraints.ProductImages != null)
            {
                foreach (ProductImageConstraints productImage in productConstraints.ProductImages)
                {
                    ProductImage productImageNew = new ProductImage();
                    productImageNew.RegularImage = productImage.RegularImage;
                    productImageNew.LargeImage = productImage.LargeImage;
                    productImageNew.ThumbnailImage = productImage.ThumbnailImage;
                    productImageNew.IsZoom = productImage.IsZoom;
                    productImageNew.IsEnlarge = productImage.IsEnlarge;
                    productImageNew.SortOrder = productImage.SortOrder;
                    product.ProductImages.Add( productImageNew );
                }
            }

            // When option groups are sent, they replace the ones the product already has.
            if (productConstraints.ProductOptionGroups != null)
            {
                // Only the link level is rebuilt from the message: culture, group ID and UseStock.
                // Any OptionGroup definition, items and locales in the message are not written
                // back. The culture is built from the message fields, not loaded from the
                // repository.
                product.ProductOptionGroups.Clear();
                foreach (ProductOptionGroupConstraints productOptionGroup in productConstraints.ProductOptionGroups)
                {
                    Culture productOptionGroupDefaultCulture = ConvertConstraintToCulture( productOptionGroup.DefaultCulture );
                    ProductOptionGroup productOptionGroupNew = new ProductOptionGroup( productOptionGroupDefaultCulture );
                    productOptionGroupNew.DefaultCulture = productOptionGroupDefaultCulture;
                    productOptionGroupNew.OptionGroupID = productOptionGroup.OptionGroupID;
                    productOptionGroupNew.UseStock = productOptionGroup.UseStock;
                    product.ProductOptionGroups.Add( productOptionGroupNew );
                }
            }

            // As with images, a message without specifications removes all existing ones.
            // ProductID comes from the message.
            product.ProductSpecifications.Clear();
            if (productConstraints.ProductSpecifications != null)
            {
                foreach (ProductSpecificationConstraints productSpecification in productConstraints.ProductSpecifications)
                {
                    ProductSpecification specification = new ProductSpecification();
                    specification.ProductID = productConstraints.ProductID;
                    specification.SpecificationItemID = productSpecification.SpecificationItemID;
                    specification.Value = productSpecification.Value;
                    product.ProductSpecifications.Add( specification );
                }
            }
            
            // Kits are also cleared without condition. Each kit's culture is loaded by the sent
            // CultureID, unlike option groups, whose culture is built from the message.
            product.ProductKits.Clear();
            if (productConstraints.ProductKits != null)
            {
                foreach (ProductKitConstraints productKit in productConstraints.ProductKits)
                {
                    Culture productKitCulture = DataAccessContext.CultureRepository.GetOne( productKit.CultureID );
                    ProductKit productKitNew = new ProductKit( productKitCulture );
                    productKitNew.ProductKitGroupID = productKit.ProductKitGroupID;
                    productKitNew.SortOrder = productKit.SortOrder;

                    product.ProductKits.Add( productKitNew );
                }
            }

            // URL names are refreshed for the saved product's name after Save returns, so they
            // follow the name as saved.
            Product newProduct = DataAccessContext.ProductRepository.Save( product );
            DataAccessContext.ProductRepository.RefreshProductUrlNameAll( newProduct.Name );

            return true;
        }
        #endregion

        /// <summary>
        /// Get product list.
        /// </summary>
        /// <param name="ListMessage">Pasing ticket, StoreID, CultureID, SearchFilter and Category ID in a message.</param>
        /// <returns>Returns list of product with constraint if successes. Otherwise, returns error message.</returns>
        public ProductListResponseMessage ListProducts( ProductListRequestMessage ListMessage )
        {
            // A failed ticket check returns before any repository call, with Products left unset
            // and only the authentication error filled.
            ProductListResponseMessage productListMessage = new ProductListResponseMessage();

            if (WcfSessionPool.GetSession( ListMessage.Ticket ) == null)
            {
                productListMessage.ErrorMessage = "Error: Authentication is failed.";
                return productListMessage;
            }

            try
            {
                // A missing culture or category leads to an exception, which the catch below logs
                // and turns into a generic error message.
                Culture culture = DataAccessContext.CultureRepository.GetOne( ListMessage.CultureID );
                Category category = DataAccessContext.CategoryRepository.GetOne( culture, ListMessage.CategoryID );

                // The filter's StartIndex and EndIndex are passed straight to SearchProduct as its
                // position and page-count arguments, without conversion.
                int listPosition = ListMessage.SearchFilter.StartIndex;
                int pageCount = ListMessage.SearchFilter.EndIndex;
                int totalRecords;

                SearchFilter searchFilter =
                    SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );

                // Results are sorted by "ProductID" and limited to the category, its RootID and
                // the request store.
                IList<Product> productsList = DataAccessContext.ProductRepository.SearchProduct(
                    culture, category.CategoryID, "ProductID", searchFilter,
                    listPosition, pageCount, out totalRecords, ListMessage.StoreID, category.RootID );

                // The list is assigned before mapping starts. If the third product throws, the
                // response holds the first two products plus the error message.
                productListMessage.Products = new List<ProductConstraints>();
                foreach (Product product in productsList)
                {
                    // Each product is mapped with the request store and the resolved culture's ID,
                    // which chooses the meta information and price sent back.
                    productListMessage.Products.Add( ConvertProductToConstraints( product, ListMessage.StoreID, culture.CultureID ) );
                }
            }
            catch (Exception ex)
            {
                WebUtilities.LogError( ex );
                productListMessage.ErrorMessage = "Error: Cannot get product(s) from repository";
            }

            return productListMessage;
        }

        /// <summary>
        /// Add products.
        /// </summary>
        /// <param name="AddMessage">Pasing ticket, StoreID, CultureID and product list with constraint in a message.</param>
        /// <returns>Returns no error message if adding product successes. Otherwise, returns error message and index of product at fail.</returns>
        public ResponseMessage AddProducts( ProductSaveRequestMessage AddMessage )
        {
            // Returns a ResponseMessage whose ErrorMessage is left unset when every item saves.
            ResponseMessage responseMessage = new ResponseMessage();

            if (WcfSessionPool.GetSession( AddMessage.Ticket ) == null)
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";
                return responseMessage;
            }

            string errorIndex = string.Empty; // Return index of product adding error.
            int index = 0; // Increment for each item get out.
            // The culture is loaded once for the whole batch and sits outside the per-item try, so
            // an exception here is not turned into an error message.
            Culture culture = DataAccessContext.CultureRepository.GetOne( AddMessage.CultureID );

            foreach (ProductConstraints product in AddMessage.Products)
            {
                // The count is 1-based and increases before the try, so an item that throws still
                // has its own number. Example: items 2 and 4 fail → "2,4," → trimmed to "2,4" →
                // "Error: Cannot add product(s) at :2,4".
                index += 1; // Increment count of element (product items)
                try
                {
                    // Each item starts from a new Product in the request culture. SaveProductItem
                    // then fills it, so fields left null in the message keep the constructor's
                    // values.
                    Product productItem = new Product( culture );

                    bool addSuccess = SaveProductItem( productItem, product, AddMessage.StoreID, culture );
                    if (!addSuccess)
                    {
                        errorIndex = errorIndex + index.ToString() + ",";
                    }
                }
                catch (Exception ex)
                {
                    WebUtilities.LogError( ex );
                    errorIndex = errorIndex + index.ToString() + ",";
                }
            }

            if (errorIndex.Length > 0)
            {
                // Drops only the trailing comma; the length check above ensures there is at least
                // one.
                errorIndex = errorIndex.Substring( 0, errorIndex.Length - 1 );
                // Concatenating with a null ErrorMessage yields just the new text in C#, so the
                // prefix adds nothing on a new response.
                responseMessage.ErrorMessage = responseMessage.ErrorMessage + "Error: Cannot add product(s) at :" + errorIndex;
            }
            
            return responseMessage;
        }

        /// <summary>
        /// Update products.
        /// </summary>
        /// <param name="UpdateMessage">Pasing ticket, StoreID, CultureID and product list with constraint in a message.</param>
        /// <returns>Returns no error message if updating product successes. Otherwise, returns error message and index of product at fail.</returns>
        public ResponseMessage UpdateProducts( ProductSaveRequestMessage UpdateMessage )
        {
            // Uses the same flow as AddProducts, but each item is loaded by its ProductID for the
            // request store and culture before the message is applied.
            ResponseMessage responseMessage = new ResponseMessage();

            if (WcfSessionPool.GetSession( UpdateMessage.Ticket ) == null)
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";
                return responseMessage;
            }

            // For some product is updating failure and we want to return failure product's index.
            // So, add "," between them and trim "," at the end of string and get a failure product's index.
            string errorIndex = string.Empty; // Return index of product updating error.
            int index = 0; // Increment for each item get out.
            // As in AddProducts, this culture lookup is outside the per-item try.
            Culture culture = DataAccessContext.CultureRepository.GetOne( UpdateMessage.CultureID );

            foreach (ProductConstraints product in UpdateMessage.Products)
            {
                index += 1; // Increment count of element (product items)
                try
                {
                    bool updateSuccess = false;

                    // The loaded product goes straight to SaveProductItem. An exception from the
                    // lookup or the save is logged and recorded against this index, and the loop
                    // goes on to the next item.
                    Product productSave = DataAccessContext.ProductRepository.GetOne( culture, product.ProductID, UpdateMessage.StoreID );

                    updateSuccess = SaveProductItem( productSave, product, UpdateMessage.StoreID, culture );

                    if (!updateSuccess)
                    {
                        errorIndex = errorIndex + index.ToString() + ",";
                    }
                }
                catch (Exception ex)
                {
                    WebUtilities.LogError( ex );
                    errorIndex = errorIndex + index.ToString() + ",";
                }
            }

            if (errorIndex.Length > 0)
            {
                // The same trimming as in AddProducts; e.g. "1,3," becomes "1,3".
                errorIndex = errorIndex.Substring( 0, errorIndex.Length - 1 );
                responseMessage.ErrorMessage = responseMessage.ErrorMessage + "Error: Cannot update product(s) at :" + errorIndex;
            }

            return responseMessage;
        }

        /// <summary>
        /// Delete products.
        /// </summary>
        /// <param name="DeleteMessage">Pasing ticket, StoreID and product ID list in a message.</param>
        /// <returns>Returns no error message if deleting product successes. Otherwise, returns error message and ProductID at fail.</returns>
        public ResponseMessage DeleteProducts( ProductDeleteRequestMessage DeleteMessage )
        {
            // Unlike add and update, failures here are reported by product ID rather than
            // position, e.g. "Error: Cannot delete productID(s) :A1,B2".
            ResponseMessage responseMessage = new ResponseMessage();

            if (WcfSessionPool.GetSession( DeleteMessage.Ticket ) == null)
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";
                return responseMessage;
            }

            string errorProductID = string.Empty;

            foreach (string productID in DeleteMessage.ProductID)
            {
                try
                {
                    // Order per ID: the product first, then its promotion links, then its
                    // subscriptions. If the product delete throws, the other two deletes are
                    // skipped for that ID. If a later one throws, the product stays deleted and
                    // the ID is still reported as failed.
                    DataAccessContext.ProductRepository.Delete( productID );

                    DataAccessContextDeluxe.PromotionProductRepository.DeleteByProductID( productID );
                    DataAccessContextDeluxe.ProductSubscriptionRepository.DeleteByProductID( productID );
                }
                catch (Exception ex)
                {
                    WebUtilities.LogError( ex );
                    errorProductID = errorProductID + productID + ",";
                }
            }

            if (errorProductID.Length > 0)
            {
                // Removes the trailing comma, as in the add and update paths.
                errorProductID = errorProductID.Substring( 0, errorProductID.Length - 1 );
                responseMessage.ErrorMessage = responseMessage.ErrorMessage + "Error: Cannot delete productID(s) :" + errorProductID;
            }

            return responseMessage;
        }
    }
}
