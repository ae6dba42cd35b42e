/*
 * Maps string keys to Guid identifiers in a single dictionary.
 */
using System;
using System.Collections.Generic;

namespace VELLATIA.Models.ApiModels
{
	public class IdsBatch
	{
		public IdsBatch()
		{
		}

        public Dictionary<string, Guid> Ids { get; set; }
    }
}
