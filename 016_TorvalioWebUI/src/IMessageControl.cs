/*
 * Declares how a control shows a formatted message, a formatted error, or an exception.
 */
using System;

namespace Torvalio.WebUI
{
    public interface IMessageControl
    {
        void DisplayMessage( string text, params object[] parameters );
        void DisplayError( string text, params object[] parameters );
        void DisplayException( Exception ex );
    }
}
