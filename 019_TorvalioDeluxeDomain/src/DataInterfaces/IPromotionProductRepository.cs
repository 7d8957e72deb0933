namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IPromotionProductRepository
    {
        /// <summary>
        /// Removes the product from every promotion it belongs to.
        /// </summary>
        void DeleteByProductID( string productID );
    }
}
