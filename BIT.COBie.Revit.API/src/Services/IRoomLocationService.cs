using System.Collections.Generic;
using Autodesk.Revit.DB;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.Revit.API.Services
{
    /// <summary>
    /// Helpers for calculating room-based location (spaces/rooms) of Revit elements.
    /// </summary>
    public interface IRoomLocationService {
    	/// <summary>
    	/// Returns a list, so an element may resolve to several rooms or spaces, or none.
    	/// </summary>
    	List<SpatialElement> GetRoomOrSpace(FamilyInstance fi, SettingManager settings);
    }
}
