-- The example storefront's rows (two categories, products and contents, culture 1 = en-US),
-- loaded by the README's example command after db/setup.sh; running it again changes nothing.
INSERT IGNORE INTO Category (CategoryID, IsEnabled, RootID) VALUES (1, 1, 1), (2, 1, 2);
INSERT IGNORE INTO CategoryLocale (CategoryID, CultureID, UrlName, Name) VALUES
  (1, 1, 'shoes', 'Shoes'), (2, 1, 'hats', 'Hats');
INSERT IGNORE INTO Product (ProductID, IsEnabled, Sku) VALUES (1, 1, 'BOOT-1'), (2, 1, 'CAP-1');
INSERT IGNORE INTO ProductLocale (ProductID, CultureID, UrlName, Name) VALUES
  (1, 1, 'walking-boots', 'Walking boots'), (2, 1, 'wool-cap', 'Wool cap');
INSERT IGNORE INTO ProductCategory (ProductID, CategoryID) VALUES (1, 1), (2, 2);
INSERT IGNORE INTO ProductStock (ProductID, OptionCombinationID, Stock) VALUES (1, 0, 10), (2, 0, 5);
INSERT IGNORE INTO Content (ContentID, ContentName, IsEnabled) VALUES (1, 'About', 1), (2, 'Shipping', 1);
INSERT IGNORE INTO ContentLocale (ContentID, CultureID, UrlName, Title, Body) VALUES
  (1, 1, 'about-us', 'About us', 'Who we are.'), (2, 1, 'shipping', 'Shipping', 'How we ship.');
-- The shop's regular store, the products' prices in it, and a second culture (th-TH) with their names.
INSERT IGNORE INTO Store (StoreID, StoreName, UrlName, IsEnabled) VALUES (1, 'Example shop', 'localhost', 1);
INSERT IGNORE INTO ProductPrice (ProductID, StoreID, Price) VALUES (1, 1, 59.90), (2, 1, 12.50);
INSERT IGNORE INTO Culture (CultureID, Name, DisplayName, Enabled) VALUES (2, 'th-TH', 'Thai (Thailand)', 1);
INSERT IGNORE INTO CategoryLocale (CategoryID, CultureID, UrlName, Name) VALUES
  (1, 2, 'shoes', 'รองเท้า'), (2, 2, 'hats', 'หมวก');
INSERT IGNORE INTO ProductLocale (ProductID, CultureID, UrlName, Name) VALUES
  (1, 2, 'walking-boots', 'รองเท้าเดินป่า'), (2, 2, 'wool-cap', 'หมวกไหมพรม');
-- The language texts of Default.aspx's tokens, [$Welcome] for that page and the others for every page
-- (page 0), in both cultures.
INSERT IGNORE INTO Page (PageID, Path) VALUES ('Default', '/Default.aspx');
INSERT IGNORE INTO LanguageText (PageID, CultureID, KeyName, TextData) VALUES
  ('Default', '1', 'Welcome', 'Welcome to the example shop'), ('Default', '2', 'Welcome', 'ยินดีต้อนรับ'),
  ('0', '1', 'SiteTitle', 'Example shop'), ('0', '2', 'SiteTitle', 'ร้านตัวอย่าง'),
  ('0', '1', 'Categories', 'Categories'), ('0', '2', 'Categories', 'หมวดหมู่'),
  ('0', '1', 'Products', 'Products'), ('0', '2', 'Products', 'สินค้า'),
  ('0', '1', 'AddToCart', 'Add to cart'), ('0', '2', 'AddToCart', 'ใส่ตะกร้า'),
  ('0', '1', 'Footer', 'Thank you for shopping with us'), ('0', '2', 'Footer', 'ขอบคุณที่ใช้บริการ');
-- The regular store's LivePerson widget, switched on with custom code.
UPDATE ConfigurationValue v JOIN Configuration c ON c.ConfigID = v.ConfigID SET v.ItemValue = CASE c.Name
    WHEN 'WidgetLivePersonIsEnabled' THEN 'True' WHEN 'WidgetLivePersonType' THEN 'Custom'
    ELSE '<script type="text/javascript">var lpSite = "example";</script>' END
  WHERE v.StoreID = 1 AND c.Name IN ('WidgetLivePersonIsEnabled', 'WidgetLivePersonType', 'WidgetLivePersonCode');
