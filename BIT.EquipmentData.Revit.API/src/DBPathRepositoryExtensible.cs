/*
 * Stores and reads a single string, the configuration path, in the Revit document's extensible
 * storage. It does this through a manager that the injected repository supplies for the given
 * document and software title. Each read and each write asks the repository for that manager
 * again, so no manager is kept between calls.
 */
using System;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Enums;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using BIT.Common.RevitAPI.Services;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.EquipmentData.Revit.API.Services.Implementation
{
    /// <summary>
    /// Repository that uses Extensible Storage to store a string value.
    /// </summary>
    public class DBPathRepositoryExtensible : IGenericValueRepository
    {
        private readonly Document _doc;
        private readonly IXSManagerRepository _xsManagerRepository;
        private readonly SoftwareTitles _software;

        /// <inheritdoc />
        public DBPathRepositoryExtensible(Document doc, SoftwareTitles software, IXSManagerRepository xsManagerRepository)
        {
            _doc = doc ?? throw new ArgumentNullException(nameof(doc));
            _xsManagerRepository = xsManagerRepository ?? throw new ArgumentNullException(nameof(xsManagerRepository));
            _software = software;
        }

        /// <inheritdoc />
        public string GetStoredValue()
        {
            var manager = _xsManagerRepository.GetXSManager(_doc, _software);
            var xsResult = manager.GetFieldData(Constants.FnConfigPath, true, CommonResources.TransactionName_SetExtensible);

            // Null, empty, or pipe-free values come back unchanged; otherwise only the text before
            // the first pipe is returned, so a stored "a|b" reads as "a".
            if (string.IsNullOrEmpty(xsResult) || !xsResult.Contains("|"))
            {
                return xsResult;
            }

            // For support of updated config path with filename included OR non-updated without filename included.
            return xsResult.Split('|')[0];
        }

        /// <inheritdoc />
        public void StoreValue(string path)
        {
            var manager = _xsManagerRepository.GetXSManager(_doc, _software);
            // The path is written exactly as given, so a value without a pipe reads back whole.
            manager.SetFieldData(Constants.FnConfigPath, path, CommonResources.TransactionName_SetConfigPath, CommonResources.TransactionName_SetExtensible);
        }
    }
}
