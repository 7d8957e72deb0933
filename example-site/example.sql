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
