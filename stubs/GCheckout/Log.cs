// Stand-in for the Google Checkout library's log (GCheckout.Util); the library is not served here.
// Debug lines go to the process's trace listeners.
using System.Diagnostics;

namespace GCheckout.Util
{
    public static class Log
    {
        public static void Debug( string message )
        {
            Trace.WriteLine( message, "GCheckout" );
        }
    }
}
