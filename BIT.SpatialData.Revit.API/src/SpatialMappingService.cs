/*
 * Pairs Revit rooms with Revit areas from the document, starting from data records for each. The
 * Revit elements whose integer ids match the records are collected first. For each room, the areas
 * whose location point lies inside it are found, and one of them is chosen as its partner. Areas
 * that no room took are then added on their own, with no room.
 */
using JALRANIX.BIT.SpatialData.API.DataModel;
using JALRANIX.BIT.SpatialData.API.Services;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALRANIX.BIT.SpatialData.Revit.API.Services.Implementation
{
    /// <summary>
    /// Default implementation of ISpatialMappingService
    /// </summary>
    public class SpatialMappingService : ISpatialMappingService
    {
        private readonly Document _doc = null;

        public SpatialMappingService(Document doc)
        {
            // A null document is rejected here, so every later collector query has a document to
            // run against.
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        public IEnumerable<SpatialMapping> GetMappings(IEnumerable<SpatialElementData> rooms, IEnumerable<SpatialElementData> areas)
        {
            var roomsEnumerated = rooms.ToList();
            var areasEnumerated = areas.ToList();
            // Only rooms with an id found among the room records are kept, and each element is
            // checked against every record.
            var revitRooms = new FilteredElementCollector(_doc).OfClass(typeof(SpatialElement)).Where(x => x is Room && roomsEnumerated.Any(y => x.Id.IntegerValue == y.ElementId)).Cast<Room>().ToList();
            var revitAreas = new FilteredElementCollector(_doc).OfClass(typeof(SpatialElement)).Where(x => x is Area && areasEnumerated.Any(y => x.Id.IntegerValue == y.ElementId)).Cast<Area>().ToList();
            var mappedAreas = new List<Area>();

            var mapping = new List<SpatialMapping>();

            foreach (var revitRoom in revitRooms)
            {
                var dataRoom = GetAssociatedDataObject(revitRoom, roomsEnumerated);
                // Areas without a LocationPoint are never tested, so they can only appear in the
                // area-only mappings at the end.
                var areasInRoom = revitAreas.Where(x => x.Location != null && x.Location is LocationPoint areaPoint && revitRoom.IsPointInRoom(areaPoint.Point)).ToList();
                switch (areasInRoom.Count())
                {
                    case 0:
                        mapping.Add(new SpatialMapping(dataRoom, null));
                        break;
                    case 1:
                        mapping.Add(new SpatialMapping(dataRoom, GetAssociatedDataObject(areasInRoom[0], areasEnumerated)));
                        mappedAreas.Add(areasInRoom[0]);
                        break;
                    default:
                        // The room's location is cast to LocationPoint without a check.
                        var roomPoint = ((LocationPoint)revitRoom.Location).Point;
                        // OrderBy is stable, so if two areas are the same distance away, the one
                        // that comes first in revitAreas wins.
                        var nearestArea = areasInRoom.OrderBy(x => roomPoint.DistanceTo(((LocationPoint)x.Location).Point)).First();
                        var areaData = GetAssociatedDataObject(nearestArea, areasEnumerated);
                        mapping.Add(new SpatialMapping(dataRoom, areaData));
                        mappedAreas.Add(nearestArea);
                        break;
                }
            }

            // An area is listed here only if no room was paired with it in the loop.
            mapping.AddRange(revitAreas.Where(x => !mappedAreas.Contains(x)).Select(area => new SpatialMapping(null, GetAssociatedDataObject(area, areasEnumerated))));

            return mapping;
        }

        private SpatialElementData GetAssociatedDataObject(SpatialElement revitElement, IEnumerable<SpatialElementData> datas)
        {
            // Returns null when no record matches, and the first record when several share an id.
            return datas.FirstOrDefault(x => x.ElementId == revitElement.Id.IntegerValue);
        }
    }
}
