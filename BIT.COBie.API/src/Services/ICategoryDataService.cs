using System.Collections.Generic;
using System.ComponentModel;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.API.Services
{
    /// <summary>
    /// Category information service to handle <see cref="CategoryData"/> collections
    /// </summary>
    public interface ICategoryDataService
    {
        /// <summary>
        /// Gets category data options for exporting
        /// </summary>
        /// <returns>List of <see cref="CategoryData"/></returns>
        IEnumerable<CategoryData> GetCategories();

        /// <summary>
        /// Gets a category data object that represents an unsupported category option
        /// </summary>
        /// <param name="defaultOption">Current <see cref="Enums.RoomOptionTypes"/> value representing the <see cref="CategoryData.RoomOption"/></param>
        /// <param name="allMepOption">Current <see cref="Enums.RoomOptionTypes"/> value representing the <see cref="CategoryData.AllMepsRoomOption"/></param>
        /// <param name="mepRun">Current <see cref="Enums.RoomOptionTypes"/> value representing the <see cref="CategoryData.MEPSpaceOption"/></param>
        /// <returns><see cref="CategoryData"/></returns>
        CategoryData GetInvalidCategoryData(Enums.RoomOptionTypes defaultOption, Enums.RoomOptionTypes allMepOption,
            Enums.RoomOptionTypes mepRun);

        /// <summary>
        /// Gets a <see cref="CategoryData"/> object with a matching 
        /// <see cref="IRegistered.Bicname"/>
        /// </summary>
        /// <param name="bicName">Value to match with the <see cref="IRegistered.Bicname"/></param>
        /// <param name="defaultOption">Current <see cref="Enums.RoomOptionTypes"/> value representing the <see cref="CategoryData.RoomOption"/></param>
        /// <param name="allMepOption">Current <see cref="Enums.RoomOptionTypes"/> value representing the <see cref="CategoryData.AllMepsRoomOption"/></param>
        /// <param name="mepRun">Current <see cref="Enums.RoomOptionTypes"/> value representing the <see cref="CategoryData.MEPSpaceOption"/></param>
        /// <returns><see cref="CategoryData"/></returns>
        CategoryData GetCategoryDataByName(string bicName, Enums.RoomOptionTypes defaultOption,
            Enums.RoomOptionTypes allMepOption, Enums.RoomOptionTypes mepRun);

        /// <summary>
        /// Gets a <see cref="CategoryData"/> object with a matching 
        /// <see cref="IRegistered.BicId"/>
        /// </summary>
        /// <param name="bicId">Value to match with the <see cref="IRegistered.BicId"/></param>
        /// <param name="defaultOption">Initial <see cref="Enums.RoomOptionTypes"/> value representing the <see cref="CategoryData.RoomOption"/></param>
        /// <param name="allMepOption">Initial <see cref="Enums.RoomOptionTypes"/> value representing the <see cref="CategoryData.AllMepsRoomOption"/></param>
        /// <param name="mepRun">Initial <see cref="Enums.RoomOptionTypes"/> value representing the <see cref="CategoryData.MEPSpaceOption"/></param>
        /// <returns><see cref="CategoryData"/></returns>
        CategoryData GetCategoryDataById(int bicId, Enums.RoomOptionTypes defaultOption,
            Enums.RoomOptionTypes allMepOption, Enums.RoomOptionTypes mepRun);
    }
}
