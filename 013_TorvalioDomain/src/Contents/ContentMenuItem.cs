/*
 * A menu entry with IDs, position, sort order and extra text fields. Its Name, Description and
 * UrlName live in a per-culture LocaleCollection and are reached through DefaultCulture. The item
 * passes itself to the collection as its ILocaleLoader, and GetLocales reads this item's locales
 * from the repository. Clone copies the item together with its locale collection. GenerateParent
 * walks up through the repository to build the breadcrumb that GetParentMenuItemList returns and
 * GetFullContentPath joins into text.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Base;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Contents
{
    public class ContentMenuItem : ILocaleLoader, ICloneable
    {
        /// <summary>
        /// Root is 0, and _menuPosition has no initializer, so a new item reports Root until a
        /// position is set.
        /// </summary>
        public enum MenuPositionType
        {
            Root = 0,
            Top = 1,
            Left = 2,
            Right = 3,
        }

        public const String RootMenuItemID = "1";
        public const string RootMenuItemName = "[$RootMenuName]";

        #region Private

        private string _contentMenuItemID = "0";
        private string _contentMenuID = "0";
        /// <summary>
        /// "0" is the value LinksToContent treats as no linked content.
        /// </summary>
        private string _contentID = "0";
        /// <summary>
        /// The menu this item leads to. GenerateParent finds an item's parent as the item whose
        /// ReferringMenuID equals the child's ContentMenuID.
        /// </summary>
        private string _referringMenuID = "0";
        private int _sortOrder = 0;
        private bool _isEnabled = true;
        private String _other1 = String.Empty;
        private String _other2 = String.Empty;
        private String _other3 = String.Empty;
        private MenuPositionType _menuPosition;
        private String _storeID = "0";

        private Culture _defaultCulture;
        private LocaleCollection<ContentMenuItemLocale> _locales;
        #endregion

        #region Contructor

        public ContentMenuItem( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            // Passing this makes the item the ILocaleLoader of its own collection.
            _locales = new LocaleCollection<ContentMenuItemLocale>( this );
        }

        #endregion

        #region Public Properties

        public String ContentMenuItemID
        {
            get { return _contentMenuItemID; }
            set { _contentMenuItemID = value; }
        }

        public String ContentMenuID
        {
            get { return _contentMenuID; }
            set { _contentMenuID = value; }
        }

        public String ReferringMenuID
        {
            get { return _referringMenuID; }
            set { _referringMenuID = value; }
        }

        public String ContentID
        {
            get { return _contentID; }
            set { _contentID = value; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public Boolean IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public String Other1
        {
            get { return _other1; }
            set { _other1 = value; }
        }

        public String Other2
        {
            get { return _other2; }
            set { _other2 = value; }
        }

        public String Other3
        {
            get { return _other3; }
            set { _other3 = value; }
        }

        public MenuPositionType MenuPosition
        {
            get { return _menuPosition; }
            set { _menuPosition = value; }
        }

        public String StoreID
        {
            get { return _storeID; }
            set { _storeID = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public LocaleCollection<ContentMenuItemLocale> Locales
        {
            get { return _locales; }
        }

        public static ContentMenuItem Null
        {
            get { return NullContentMenuItem.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// The getter reads through the collection indexer and the setter through GetNoLoad, both
        /// keyed by DefaultCulture. Changing DefaultCulture therefore redirects Name, Description
        /// and UrlName together.
        /// </summary>
        public String Name
        {
            get { return Locales[DefaultCulture].Name; }
            set { Locales.GetNoLoad( DefaultCulture ).Name = value; }
        }

        public String Description
        {
            get { return Locales[DefaultCulture].Description; }
            set { Locales.GetNoLoad( DefaultCulture ).Description = value; }
        }

        public string UrlName
        {
            get { return Locales[DefaultCulture].UrlName; }
            set { Locales.GetNoLoad( DefaultCulture ).UrlName = value; }
        }

        #region Clone

        /// <summary>
        /// Copies the repository locales for this ContentMenuItemID into a list typed as ILocale,
        /// the element type the interface returns.
        /// </summary>
        public IList<ILocale> GetLocales()
        {
            List<ILocale> locales = new List<ILocale>();
            foreach ( ContentMenuItemLocale menuLocale in DataAccessContext.ContentMenuItemRepository.GetLocales( this.ContentMenuItemID ) )
            {
                locales.Add( menuLocale );
            }
            return locales;
        }

        /// <summary>
        /// MemberwiseClone copies the _locales reference, so it is replaced with Locales.Clone().
        /// DefaultCulture stays a shared reference.
        /// </summary>
        public Object Clone()
        {
            ContentMenuItem cloned = (ContentMenuItem) MemberwiseClone();
            cloned._locales = (LocaleCollection<ContentMenuItemLocale>) this.Locales.Clone();
            return cloned;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Example: ContentID "0" gives false and "12" gives true.
        /// </summary>
        public Boolean LinksToContent()
        {
            return !( ConvertUtilities.ToInt32( ContentID ) == 0 );
        }

        /// <summary>
        /// parentList[0] exists because GenerateParent always inserts the item it looks up first.
        /// Example: for the chain A, then B, the result is "A &gt;&gt; B".
        /// </summary>
        public string GetFullContentPath( Culture culture )
        {
            IList<ContentMenuItem> parentList = new List<ContentMenuItem>();
            parentList = GenerateParent( culture, this.ContentMenuItemID, parentList );

            string fullContentPath = parentList[0].Name;
            for ( int i = 1; i < parentList.Count; i++ )
            {
                fullContentPath = fullContentPath + " >> " + parentList[i].Name;
            }
            return fullContentPath;
        }

        public IList<ContentMenuItem> GetParentMenuItemList( Culture culture )
        {
            IList<ContentMenuItem> parentList = new List<ContentMenuItem>();
            parentList = GenerateParent( culture, this.ContentMenuItemID, parentList );
            return parentList;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads every item for the culture with BoolFilter.ShowAll on each call. Returns the first
        /// item whose ReferringMenuID matches, or null.
        /// </summary>
        private ContentMenuItem GetReferringContentMenuItem( Culture culture, string id )
        {
            IList<ContentMenuItem> menuList = DataAccessContext.ContentMenuItemRepository.GetAll( culture, BoolFilter.ShowAll );

            foreach ( ContentMenuItem cmi in menuList )
            {
                if ( cmi.ReferringMenuID == id )
                    return cmi;
            }
            return null;
        }

        /// <summary>
        /// Inserts at the front so that ancestors come first, and recurses until the referring item
        /// has the Root position. The Root item itself is added only when it is the starting item.
        /// Example: B sits in menu M2, A refers to M2 and sits in M1, and a Root item refers to M1.
        /// The result is [A, B].
        /// </summary>
        private IList<ContentMenuItem> GenerateParent( Culture culture, string contentMenuItemID, IList<ContentMenuItem> parentList )
        {
            ContentMenuItem contentMenuItem = DataAccessContext.ContentMenuItemRepository.GetOne( culture, contentMenuItemID );

            if ( !( contentMenuItem.MenuPosition == ContentMenuItem.MenuPositionType.Root ) )
            {
                parentList.Insert( 0, contentMenuItem );
                ContentMenuItem referringMenu = GetReferringContentMenuItem( culture, contentMenuItem.ContentMenuID );
                if ( !( referringMenu.MenuPosition == ContentMenuItem.MenuPositionType.Root ) )
                    GenerateParent( culture, referringMenu.ContentMenuItemID, parentList );
            }
            else
            {
                parentList.Insert( 0, contentMenuItem );
            }
            return parentList;
        }

        #endregion
    }
}
