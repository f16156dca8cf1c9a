/*
 * Splits classification systems into groups, one per distinct Function value, with groups ordered
 * by where that value first appears in the input. Each system is wrapped in a view model, and each
 * group preselects its first system.
 */
using System.Collections.Generic;

namespace JALRANIX.BIT.StandardizedData.Core.Services.Implementation
{
    using System.Linq;
    using API.DataModel;
    using JALRANIX.BIT.ClassificationManager.API.DataModel;
    using SystemGroup = JALRANIX.BIT.StandardizedData.Core.DataModel.SystemGroup;
    using DataModel;
    using ViewModel;

    /// <summary>
    /// Groups classification systems.
    /// </summary>
    public class SystemGrouper : ISystemGrouper
    {
        /// <summary>
        /// Public Method GroupSystems.
        /// </summary>
        /// <param name="systems">The systems.</param>
        /// <returns>
        /// A List&lt;SystemGroup&gt; value.
        /// </returns>
        public List<SystemGroup> GroupSystems(IEnumerable<ClassificationSystem> systems)
        {
            // An empty input gives an empty list.
            var groups = new List<SystemGroup>();

            // GroupBy keeps the input order within each group.
            foreach (var byFunction in systems.GroupBy(s => s.Function))
            {
                var group = new SystemGroup(byFunction.Key);
                foreach (var system in byFunction)
                {
                    group.ClassificationSystems.Add(new ClassificationSystemVM(system));
                }
                
                // Never null here, because every GroupBy group holds at least one system. Example:
                // inputs [X, Y, Z] where X and Z share a Function give a group [X, Z] with X
                // preselected.
                group.SelectedSystem = group.ClassificationSystems.FirstOrDefault();
                groups.Add(group);
            }

            return groups;
        }
    }
}
