/*
 * Defines storage for NewsLetter subscriptions, scoped by Store. Entries are created, updated,
 * looked up by email and store, listed, searched page by page with an out total count, and removed
 * in three ways.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Marketing;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface INewsLetterRepository
    {
        NewsLetter Create( NewsLetter newsLetter );
        /// <summary>
        /// The replacement email and store ID are passed as arguments separate from the NewsLetter
        /// object.
        /// </summary>
        NewsLetter Update( NewsLetter newsLetter, string newEmail, string newStoreID );
        /// <summary>
        /// The three delete members each return a bool; the first takes a value named emailHash,
        /// the second a plain emailName, and the third removes by Store alone.
        /// </summary>
        bool DeleteEmail( string emailHash, Store store );
        bool DeleteEmailNoHash( string emailName, Store store );
        bool DeleteEmailByStore( Store store );
        NewsLetter GetOne( string email, Store store );
        IList<NewsLetter> GetAll( string sortBy );
        IList<NewsLetter> GetAllByStore( Store store );

        IList<NewsLetter> SearchNewsletter( String sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTableSchema();
    }
}
