/*
 * Lists the model's rooms and areas as SpatialElementData records for the rest of the SpatialData
 * services. Both queries collect every SpatialElement with a FilteredElementCollector, narrow the
 * set by type in a Where, and project each element into its integer id, a room flag, the name from
 * GetRealSpatialElementName, its number and a level label. The Where and Select steps are deferred
 * LINQ, so filtering and projection run only when a caller enumerates the result, against the
 * document given at construction.
 */
namespace JALRANIX.BIT.SpatialData.Revit.API.Services.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using JALRANIX.BIT.SpatialData.API.DataModel;
    using JALRANIX.BIT.SpatialData.API.Services;
    using JALRANIX.BIT.ClassificationManager.API.Localization;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;

    using global::BIT.Common.RevitAPI;

    /// <summary>
    /// Lists rooms and areas as SpatialElementData. The boolean marks rooms as true and areas as
    /// false.
    /// </summary>
    public class SpatialElementService : ISpatialElementService
    {
        /// <summary>
        /// The only state; every query reads this document, and it cannot change after
        /// construction.
        /// </summary>
        private readonly Document _doc;

        /// <summary>
        /// A null document throws ArgumentNullException here, so neither query has to check for it
        /// later.
        /// </summary>
        public SpatialElementService(Document doc)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        /// <summary>
        /// Each result has the flag set to true. A placed room whose Level is null gets a null
        /// level label, not the unplaced label.
        /// </summary>
        public IEnumerable<SpatialElementData> GetRooms()
        {
            // Elements without a location are given the unplaced label in place of a level name.
            return new FilteredElementCollector(_doc).OfClass(typeof(SpatialElement)).Cast<SpatialElement>().Where(
                                                          x => x is Room)
                                                      .Select(
                                                          x => new SpatialElementData(
                                                              x.Id.IntegerValue,
                                                              true,
                                                              x.GetRealSpatialElementName(),
                                                              x.Number,
                                                              x.Location == null
                                                                  ? CMResources.Default_UnplacedElement
                                                                  : x.Level?.Name));
        }

        /// <summary>
        /// Each result has the flag set to false. Passing null for areaScheme returns the areas of
        /// all schemes.
        /// </summary>
        public IEnumerable<SpatialElementData> GetAreas(AreaSchemeData areaScheme)
        {
            // The class filter keeps every SpatialElement, rooms included, so the Area type test
            // below is what limits the result to areas.
            return new FilteredElementCollector(_doc).OfClass(typeof(SpatialElement)).Cast<SpatialElement>().Where(
                                                          x =>
                                                          {
                                                              // Any element that is not an Area, a room for
                                                              // example, is dropped here before its scheme is
                                                              // looked at.
                                                              if (!(x is Area newArea))
                                                              {
                                                                  return false;
                                                              }

                                                              // A null scheme matches areas of all schemes.
                                                              // Otherwise, matching is by the scheme's integer
                                                              // element id.
                                                              return areaScheme == null ||
                                                                     newArea.AreaScheme.Id.IntegerValue == areaScheme.Id;
                                                          })
                                                      .Select(
                                                          x => new SpatialElementData(
                                                              x.Id.IntegerValue,
                                                              false,
                                                              x.GetRealSpatialElementName(),
                                                              x.Number,
                                                              x.Location == null
                                                                  ? CMResources.Default_UnplacedElement
                                                                  : x.Level?.Name));
        }
    }
}
