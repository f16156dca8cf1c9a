/*
 * Reads a shared parameter file into SharedParameterFileData by briefly pointing the Revit
 * application at the given path. It then walks each definition group and its external definitions,
 * copying GUID, name, type, group and description. The application's previous shared parameter
 * file setting is restored in finally, even on failure. Any captured exception is rethrown only
 * after that restore.
 */
using System.Linq;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.API.Services;
using Autodesk.Revit.ApplicationServices;

namespace BIT.Common.RevitAPI.Services.Implementation
{
    /// <summary>
    /// Default implementation for <see cref="ISharedParameterService"/> using Revit API
    /// </summary>
    public class SharedParameterService : ISharedParameterService
    {
        private readonly Application _revitApp;

        public SharedParameterService(Application app)
        {
            _revitApp = app ?? throw new System.ArgumentNullException(nameof(app));
        }

        public SharedParameterFileData GetSharedParameterData(string filePath)
        {
            var result = new SharedParameterFileData(filePath);
            Autodesk.Revit.DB.DefinitionFile revitSpFile = null;
            // Saved so the application-wide setting can be put back; other code reading the shared
            // parameter file would otherwise keep seeing this path.
            var previousFilePath = _revitApp.SharedParametersFilename;
            System.Exception exception = null;
            try
            {
                _revitApp.SharedParametersFilename = result.FilePath;
                revitSpFile = _revitApp.OpenSharedParameterFile();
                if (null == revitSpFile)
                {
                    throw new System.IO.InvalidDataException("Shared parameters file was not found or could not be read.");
                }
                foreach (Autodesk.Revit.DB.DefinitionGroup defGroup in revitSpFile.Groups)
                {
                    var group = new SharedParameterGroupData(defGroup.Name);
                    foreach (var extDef in defGroup.Definitions.Cast<Autodesk.Revit.DB.ExternalDefinition>())
                    {
                        var typeId = extDef.GetDataType().TypeId;
                        // Enum.Parse maps the Revit parameter group by its name, so a name with no
                        // matching ParameterGroups member throws ArgumentException, which is
                        // caught and rethrown after the restore.
                        var parameter = new SharedParameterData(extDef.GUID,
                            extDef.Name, group, ParameterUtilities.GetParameterType(extDef),
                            (JALRANIX.BIT.Common.API.Enums.ParameterGroups)System.Enum.Parse(typeof(JALRANIX.BIT.Common.API.Enums.ParameterGroups), extDef.ParameterGroup.ToString()), typeId)
                        { Description = extDef.Description };
                        group.Parameters.Add(parameter);
                    }
                    result.Groups.Add(group);
                }
            }
            catch (System.Exception e)
            {
                exception = e;
            }
            finally
            {
                _revitApp.SharedParametersFilename = previousFilePath;
                // Reopens the restored previous file; the returned DefinitionFile is not used.
                _revitApp.OpenSharedParameterFile();
            }
            // Thrown only here, so the caller sees the failure with the previous file already back
            // in place.
            if (null != exception) { throw exception; }
            return result;
        }       
    }
}
