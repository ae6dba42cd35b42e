/*
 * A model with no members, only a parameterless constructor.
 */
namespace VELLATIA.Models.ApiModels
{
	public class PersonModel
	{
		public PersonModel()
		{
		}
    }
}
