/*
 * Lists the area schemes defined in the Revit document as lightweight name-and-id records for
 * callers that work with areas.
 */
namespace JALRANIX.BIT.SpatialData.Revit.API.Services.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using JALRANIX.BIT.SpatialData.API.DataModel;
    using JALRANIX.BIT.SpatialData.API.Services;

    using Autodesk.Revit.DB;

    public class AreaSchemeService : IAreaSchemeService
    {
        private readonly Document _doc;

        public AreaSchemeService(Document doc)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        public IEnumerable<AreaSchemeData> GetAreaSchemes()
        {
            // The LINQ projection is deferred, so the collector runs each time the result is
            // enumerated; a document without area schemes yields an empty sequence.
            return new FilteredElementCollector(_doc).OfClass(typeof(AreaScheme))
                                                     .Select(x => new AreaSchemeData(x.Name, x.Id.IntegerValue));
        }
    }
}
