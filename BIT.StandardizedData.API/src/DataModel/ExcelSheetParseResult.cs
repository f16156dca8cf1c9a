using System;
using System.Collections.Generic;
using JALRANIX.BIT.ClassificationManager.API.DataModel;

namespace JALRANIX.BIT.StandardizedData.API.DataModel
{
    /// <summary>
    /// One system read from its sheet, with the rows that could not be read.
    /// </summary>
    public class ExcelSheetParseResult
    {
        public ExcelSheetParseResult(ClassificationSystem system)
        {
            System = system ?? throw new ArgumentNullException(nameof(system));
        }

        public ClassificationSystem System { get; }
        public List<Exception> Errors { get; } = new List<Exception>();
    }
}
