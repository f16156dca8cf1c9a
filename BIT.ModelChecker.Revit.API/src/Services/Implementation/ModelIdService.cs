namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation;

using System;

using Autodesk.Revit.DB;

using JALRANIX.BIT.ModelChecker.API.Services;

using JetBrains.Annotations;

/// <summary>
/// Implementation of <see cref="IModelIdService"/> for Revit. The cloud model URN of the document is
/// used as model ID.
/// </summary>
public class ModelIdService : IModelIdService
{
	[NotNull]
	private readonly Document _doc;

	/// <summary>
	/// Constructs a new instance of <see cref="ModelIdService"/>.
	/// </summary>
	/// <param name="doc">Document</param>
	public ModelIdService([NotNull] Document doc)
	{
		_doc = doc ?? throw new ArgumentNullException(nameof(doc));
	}

	/// <inheritdoc/>
	public string GetCurrentModelId()
	{
		// The document's cloud model URN serves as the model ID.
		return _doc.GetCloudModelUrn();
	}
}
