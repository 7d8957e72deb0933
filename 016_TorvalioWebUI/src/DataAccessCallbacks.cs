/*
 * Declares the delegate shapes for fetching one page of products or contents. Each takes a
 * culture, a sort field, a start and an end index and caller-defined extra arguments, and returns
 * the total item count through howManyItems.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Contents;
using Torvalio.Domain.Products;

namespace Torvalio.WebUI
{
    [Serializable]
    public class DataAccessCallbacks
    {
        public delegate IList<Product> ProductListRetriever(
            Culture culture,
            string sortBy,
            int startIndex,
            int endIndex,
            object[] userDefined,
            out int howManyItems );

        public delegate IList<Content> ContentListRetriever(
            Culture culture,
            string sortBy,
            int startIndex,
            int endIndex,
            object[] userDefined,
            out int howManyItems );
    }
}
