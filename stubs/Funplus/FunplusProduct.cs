// Stand-in for the maker's SDK store product (Funplus.FunplusProduct): a product id and the price the
// store shows for it. The payment stand-in's store has none on sale, so none is ever made.
namespace Funplus
{
	public class FunplusProduct
	{
		string productId;
		string formattedPrice;

		public string GetProductId()
		{
			return productId;
		}

		public string GetFormattedPrice()
		{
			return formattedPrice;
		}
	}
}
