/*
 * Holds the connector's static registration. C# runs the static constructor once, on first use of
 * the type; it passes a PayPalProviderFactory to ProviderRegistry.C, adds the UseOAuth=* option,
 * and maps three operation names to SelectOperation, OAuthOperationDispatcher and
 * TestConnectionOperation.
 */
using System;

namespace App.Web
{
    internal class PayPalSettings
    {
        public static bool IsConfigured;

        public static bool IsEnabled;

        public static string[] RequiredFields;

        public static string[] OptionalFields;

        public static KeyedStore<string, System.Type> Operations;

        public static KeyedStore<string, System.Type> DefaultOperation;

        public static OptionSet OptionSet;

        static PayPalSettings()
        {
            PayPalSettings.IsConfigured = false;
            PayPalSettings.IsEnabled = true;
            // RequiredFields stays null while OptionalFields is an empty array, so readers must
            // handle both forms.
            PayPalSettings.RequiredFields = null;
            PayPalSettings.OptionalFields = new string[0];
            PayPalSettings.Operations = new KeyedStore<string, System.Type>();
            PayPalSettings.DefaultOperation = null;
            PayPalSettings.OptionSet = new OptionSet();

            ProviderRegistry.C(new PayPalProviderFactory());

            PayPalSettings.OptionSet.p("UseOAuth=*");

            PayPalSettings.Operations.m("MELMETRO.PAYPALADOOPS.SELECT", typeof(SelectOperation));
            PayPalSettings.Operations.m("MELMETRO.PAYPALADOOPS.EXECUTEOPERATION", typeof(OAuthOperationDispatcher));
            PayPalSettings.Operations.m("MELMETRO.PAYPALADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
        }
    }
}
