/*
 * Lists a country's states for web-service clients. ListStates checks the session ticket through
 * WcfSessionPool, which also renews that session. It then reads the states from the repository and
 * copies each into a StateConstraints via ConvertStateToConstraints. Errors are reported in the
 * reply's ErrorMessage rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Torvalio.Domain;
using Torvalio.Domain.Users;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Security;

namespace Torvalio.WebServices.States
{
    public class StateService : IStateService
    {
        private StateConstraints ConvertStateToConstraints( State state )
        {
            StateConstraints stateConst = new StateConstraints();
            stateConst.CountryCode = state.CountryCode;
            stateConst.Enabled = state.Enabled;
            stateConst.SortOrder = state.SortOrder;
            stateConst.StateCode = state.StateCode;
            stateConst.StateName = state.StateName;

            return stateConst;
        }

        public StateListResponseMessage ListStates( StateListRequestMessage ListMessage )
        {
            StateListResponseMessage reply = new StateListResponseMessage();

            // An unknown or expired ticket returns at once, leaving States null.
            if ( WcfSessionPool.GetSession( ListMessage.Ticket ) == null )
            {
                reply.ErrorMessage = "Error: Authentication is failed.";
                return reply;
            }

            try
            {
                // States come back ordered by StateCode, with BoolFilter.ShowTrue passed as the
                // repository's filter argument.
                IList<State> states = DataAccessContext.StateRepository.GetAllByCountryCode( ListMessage.CountryCode, "StateCode", BoolFilter.ShowTrue );

                reply.States = new List<StateConstraints>();
                foreach ( State state in states )
                {
                    reply.States.Add( ConvertStateToConstraints( state ) );
                }
            }
            catch ( Exception e )
            {
                // A failure inside the loop leaves States partly filled, so clients should check
                // ErrorMessage before using the list.
                WebUtilities.LogError( e );
                reply.ErrorMessage = "Error: Cannot get states from repository";
            }

            return reply;
        }
    }
}
