/*
 * A named statistic with a value, a count and a nonzero-only variant. Data-contract serialization
 * writes only the four DataMember members, so NonZeroCount and TimeValue are left out.
 */
using System;
using System.Runtime.Serialization;

namespace VELLATIA.Models.ApiModels
{
	[DataContract]
    public class DriverAverageModel
	{
        public DriverAverageModel()
		{
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public double Value { get; set; }

        [DataMember]
        public int Count { get; set; }

        [DataMember]
        public double NonZeroValue { get; set; }

        public int NonZeroCount { get; set; }

        public TimeSpan TimeValue { get; set; }
    }
}
