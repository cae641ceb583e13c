/*
 * Plain string holder for a content code, name and price.
 */
namespace FendaTec.Models
{
	public class RecipelstEntity
	{
		public string contentcode { get; set; }
		public string contentname { get; set; }
		public string contentprice { get; set; }
	}
}
