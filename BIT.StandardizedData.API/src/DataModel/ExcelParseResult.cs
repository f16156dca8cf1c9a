using System;
using System.Collections.Generic;
using JALRANIX.BIT.ClassificationManager.API.DataModel;

namespace JALRANIX.BIT.StandardizedData.API.DataModel
{
    /// <summary>
    /// The systems read from a database workbook, with the problems met on the way.
    /// </summary>
    public class ExcelParseResult
    {
        public List<ClassificationSystem> Systems { get; } = new List<ClassificationSystem>();
        public List<Exception> Errors { get; } = new List<Exception>();
    }
}
