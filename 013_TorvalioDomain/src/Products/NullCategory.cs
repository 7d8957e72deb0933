/*
 * Null-object Category: a single shared instance, built through a private constructor with
 * Culture.Null, whose IsNull returns true.
 */
using System.ComponentModel;

namespace Torvalio.Domain.Products
{
    public class NullCategory : Category
    {
        // Singleton
        private NullCategory() : base( Culture.Null ) { }

        //  Singleton pattern
        private static Category _instance = new NullCategory();

        public static Category Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
