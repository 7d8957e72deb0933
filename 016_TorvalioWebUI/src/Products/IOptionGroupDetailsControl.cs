/*
 * Declares an option-group control that reports valid input and stock display, fills itself
 * through PopulateControls and returns the options picked.
 */
using Torvalio.Domain.Orders;

namespace Torvalio.WebUI.Products
{
    public interface IOptionGroupDetailsControl
    {
        #region Public Properties

        bool IsValidInput { get; }

        bool IsShowStock { get; }

        #endregion

        #region Public Methods

        OptionItemValueCollection GetSelectedOptions();

        void PopulateControls();

        #endregion
    }
}
