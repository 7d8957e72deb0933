/*
 * Holds one template string for each kind of outgoing link, filled by UrlConfiguration's
 * SetOutgoingRule from the chosen element of the outgoing rules file. Each setter trims its value,
 * which drops the line breaks and indentation around an element's text. Because Trim is called on
 * it, each setter needs a non-null value. Each getter returns null until its setter has run.
 */
using System;

namespace Torvalio.UrlModuleLib.Configuration
{
    /// <summary>
    /// Specifies the parameters needed to outgoing Url rewriting.
    /// </summary>
    [Serializable]
    public class UrlOutgoingRules
    {
        #region Private

        /// <summary>
        /// Backing fields, one per property below; _promoRule backs PromotionRule.
        /// </summary>
        private string _categoryRule;
        private string _departmentRule;
        private string _productRule;
        private string _tellFriendRule;
        private string _customerReviewRule;
        private string _contentRule;
        private string _contentMenuRule;
        private string _newsRule;
        private string _blogRule;
        private string _blogListRule;
        private string _blogCategoryListRule;
        private string _promoRule;
        private string _manufacturerRule;

        #endregion

        #region Public Property

        public string CategoryRule
        {
            set
            {
                // Trim removes only surrounding whitespace, so " a b " is stored as "a b".
                _categoryRule = value.Trim();
            }

            get
            {
                return _categoryRule;
            }
        }

        public string DepartmentRule
        {
            set
            {
                _departmentRule = value.Trim();
            }

            get
            {
                return _departmentRule;
            }
        }

        /// <summary>
        /// SetOutgoingRule sets this last, from the ManufacturerRule element.
        /// </summary>
        public string ManufacturerRule
        {
            set
            {
                _manufacturerRule = value.Trim();
            }

            get
            {
                return _manufacturerRule;
            }
        }

        public string ProductRule
        {
            set
            {
                _productRule = value.Trim();
            }

            get
            {
                return _productRule;
            }
        }

        /// <summary>
        /// Comes from the TellFriendRule element, as CustomerReviewRule comes from its own element.
        /// </summary>
        public string TellFriendRule
        {
            set
            {
                _tellFriendRule = value.Trim();
            }

            get
            {
                return _tellFriendRule;
            }
        }

        public string CustomerReviewRule
        {
            set
            {
                _customerReviewRule = value.Trim();
            }

            get
            {
                return _customerReviewRule;
            }
        }

        public string ContentRule
        {
            set
            {
                _contentRule = value.Trim();
            }

            get
            {
                return _contentRule;
            }
        }

        public string ContentMenuRule
        {
            set
            {
                _contentMenuRule = value.Trim();
            }

            get
            {
                return _contentMenuRule;
            }
        }

        public string NewsRule
        {
            set
            {
                _newsRule = value.Trim();
            }

            get
            {
                return _newsRule;
            }
        }

        /// <summary>
        /// The three blog templates come from the BlogRule, BlogListRule and BlogCategoryListRule
        /// elements.
        /// </summary>
        public string BlogRule
        {
            set
            {
                _blogRule = value.Trim();
            }

            get
            {
                return _blogRule;
            }
        }

        public string BlogListRule
        {
            set
            {
                _blogListRule = value.Trim();
            }

            get
            {
                return _blogListRule;
            }
        }

        public string BlogCategoryListRule
        {
            set
            {
                _blogCategoryListRule = value.Trim();
            }

            get
            {
                return _blogCategoryListRule;
            }
        }
        
        /// <summary>
        /// Named PromotionRule here, but read from the PromoRule element and stored in _promoRule.
        /// </summary>
        public string PromotionRule
        {
            set 
            { 
                _promoRule = value.Trim();
            }

            get
            {
                return _promoRule;
            }
        }

        #endregion
    }

}
