/*
 * Data contract that wraps a list of FullDataModel with an identifier; each constructed package
 * gets a fresh Guid as its ID.
 */
using System;
using System.Collections.Generic;
using VELLATIA.Models.ApiModels;
using System.Runtime.Serialization;

namespace VELLATIA.BL.Classes
{
    [DataContract]
    public class SerializableFullDataPackage
    {
        [DataMember]
        public Guid ID { get; set; }
        [DataMember]
        public List<FullDataModel> Data { get; set; }

        public SerializableFullDataPackage(List<FullDataModel> data)
        {
            ID = Guid.NewGuid();
            Data = data;
        }
    }
}
