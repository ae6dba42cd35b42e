/*
 * Builds the ED:SA text commands, each as a new request object on every call. A message has the
 * form "ED:SA:<command> [arguments]>", and its expected answer is the same command without
 * arguments or the closing '>'.
 */
using VELLATIA.Models;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Resources = VELLATIA.BL.Static.Resources;

namespace VELLATIA.BL.Static.ResourceClasses
{
    public class SARequests
    {
        /// <summary>
        /// Gives the same reflection listing as OBDRequests.GetPropertyList: every property
        /// declared here. That leaves out the two methods that take frame numbers.
        /// </summary>
        public IEnumerable<PropertyInfo> GetPropertyList()
        {

            var type = this.GetType();
            var info = type.GetTypeInfo();

            return info.DeclaredProperties;
        }

        public OBDRequest Validate
        {
            get
            {
                // Reads the stored personal code on each access, so a later change to the setting
                // shows up in the next request. A null or empty code is sent as "0", giving
                // "ED:SA:Validate 0 <protocol version>>".
                var userCode = StaticClasses.Settings.Read<string>(Resources.SettingsKeys.PersonalCode);
                if (string.IsNullOrEmpty(userCode))
                {
                    userCode = "0";
                }
                return new OBDRequest() { Message = "ED:SA:Validate " + userCode + " " + ApplicationConfiguration.SmartAdapterProtocolVersion + ">", ExpectedAnswer = "ED:SA:Validate", OBDType = ObdDataType.SAValidate };
            }
        }

        public OBDRequest ResetData
        {
            get
            {
                return new OBDRequest() { Message = "ED:SA:ResetData>", ExpectedAnswer = "ED:SA:ResetData", OBDType = ObdDataType.SAResetData };
            }
        }

        public OBDRequest GetCurrentFrameId
        {
            get
            {
                return new OBDRequest() { Message = "ED:SA:GetCurrentFrameId>", ExpectedAnswer = "ED:SA:GetCurrentFrameId", OBDType = ObdDataType.SAGetCurrentFrameId };
            }
        }

        /// <summary>
        /// The answer will not me obtained with GetAnswer, all info about answer should be stored in OBDRequest object.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public OBDRequest GetPackages(long from, long to)
        {
            // Both bounds go in as given, with no check on order or sign. For example, from 5 to 9
            // gives "ED:SA:GetFramesRange 5 9>". IsByteData is set here and in GetFramesFromLast,
            // and nowhere else in this class.
            return new OBDRequest() { Message = "ED:SA:GetFramesRange " + from + " " + to + ">", IsByteData = true, ExpectedAnswer = "ED:SA:GetFramesRange", OBDType = ObdDataType.SAGetFramesRange };;
        }

        public OBDRequest GetCurrentFrame
        {
            get
            { 
                return new OBDRequest() { Message = "ED:SA:GetCurrentFrame>", ExpectedAnswer = "ED:SA:GetCurrentFrame", OBDType = ObdDataType.SAGetFrame };;
            }
        }

        public OBDRequest GetFramesFromLast(long from)
        {
            return new OBDRequest() { Message = "ED:SA:GetFramesFromLast " + from + ">", IsByteData = true, ExpectedAnswer = "ED:SA:GetFramesFromLast", OBDType = ObdDataType.SAGetFramesFromLast };
            ;
        }

        public OBDRequest GetErrorCodes
        {
            get
            {
                // Reuses ObdDataType.TroubleCodes, the type of the standard trouble-code query in
                // OBDRequests, so OBDType alone does not tell the two apart. GetFuelType does the
                // same with FuelType.
                return new OBDRequest() { Message = "ED:SA:GetErrorCodes>", ExpectedAnswer = "ED:SA:GetErrorCodes", OBDType = ObdDataType.TroubleCodes };
            }
        }

        public OBDRequest GetFuelType
        {
            get
            {
                return new OBDRequest() { Message = "ED:SA:GetFuelType>", ExpectedAnswer = "ED:SA:GetFuelType", OBDType = ObdDataType.FuelType };
            }
        }

        private int _packageLength = 60;
    }
}
