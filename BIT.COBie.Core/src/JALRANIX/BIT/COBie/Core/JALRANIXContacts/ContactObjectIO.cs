/*
 * Defines the serialized contact store, a SortedDictionary of COBieContact keyed by string, and a
 * SerializationBinder that limits which types binary deserialization may resolve. The binder first
 * maps one fixed type name directly. It then rewrites a fixed assembly name to this assembly's
 * full name and resolves the result. Anything that is not an allowed contact data type causes a
 * SerializationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using JALRANIX.BIT.COBie.API.Localization;

namespace JALRANIX.BIT.COBie.Core.JALRANIXContacts
{
	#region SimpleSerializationBinder
	public class SimpleSerializationBinder : System.Runtime.Serialization.SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// Mapping from AcCOBie contact types to CE types
			if (typeName == "AcCOBie.StoredCOBieContacts")
				return typeof(StoredCOBieContacts);

			// Both the type name and the assembly name may embed the assembly string, for example
			// inside generic arguments, so both are rewritten.
			if (typeName.Contains("AcCOBie, Version=1.0.0.2, Culture=neutral, PublicKeyToken=null"))
				typeName = typeName.Replace("AcCOBie, Version=1.0.0.2, Culture=neutral, PublicKeyToken=null", typeof(COBieContact).Assembly.FullName);

			if (assemblyName.Contains("AcCOBie, Version=1.0.0.2, Culture=neutral, PublicKeyToken=null"))
				assemblyName = assemblyName.Replace("AcCOBie, Version=1.0.0.2, Culture=neutral, PublicKeyToken=null", typeof(COBieContact).Assembly.FullName);

			// Type.GetType returns null for an unknown name here, which is then reported as a
			// SerializationException.
			var type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsContactDataType(type))
				throw new SerializationException(typeName + ", " + assemblyName);

			return type;
		}

		private static bool IsContactDataType(Type type)
		{
			// Arrays are judged by their element type. For example, COBieContact[] passes because
			// COBieContact passes.
			if (type.IsArray)
				return IsContactDataType(type.GetElementType());

			if (type == typeof(StoredCOBieContacts) || type == typeof(COBieContact) || type == typeof(string) || type.IsPrimitive)
				return true;

			// For example, SortedDictionary<string, COBieContact> passes because its namespace and
			// assembly match and both string and COBieContact pass.
			if (type.IsGenericType && type.Namespace == "System.Collections.Generic"
				&& (type.Assembly == typeof(object).Assembly || type.Assembly == typeof(SortedDictionary<,>).Assembly))
				return type.GetGenericArguments().All(IsContactDataType);

			return false;
		}
	}
	#endregion SimpleSerializationBinder

	#region StoredCOBieContacts
	/// <summary>
	/// Dictionary of contacts
	/// </summary>
	[Serializable]
	public class StoredCOBieContacts
	{
		#region Properties
		/// <summary>
		/// These constants give the stored parameter's name, group, visibility and instance
		/// binding.
		/// </summary>
		public const string kParamName = "AcCOBie_StoredCOBieContacts";
		public const string kParamGroup = "AcCOBie";
		public const bool kParamVisible = false;
		public const bool kParamInstanceBinding = true;

		public SortedDictionary<string, COBieContact> DictContacts { get; set; }
		#endregion Properties

		#region Constructors
		public StoredCOBieContacts()
		{
			// DictContacts starts empty rather than null.
			DictContacts = new SortedDictionary<string, COBieContact>();
		}
		#endregion Constructors
	}

	public interface IObjectParamMgrVersion
	{
		int GetVersion();
	}
	#endregion StoredCOBieContacts
}
