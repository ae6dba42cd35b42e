/*
 * Estimates fuel consumption per hour and per 100 km from one OBD sample, using either the
 * reported fuel rate or mass airflow with optional fuel trims. It picks display units from speed,
 * and forces zero consumption while the engine braking detector reports braking. The results go
 * into the shared Data object, which is also passed to the fuel-burnt provider, and NewReading is
 * raised after every Update. SetFuelType must run before the airflow method is used. Until then
 * density and ratio are 0, the airflow result becomes infinite, and Update sets it to null.
 */
using System;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
    public class FuelConsumptionProvider : IFuelConsumptionProvider
    {
        //densitate benzina [kg/l]
        private double fuelDensity;

        //raport aer-combustibil [kg/kg]
        private double fuelAirRatio;

        //calls for a new reading
        public event EventHandler NewReading;

        /// <summary>
        /// One object reused and overwritten by every Update; NewReading subscribers read the
        /// latest values from it.
        /// </summary>
        public FuelConsumptionData Data { get; set; }

        /// <summary>
        /// Fuel types other than those tested here leave the previous density and ratio in place.
        /// </summary>
        public void SetFuelType(FuelTypes fuelType)
        {
            if (fuelType == FuelTypes.Gasoline || fuelType == FuelTypes.Gasoline)
            {
                fuelDensity = 0.705;
                fuelAirRatio = 14.7;
            }
            else if (fuelType == FuelTypes.Diesel)
            {
                fuelDensity = 0.832;
                fuelAirRatio = 14.5;
            }
            else if (fuelType == FuelTypes.LPG)
            {
                fuelDensity = 0.00187939;
                fuelAirRatio = 15.5;
            }
        }

        public FuelConsumptionProvider(IEngineBrakingDetector engineBrakingDetector,IFuelBurntProvider fuelBurntProvider)
        {
            _engineBrakingDetector = engineBrakingDetector;
            _fuelBurntProvider = fuelBurntProvider;
           
            Data = new FuelConsumptionData();
            // Stays UnknownYet until the first Update picks a method.
            Data.Method = FuelConsumptionComputingMethod.UnknownYet;
            Data.Units = FuelConsumptionUnits.Unavaliable;
        }

        public void Update(ObdData obdData)
        {
            // The airflow result overwrites the raw fuel rate whenever Airflow is present. Without
            // Airflow, the raw fuel rate is used; with neither, the branch below reports no result.
            if (obdData.FuelRate != null)
                Data.ConsumptionPerHour = RawMethod(obdData);

            if (obdData.Airflow != null)
                Data.ConsumptionPerHour = AirFlowMethod(obdData);
            else if (obdData.FuelRate == null)
            {
                // With neither fuel rate nor airflow, all results are cleared and subscribers are
                // still notified.
                Data.Method = FuelConsumptionComputingMethod.Unavaliable;
                Data.Units = FuelConsumptionUnits.Unavaliable;
                Data.ConsumptionPerHour = null;
                Data.ConsumptionPer100km = null;
                NotifyNewReading();
                return;
            }

            // Computed from the per-hour value before the infinity and NaN checks and before the
            // engine braking override below.
            Data.LastFuelBurnt = _fuelBurntProvider.GetLastFuelBurnt(Data.ConsumptionPerHour);

            if (obdData.Speed != null)
            {
                Data.ConsumptionPer100km = GetPer100km(Data.ConsumptionPerHour, obdData.Speed.Value);

                // Per-100 km units are used only above 20 and when the figure is at most 100. For
                // example, 3.47 L/h at 50 gives 6.95, so L/100km. The same rate at 2 gives 173.7,
                // so L/h.
                if (obdData.Speed.Value > 20)
                {
                    if (Data.ConsumptionPer100km != null && (Data.ConsumptionPer100km > 100))
                    {
                        Data.Units = FuelConsumptionUnits.LPerHour;
                    }
                    else
                    {
                        Data.Units = FuelConsumptionUnits.LPer100km;
                    }
                }
                else
                {
                    Data.Units = FuelConsumptionUnits.LPerHour;
                }
            }
            else
            {
                Data.Units = FuelConsumptionUnits.LPerHour;
            }

            if (Data.ConsumptionPer100km == null || Double.IsInfinity(Data.ConsumptionPer100km.Value) || Double.IsNaN(Data.ConsumptionPer100km.Value))
            {
                Data.ConsumptionPer100km = null;
            }
            if (Data.ConsumptionPerHour == null || Double.IsInfinity(Data.ConsumptionPerHour.Value) || Double.IsNaN(Data.ConsumptionPerHour.Value))
            {
                Data.ConsumptionPerHour = null;
            }

            // Applied last, so braking reports 0 even when both results were null a few lines
            // earlier.
            if (_engineBrakingDetector.EngineBraking)
            {
                Data.ConsumptionPer100km = 0;
                Data.ConsumptionPerHour = 0;
            }

            NotifyNewReading();
        }

        private double RawMethod(ObdData obdData)
        {
            Data.Method = FuelConsumptionComputingMethod.Straight;
            return obdData.FuelRate.Value;

        }

        /// <summary>
        /// Airflow is divided by the air-fuel ratio and scaled by 1 plus the summed trims over 100.
        /// Then /1000 and /density give litres, and *3600 gives per hour. For example, gasoline
        /// with airflow 10 and no trims: 10/14.7/1000/0.705*3600 ≈ 3.47 L/h. Trims of 5 and -2
        /// multiply that by 1.03.
        /// </summary>
        private double AirFlowMethod(ObdData obdData)
        {
            if (obdData.Airflow.Value != 0)
            {
                double consumedFuel = 0;
                if (obdData.ShortFuelTrim != null)
                {
                    if (obdData.LongFuelTrim != null)
                    {
                        Data.Method = FuelConsumptionComputingMethod.FromMassAirflowWithShortAndLongFuelTrim;
                        consumedFuel = (obdData.Airflow.Value / fuelAirRatio) * ((obdData.ShortFuelTrim.Value + obdData.LongFuelTrim.Value) / 100 + 1);
                    }
                    else
                    {
                        Data.Method = FuelConsumptionComputingMethod.FromMassAirflowWithShortFuelTrim;
                        consumedFuel = (obdData.Airflow.Value / fuelAirRatio) * (obdData.ShortFuelTrim.Value / 100 + 1);
                    }
                }
                else
                {
                    Data.Method = FuelConsumptionComputingMethod.FromMassAirflow;
                    consumedFuel = obdData.Airflow.Value / fuelAirRatio;
                }

                //[L / h]
                return ((consumedFuel / 1000) / fuelDensity) * 3600;
            }
            else
            {
                // Zero airflow gives 0 L/h and keeps the Method from the previous sample.
                return 0;
            }
        }

        /// <summary>
        /// Returns null for a stopped vehicle (speed 0) or a missing rate, instead of dividing by
        /// zero.
        /// </summary>
        private double? GetPer100km(double? litresPerHour, int speed)
        {
            if (litresPerHour != null && speed != 0)
            {
                double result = ((litresPerHour.Value / (double)speed) * 100);
                if (Double.IsInfinity(result) || Double.IsNaN(result))
                {
                    return null;
                }
                return result;
            }
            else
            {
                return null;
            }
        }

        private void NotifyNewReading()
        {
            // Raised with a null sender, so handlers must read Data instead of the sender.
            if (NewReading != null)
                NewReading(null, EventArgs.Empty);
        }

        private readonly IEngineBrakingDetector _engineBrakingDetector;
        private readonly IFuelBurntProvider _fuelBurntProvider;
    }
}
