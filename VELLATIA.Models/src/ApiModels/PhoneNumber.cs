/*
 * A contact record holding an id, a name and a number, all strings.
 */
namespace VELLATIA.Models.ApiModels
{
	public class PhoneNumber
	{
		public PhoneNumber()
		{
		}

        public string Id { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }
    }
}
