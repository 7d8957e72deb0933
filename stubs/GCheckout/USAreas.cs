// Stand-in for the Google Checkout library's schema types (GCheckout.AutoGen); the library is not
// served here. The US area a tax rule covers; the shop names only ALL.
namespace GCheckout.AutoGen
{
    public enum USAreas
    {
        ALL
    }
}
