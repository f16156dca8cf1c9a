using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.Services;
using JALRANIX.BIT.ClassificationManager.API.XlConnector;
using JALRANIX.BIT.StandardizedData.API.Services.Implementation;
using JetBrains.Annotations;
using IClassificationSystemService = JALRANIX.BIT.StandardizedData.API.Services.IClassificationSystemService;
using IExcelFile = JALRANIX.BIT.StandardizedData.API.Services.IExcelFile;
using IExcelSheet = JALRANIX.BIT.StandardizedData.API.Services.IExcelSheet;


namespace JALRANIX.BIT.ClassificationManager.Core.Services.Implementation {
	/// <summary>
	/// Reads the systems of a workbook with Standardized Data's extractor and puts them into one
	/// group per function, in the order the systems come.
	/// </summary>
	public class SystemGroupExtractor : ISystemGroupExtractor {
		[NotNull]
		private readonly SystemExtractor _systemExtractor;

		public event ProgressChangedDelegate ProgressChanged;

		public SystemGroupExtractor( [NotNull] IClassificationSystemService classificationSystemService ) {
			_systemExtractor = new SystemExtractor( classificationSystemService );
			_systemExtractor.ProgressChanged += ( percent, step ) => ProgressChanged?.Invoke( percent, step );
		}

		/// <summary>
		/// The extractor closes the file. Its sheets are read on this thread, so the task has
		/// finished when it returns.
		/// </summary>
		public List<SystemGroup> GetSystemGroups( IXlFile file, out List<Exception> errors ) {
			var result = _systemExtractor.GetSystemGroups( new XlFileSheets( file ) ).GetAwaiter().GetResult();
			errors = result.Errors;
			var groups = new List<SystemGroup>();
			foreach ( var byFunction in result.Systems.GroupBy( x => x.Function ) ) {
				var group = new SystemGroup( byFunction.Key );
				foreach ( var system in byFunction ) {
					group.ClassificationSystems.Add( system );
				}

				group.SelectedSystem = group.ClassificationSystems.FirstOrDefault();
				groups.Add( group );
			}

			return groups;
		}

		/// <summary>
		/// The workbook's sheets as the extractor reads them.
		/// </summary>
		private class XlFileSheets : IExcelFile {
			private readonly IXlFile _file;

			public IEnumerable<IExcelSheet> Sheets { get; }

			public XlFileSheets( IXlFile file ) {
				_file = file;
				Sheets = file.Sheets.Select( x => new XlSheetCells( x ) ).ToList();
			}

			public void Close() {
				_file.Close();
			}
		}

		/// <summary>
		/// Reads a cell by row and column number (1 is column A); a blank or missing cell reads as an
		/// empty string.
		/// </summary>
		private class XlSheetCells : IExcelSheet {
			private readonly IXlSheet _sheet;

			public string Name { get; set; }

			public XlSheetCells( IXlSheet sheet ) {
				_sheet = sheet;
				Name = sheet.SheetName;
			}

			public T GetValue<T>( int row, int column ) {
				string columnName = string.Empty;
				for ( int rest = column; rest > 0; rest = ( rest - 1 ) / 26 ) {
					columnName = (char)( 'A' + ( rest - 1 ) % 26 ) + columnName;
				}

				return (T)Convert.ChangeType( _sheet.GetCellValue( columnName, row, true ) ?? string.Empty, typeof( T ), CultureInfo.InvariantCulture );
			}
		}
	}
}
