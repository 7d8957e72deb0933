/*
 * Shared null-object email template, built once through a private constructor with Culture.Null as
 * its default culture, that reports IsNull as true.
 */
using Torvalio.Base.Domain;

namespace Torvalio.Domain.EmailTemplates
{
    public class NullEmailTemplateDetail : EmailTemplateDetail
    {
        private static EmailTemplateDetail _instance = new NullEmailTemplateDetail();

        /// <summary>
        /// Private, so Instance is the only way to obtain one.
        /// </summary>
        private NullEmailTemplateDetail()
            : base( Culture.Null )
        {
        }

        public static EmailTemplateDetail Instance
        {
            get
            {
                return _instance;
            }
        }

        public override bool IsNull
        {
            get
            {
                return true;
            }
        }
    }
}
