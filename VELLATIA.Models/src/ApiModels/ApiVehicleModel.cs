/*
 * Pairs a list of vehicles with an AllCount value that is set independently of the list.
 */
using System.Collections.Generic;

namespace VELLATIA.Models.ApiModels
{
	public class ApiVehicleModel
	{
        public List<VehicleModel> Data { get; set; }
        public int AllCount { get; set; }
	}
}
