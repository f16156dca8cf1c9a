/*
 * Lists every built-in parameter group as its enum name plus Revit's label, sorted by label. The
 * list is built once in the constructor, and GetGroups returns that same instance on each call, so
 * a change made by one caller is seen by all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Services;
using Autodesk.Revit.DB;

namespace BIT.Common.RevitAPI.Services.Implementation
{
    public class RevitParameterGroupService : IRevitParameterGroupService
    {
        private readonly List<RevitParameterGroupData> _groups;

        public RevitParameterGroupService()
        {
            _groups = new List<RevitParameterGroupData>();
            foreach (var bip in Enum.GetValues(typeof(BuiltInParameterGroup)).Cast<BuiltInParameterGroup>())
            {
                var group = new RevitParameterGroupData(bip.ToString(), LabelUtils.GetLabelFor(bip));
                _groups.Add(group);
            }

            _groups = _groups.OrderBy(x => x.DisplayName).ToList();
        }

        public List<RevitParameterGroupData> GetGroups()
        {
            return _groups;
        }
    }
}
