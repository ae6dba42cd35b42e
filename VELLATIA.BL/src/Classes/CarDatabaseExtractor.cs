/*
 * Supplies a fixed, in-memory list of car make, model and year entries, filled once in the
 * constructor. Because the list is an ObservableCollection, bound views are notified of later
 * additions or removals.
 */
using System.Collections.ObjectModel;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
	public class CarDatabaseExtractor
	{
		public ObservableCollection<CarDatabaseItem> CarList { get; set; }


		public CarDatabaseExtractor()
		{
			// The collection is created before any item is added, so CarList is not null after
			// construction unless a caller assigns null to it.
			CarList = new ObservableCollection<CarDatabaseItem>();
			CarList.Add(new CarDatabaseItem("Renault", "Ojrzo", 2012));
			CarList.Add(new CarDatabaseItem("Renault", "Wporzo", 2011));
			CarList.Add(new CarDatabaseItem("Renault", "Cliorzo", 2011));
			CarList.Add(new CarDatabaseItem("Citroen", "C1", 2009));
			CarList.Add(new CarDatabaseItem("Citroen", "C2", 2010));
			CarList.Add(new CarDatabaseItem("Citroen", "C3", 2011));
			CarList.Add(new CarDatabaseItem("Citroen", "C4", 2011));
			CarList.Add(new CarDatabaseItem("Mercedes", "CLK", 2002));
			CarList.Add(new CarDatabaseItem("Mercedes", "CLK GTR", 2003));
		}
	}
}
