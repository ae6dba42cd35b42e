/*
 * Declares a tracking facade for events, exceptions, navigation, field and chart selections,
 * identity, and route start and stop.
 */
using VELLATIA.Models;
using System;

namespace VELLATIA.BL.Interfaces
{
    public interface IInsightsManager
    {
        void Initalize();

        void ChartSelection(CustomFieldType field);

        void Event(string name);

        void Exception(Exception e);

        void FieldSelection(CustomFieldType field, CustomFieldKind type);

        void SetIdentity();

        void Navigation(string pageName);

        /// <summary>
        /// The returned Guid is kept by the caller and passed back to StopEvent to close the same
        /// event.
        /// </summary>
        Guid StartEvent(string name);

        void StopEvent(Guid id);

        void RouteStart(bool isContinued);

        void RouteStop(RouteDataModel route);
    }
}
