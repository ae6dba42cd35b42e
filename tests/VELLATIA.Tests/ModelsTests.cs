/*
 * Checks how the vehicle model maps fuel-type text to its enum, and that the localized resource
 * texts load.
 */
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using Xunit;

namespace VELLATIA.Tests
{
    public class ModelsTests
    {
        [Theory]
        [InlineData("Gasoline 95", FuelTypes.Gasoline)]
        [InlineData("DIESEL", FuelTypes.Diesel)]
        [InlineData("lpg", FuelTypes.LPG)]
        public void VehicleFuelTypeTextMapsToItsEnum(string text, FuelTypes expected)
        {
            // Letter case and trailing words do not stop the match, and FuelType then reads back
            // as the enum's name.
            var vehicle = new VehicleModel { FuelType = text };
            Assert.Equal(expected, vehicle.FuelTypeEnum);
            Assert.Equal(expected.ToString(), vehicle.FuelType);
        }

        [Fact]
        public void UnknownFuelTypeTextKeepsThePreviousEnum()
        {
            var vehicle = new VehicleModel { FuelType = "diesel" };
            // Text that matches no fuel type leaves FuelTypeEnum at its previous value.
            vehicle.FuelType = "electric";
            Assert.Equal(FuelTypes.Diesel, vehicle.FuelTypeEnum);
        }

        [Fact]
        public void LocalizedTextsAreEmbedded()
        {
            Assert.False(string.IsNullOrEmpty(AppResources.AboutPageFullName));
        }
    }
}
