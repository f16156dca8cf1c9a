// Stand-in for Revit's rooms, areas and their places (RevitAPI.dll): points and point locations, levels,
// area schemes, areas and rooms. A room covers a box between two corners, which IsPointInRoom checks.
// Rooms and areas carry their categories, so that parameters bound to those reach them.
using System;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double DistanceTo(XYZ source) =>
            Math.Sqrt((X - source.X) * (X - source.X) + (Y - source.Y) * (Y - source.Y) + (Z - source.Z) * (Z - source.Z));
    }

    public partial class Location
    {
    }

    public partial class LocationPoint : Location
    {
        public LocationPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; }
    }

    public partial class Element
    {
        /// <summary>Null for an element that is not placed.</summary>
        public Location Location { get; set; }
    }

    public partial class Level : Element
    {
    }

    public partial class AreaScheme : Element
    {
    }

    public partial class SpatialElement
    {
        public Level Level { get; set; }

        /// <summary>Changing the name of a placed room or area is a change of the model.</summary>
        public override string Name
        {
            get => base.Name;
            set
            {
                var old = base.Name;
                Document?.Modify(() => base.Name = old);
                base.Name = value;
            }
        }
    }

    public partial class Area : SpatialElement
    {
        public Area()
        {
            Category = new Category(BuiltInCategory.OST_Areas);
        }

        public AreaScheme AreaScheme { get; set; }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room : SpatialElement
    {
        private XYZ _min;
        private XYZ _max;

        /// <summary>A room that covers the box between two corners; without them it covers nothing.</summary>
        public Room(XYZ min = null, XYZ max = null)
        {
            Category = new Category(BuiltInCategory.OST_Rooms);
            _min = min;
            _max = max;
        }

        public bool IsPointInRoom(XYZ point) =>
            _min != null && _max != null &&
            point.X >= _min.X && point.X <= _max.X && point.Y >= _min.Y && point.Y <= _max.Y && point.Z >= _min.Z && point.Z <= _max.Z;
    }
}
