/*
 * Declares storage for states, keyed by a country code and state code pair. Create and Update are
 * separate, and states can be deleted singly, per country or all at once.
 */
using System.Collections.Generic;
using System.Collections;

using Torvalio.Domain.Users;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IStateRepository
    {
        State Create( State state );
        State Update( State state );
        /// <summary>
        /// This overload takes a replacement state code beside the State, since the code is part of
        /// the key.
        /// </summary>
        State Update( State state, string newStateCode );
        State GetOne( string countryCode, string stateCode );
        void Delete( string countryCode, string stateCode );
        void DeleteByCountry( string countryCode );
        void DeleteAll();

        IList<State> GetAllByCountryCode( string countryCode, string sortBy, BoolFilter enabled );
    }
}
