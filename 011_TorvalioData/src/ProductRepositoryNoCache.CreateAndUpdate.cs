/*
 * Writes products to the database. A new product is created in three steps: insert the Product
 * row, read back its identity as the ProductID, then save its dependent data through helper access
 * objects for locales, meta information, options, categories, departments, stock, images, prices
 * and more. There are two creation paths. Create runs the full set of child saves.
 * CreateLargeProduct takes a single locale, inserts rows directly and lets callers skip option
 * groups and images. Both paths need the ProductID assigned by the insert before the gift
 * certificate, recurring and custom price steps can run. Update rewrites the product row, re-saves
 * the child collections and refreshes parent visibility last.
 */
using System.Data.Common;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data
{
    public partial class ProductRepositoryNoCache : Domain.DataInterfaces.IProductRepository
    {
        /////////////// Private Methods

        private void InsertLocale( string productID, Domain.Products.ProductLocale locale )
        {
            // The URL name is always rebuilt from the locale's Name and written back onto the
            // caller's locale object. Any UrlName the caller set is replaced before the insert,
            // and the caller sees the derived value afterwards.
            locale.UrlName = _urlNameHelper.CreateLocaleUrlName( locale.Name );

            // Issues a plain INSERT with no existence check. Calling it twice for the same product
            // and culture either adds a second row or fails, depending on the table's constraints.
            const string query =
                "INSERT INTO ProductLocale (ProductID, CultureID, " +
                    "Name, ShortDescription, LongDescription, UrlName " +
                    ") VALUES (@ProductID, @CultureID, " +
                    "@Name, @ShortDescription, @LongDescription, @UrlName " +
                    "); ";
            // The six parameters are built from values alone, so their array position is what
            // pairs them with @ProductID through @UrlName in the query. Adding a column means
            // adding both the placeholder and the parameter at the same position.
            DbParameter[] paramArray = new DbParameter[6];
            paramArray[ 0 ] = DataAccess.CreateParameterString( productID );
            paramArray[ 1 ] = DataAccess.CreateParameterString( locale.CultureID );
            paramArray[ 2 ] = DataAccess.CreateParameterString( locale.Name );
            paramArray[ 3 ] = DataAccess.CreateParameterString( locale.ShortDescription );
            paramArray[ 4 ] = DataAccess.CreateParameterString( locale.LongDescription );
            paramArray[ 5 ] = DataAccess.CreateParameterString( locale.UrlName );
            DataAccess.ExecuteNonQuery( query, paramArray );
        }

        /// <summary>
        /// Inserts one ProductMetaInformation row per entry, keyed by product, culture and store.
        /// An empty collection issues no statements, and each entry runs as its own ExecuteNonQuery
        /// call with no existence check.
        /// </summary>
        private void InsertMetaInformations( string productID,
            Domain.Base.LocaleCollection<Domain.Products.ProductMetaInformation> productMetaInformations )
        {
            foreach( Domain.Products.ProductMetaInformation metaInformation in productMetaInformations )
            {
                const string query =
                    "INSERT INTO ProductMetaInformation (ProductID, CultureID,StoreID " +
                        ",MetaKeyword, MetaDescription " +
                        ", UseDefaultMetaKeyword, UseDefaultMetaDescription " +
                        ") VALUES (@ProductID, @CultureID, @StoreID, " +
                        "@MetaKeyword, @MetaDescription " +
                        ",@UseDefaultMetaKeyword, @UseDefaultMetaDescription " +
                        "); ";
                // Seven parameters in placeholder order. The two UseDefault flags are sent as
                // booleans, and everything else is sent as strings, including CultureID and
                // StoreID.
                DbParameter[] paramArray = new DbParameter[7];
                paramArray[ 0 ] = DataAccess.CreateParameterString( productID );
                paramArray[ 1 ] = DataAccess.CreateParameterString( metaInformation.CultureID );
                paramArray[ 2 ] = DataAccess.CreateParameterString( metaInformation.StoreID );
                paramArray[ 3 ] = DataAccess.CreateParameterString( metaInformation.MetaKeyword );
                paramArray[ 4 ] = DataAccess.CreateParameterString( metaInformation.MetaDescription );
                paramArray[ 5 ] = DataAccess.CreateParameterBool( metaInformation.UseDefaultMetaKeyword );
                paramArray[ 6 ] = DataAccess.CreateParameterBool( metaInformation.UseDefaultMetaDescription );
                DataAccess.ExecuteNonQuery( query, paramArray );
            }
        }

        /// <summary>
        /// Full creation path. It inserts the Product row, reads back its identity as the
        /// ProductID, saves the product's child collections through the helper access objects in a
        /// fixed order, and refreshes parent visibility last. It returns the same product instance
        /// it was given, now carrying the new ProductID.
        /// </summary>
        private Domain.Products.Product CreateBaseData( Domain.Products.Product product )
        {
            // The trailing SELECT @@Identity runs in the same batch as the INSERT, so
            // ExecuteScalar returns the identity value generated for the new row rather than a row
            // count.
            const string query =
                "INSERT INTO Product (Sku, " +
                    "Model, ImageSecondary, Weight, FixedShippingCost, FreeShippingCost, " +
                    "ShippingCost, Manufacturer, " +
                    "Keywords, IsTodaySpecial, MinQuantity, MaxQuantity, " +
                    "Other1, Other2, Other3, Other4, Other5, IsDownloadable, DownloadPath, " +
                    "IsEnabled, RelatedProducts, MerchantRating, DiscountGroupID, " +
                    "IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, " +
                    "TaxClassID, UseInventory,IsAffiliate, IsRecurring, ProductDetailsLayoutPath, IsQBExported, IsCustomPrice, " +
                    "IsCallForPrice, Brand, ReturnTime, IsProductKit, IsDynamicProductKitPrice, IsDynamicProductKitWeight, CreateDate, ViewCount, " +
                    "Length, Width, Height) " +
                    " VALUES (@Sku, " +
                    "@Model, @ImageSecondary, @Weight, @FixedShippingCost, @FreeShippingCost, " +
                    "@ShippingCost, @Manufacturer, " +
                    "@Keywords, @IsTodaySpecial, @MinQuantity, @MaxQuantity, " +
                    "@Other1, @Other2, @Other3, @Other4, @Other5, @IsDownloadable, @DownloadPath, " +
                    "@IsEnabled, @RelatedProducts, @MerchantRating, @DiscountGroupID, " +
                    "@IsGiftcertificate, @IsFixedPrice, @ManufacturerPartNumber, @Upc, " +
                    "@TaxClassID, @UseInventory, @IsAffiliate, @IsRecurring, @ProductDetailsLayoutPath, @IsQBExported, @IsCustomPrice, " +
                    "@IsCallForPrice, @Brand, @ReturnTime, @IsProductKit, @IsDynamicProductKitPrice, @IsDynamicProductKitWeight, @CreateDate, @ViewCount, " +
                    "@Length, @Width, @Height);" +
                    "SELECT @@Identity; ";
            // There are 45 parameters, one per placeholder. ProductID is not among them because
            // the database assigns it and the scalar query returns it.
            DbParameter[] paramArray = new DbParameter[45];
            paramArray[ 0 ] = DataAccess.CreateParameterString( product.Sku );
            paramArray[ 1 ] = DataAccess.CreateParameterString( product.Model );
            paramArray[ 2 ] = DataAccess.CreateParameterString( product.ImageSecondary );
            paramArray[ 3 ] = DataAccess.CreateParameterDouble( product.Weight );
            paramArray[ 4 ] = DataAccess.CreateParameterBool( product.FixedShippingCost );
            paramArray[ 5 ] = DataAccess.CreateParameterBool( product.FreeShippingCost );
            paramArray[ 6 ] = DataAccess.CreateParameterDecimalMoney( product.ShippingCost );
            paramArray[ 7 ] = DataAccess.CreateParameterString( product.Manufacturer );
            paramArray[ 8 ] = DataAccess.CreateParameterString( product.Keywords );
            paramArray[ 9 ] = DataAccess.CreateParameterBool( product.IsTodaySpecial );
            paramArray[ 10 ] = DataAccess.CreateParameterInt32( product.MinQuantity );
            paramArray[ 11 ] = DataAccess.CreateParameterInt32( product.MaxQuantity );
            paramArray[ 12 ] = DataAccess.CreateParameterString( product.Other1 );
            paramArray[ 13 ] = DataAccess.CreateParameterString( product.Other2 );
            paramArray[ 14 ] = DataAccess.CreateParameterString( product.Other3 );
            paramArray[ 15 ] = DataAccess.CreateParameterString( product.Other4 );
            paramArray[ 16 ] = DataAccess.CreateParameterString( product.Other5 );
            paramArray[ 17 ] = DataAccess.CreateParameterBool( product.IsDownloadable );
            paramArray[ 18 ] = DataAccess.CreateParameterString( product.DownloadPath );
            paramArray[ 19 ] = DataAccess.CreateParameterBool( product.IsEnabled );
            paramArray[ 20 ] = DataAccess.CreateParameterString( product.RelatedProducts );
            paramArray[ 21 ] = DataAccess.CreateParameterDouble( product.MerchantRating );
            paramArray[ 22 ] = DataAccess.CreateParameterString( product.DiscountGroupID );
            paramArray[ 23 ] = DataAccess.CreateParameterBool( product.IsGiftCertificate );
            paramArray[ 24 ] = DataAccess.CreateParameterBool( product.IsFixedPrice );
            paramArray[ 25 ] = DataAccess.CreateParameterString( product.ManufacturerPartNumber );
            paramArray[ 26 ] = DataAccess.CreateParameterString( product.Upc );
            paramArray[ 27 ] = DataAccess.CreateParameterString( product.TaxClassID );
            paramArray[ 28 ] = DataAccess.CreateParameterBool( product.UseInventory );
            paramArray[ 29 ] = DataAccess.CreateParameterBool( product.IsAffiliate );
            paramArray[ 30 ] = DataAccess.CreateParameterBool( product.IsRecurring );
            paramArray[ 31 ] = DataAccess.CreateParameterString( product.ProductDetailsLayoutPath );
            // New products start with IsQBExported set to false whatever the product object holds.
            // Only Update writes the product's own IsQBExported value, together with QBListID.
            paramArray[ 32 ] = DataAccess.CreateParameterBool( false );
            paramArray[ 33 ] = DataAccess.CreateParameterBool( product.IsCustomPrice );
            paramArray[ 34 ] = DataAccess.CreateParameterBool( product.IsCallForPrice );
            paramArray[ 35 ] = DataAccess.CreateParameterString( product.Brand );
            paramArray[ 36 ] = DataAccess.CreateParameterInt32( product.ReturnTime );
            paramArray[ 37 ] = DataAccess.CreateParameterBool( product.IsProductKit );
            paramArray[ 38 ] = DataAccess.CreateParameterBool( product.IsDynamicProductKitPrice );
            paramArray[ 39 ] = DataAccess.CreateParameterBool( product.IsDynamicProductKitWeight );
            paramArray[ 40 ] = DataAccess.CreateParameterDateTime( product.CreateDate );
            paramArray[ 41 ] = DataAccess.CreateParameterInt32( product.ViewCount );
            paramArray[ 42 ] = DataAccess.CreateParameterDouble( product.Length );
            paramArray[ 43 ] = DataAccess.CreateParameterDouble( product.Width );
            paramArray[ 44 ] = DataAccess.CreateParameterDouble( product.Height );

            // The scalar comes back as a string and is stored on the product before any child
            // save, because each following call keys its rows by product.ProductID.
            string productID = DataAccess.ExecuteScalar( query, paramArray );
            product.ProductID = productID;

            // Locales and meta information go through this class's SaveAll helpers, which take
            // whole collections. The large-product path instead inserts a single locale directly.
            LocalesSaveAll( product.ProductID, product.Locales );
            MetaInformationsSaveAll( product.ProductID, product.MetaInformations );

            _productOptionGroupAccess.SaveAll( product.ProductID, product.ProductOptionGroups );
            _productCategoryAccess.SaveAll( product.ProductID, product.CategoryIDs );
            // Departments are written with Create on the creation paths and with SaveAll in
            // Update.
            _productDepartmentAccess.Create( product.ProductID, product.DepartmentIDs );

            // A product with no stock entries gets one default ProductStock before saving. As a
            // result, a product created on this path always passes at least one stock entry to the
            // stock save. The caller's collection is modified in place.
            if( product.ProductStocks.Count == 0 )
                product.ProductStocks.Add( new Domain.Products.ProductStock() );

            _productStockAccess.SaveAll( product.ProductID, product.ProductStocks );
            _productImageAccess.SaveAll( product.ProductID, product.ProductImages );
            _productShippingCostAccess.SaveAll( product.ProductID, product.ProductShippingCosts );
            // The price access receives the whole product object rather than only its ID, unlike
            // the other child saves here.
            _productPriceAccess.SaveAll( product, product.ProductPrices );
            _productSpecificationAccess.SaveAll( product.ProductID,
                product.ProductSpecifications );
            // Kit rows are saved only when the product is flagged as a kit; kit entries on a
            // non-kit product are skipped at creation.
            if( product.IsProductKit )
                _productKitAccess.SaveAll( product.ProductID, product.ProductKits );

            // The visibility refresh runs last, after the category links have been saved for the
            // new ProductID.
            RefreshIsParentVisible( product.ProductID );

            return product;
        }

        /// <summary>
        /// Leaner creation path that takes one locale, a category visibility list and two switches.
        /// processImage controls whether images are saved, and isUseOption controls whether option
        /// groups are saved. Compared with CreateBaseData, it saves no shipping costs or
        /// specifications, adds no default stock entry, and writes IsParentVisible as part of the
        /// insert.
        /// </summary>
        private Domain.Products.Product CreateLargeProductBaseData( Domain.Products.Product product,
            Domain.Products.ProductLocale locale, System.Collections.ArrayList categoryVisibleIDList, bool processImage, bool isUseOption )
        {
            // Same column list as in CreateBaseData, plus IsParentVisible placed after Upc. Every
            // parameter index from 27 onward is therefore one higher than in CreateBaseData; for
            // example, TaxClassID is index 28 here and 27 there.
            const string query =
                "INSERT INTO Product (Sku, " +
                    "Model, ImageSecondary, Weight, FixedShippingCost, FreeShippingCost, " +
                    "ShippingCost, Manufacturer, " +
                    "Keywords, IsTodaySpecial, MinQuantity, MaxQuantity, " +
                    "Other1, Other2, Other3, Other4, Other5, IsDownloadable, DownloadPath, " +
                    "IsEnabled, RelatedProducts, MerchantRating, DiscountGroupID, " +
                    "IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, IsParentVisible, " +
                    "TaxClassID, UseInventory,IsAffiliate, IsRecurring, ProductDetailsLayoutPath, IsQBExported, IsCustomPrice, " +
                    "IsCallForPrice, Brand, ReturnTime, IsProductKit, IsDynamicProductKitPrice, IsDynamicProductKitWeight, CreateDate,ViewCount, " +
                    "Length, Width, Height) " +
                    " VALUES (@Sku, " +
                    "@Model, @ImageSecondary, @Weight, @FixedShippingCost, @FreeShippingCost, " +
                    "@ShippingCost, @Manufacturer, " +
                    "@Keywords, @IsTodaySpecial, @MinQuantity, @MaxQuantity, " +
                    "@Other1, @Other2, @Other3, @Other4, @Other5, @IsDownloadable, @DownloadPath, " +
                    "@IsEnabled, @RelatedProducts, @MerchantRating, @DiscountGroupID, " +
                    "@IsGiftcertificate, @IsFixedPrice, @ManufacturerPartNumber, @Upc, @IsParentVisible, " +
                    "@TaxClassID, @UseInventory, @IsAffiliate, @IsRecurring, @ProductDetailsLayoutPath, @IsQBExported, @IsCustomPrice, " +
                    "@IsCallForPrice, @Brand, @ReturnTime, @IsProductKit, @IsDynamicProductKitPrice, @IsDynamicProductKitWeight,@CreateDate,@ViewCount, " +
                    "@Length, @Width, @Height);" +
                    "SELECT @@Identity; ";
            DbParameter[] paramArray = new DbParameter[46];
            paramArray[ 0 ] = DataAccess.CreateParameterString( product.Sku );
            paramArray[ 1 ] = DataAccess.CreateParameterString( product.Model );
            paramArray[ 2 ] = DataAccess.CreateParameterString( product.ImageSecondary );
            paramArray[ 3 ] = DataAccess.CreateParameterDouble( product.Weight );
            paramArray[ 4 ] = DataAccess.CreateParameterBool( product.FixedShippingCost );
            paramArray[ 5 ] = DataAccess.CreateParameterBool( product.FreeShippingCost );
            paramArray[ 6 ] = DataAccess.CreateParameterDecimalMoney( product.ShippingCost );
            paramArray[ 7 ] = DataAccess.CreateParameterString( product.Manufacturer );
            paramArray[ 8 ] = DataAccess.CreateParameterString( product.Keywords );
            paramArray[ 9 ] = DataAccess.CreateParameterBool( product.IsTodaySpecial );
            paramArray[ 10 ] = DataAccess.CreateParameterInt32( product.MinQuantity );
            paramArray[ 11 ] = DataAccess.CreateParameterInt32( product.MaxQuantity );
            paramArray[ 12 ] = DataAccess.CreateParameterString( product.Other1 );
            paramArray[ 13 ] = DataAccess.CreateParameterString( product.Other2 );
            paramArray[ 14 ] = DataAccess.CreateParameterString( product.Other3 );
            paramArray[ 15 ] = DataAccess.CreateParameterString( product.Other4 );
            paramArray[ 16 ] = DataAccess.CreateParameterString( product.Other5 );
            paramArray[ 17 ] = DataAccess.CreateParameterBool( product.IsDownloadable );
            paramArray[ 18 ] = DataAccess.CreateParameterString( product.DownloadPath );
            paramArray[ 19 ] = DataAccess.CreateParameterBool( product.IsEnabled );
            paramArray[ 20 ] = DataAccess.CreateParameterString( product.RelatedProducts );
            paramArray[ 21 ] = DataAccess.CreateParameterDouble( product.MerchantRating );
            paramArray[ 22 ] = DataAccess.CreateParameterString( product.DiscountGroupID );
            paramArray[ 23 ] = DataAccess.CreateParameterBool( product.IsGiftCertificate );
            paramArray[ 24 ] = DataAccess.CreateParameterBool( product.IsFixedPrice );
            paramArray[ 25 ] = DataAccess.CreateParameterString( product.ManufacturerPartNumber );
            paramArray[ 26 ] = DataAccess.CreateParameterString( product.Upc );
            // IsParentVisible is inserted as true. The category save below returns a flag through
            // isParentVisibleChanged, and the refresh runs only when that flag is false.
            paramArray[ 27 ] = DataAccess.CreateParameterBool( true );
            paramArray[ 28 ] = DataAccess.CreateParameterString( product.TaxClassID );
            paramArray[ 29 ] = DataAccess.CreateParameterBool( product.UseInventory );
            paramArray[ 30 ] = DataAccess.CreateParameterBool( product.IsAffiliate );
            paramArray[ 31 ] = DataAccess.CreateParameterBool( product.IsRecurring );
            paramArray[ 32 ] = DataAccess.CreateParameterString( product.ProductDetailsLayoutPath );
            paramArray[ 33 ] = DataAccess.CreateParameterBool( false );
            paramArray[ 34 ] = DataAccess.CreateParameterBool( product.IsCustomPrice );
            paramArray[ 35 ] = DataAccess.CreateParameterBool( product.IsCallForPrice );
            paramArray[ 36 ] = DataAccess.CreateParameterString( product.Brand );
            paramArray[ 37 ] = DataAccess.CreateParameterInt32( product.ReturnTime );
            paramArray[ 38 ] = DataAccess.CreateParameterBool( product.IsProductKit );
            paramArray[ 39 ] = DataAccess.CreateParameterBool( product.IsDynamicProductKitPrice );
            paramArray[ 40 ] = DataAccess.CreateParameterBool( product.IsDynamicProductKitWeight );
            paramArray[ 41 ] = DataAccess.CreateParameterDateTime( product.CreateDate );
            paramArray[ 42 ] = DataAccess.CreateParameterInt32( product.ViewCount );
            paramArray[ 43 ] = DataAccess.CreateParameterDouble( product.Length );
            paramArray[ 44 ] = DataAccess.CreateParameterDouble( product.Width );
            paramArray[ 45 ] = DataAccess.CreateParameterDouble( product.Height );
            string productID; 
            productID = DataAccess.ExecuteScalar( query, paramArray );
            product.ProductID = productID;

            // Only the locale passed in is inserted; the product's Locales collection is not used
            // on this path. The locale's UrlName is regenerated inside InsertLocale.
            InsertLocale( product.ProductID, locale );
            // Meta information is inserted entry by entry with no existence check, which fits a
            // product whose row was created just above.
            InsertMetaInformations( product.ProductID, product.MetaInformations );
          
            // Option groups are saved only when isUseOption is true. Otherwise the product is
            // created without option rows even if ProductOptionGroups has entries.
            if( isUseOption )
                _productOptionGroupAccess.SaveAll( product.ProductID, product.ProductOptionGroups );
               
            bool isParentVisibleChanged;
            // This overload also receives categoryVisibleIDList and reports a flag through an out
            // parameter, which decides whether the refresh below runs.
            _productCategoryAccess.SaveAll( product.ProductID, product.CategoryIDs, 
                 categoryVisibleIDList, out isParentVisibleChanged );
                        
            // The refresh runs only when the flag is false, and in that case false is passed as
            // its second argument.
            if (!isParentVisibleChanged )
                RefreshIsParentVisible( product.ProductID, isParentVisibleChanged );
            
            _productDepartmentAccess.Create( product.ProductID, product.DepartmentIDs );

            // InsertProductStock receives the stock collection as given. Unlike the full path, no
            // default stock entry is added when ProductStocks is empty.
            _productStockAccess.InsertProductStock( product.ProductID, product.ProductStocks );
            // Images are written only when processImage is true. Kits follow the same IsProductKit
            // rule as the full path.
            if( processImage )
                _productImageAccess.SaveAll( product.ProductID, product.ProductImages );
            if( product.IsProductKit )
                _productKitAccess.SaveAll( product.ProductID, product.ProductKits );

            // Prices go through Create rather than SaveAll here, again taking the whole product
            // object.
            _productPriceAccess.Create( product, product.ProductPrices );

            return product;
        }

        /// <summary>
        /// Creates a product through the full path, then adds type-specific data in this order:
        /// gift certificate, recurring, custom price. Each flag is read from the incoming product,
        /// while the object passed on is whatever the previous step returned. Since CreateBaseData
        /// returns its argument, both are the same instance at the start.
        /// </summary>
        private Domain.Products.Product Create( Domain.Products.Product product )
        {
            Domain.Products.Product dbProduct = CreateBaseData( product );

            // The cast requires the runtime type to be GiftCertificateProduct. A product with
            // IsGiftCertificate set but of another type throws InvalidCastException after the base
            // rows are already inserted.
            if( product.IsGiftCertificate )
                dbProduct = _productGiftCertificateAccess.Create( (Domain.Products.GiftCertificateProduct)dbProduct );
            if( product.IsRecurring )
                dbProduct = _productRecurringAccess.Create( dbProduct );
            // On creation, custom price data is always created without an existence check; Update
            // checks first.
            if( product.IsCustomPrice )
                dbProduct = _productCustomPriceAccess.Create( dbProduct );

            return dbProduct;
        }

        /// <summary>
        /// Same layering as Create, but over the large-product base path. All five arguments pass
        /// straight through to CreateLargeProductBaseData.
        /// </summary>
        private Domain.Products.Product CreateLargeProduct( Domain.Products.Product product,
           Domain.Products.ProductLocale locale, System.Collections.ArrayList categoryVisibleIDList, bool processImage, bool isUseOption )
        {
            Domain.Products.Product dbProduct = CreateLargeProductBaseData( product, locale, 
                categoryVisibleIDList, processImage, isUseOption );

            // Same cast requirement as in Create: the product must actually be a
            // GiftCertificateProduct when IsGiftCertificate is set.
            if( product.IsGiftCertificate )
                dbProduct = _productGiftCertificateAccess.Create( (Domain.Products.GiftCertificateProduct)dbProduct );
            if( product.IsRecurring )
                dbProduct = _productRecurringAccess.Create( dbProduct );
            if( product.IsCustomPrice )
                dbProduct = _productCustomPriceAccess.Create( dbProduct );

            return dbProduct;
        }

        /// <summary>
        /// Rewrites the stored product row, re-saves the child collections through each helper's
        /// SaveAll, updates the type-specific data and refreshes parent visibility last. It returns
        /// the object produced by the last type-specific step that ran, or the argument itself if
        /// none ran.
        /// </summary>
        private Domain.Products.Product Update( Domain.Products.Product product )
        {
            // Placeholder names such as @ImageFile and @isEnable differ from the column and
            // property names. Because the parameters are built from values alone, their array
            // position, not their name, lines them up with the SET list. IsGiftCertificate and
            // IsParentVisible are not in the SET list, so their stored values stay as they were.
            const string query =
                "UPDATE Product SET sku = @sku, " +
                    "model = @model, " +
                    "imageSecondary = @ImageFile, " +
                    "weight = @weight, " +
                    "fixedShippingCost = @fixedShippingCost, " +
                    "freeShippingCost = @FreeShippingCost, " +
                    "shippingCost = @shippingCost, " +
                    "manufacturer = @manufacturer, " +
                    "keywords = @keywords, " +
                    "isTodaySpecial = @isTodaySpecial, " +
                    "MinQuantity = @MinQuantity, " +
                    "MaxQuantity = @MaxQuantity, " +
                    "IsDownloadable = @IsDownloadable, " +
                    "DownloadPath = @DownloadPath, " +
                    "IsEnabled = @isEnable, " +
                    "RelatedProducts = @relatedProducts, " +
                    "MerchantRating = @MerchantRating, " +
                    "DiscountGroupID = @discountGroupID, " +
                    "Other1 = @Other1, " +
                    "Other2 = @Other2, " +
                    "Other3 = @Other3, " +
                    "Other4 = @Other4, " +
                    "Other5 = @Other5, " +
                    "IsFixedPrice = @isFixedPrice, " +
                    "ManufacturerPartNumber = @manufacturerPartNumber, " +
                    "Upc = @upc, " +
                    "TaxClassID = @taxClassID, " +
                    "UseInventory = @useInventory, " +
                    "IsAffiliate = @IsAffiliate, " +
                    "IsRecurring = @IsRecurring, " +
                    "ProductDetailsLayoutPath = @ProductDetailsLayoutPath, " +
                    "QBListID = @QBListID, " +
                    "IsQBExported = @IsQBExported, " +
                    "IsCustomPrice = @IsCustomPrice, " +
                    "IsCallForPrice = @IsCallForPrice, " +
                    "Brand = @Brand, " +
                    "ReturnTime = @ReturnTime, " +
                    "IsProductKit = @IsProductKit, " +
                    "IsDynamicProductKitPrice = @IsDynamicProductKitPrice, " +
                    "IsDynamicProductKitWeight = @IsDynamicProductKitWeight, " +
                    "CreateDate = @CreateDate, " +
                    "ViewCount = @ViewCount, " +
                    "Length = @Length, " +
                    "Width = @Width, " +
                    "Height = @Height " +
                    "WHERE ProductID = @ProductID; ";
            // Forty-five column values come first, followed by ProductID at index 45 for the WHERE
            // clause; the array order must keep that last slot for the key.
            DbParameter[] paramArray = new DbParameter[46];
            paramArray[ 0 ] = DataAccess.CreateParameterString( product.Sku );
            paramArray[ 1 ] = DataAccess.CreateParameterString( product.Model );
            paramArray[ 2 ] = DataAccess.CreateParameterString( product.ImageSecondary );
            paramArray[ 3 ] = DataAccess.CreateParameterDouble( product.Weight );
            paramArray[ 4 ] = DataAccess.CreateParameterBool( product.FixedShippingCost );
            paramArray[ 5 ] = DataAccess.CreateParameterBool( product.FreeShippingCost );
            paramArray[ 6 ] = DataAccess.CreateParameterDecimalMoney( product.ShippingCost );
            paramArray[ 7 ] = DataAccess.CreateParameterString( product.Manufacturer );
            paramArray[ 8 ] = DataAccess.CreateParameterString( product.Keywords );
            paramArray[ 9 ] = DataAccess.CreateParameterBool( product.IsTodaySpecial );
            paramArray[ 10 ] = DataAccess.CreateParameterInt32( product.MinQuantity );
            paramArray[ 11 ] = DataAccess.CreateParameterInt32( product.MaxQuantity );
            paramArray[ 12 ] = DataAccess.CreateParameterBool( product.IsDownloadable );
            paramArray[ 13 ] = DataAccess.CreateParameterString( product.DownloadPath );
            paramArray[ 14 ] = DataAccess.CreateParameterBool( product.IsEnabled );
            paramArray[ 15 ] = DataAccess.CreateParameterString( product.RelatedProducts );
            paramArray[ 16 ] = DataAccess.CreateParameterDouble( product.MerchantRating );
            paramArray[ 17 ] = DataAccess.CreateParameterString( product.DiscountGroupID );
            paramArray[ 18 ] = DataAccess.CreateParameterString( product.Other1 );
            paramArray[ 19 ] = DataAccess.CreateParameterString( product.Other2 );
            paramArray[ 20 ] = DataAccess.CreateParameterString( product.Other3 );
            paramArray[ 21 ] = DataAccess.CreateParameterString( product.Other4 );
            paramArray[ 22 ] = DataAccess.CreateParameterString( product.Other5 );
            paramArray[ 23 ] = DataAccess.CreateParameterBool( product.IsFixedPrice );
            paramArray[ 24 ] = DataAccess.CreateParameterString( product.ManufacturerPartNumber );
            paramArray[ 25 ] = DataAccess.CreateParameterString( product.Upc );
            paramArray[ 26 ] = DataAccess.CreateParameterString( product.TaxClassID );
            paramArray[ 27 ] = DataAccess.CreateParameterBool( product.UseInventory );
            paramArray[ 28 ] = DataAccess.CreateParameterBool( product.IsAffiliate );
            paramArray[ 29 ] = DataAccess.CreateParameterBool( product.IsRecurring );
            paramArray[ 30 ] = DataAccess.CreateParameterString( product.ProductDetailsLayoutPath );
            paramArray[ 31 ] = DataAccess.CreateParameterString( product.QBListID );
            paramArray[ 32 ] = DataAccess.CreateParameterBool( product.IsQBExported );
            paramArray[ 33 ] = DataAccess.CreateParameterBool( product.IsCustomPrice );
            paramArray[ 34 ] = DataAccess.CreateParameterBool( product.IsCallForPrice );
            paramArray[ 35 ] = DataAccess.CreateParameterString( product.Brand );
            paramArray[ 36 ] = DataAccess.CreateParameterInt32( product.ReturnTime );
            paramArray[ 37 ] = DataAccess.CreateParameterBool( product.IsProductKit );
            paramArray[ 38 ] = DataAccess.CreateParameterBool( product.IsDynamicProductKitPrice );
            paramArray[ 39 ] = DataAccess.CreateParameterBool( product.IsDynamicProductKitWeight );
            paramArray[ 40 ] = DataAccess.CreateParameterDateTime( product.CreateDate );
            paramArray[ 41 ] = DataAccess.CreateParameterInt32( product.ViewCount );
            paramArray[ 42 ] = DataAccess.CreateParameterDouble( product.Length );
            paramArray[ 43 ] = DataAccess.CreateParameterDouble( product.Width );
            paramArray[ 44 ] = DataAccess.CreateParameterDouble( product.Height );
            paramArray[ 45 ] = DataAccess.CreateParameterString( product.ProductID );
            // The affected-row count is not checked. A ProductID with no matching row still goes
            // on to all the child saves below.
            DataAccess.ExecuteNonQuery( query, paramArray );

            // Categories and departments are saved first, both through SaveAll, because links from
            // an earlier save may already exist for this product.
            _productCategoryAccess.SaveAll( product.ProductID, product.CategoryIDs );
            _productDepartmentAccess.SaveAll( product.ProductID, product.DepartmentIDs );

            LocalesSaveAll( product.ProductID, product.Locales );
            MetaInformationsSaveAll( product.ProductID, product.MetaInformations );

            _productOptionGroupAccess.SaveAll( product.ProductID, product.ProductOptionGroups );
            _productStockAccess.SaveAll( product.ProductID, product.ProductStocks );
            _productImageAccess.SaveAll( product.ProductID, product.ProductImages );
            _productShippingCostAccess.SaveAll( product.ProductID, product.ProductShippingCosts );
            _productPriceAccess.SaveAll( product, product.ProductPrices );
            _productSpecificationAccess.SaveAll( product.ProductID,
                product.ProductSpecifications );
            // Kits are saved whether or not IsProductKit is set, unlike the creation paths, which
            // save them only for kit products.
            _productKitAccess.SaveAll( product.ProductID, product.ProductKits );

            // Each check reads the flag from product as returned by the previous step, so an
            // object returned by one step decides the flags seen by the later checks. The gift
            // certificate cast has the same runtime-type requirement as in Create.
            if( product.IsGiftCertificate )
                product = _productGiftCertificateAccess.Update( (Domain.Products.GiftCertificateProduct)product );
            if( product.IsRecurring )
                product = _productRecurringAccess.Update( product );
            if( product.IsCustomPrice )
            {
                // Custom price data may not exist yet, for example when IsCustomPrice was switched
                // on after creation. Existence is therefore checked, and the row is updated or
                // created accordingly. Clearing IsCustomPrice leaves existing custom price data
                // untouched here.
                if( _productCustomPriceAccess.IsExistItem( product.ProductID ) )
                    product = _productCustomPriceAccess.Update( product );
                else
                    product = _productCustomPriceAccess.Create( product );
            }

            // Visibility is refreshed after all saves, using the ProductID of the object returned
            // by the type-specific steps.
            RefreshIsParentVisible( product.ProductID );

            return product;
        }
    }
}
