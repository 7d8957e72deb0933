/*
 * Describes one product image: its ID, its SortOrder position, three image strings for thumbnail,
 * regular and large sizes, and zoom and enlarge flags. No member is required, so omitted strings
 * arrive as null rather than empty.
 */
using System;
using System.Runtime.Serialization;
using Torvalio.Domain.Products;
using Torvalio.Domain;
using System.Web;
using System.Data.Common;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Data;
using Torvalio.Deluxe.Domain;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductImageConstraints" )]
    public class ProductImageConstraints
    {
        [DataMember]
        public string ProductImageID = "0";

        [DataMember]
        public int SortOrder;

        [DataMember]
        public string ThumbnailImage = String.Empty;

        [DataMember]
        public string RegularImage = String.Empty;

        [DataMember]
        public string LargeImage = String.Empty;

        [DataMember]
        public bool IsZoom;

        [DataMember]
        public bool IsEnlarge;
    }
}
