/*
 * Declares storage for tax classes and their rules, with two parallel member sets. Rule members
 * are keyed by taxClassID and have their own schema call. Class members cover save, fetch, delete,
 * sorted listing, filtered search and schema.
 */
using System.Collections.Generic;
using System.Collections;
using Torvalio.Base.Domain;
using Torvalio.Domain.Tax;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ITaxClassRepository
    {
        IList<TaxClassRule> GetTaxClassRulesByTaxClassID( string taxClassID );
        IList<TaxClassRule> SearchTaxClassRules( string taxClassID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTaxClassRuleTableSchemas();

        TaxClass Save( TaxClass taxClass );
        TaxClass GetOne( string taxClassID );
        void Delete( string taxClassID );
        IList<TaxClass> GetAll( string sortBy );
        IList<TaxClass> SearchTaxClasses( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTableSchemas();
    }
}
