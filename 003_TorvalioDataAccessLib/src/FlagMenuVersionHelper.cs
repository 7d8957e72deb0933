/*
 * Turns a FlagMenuVersion into an SQL condition fragment that starts with AND, for appending to an
 * existing WHERE clause.
 */
using System;
using Torvalio;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation;

namespace Torvalio.DataAccessLib
{
    public static class FlagMenuVersionHelper
    {
        public static string CreateFlagFilterWithAnd( FlagMenuVersion flagMenuVersion )
        {
            // Free, Lite and Classic each test their own flag column against the true literal from
            // CreateBoolText; any other value adds no condition.
            switch ( flagMenuVersion )
            {
                case FlagMenuVersion.Free: return " AND IsFreeVersion = " + DbImplementation.Sql.CreateBoolText( true ) + " ";
                case FlagMenuVersion.Lite: return " AND IsLiteVersion = " + DbImplementation.Sql.CreateBoolText( true ) + " ";
                case FlagMenuVersion.Classic: return " AND IsClassicVersion = " + DbImplementation.Sql.CreateBoolText( true ) + " ";
                default: return String.Empty;
            }
        }
    }
}
