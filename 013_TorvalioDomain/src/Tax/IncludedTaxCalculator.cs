/*
 * Extracts the tax already contained in a tax-inclusive price using the stored configuration. It
 * returns zero when prices do not include tax or the item is not taxable. Otherwise it returns
 * price × rate / (1 + rate), rounded.
 */
using Torvalio.Domain.Configurations;

namespace Torvalio.Domain.Tax
{
    public class IncludedTaxCalculator
    {
        ConfigurationCollection _configurations;

        private double GetTaxRatio()
        {
            // The configured percentage becomes a ratio, so 20 becomes 0.2.
            return _configurations.GetDoubleValue( "TaxPercentageIncludedInPrice" ) / 100;
        }

        public IncludedTaxCalculator( ConfigurationCollection configurations )
        {
            _configurations = configurations;
        }
        // return -> amount
        public decimal GetAmount( decimal priceWithTax, bool isTaxable )
        {
            if ( !_configurations.GetBoolValue( "TaxIncludedInPrice" ) )
                return 0;
            if ( !isTaxable )
                return 0;

            double rate = GetTaxRatio();
            // With a rate of 0.2 this gives 0.2 / 1.2 ≈ 0.1667, so a price of 120.00 yields 20.00
            // of included tax.
            double IncludedRate = rate / ( ( 1 ) + rate );
            return Currency.RoundAmount( ( priceWithTax * ( ( decimal ) IncludedRate ) ) );
        }
    }
}
