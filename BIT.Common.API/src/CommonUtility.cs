using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace JALRANIX.BIT.Common.API
{
    public static class CommonUtility
    {
        private static Dictionary<string, string> _parameterTypeMap;

        /// <summary>
        /// Reads an embedded text resource of the assembly.
        /// </summary>
        public static string GetEmbeddedText(Assembly assembly, string resourceName)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            using (var stream = assembly.GetManifestResourceStream(resourceName)
                                ?? throw new FileNotFoundException("Embedded resource not found", resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// True when the data type is an old parameter type name, such as TEXT or LENGTH, that maps
        /// to a spec type id.
        /// </summary>
        public static bool IsValidParameterType(string dataType)
        {
            return dataType != null && ParameterTypeMap.ContainsKey(dataType.ToUpperInvariant());
        }

        /// <summary>
        /// The spec type id of an old parameter type name.
        /// </summary>
        public static string GetMappedForgeType(string dataType)
        {
            if (!IsValidParameterType(dataType)) throw new ArgumentException($"Unknown parameter type {dataType}", nameof(dataType));
            return ParameterTypeMap[dataType.ToUpperInvariant()];
        }

        private static Dictionary<string, string> ParameterTypeMap =>
            _parameterTypeMap ?? (_parameterTypeMap = GetEmbeddedText(typeof(CommonUtility).Assembly, "JALRANIX.BIT.Common.API.Resources.ParameterTypeMap.txt")
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split(','))
                .ToDictionary(x => x[0], x => x[1]));
    }
}
