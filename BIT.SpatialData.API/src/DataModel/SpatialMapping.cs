/*
 * Holds an immutable pairing of a room element and an area element; the constructor requires at
 * least one and checks each against its IsRoom flag.
 */
using System;
using JALRANIX.BIT.SpatialData.API.Localization;

namespace JALRANIX.BIT.SpatialData.API.DataModel
{
    public class SpatialMapping
    {
        public SpatialElementData Room { get; }
        public SpatialElementData Area { get; }

        public SpatialMapping(SpatialElementData room, SpatialElementData area)
        {
            if (room == null && area == null)
                throw new InvalidOperationException(SpatialDataResources.Error_RoomAndAreaNotSet);

            // Either side may be null, so each IsRoom check runs only for a supplied element.
            if (room != null && room.IsRoom == false)
                throw new InvalidOperationException("Area was passed as a room");
            if (area != null && area.IsRoom == true)
                throw new InvalidOperationException("Room was passed as an area");

            Room = room;
            Area = area;
        }
    }
}
