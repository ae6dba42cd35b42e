/*
 * Builds the vehicle trie from the raw API response. The text is first cut to the array after
 * "vehiclesCollection" and stripped of braces, quotes and backslashes. It is then split into one
 * record per object, and each record with exactly three fields is added as a reordered triple of
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;

namespace VELLATIA.BL.Classes
{
	public class AvailableVehiclesTrieProvider : IAvailableTrieListProvider
	{
		private ICommonApiConnector _commonApiConnector;
		private INestedTrie _vehicles;

		public INestedTrie Vehicles
		{
			get { return _vehicles; }
		}

		public AvailableVehiclesTrieProvider(ICommonApiConnector commonApiConnector, INestedTrie nestedTrie)
		{
			_commonApiConnector = commonApiConnector;
			_vehicles = nestedTrie;
		}

		public async Task LoadVehiclesTrieAsync()
		{
			// Fills the trie only when it is empty, so repeated calls don't add the same vehicles
			// twice.
			if (_vehicles == null || !_vehicles.IsNotEmpty())
			{
				List<string[]> vehicles = await GetVehiclesList();
				foreach (var vehicle in vehicles)
					_vehicles.Add(vehicle);
			}
		}

		private async Task<List<string[]>> GetVehiclesList()
		{
		    string text = await _commonApiConnector.GetRawStringVehicles();
			char[] charsArray = { '\\', '\"', '{'};

		 List<string[]> vehicles = new List<string[]>();

TrimRawTextToSignificantContent(ref text);
			RemoveWhitespaceAndCharsByArray(ref text, charsArray);
			// Example: `{"a":1,"b":"X","c":"Y"}` becomes `a:1,b:X,c:Y}`, which yields ["X", "Y",
			// "1"]. Records whose values contain commas give a field count other than 3 and are
			// dropped.
			string[] vehiclesArray = text.Split(new char[] {'}'});
			foreach (var v in from string v in vehiclesArray
				let id = v.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				where id.Length == 3
				select id)
			{
				vehicles.Add(new string[] { v[1].Split(new char[] { ':' })[1], v[2].Split(new char[] { ':' })[1], v[0].Split(new char[] { ':' })[1] });
			}
			return vehicles;
		}

		private void TrimRawTextToSignificantContent(ref string text)
		{
			string sectionName = "vehiclesCollection";
			string firstChar = "[";
			string lastChar = "]";

			int firstIndex = text.IndexOf(sectionName);
			// The search for '[' starts at the section name, so earlier arrays in the text are
			// skipped; +1 leaves the bracket itself out.
			firstIndex = text.IndexOf(firstChar, firstIndex) + 1;
			int lastIndex = text.IndexOf(lastChar, firstIndex);
			text = text.Substring(firstIndex, lastIndex - firstIndex);
		}

		public void RemoveWhitespaceAndCharsByArray(ref string input, char[] array)
		{
			bool inQuotes = false;
			input = new string(input.ToCharArray()
				.Where(c =>
				{
					// The quote toggles state even though it is removed, so whitespace inside
					// quoted values is kept. This relies on ToArray visiting the characters once
					// and in order.
					if (c == '\"')
						inQuotes = !inQuotes;
					return !(char.IsWhiteSpace(c) && !inQuotes) && !array.Contains(c);
				})
				.ToArray());
		}
	}
}
