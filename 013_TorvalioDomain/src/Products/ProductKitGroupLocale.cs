/*
 * Locale record for a product kit group that holds a culture ID, name and description as strings.
 * These are the texts that ProductKitGroup.Name and Description read and write.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data.Common;

using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class ProductKitGroupLocale : ILocale, ICloneable
    {
        private string _cultureID = "0";
        private string _name = string.Empty;
        private string _description = string.Empty;

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public object Clone()
        {
            // All three fields are strings, so the shallow copy is independent.
            return MemberwiseClone();
        }

    }//class
}//namespace
