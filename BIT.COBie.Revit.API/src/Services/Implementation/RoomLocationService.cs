/*
 * Finds the Revit rooms or spaces that hold a family instance, using a category settings list.
 * GetRoomOrSpace chooses rooms or spaces by the category's AsRoom flag. It first reads the
 * instance's own room or space properties, phase-specific when the creation phase resolves. Only
 * if those yield nothing does it fall back to GetRoomFromPoint, which scans the document for a
 * room or space containing a point. Results are always lists: empty when nothing applies, and in
 * the room path they may hold null entries.
 */
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.COBie.API.DataModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace JALRANIX.BIT.COBie.Revit.API.Services.Implementation
{
    /// <summary>
    /// Service for getting room or space containing point of element.
    /// </summary>
    public class RoomLocationService : IRoomLocationService
    {
        /// <summary>
        /// Gets the room or space containing the location point of the element.
        /// </summary>
        /// <remarks>Also rooms bounding door or window will be processed.</remarks>
        /// <param name="fi">Instance of Revit model element.</param>
        /// <param name="settings">Instance of SettingManager.</param>
        public List<SpatialElement> GetRoomOrSpace(FamilyInstance fi, SettingManager settings)
        {
            // Categories missing from the settings get no lookup at all; the match is made on the
            // numeric built-in category id.
            CategoryData cd = settings.CategorySettings.FirstOrDefault(x => x.BicId == fi.Category.Id.IntegerValue);

            if (cd == null)
            {
                return new List<SpatialElement>();
            }

            // The phase the instance was created in; when this does not resolve to a Phase, the
            // phase-free properties are used instead.
            Phase phase = fi.Document.GetElement(fi.CreatedPhaseId) as Phase;

            if (cd.AsRoom)
            {
                // Doors and windows sit between two rooms, so both sides are returned as a
                // two-entry list, to first and from second; an entry stays null when Revit reports
                // no room or the lookup threw.
                if (fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors || fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    Room to = null;
                    try
                    {
                        to = phase == null ? fi.ToRoom : fi.get_ToRoom(phase);
                    }
                    catch { }

                    Room from = null;
                    try
                    {
                        from = phase == null ? fi.FromRoom : fi.get_FromRoom(phase);
                    }
                    catch { }

                    return new List<SpatialElement> { to, from };
                }
                else
                {
                    Room room = null;
                    try
                    {
                        // An exception here is swallowed and leaves room null, so the point search
                        // below still runs.
                        room = phase == null ? fi.Room : fi.get_Room(phase);
                    }
                    catch { }

                    if (room == null)
                    {
                        if (fi.Location is LocationPoint || fi.HasSpatialElementCalculationPoint)
                        {
                            // The spatial calculation point is preferred over the location point
                            // when the family defines one.
                            XYZ pnt = fi.HasSpatialElementCalculationPoint
                                ? fi.GetSpatialElementCalculationPoint()
                                : ((LocationPoint)fi.Location).Point;
                            return new List<SpatialElement> { GetRoomFromPoint(pnt, fi.Document, true) as SpatialElement };
                        }
                    }

                    // Reached with a found room, or when the instance has neither kind of point;
                    // in that case the list holds a single null.
                    return new List<SpatialElement> { room };
                }
            }
            else
            {
                Space space = null;
                try
                {
                    space = phase == null ? fi.Space : fi.get_Space(phase);
                }
                catch { }

                if (space == null)
                {
                    if (fi.Location is LocationPoint || fi.HasSpatialElementCalculationPoint)
                    {
                        XYZ pnt = fi.HasSpatialElementCalculationPoint
                            ? fi.GetSpatialElementCalculationPoint()
                            : ((LocationPoint)fi.Location).Point;
                        // Unlike the room path, a failed point search here gives an empty list,
                        // not a list holding null.
                        Space si = GetRoomFromPoint(pnt, fi.Document, false) as Space;
                        if (si != null)
                        {
                            return new List<SpatialElement> { si };
                        }
                        return new List<SpatialElement>();
                    }
                }

                if (space != null)
                {
                    return new List<SpatialElement> { space };
                }

                return new List<SpatialElement>();
            }
        }

        /// <summary>
        /// Returns the first room (lookInRooms true) or space that contains the point, in collector
        /// order, or null when none does; each call walks every spatial element in the document.
        /// </summary>
        private static Element GetRoomFromPoint(XYZ pnt, Document doc, bool lookInRooms)
        {
            if (lookInRooms)
            {
                return new FilteredElementCollector(doc)
                    .OfClass(typeof(SpatialElement))
                    .Where(x => x is Room)
                    .ToList()
                    .Cast<Room>()
                    .FirstOrDefault(x => x.IsPointInRoom(pnt));
            }
            else
            {
                return new FilteredElementCollector(doc)
                    .OfClass(typeof(SpatialElement))
                    .Where(x => x is Space)
                    .ToList()
                    .Cast<Space>()
                    .FirstOrDefault(x => x.IsPointInSpace(pnt));
            }
        }
    }
}
