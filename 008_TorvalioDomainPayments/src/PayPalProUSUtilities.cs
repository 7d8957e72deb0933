/*
 * Creates PayPal SDK name-value callers configured from the PayPal API settings, and reports
 * whether the configured environment is a sandbox. CreatePayPalAPI builds a new caller and profile
 * on each call.
 */
using System;
using com.paypal.sdk.profiles;
using com.paypal.sdk.services;
using Torvalio.Domain;

public static class PayPalProUSUtilities
{
    private static IAPIProfile CreateProfile()
    {
        IAPIProfile profile = ProfileFactory.createSignatureAPIProfile();
        profile.APIUsername = DataAccessContext.Configurations.GetValue( "PayPalAPIUserName" );
        profile.APIPassword = DataAccessContext.Configurations.GetValue( "PayPalAPIPassword" );
        profile.Environment = DataAccessContext.Configurations.GetValue( "PayPalEnvironment" );
        profile.Subject = string.Empty;
        profile.APISignature = DataAccessContext.Configurations.GetValue( "PayPalAPISignature" );

        return profile;
    }

    public static NVPCallerServices CreatePayPalAPI()
    {
        NVPCallerServices nvpCaller = new NVPCallerServices();
        nvpCaller.APIProfile = CreateProfile();

        return nvpCaller;
    }


    public static bool IsSandboxMode()
    {
        // The comparison ignores case; only "live" returns false, and every other configured value
        // is treated as sandbox.
        if (DataAccessContext.Configurations.GetValue( "PayPalEnvironment" ).ToLower() == "live")
            return false;
        return true;
    }
}
