/*
 * Feeds raw ELM327 replies, including the echoed command, carriage returns and the '>' prompt, to
 * OBDDataInterpreter.Run and checks the type, status and value it reports. For value replies, the
 * same response is then passed to ObdData.SetPropertyValue and read back by reflection, so one
 * case covers both steps. Other cases cover replies that cannot be used, adapter commands, the
 * supported-PID bitmap and trouble-code decoding. The class joins the shared collection and fills
 * OBDManager's static request list before its first test runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VELLATIA.BL.Classes;
using VELLATIA.Models;
using Xunit;

namespace VELLATIA.Tests.Core
{
    /// <summary>
    /// ELM327 replies through OBDDataInterpreter, with the requests the OBDManager lists, and the
    /// interpreted values into ObdData as the OBDManager stores them.
    /// </summary>
    [Collection("Core services")]
    public class ObdInterpreterTests
    {
        private readonly OBDDataInterpreter _interpreter = new OBDDataInterpreter();

        public ObdInterpreterTests()
        {
            // OBDManager.UsedRequests is static. Building one OBDManager with null dependencies
            // fills it, and the count check means that happens only once per run.
            if (OBDManager.UsedRequests.Count == 0)
                new OBDManager(null, null, null, null, null, null, null, null, null, null, null, null);
        }

        /// <summary>
        /// Expected values follow the standard OBD-II formulas. For RPM, (A*256+B)/4 turns 0x1AF8 =
        /// 6904 into 1726. For short fuel trim, (A-128)*100/128 turns 0x90 into 12.5. For lambda,
        /// 0x8000*2/65536 gives 1.
        /// </summary>
        [Theory]
        [InlineData("01 0C\r41 0C 1A F8 \r\r>", ObdDataType.RPM, 1726)]
        [InlineData("01 0D\r41 0D 32 \r\r>", ObdDataType.Speed, 50)]
        [InlineData("01 05\r41 05 7B \r\r>", ObdDataType.CoolantTemperature, 83)]
        [InlineData("01 10\r41 10 01 F4 \r\r>", ObdDataType.Airflow, 5)]
        [InlineData("01 04\r41 04 FF \r\r>", ObdDataType.EngineLoad, 100)]
        [InlineData("01 11\r41 11 80 \r\r>", ObdDataType.ThrottlePosition, 50)]
        [InlineData("01 06\r41 06 90 \r\r>", ObdDataType.ShortFuelTrim, 12.5)]
        [InlineData("01 07\r41 07 70 \r\r>", ObdDataType.LongFuelTrim, -12.5)]
        [InlineData("01 5E\r41 5E 01 F4 \r\r>", ObdDataType.FuelRate, 25)]
        [InlineData("01 0A\r41 0A 64 \r\r>", ObdDataType.FuelPressure, 300)]
        [InlineData("01 0B\r41 0B 65 \r\r>", ObdDataType.AirPressure, 101)]
        [InlineData("01 24\r41 24 80 00 80 00 \r\r>", ObdDataType.Lambda, 1)]
        [InlineData("AT RV\r12.6V\r\r>", ObdDataType.AdapterVoltageRead, 12.6)]
        public void PidReplyIsComputedAndReachesObdData(string reply, ObdDataType type, double expected)
        {
            var response = _interpreter.Run(reply);

            Assert.Equal(type, response.Type);
            Assert.Equal(OBDInterpretedStatus.Correct, response.Status);
            Assert.Equal(expected, Convert.ToDouble(response.Value), 2);

            var data = new ObdData();
            data.SetPropertyValue(response);
            // The property is looked up by the enum member's name, so each ObdDataType listed
            // above needs an ObdData property with the same name.
            Assert.Equal(expected, Convert.ToDouble(typeof(ObdData).GetProperty(type.ToString()).GetValue(data)), 2);
        }

        [Theory]
        [InlineData("01 0C\rNO DATA\r\r>", OBDInterpretedStatus.Unsupported)]
        [InlineData("01 0C\rSTOPPED\r\r>", OBDInterpretedStatus.Error)]
        [InlineData("01 0C\r41 0C 1A \r\r>", OBDInterpretedStatus.Error)]
        [InlineData("HELLO\r\r>", OBDInterpretedStatus.Error)]
        [InlineData(null, OBDInterpretedStatus.Error)]
        public void UnusableReplyIsNotCorrectAndClearsTheReading(string reply, OBDInterpretedStatus expected)
        {
            var response = _interpreter.Run(reply);

            Assert.Equal(expected, response.Status);
            var data = new ObdData { RPM = 800 };
            data.SetPropertyValue(response);
            // When Run reports the RPM type, the reading must be cleared to null. For any other
            // type it must stay at 800.
            Assert.Equal(response.Type == ObdDataType.RPM ? null : (int?)800, data.RPM);
        }

        [Fact]
        public void ProtocolAndSoftResetRepliesAreRecognised()
        {
            var protocol = _interpreter.Run("AT DP\rAUTO, ISO 15765-4 (CAN 11/500)\r\r>");
            Assert.Equal(ObdDataType.GetProtocol, protocol.Type);
            Assert.Equal(true, protocol.Value);

            var reset = _interpreter.Run("AT Z\r\rELM327 v1.5\r\r>");
            Assert.Equal(ObdDataType.SoftReset, reset.Type);
            Assert.Equal(OBDInterpretedStatus.Correct, reset.Status);
        }

        [Fact]
        public void SupportedPidBitmapListsThePids()
        {
            var response = _interpreter.Run("01 00\r41 00 BE 1F A8 13 \r\r>");

            Assert.Equal(ObdDataType.PidAvaliability20, response.Type);
            // Each bit, from the most significant, stands for the next PID. BE = 1011 1110 gives
            // 1, 3, 4, 5, 6, 7, and 13 = 0001 0011 in the last byte gives 28, 31, 32.
            Assert.Equal(new List<int> { 1, 3, 4, 5, 6, 7, 12, 13, 14, 15, 16, 17, 19, 21, 28, 31, 32 }, response.Value);
        }

        /// <summary>
        /// Each code is two bytes. The top two bits pick P, C, B or U and the rest give the digits,
        /// so 41 23 = 01 00 0001 0010 0011 reads C0123. 00 00 pairs are padding. The multi-frame
        /// reply starts with its byte count, 00A = 10, followed by numbered lines.
        /// </summary>
        [Theory]
        [InlineData("03\r43 01 33 41 23 81 00 \r\r>", "P0133 C0123 B0100")]
        [InlineData("03\r43 C1 00 00 00 00 00 \r\r>", "U0100")]
        [InlineData("03\r00A\r0: 43 04 01 33 41 23\r1: 81 00 C1 00 00 00 00\r\r>", "P0133 C0123 B0100 U0100")]
        [InlineData("03\r43 00 00 00 00 00 00 \r\r>", "")]
        public void TroubleCodeBytesDecodeToCodes(string reply, string expected)
        {
            var response = _interpreter.Run(reply);

            Assert.Equal(ObdDataType.TroubleCodes, response.Type);
            var codes = (ObservableCollection<OBDTroubleCode>)response.Value;
            Assert.Equal(expected, string.Join(" ", codes.Select(c => c.Code)));
            if (expected.StartsWith("P0133"))
                Assert.Equal("O2 Sensor Circuit Slow Response (Bank 1 Sensor 1)", codes[0].Description);
        }
    }
}
