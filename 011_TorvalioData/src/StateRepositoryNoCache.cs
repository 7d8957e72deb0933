/*
 * Runs the SQL for the State table through the static DataAccess helper and maps result rows to
 * State objects. Public methods build command text with placeholders and pass the values as
 * DbParameter arrays listed in placeholder order. They then either execute the command or turn the
 * returned DataTable into a State or a list. Sort text is appended only after it passes a pattern
 * check, and states are addressed by country code plus state code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Domain;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain.DataInterfaces;

namespace Torvalio.Data
{
    public class StateRepositoryNoCache : IStateRepository
    {
        private string CreateSortByText( string sortBy )
        {
            // Null, empty or blank sort text means no ORDER BY clause at all.
            if (sortBy == null || sortBy.Trim() == "")
                return "";

            // Accepts one or more comma-separated names made of word characters, dots and square
            // brackets, each with an optional ASC or DESC in any case. For example "StateName
            // DESC, SortOrder" yields "ORDER BY StateName DESC, SortOrder ", while "StateName;x"
            // fails the check and yields an empty string.
            if (!Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?(\s*,\s*[\w\.\[\]]+(\s+(ASC|DESC))?)*\s*$", RegexOptions.IgnoreCase ))
                return "";

            return "ORDER BY " + sortBy + " ";
        }

        private State CreateState( State state )
        {
            // The trailing SELECT @@Identity reads back an identity value, but the scalar result
            // is not used, and the same State object passed in is returned unchanged.
            string commandText = "INSERT INTO State( CountryCode, StateCode, StateName, SortOrder, Enabled ) VALUES " +
            "( @CountryCode, @StateCode, @StateName, @SortOrder, @Enabled );" +
            "SELECT @@Identity; ";

            DbParameter[] parameters = new DbParameter[]
            {
                 DataAccess.CreateParameterString( state.CountryCode ),
                 DataAccess.CreateParameterString( state.StateCode ),
                 DataAccess.CreateParameterString( state.StateName ),
                 DataAccess.CreateParameterInt32( state.SortOrder ),
                 DataAccess.CreateParameterBool( state.Enabled )
            };
            DataAccess.ExecuteScalar( commandText, parameters );

            return state;
        }

        private State UpdateState( State state, string newStateCode )
        {
            // The WHERE clause matches on the current state code while SET writes the new one, so
            // a state can be renamed in place. When both codes are equal, only the other columns
            // change.
            string commandText = "UPDATE State SET " +
                        "StateCode = @StateCodeNew, " +
            "SortOrder = @SortOrder, StateName = @StateName, " +
            "Enabled = @Enabled WHERE " +
            "CountryCode = @CountryCode AND StateCode = @StateCodeOld;";
            // Values carry no names and are listed in the order their placeholders appear: new
            // code, sort order, name, enabled, country, then old code.
            DbParameter[] parameters = new DbParameter[]
            {
            DataAccess.CreateParameterString( newStateCode ),
             DataAccess.CreateParameterInt32( state.SortOrder ),
             DataAccess.CreateParameterString( state.StateName ),
             DataAccess.CreateParameterBool( state.Enabled ),
             DataAccess.CreateParameterString( state.CountryCode ),
             DataAccess.CreateParameterString( state.StateCode )
            };
            DataAccess.ExecuteNonQuery( commandText, parameters );
            // Overwritten only after the command has run, because the old code on this object was
            // needed for the WHERE parameter above.
            state.StateCode = newStateCode;

            return state;
        }

        private State CreateOneFromRow( DataRow row )
        {
            State state = new State();

            state.CountryCode = row["CountryCode"].ToString();
            state.StateCode = row["StateCode"].ToString();
            state.StateName = row["StateName"].ToString();
            state.SortOrder = Convert.ToInt32( row["SortOrder"] );
            state.Enabled = Convert.ToBoolean( row["Enabled"] );

            return state;
        }

        private IList<State> ConvertTableToList( DataTable table )
        {
            IList<State> list = new List<State>();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                list.Add( CreateOneFromRow( table.Rows[i] ) );
            }
            return list;
        }

        public State Create( State state )
        {
            return CreateState( state );
        }

        public State Update( State state )
        {
            // Passing the object's own state code as the new code keeps the key fixed and updates
            // only name, sort order and enabled.
            return UpdateState( state, state.StateCode );
        }

        public State Update( State state, string newStateCode )
        {
            return UpdateState( state, newStateCode );
        }

        public State GetOne( string countryCode, string stateCode )
        {
            string commandText = "SELECT " +
            "SortOrder, CountryCode, StateCode, StateName, Enabled " +
            "FROM State " +
            "WHERE StateCode = @StateCode AND CountryCode = @CountryCode; ";

            // Parameters go state code first, then country code, matching the placeholder order in
            // the WHERE clause.
            DataTable table = DataAccess.ExecuteSelect( commandText, DataAccess.CreateParameterString( stateCode ),
                DataAccess.CreateParameterString( countryCode ) );

            if (table.Rows.Count > 0)
                return CreateOneFromRow( table.Rows[0] );

            // With no matching row, State.Null is returned instead of null.
            return State.Null;
        }

        public void Delete( string countryCode, string stateCode )
        {
            String commandText = "DELETE FROM State WHERE StateCode = @StateCode AND CountryCode = @CountryCode;";
            DbParameter[] parameters = new DbParameter[] { DataAccess.CreateParameterString( stateCode ), DataAccess.CreateParameterString( countryCode ) };
            DataAccess.ExecuteNonQuery( commandText, parameters );
        }

        public void DeleteByCountry( string countryCode )
        {
            string commandText = "DELETE FROM State WHERE CountryCode = @CountryCode;";
            DbParameter[] parameters = new DbParameter[] { DataAccess.CreateParameterString( countryCode ) };
            DataAccess.ExecuteNonQuery( commandText, parameters );
        }

        public void DeleteAll()
        {
            String commandText = "DELETE FROM State; ";
            DataAccess.ExecuteNonQuery( commandText );
        }

        public IList<State> GetAllByCountryCode( string countryCode, string sortBy, BoolFilter enabled )
        {
            string commandText = "SELECT " +
            "SortOrder, CountryCode, StateCode, StateName, Enabled " +
            "FROM State " +
            "WHERE CountryCode = @CountryCode " + FlagFilterHelper.CreateFlagFilterWithAnd( "Enabled", RepositoryUtilities.ConvertToFlagFilter( enabled ) ) + " " +
            CreateSortByText( sortBy );

            DataTable table = DataAccess.ExecuteSelect( commandText, DataAccess.CreateParameterString( countryCode ) );

            return ConvertTableToList( table );
        }
    }
}
