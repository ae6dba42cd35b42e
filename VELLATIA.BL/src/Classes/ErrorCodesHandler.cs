/*
 * Keeps OBD trouble codes per vehicle and processes each diagnostic read. The NewTroubleCodes and
 * TroubleCodeHistory getters look up the globally selected vehicle in the vehicle data provider
 * and return its lists, or fallbacks when no stored vehicle matches. ErrorsRecieved takes an
 * interpreted OBD response for a vehicle and sets TroubleCodeStatus. It queues a request per
 * detected code, timestamps those codes and opens an error view suited to the platform. Finally it
 * passes the detected codes and the remaining history to the vehicle data provider.
 */
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace VELLATIA.BL.Classes
{
    public class ErrorCodesHandler : IErrorCodesHandler
    {
        IDataSendingController _dataSendingController;

        /// <summary>
        /// Fallback source for NewTroubleCodes when no stored vehicle matches the selected one. The
        /// getter wraps it in a new List, so changes to the result do not reach this collection.
        /// </summary>
        ObservableCollection<OBDTroubleCode> _temporaryCodes = new ObservableCollection<OBDTroubleCode>();

        IVehicleDataProvider _vehicleDataProvider;

        /// <summary>
        /// Starts as NotReadYet, becomes Read after a Correct response and CannotRead after any
        /// other status. A read for an unknown vehicle leaves it unchanged.
        /// </summary>
        public OBD2TroubleCodesStatus TroubleCodeStatus { get; private set; }

        public List<OBDTroubleCode> NewTroubleCodes
        {
            get
            {
                VehicleModel currentVehicle = null;
                if (GlobalVariables.Vehicle != null)
                {
                    // The vehicle is matched by Id; a null GlobalVariables.Vehicle skips the
                    // lookup and falls through to the fallback.
                    currentVehicle = _vehicleDataProvider.Vehicles.Find(p => p.Id == GlobalVariables.Vehicle.Id);
                }
                if (currentVehicle != null)
                {
                    return currentVehicle.NewTroubleCodes;
                }
                else
                {
                    // Returns a fresh copy on every call, so repeated reads give separate list
                    // objects.
                    return new List<OBDTroubleCode>(_temporaryCodes);
                }
            }
        }

        public List<OBDTroubleCode> TroubleCodeHistory
        {
            get
            {
                VehicleModel currentVehicle = null;
                if (GlobalVariables.Vehicle != null)
                {
                    currentVehicle = _vehicleDataProvider.Vehicles.Find(p => p.Id == GlobalVariables.Vehicle.Id);
                }
                if (currentVehicle != null)
                {
                    return currentVehicle.TroubleCodeHistory;
                }
                else
                {
                    // With no matching vehicle the history is a new empty list, with no fallback
                    // collection.
                    return new List<OBDTroubleCode>();
                }
            }
        }

        public ErrorCodesHandler(IDataSendingController dataSendingController, IVehicleDataProvider vehicleDataProvider)
        {
            _vehicleDataProvider = vehicleDataProvider;
            _dataSendingController = dataSendingController;
            TroubleCodeStatus = OBD2TroubleCodesStatus.NotReadYet;
        }

        /// <summary>
        /// When Status is Correct, result.Value must be an ObservableCollection of OBDTroubleCode,
        /// or the cast below throws. An unknown vehicleId is only logged, and neither status nor
        /// lists change.
        /// </summary>
        public async Task ErrorsRecieved(OBDInterpretedResponse result, Guid vehicleId)
        {
                VehicleModel toWrite = _vehicleDataProvider.Vehicles.Find(p => p.Id == vehicleId);
                if (toWrite == null)
                {
                    StaticClasses.Logger.Append("[ErrorCodesHandler:ErrorsRecieved] tried to assign codes to null vehicle", LogLevel.Any);
                    return;
                }
                if (result.Status == OBDInterpretedStatus.Correct)
                {
                    // codeHistory becomes the history and previous new codes minus the codes seen
                    // again now; tempHistory gathers history plus new codes.
                    List<OBDTroubleCode> codeHistory = new List<OBDTroubleCode>();
                    List<OBDTroubleCode> tempHistory = new List<OBDTroubleCode>();

                    foreach (OBDTroubleCode temp in toWrite.TroubleCodeHistory)
                    {
                        codeHistory.Add(temp);
                        tempHistory.Add(temp);
                    }

                    foreach (OBDTroubleCode temp in toWrite.NewTroubleCodes)
                    {
                        codeHistory.Add(temp);
                        tempHistory.Add(temp);
                    }

                    // Any successful read sets the status to Read, even when no codes were
                    // detected.
                    TroubleCodeStatus = OBD2TroubleCodesStatus.Read;

                    // The copy holds the same code objects as result.Value, so timestamps set
                    // later are also visible through the response.
                    List<OBDTroubleCode> detectedCodesList = new List<OBDTroubleCode>((ObservableCollection<OBDTroubleCode>)result.Value);
                    // Codes are matched by their Code string, and i-- keeps the index on the
                    // element that shifted into the removed slot. Example: history [A, B, C] with
                    // detected [B] removes index 1, re-checks index 1 (now C) and leaves [A, C].
                    for (int i = 0; i < codeHistory.Count; i++)
                    {
                        OBDTroubleCode code = detectedCodesList.Find(p => p.Code == codeHistory[i].Code);
                        if (code != null)
                        {
                            codeHistory.RemoveAt(i);
                            i--;
                        }
                    }

                    // Reflects the codes detected in this read.
                    bool anyError = detectedCodesList.Count != 0;

                    if (detectedCodesList.Count > 0)
                    {
                        foreach (OBDTroubleCode c in detectedCodesList)
                        {
                            // One request is queued per detected code, carrying only its code and
                            // description, before timestamps are assigned.
                            _dataSendingController.AddNewErrorCodeRequest(c.Code, c.Description);
                        }
                        // Timestamps are set and navigation happens whenever codes were detected.
                        if (anyError)
                        {
                            foreach (OBDTroubleCode c in detectedCodesList)
                            {
                                // Every detected code gets the same local read time, set one by
                                // one in a loop.
                                c.Timestamp = DateTime.Now;
                            }


                            // WP8 and Android open the driver stats page with a flag to show
                            // codes, and iPhone opens a dedicated error codes page. Any other
                            // platform does not navigate.
                            if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
                            {
                                StaticClasses.Navigation.NavigateUIThread(Resources.PageNames.DriverStatsPage, Resources.NavigationParameters.DriverStatsPageShouldShowErrorCodes);
                            }
                            else if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                            {
                                StaticClasses.Navigation.NavigateUIThread(Resources.PageNames.ErrorCodesPage);
                            }
                            else if (GlobalVariables.CurrentPlatform == MobilePlatform.Android)
                            {
                                StaticClasses.Navigation.NavigateUIThread(Resources.PageNames.DriverStatsPage, Resources.NavigationParameters.DriverStatsPageShouldShowErrorCodes);
                            }
                        }
                    }
                    // Runs on every Correct read, even with zero detections, so the stored history
                    // is rewritten each time.
                    _vehicleDataProvider.UpdateCarEngineCodes(detectedCodesList, codeHistory, vehicleId);
                }
                else
                {
                    // A failed read leaves the vehicle's code lists untouched.
                    TroubleCodeStatus = OBD2TroubleCodesStatus.CannotRead;
                }
        }
    }
}
